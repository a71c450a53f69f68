/*
 * Runs one pass of calls through KNmInmpg from the command line. It points the object at args[0]
 * and args[1] as host and port, then logs in with args[2] and args[3]. It then runs a
 * parameterized query, asks for the server date and fetches records, printing each result code,
 * output and error text. Finally it releases the object with Dispose. Fewer than four arguments
 * makes args fail with IndexOutOfRangeException.
 */
using System;
using KNmInmpgBD;

namespace Example
{
    /// <summary>
    /// Plays the COM client: Example host port user password.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var servidor = new KNmInmpg();
            servidor.Set_Appserver(args[0], args[1]);

            object datosLogin;
            string error;
            int login = servidor.ProgramLogin(new object[] { args[2], args[3] }, out datosLogin, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + Texto(datosLogin) + " " + error);

            object filas;
            int sql = servidor.EjecutarSQL(new object[] { "SELECT * FROM EMPRESAS WHERE CODIGO = ?", 1 }, out filas, out error);
            Console.WriteLine("EjecutarSQL: " + sql + " " + Texto(filas) + " " + error);

            Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());

            int recsOut;
            // A lone value, not an array: the tests show KNmInmpg sends it as a one-element array
            // and leaves Params holding an empty string on return.
            object parametros = 1;
            object ownerData = null;
            object registros = servidor.AS_GetRecords("dspEmpresas", -1, out recsOut, 0, "SELECT * FROM EMPRESAS", ref parametros, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + registros + " (" + recsOut + ")");

            servidor.Dispose();
        }

        private static string Texto(object valor)
        {
            var arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "{ " + string.Join(", ", arreglo) + " }";
        }
    }
}
