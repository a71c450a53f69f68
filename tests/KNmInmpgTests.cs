using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmInmpgBD;
using Stubs;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test drives KNmInmpg as a COM client does, against the stand-in server hosted in this
    /// process; the stand-in's printed lines show what reached it.
    /// </summary>
    public class KNmInmpgTests : IDisposable
    {
        private readonly StringWriter salida = new StringWriter();
        private readonly string puerto;
        private ServiceHost host;

        public KNmInmpgTests()
        {
            // Binding port 0 lets the system pick a free port; the listener stops at once so the
            // service host can take that same port.
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            Console.SetOut(salida);
            host = KNmInmpgWCF.Abrir("127.0.0.1", puerto);
        }

        public void Dispose()
        {
            // Abort drops the host without waiting for open sessions; host may be the one
            // Reiniciar reopened.
            host.Abort();
        }

        /// <summary>
        /// The login result is ignored; the point is that the client has made a ProgramLogin that a
        /// later reconnection can replay.
        /// </summary>
        private KNmInmpg Conectar(string usuario)
        {
            var servidor = new KNmInmpg();
            servidor.Set_Appserver("127.0.0.1", puerto);
            object datos;
            string error;
            servidor.ProgramLogin(new object[] { usuario, "clave" }, out datos, out error);
            return servidor;
        }

        private void Reiniciar()
        {
            // Closing ends the sessions of every client made so far but keeps the port. Clearing
            // salida afterwards leaves only lines printed after the restart, such as replayed
            // logins.
            host.Close();
            host = KNmInmpgWCF.Abrir("127.0.0.1", puerto);
            salida.GetStringBuilder().Clear();
        }

        [Fact]
        public void ProgramLogin_AcceptsUserAndRefusesEmptyOne()
        {
            var servidor = new KNmInmpg();
            servidor.Set_Appserver("127.0.0.1", puerto);
            object datos;
            string error;

            Assert.Equal(0, servidor.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            Assert.Equal(new object[] { "ana" }, (object[])datos);
            Assert.Equal("", error);
            Assert.Contains("ProgramLogin { ana, clave }", salida.ToString());

            Assert.Equal(1, servidor.ProgramLogin(new object[] { "", "clave" }, out datos, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void Generic_SendsArrayAndDBNullAsEmptyString()
        {
            var servidor = Conectar("ana");
            object datos;

            Assert.Equal(2, servidor.Generic(new object[] { "a", 1 }, out datos));
            Assert.Equal(new object[] { "a", 1 }, (object[])datos);

            Assert.Equal(1, servidor.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, (object[])datos);
        }

        [Fact]
        public void BuscarFechaServidor_AnswersServerDate()
        {
            var servidor = Conectar("ana");
            DateTime antes = DateTime.Now;

            Assert.InRange(servidor.BuscarFechaServidor(), antes, DateTime.Now);
        }

        [Fact]
        public void ActualizarSalidasAndAsignaEmpresa_ReachServer()
        {
            var servidor = Conectar("ana");

            servidor.ActualizarSalidas("PRG01");
            servidor.AsignaEmpresa(new object[] { "EMP01", 2 });

            Assert.Contains("ActualizarSalidas PRG01", salida.ToString());
            Assert.Contains("AsignaEmpresa { EMP01, 2 }", salida.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArregloAndGenerarRMT_AnswerFromInputs()
        {
            var servidor = Conectar("ana");
            object rutas;

            servidor.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "prm", "ADM", "U7", out rutas);

            // One output item per input program, each joined with the three strings in order.
            Assert.Equal(new object[] { "P1 prm ADM U7", "P2 prm ADM U7" }, (object[])rutas);
            Assert.Equal(3, servidor.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void EjecutarSQL_AnswersRows()
        {
            var servidor = Conectar("ana");
            object filas;
            string error;

            Assert.Equal(2, servidor.EjecutarSQL(new object[] { "SELECT * FROM T WHERE ID = ?", 5 }, out filas, out error));
            Assert.Equal(new object[] { "SELECT * FROM T WHERE ID = ?", 5 }, (object[])filas);
            Assert.Equal("", error);
        }

        [Fact]
        public void AS_GetRecords_WrapsParamsAndEmptiesThemOnReturn()
        {
            var servidor = Conectar("ana");
            int recsOut;
            object owner = null;

            object parametros = 5;
            Assert.Equal("dsp  { 5 }", servidor.AS_GetRecords("dsp", -1, out recsOut, 0, null, ref parametros, ref owner));
            Assert.Contains("AS_GetRecords dsp -1 0  { 5 } null", salida.ToString());
            Assert.Equal("", parametros);

            parametros = new object[] { 1, 2 };
            Assert.Equal("dsp SELECT { 1, 2 }", servidor.AS_GetRecords("dsp", -1, out recsOut, 0, "SELECT", ref parametros, ref owner));

            parametros = DBNull.Value;
            // DBNull.Value becomes an array with one empty string, so RecsOut, the array length,
            // is 1 and the printed array reads {  }.
            servidor.AS_GetRecords("dsp", -1, out recsOut, 0, "SELECT", ref parametros, ref owner);
            Assert.Equal(1, recsOut);
            Assert.Contains("AS_GetRecords dsp -1 0 SELECT {  } null", salida.ToString());
        }

        [Fact]
        public void ProviderReads_AnswerFromInputs()
        {
            var servidor = Conectar("ana");
            object owner = "o";

            Assert.Equal("dspA", servidor.AS_GetParams("dspA", ref owner));
            Assert.Equal("fila", servidor.AS_RowRequest("dspB", "fila", 1, ref owner));
            Assert.Equal(2, servidor.AS_DataRequest("dspC", new object[] { 1, 2 }));
            Assert.Equal(1, servidor.AS_DataRequest("dspC", DBNull.Value));
            Assert.Contains("AS_DataRequest dspC {  }", salida.ToString());
            // A string that is neither an array nor DBNull fails with InvalidCastException, not
            // COMException.
            Assert.Throws<InvalidCastException>(() => servidor.AS_DataRequest("dspC", "x"));
            // Names come back in first-asked order and once each, though dspC was asked more than
            // once; the list belongs to this client's session.
            Assert.Equal("dspA,dspB,dspC", servidor.AS_GetProviderNames());
        }

        [Fact]
        public void AS_ApplyUpdates_NullResultBecomesDBNull()
        {
            var servidor = Conectar("ana");
            int errores;
            object owner = null;

            Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("dsp", "delta", 0, out errores, ref owner));
            Assert.Equal(0, errores);
        }

        [Fact]
        public void ServiceFault_ReachesCallerAsCOMExceptionWithItsMessage()
        {
            var servidor = Conectar("ana");
            object parametros = 1;
            object owner = null;

            var error = Assert.Throws<COMException>(() => servidor.AS_Execute("dsp", "", ref parametros, ref owner));
            Assert.Contains("CommandText", error.Message);
        }

        [Fact]
        public void LostSession_ReconnectsAndReplaysLogin()
        {
            // Four sessions exist before the restart: two good logins to be replayed, one refused
            // login, and one client used for AS_Execute.
            var sql = Conectar("ana");
            var updates = Conectar("berta");
            var rechazado = new KNmInmpg();
            rechazado.Set_Appserver("127.0.0.1", puerto);
            object datos;
            string errorLogin;
            rechazado.ProgramLogin(new object[] { "", "clave" }, out datos, out errorLogin);
            var execute = Conectar("dora");
            // Reads the private field com by name, so renaming that field breaks this test; the
            // old channel is kept to check that it ends up closed.
            var anterior = (ICommunicationObject)typeof(KNmInmpg).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sql);
            Reiniciar();

            object filas;
            string error;
            // The first call after the restart reconnects, replays ana's login, then answers: one
            // input item gives 1.
            Assert.Equal(1, sql.EjecutarSQL(new object[] { "SELECT 1" }, out filas, out error));
            Assert.Contains("ProgramLogin { ana, clave }", salida.ToString());
            Assert.Equal(CommunicationState.Closed, anterior.State);

            int errores;
            object owner = null;
            Assert.Equal(DBNull.Value, updates.AS_ApplyUpdates("dsp", "delta", 0, out errores, ref owner));
            Assert.Contains("ProgramLogin { berta, clave }", salida.ToString());

            // Replaying a login that the server refuses surfaces as a COMException carrying the
            // message the original login returned.
            var replay = Assert.Throws<COMException>(() => rechazado.EjecutarSQL(new object[] { "SELECT 1" }, out filas, out error));
            Assert.Equal(errorLogin, replay.Message);

            object parametros = 1;
            Assert.Throws<COMException>(() => execute.AS_Execute("dsp", "UPDATE T", ref parametros, ref owner));
            // AS_Execute fails after the restart without a replayed login, so dora never shows in
            // the output Reiniciar cleared.
            Assert.DoesNotContain("dora", salida.ToString());
        }

        [Fact]
        public void ProgramLogin_OnLostConnectionAnswersZeroWithMessage()
        {
            var servidor = Conectar("ana");
            // Closed and not reopened, so there is no server to reconnect to.
            host.Close();
            object datos;
            string error;

            // On a lost connection ProgramLogin answers 0 with 0 as output and the failure text in
            // error, instead of throwing.
            Assert.Equal(0, servidor.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            Assert.Equal(0, datos);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void CallBeforeSet_Appserver_ThrowsCOMException()
        {
            Assert.Throws<COMException>(() => new KNmInmpg().BuscarFechaServidor());
        }

        [Fact]
        public void Dispose_ClosesChannel()
        {
            var servidor = Conectar("ana");
            servidor.Dispose();

            // After Dispose the client can no longer reach the server, and the failure arrives as
            // COMException.
            Assert.Throws<COMException>(() => servidor.BuscarFechaServidor());
        }
    }
}
