/*
 * Declares the COM-visible interface, under a fixed GUID, that the class implements next to its
 * AS_ methods; most members mirror the service contract but pass plain object where it uses object
 * arrays.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmPrdjuBD
{
    [ComVisible(true)]
    [Guid("A51B06CC-D281-4879-BFFA-298CB20F8C74")]
    public interface IKNmPrdju
    {
        /// <summary>
        /// Has to be called before any other member, since it creates the channel they use.
        /// </summary>
        void Set_Appserver(string host, string port);
        Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        Int32 Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        Int32 GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        Int32 Procesar(object pDataIn, out object pDataOut, out string pStError);
        Int32 Progreso(object pDataIn, out object pDataOut, out string pStError);
    }
}
