/*
 * Declares the COM-visible contract implemented by KNmInmpg: Set_Appserver chooses the endpoint, a
 * login returns a status code with error text, and the other operations pass data as untyped
 * object values, which the implementation casts to arrays.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmInmpgBD
{
    [ComVisible(true)]
    [Guid("55134211-7A27-4C0C-B46E-6F450CDFC589")]
    public interface IKNmInmpg
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
