/*
 * COM-visible interface listing the login, server-date, SQL, company and program-lookup calls that
 * AppServerBridge implements alongside IAppServer. Its Guid fixes its COM identity.
 */
using System;
using System.Runtime.InteropServices;

namespace Ledger.Bridge
{
    [Guid("56640323-34C4-40AF-B1AB-355A1B3058E0")]
    [ComVisible(true)]
    public interface IAppServerBridge
    {
        void Set_Appserver(string valueA,string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa (object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
