// Stand-in for the application server's service: it rebuilds none of its business logic and answers
// each call from its input. NetTcpHost makes one instance per session.
using System;
using System.Collections.Generic;
using System.Linq;
using KBiCargoBD.ServiceReference;

namespace AppServer
{
    public class KBiCargoService : IKBiCargoWCF
    {
        private readonly List<string> providers = new List<string>();

        /// <summary>
        /// Until ProgramLogin succeeds, NetTcpHost answers every other call with a fault.
        /// </summary>
        public bool LoggedIn;

        private void AddProvider(string provider)
        {
            if (!providers.Contains(provider)) providers.Add(provider);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            AddProvider(ProviderName);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            AddProvider(ProviderName);
            RecsOut = Params == null ? 0 : Params.Length;
            return new object[] { ProviderName, Count, Options, CommandText, Params, OwnerData };
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            AddProvider(ProviderName);
            return new object[] { ProviderName, Data };
        }

        public object AS_GetProviderNames()
        {
            return String.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            AddProvider(ProviderName);
            return new object[] { ProviderName, OwnerData };
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            AddProvider(ProviderName);
            return new object[] { ProviderName, Row, RequestType, OwnerData };
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            AddProvider(ProviderName);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (pDataIN == null || pDataIN.Length == 0 || Convert.ToString(pDataIN[0]) == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario vacio: no se puede iniciar la sesion";
                return 1;
            }
            LoggedIn = true;
            pDataOUT = pDataIN;
            pStError = "";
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
            pDataOUT = pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public int EnviarCorreo(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            pDataOut = pDataIn;
            pStError = "";
            return pDataIn.Length;
        }
    }
}
