// Stand-in for the application server: the contract's operations, kept in memory and gone when
// the process ends. Providers are named tables of rows shared by all sessions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Ledger.Bridge.ServiceReference;

namespace AppServerStandIn
{
    public class AppServer : IBridgeService
    {
        public static readonly Dictionary<string, List<object[]>> Providers = new Dictionary<string, List<object[]>>();
        private static readonly Dictionary<string, object> ProviderParams = new Dictionary<string, object>();
        private static int statements;

        public bool LoggedIn;
        private string company;

        private static List<object[]> Rows(string ProviderName)
        {
            List<object[]> rows;
            if (!Providers.TryGetValue(ProviderName, out rows))
                throw new FaultException("Unknown provider " + ProviderName);
            return rows;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            List<object[]> rows;
            if (!Providers.TryGetValue(ProviderName, out rows))
                Providers[ProviderName] = rows = new List<object[]>();
            var delta = (object[])Delta;
            rows.AddRange(delta.OfType<object[]>());
            object[] errors = delta.Where(item => !(item is object[])).ToArray();
            ErrorCount = errors.Length;
            return errors.Length == 0 ? null : errors;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            object[] rows = Rows(ProviderName).Take(Count >= 0 ? Count : int.MaxValue).ToArray<object>();
            ProviderParams[ProviderName] = Params;
            RecsOut = rows.Length;
            return rows;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Rows(ProviderName).Where(row => Equals(row.FirstOrDefault(), Data[0])).ToArray<object>();
        }

        public object AS_GetProviderNames()
        {
            return string.Join(",", Providers.Keys.OrderBy(key => key, StringComparer.Ordinal));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Rows(ProviderName);
            object kept;
            return ProviderParams.TryGetValue(ProviderName, out kept) ? kept : null;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Rows(ProviderName).FirstOrDefault(row => Equals(row.FirstOrDefault(), ((object[])Row)[0]));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Rows(ProviderName);
            ProviderParams[ProviderName] = Params;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string user = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            pDataOUT = null;
            pStError = "";
            if (user == "")
            {
                pStError = "No user given";
                return 1;
            }
            LoggedIn = true;
            pDataOUT = new object[] { user };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(code => (object)(company + "/" + code)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = "";
            if (Convert.ToString(pDataIN[0]) == "")
            {
                pStError = "No statement given";
                return 1;
            }
            pDataOUT = new object[] { ++statements };
            return 0;
        }
    }
}
