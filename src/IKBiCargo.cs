/*
 * Declares the COM-visible operations that KBiCargo exposes to COM clients and forwards to a WCF
 * service channel.
 */
using System;
using System.Runtime.InteropServices;

namespace KBiCargoBD
{
    /// <summary>
    /// The fixed GUID identifies this interface to registered COM clients. Changing it, or the
    /// order or signatures of the members, changes the contract those clients were built against.
    /// </summary>
    [GuidAttribute("0765DA5A-65D3-4161-866A-A7517BF9F88D")]
    [ComVisible(true)]
    public interface IKBiCargo
    {
        [ComVisible(true)]
        void Set_Appserver(String valueA, String valueB);

        [ComVisible(true)]
        Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        [ComVisible(true)]
        Int32 Generic(object pDataIN, out object pDataOUT);

        [ComVisible(true)]
        DateTime BuscarFechaServidor();

        [ComVisible(true)]
        void ActualizarSalidas(String pStCodProg);

        [ComVisible(true)]
        void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams,
                                        String pStTipUsua, String pStCodUsua, out Object pDataOUT);

        [ComVisible(true)]
        Int32 GenerarRMT(Object pDataIN);

        [ComVisible(true)]
        void AsignaEmpresa(Object pDataIN);

        [ComVisible(true)]
        Int32 EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError);

        [ComVisible(true)]
        Int32 EnviarCorreo(Object pDataIn, out Object pDataOut, out String pStError);
    }
}
