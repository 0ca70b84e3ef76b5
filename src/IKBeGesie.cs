/*
 * COM-visible contract, with a fixed interface GUID, that KBeGesie implements for COM clients:
 * connection setup, login and service calls exchanging loosely typed object values.
 */
using System;
using System.Runtime.InteropServices;
using Midas;

namespace KBeGesieBD
{
    [Guid("F51E8A4C-2F3F-44AD-B837-CA4F52C970BB")]
    [ComVisible(true)]
    public interface IKBeGesie
    {
        /// <summary>
        /// Must be called first, because the other members need the channel it opens.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
    }
}
