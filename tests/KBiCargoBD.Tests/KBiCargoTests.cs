using System;
using System.Runtime.InteropServices;
using AppServer;
using KBiCargoBD;
using Xunit;

namespace KBiCargoBD.Tests
{
    /// <summary>
    /// Drives a real KBiCargo against the stand-in application server, started in process on a free
    /// loopback port.
    /// </summary>
    public class KBiCargoTests : IDisposable
    {
        private readonly NetTcpHost host = new NetTcpHost(0);
        private readonly KBiCargo cargo = new KBiCargo();

        public KBiCargoTests()
        {
            host.Start();
            // Port is read only after Start, which replaces the 0 with the port the listener took.
            cargo.Set_Appserver("localhost", host.Port.ToString());
        }

        public void Dispose()
        {
            host.Stop();
        }

        private int Login(string usuario, out object datos, out string error)
        {
            return cargo.ProgramLogin(new object[] { usuario, "clave" }, out datos, out error);
        }

        private object GetRecords(ref object parametros, string commandText = "SELECT 1")
        {
            int recsOut;
            object ownerData = null;
            return cargo.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, commandText, ref parametros, ref ownerData);
        }

        [Fact]
        public void ProgramLoginReturnsTheServersResultDataAndError()
        {
            object datos;
            string error;
            // The empty user is refused by the service itself, so its result 1 and its error text
            // come back to the caller unchanged.
            Assert.Equal(1, Login("", out datos, out error));
            Assert.Contains("Usuario vacio", error);

            Assert.Equal(0, Login("admin", out datos, out error));
            Assert.Equal(new object[] { "admin", "clave" }, (object[])datos);
            Assert.Equal("", error);
        }

        [Fact]
        public void ProgramLoginWithNoServerReturnsZeroWithTheErrorText()
        {
            // With nothing listening, the test expects the failure in the error text alone: the
            // result is still 0 and the output data is the integer 0. Start then listens again on
            // the same port.
            host.Stop();
            object datos;
            string error;
            Assert.Equal(0, Login("admin", out datos, out error));
            Assert.Equal(0, datos);
            Assert.False(String.IsNullOrEmpty(error));
            host.Start();
        }

        [Fact]
        public void AsGetRecordsWrapsParamsAndHandsThemBackEmpty()
        {
            object datos;
            string error;
            Login("admin", out datos, out error);

            // A lone 5 must reach the server wrapped as [5], and a null command text must arrive
            // as "". Although the service leaves Params as it is, the caller's ref argument is
            // expected back as "". A DBNull argument arrives as [""].
            object parametros = 5;
            object[] registros = (object[])GetRecords(ref parametros, null);
            Assert.Equal(new object[] { 5 }, (object[])registros[4]);
            Assert.Equal("", registros[3]);
            Assert.Equal("", parametros);

            parametros = DBNull.Value;
            registros = (object[])GetRecords(ref parametros);
            Assert.Equal(new object[] { "" }, (object[])registros[4]);
        }

        [Fact]
        public void AsApplyUpdatesReturnsANullAnswerAsDBNull()
        {
            object datos;
            string error;
            Login("admin", out datos, out error);
            int errorCount = -1;
            object ownerData = null;
            Assert.Equal(DBNull.Value, cargo.AS_ApplyUpdates("dspEmpleados", new object[] { 1 }, 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
        }

        [Fact]
        public void CustomCallsSendTheirInputAndHandBackTheAnswer()
        {
            object datos;
            string error;
            Login("admin", out datos, out error);

            object salida;
            // DBNull input is sent as [""], so the service's Length result is 1. A two-element
            // array gives 2, while a plain string as input is expected to raise a COMException.
            Assert.Equal(1, cargo.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, (object[])salida);

            Assert.Equal(2, cargo.EjecutarSQL(new object[] { "UPDATE", 7 }, out salida, out error));
            Assert.Equal(new object[] { "UPDATE", 7 }, (object[])salida);
            Assert.Throws<COMException>(() => cargo.EjecutarSQL("UPDATE", out salida, out error));
        }

        [Fact]
        public void DroppedChannelReconnectsAndReplaysTheLogin()
        {
            object datos;
            string error;
            Login("admin", out datos, out error);
            // Stop closes the connection the client holds, and Start listens again on the same
            // port. The next session gets a new KBiCargoService that is not logged in.
            host.Stop();
            host.Start();

            object salida;
            COMException fallo = Assert.Throws<COMException>(() => cargo.Generic(new object[] { 1 }, out salida));
            // Only the first call after the drop is expected to fail, with the inactivity text.
            // The GetRecords call that follows succeeds only if the login was sent again on the
            // new session, since the service refuses any other call until then.
            Assert.Contains("El tiempo de inactividad ha sido superado", fallo.Message);

            object parametros = 5;
            Assert.Equal("dspEmpleados", ((object[])GetRecords(ref parametros))[0]);
        }

        [Fact]
        public void ReplayedLoginThatFailsThrowsItsErrorText()
        {
            object datos;
            string error;
            // The failed login is replayed after the reconnect, and the COMException message must
            // equal, word for word, the error text that the first attempt returned.
            Login("", out datos, out error);
            host.Stop();
            host.Start();

            object parametros = 5;
            COMException fallo = Assert.Throws<COMException>(() => GetRecords(ref parametros));
            Assert.Equal(error, fallo.Message);
        }

        [Fact]
        public void ServiceFaultReachesTheCallerAsCOMException()
        {
            // Without a login, Dispatch answers with a FaultException, and its text must reach the
            // caller unchanged as the COMException message.
            COMException fallo = Assert.Throws<COMException>(() => cargo.BuscarFechaServidor());
            Assert.Equal("La sesion no ha iniciado: llame primero a ProgramLogin", fallo.Message);
        }

        [Fact]
        public void CallAfterDisposeThrowsCOMException()
        {
            object datos;
            string error;
            Login("admin", out datos, out error);
            cargo.Dispose();
            Assert.Throws<COMException>(() => cargo.BuscarFechaServidor());
        }
    }
}
