// Stand-in for the remote application server, a host program that is not rebuilt here. It serves
// the contract ServiceReference.IKNmInmpgWCF over net.tcp, prints one line per call with the
// inputs it received, and answers each operation from those inputs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmInmpgBD.ServiceReference;

namespace Stubs
{
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class KNmInmpgWCF : IKNmInmpgWCF
    {
        /// <summary>
        /// Usage: KNmInmpgWCF host port. Serves until standard input ends.
        /// </summary>
        public static void Main(string[] args)
        {
            using (ServiceHost host = Abrir(args[0], args[1]))
            {
                Console.WriteLine("Escuchando en " + host.BaseAddresses[0]);
                while (Console.ReadLine() != null)
                {
                }
            }
        }

        /// <summary>
        /// Opens the service at net.tcp://host:port/, the address ServiceWrapper builds.
        /// </summary>
        public static ServiceHost Abrir(string host, string port)
        {
            var serviceHost = new ServiceHost(typeof(KNmInmpgWCF), new Uri("net.tcp://" + host + ":" + port + "/"));
            serviceHost.AddServiceEndpoint(typeof(IKNmInmpgWCF), new NetTcpBinding(SecurityMode.None), "");
            serviceHost.Open();
            return serviceHost;
        }

        /// <summary>
        /// Provider names asked for in this session.
        /// </summary>
        private readonly List<string> proveedores = new List<string>();

        private static string Texto(object valor)
        {
            var arreglo = valor as object[];
            if (arreglo != null)
            {
                return "{ " + string.Join(", ", arreglo.Select(Texto)) + " }";
            }
            return valor == null ? "null" : valor.ToString();
        }

        private static void Imprimir(string operacion, params object[] entradas)
        {
            Console.WriteLine(operacion + " " + string.Join(" ", entradas.Select(Texto)));
        }

        private void Proveedor(string ProviderName)
        {
            if (!proveedores.Contains(ProviderName))
            {
                proveedores.Add(ProviderName);
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Imprimir("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            Proveedor(ProviderName);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Imprimir("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            Proveedor(ProviderName);
            RecsOut = Params.Length;
            return ProviderName + " " + CommandText + " " + Texto(Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Imprimir("AS_DataRequest", ProviderName, Data);
            Proveedor(ProviderName);
            return Data.Length;
        }

        public object AS_GetProviderNames()
        {
            Imprimir("AS_GetProviderNames");
            return string.Join(",", proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Imprimir("AS_GetParams", ProviderName, OwnerData);
            Proveedor(ProviderName);
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Imprimir("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            Proveedor(ProviderName);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Imprimir("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            if (string.IsNullOrEmpty(CommandText))
            {
                throw new FaultException("AS_Execute sin CommandText para " + ProviderName);
            }
            Proveedor(ProviderName);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Imprimir("ProgramLogin", (object)pDataIN);
            string usuario = Convert.ToString(pDataIN[0]);
            if (usuario == "")
            {
                pDataOUT = null;
                pStError = "Usuario vacio";
                return 1;
            }
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Imprimir("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Imprimir("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Imprimir("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Imprimir("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(programa => (object)(programa + " " + pStParams + " " + pStTipUsua + " " + pStCodUsua)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Imprimir("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Imprimir("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Imprimir("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
