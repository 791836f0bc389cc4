/*
 * xUnit tests of how KNmECoPR converts arguments on the way to the server and faults on the way
 * back. ConversionTests shares one fixture server but logs in its own components. ConnectionTests
 * starts a private server in each test because it kills and restarts the process. The tests expect
 * a null CommandText to become "" and DBNull to become a one-element array holding "". A scalar
 * Params is wrapped in a one-element array, nested arrays pass through unchanged, and server
 * faults arrive as COMException with the server's text.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmECoPRBD.Tests
{
    /// <summary>How arguments and server faults are converted on the way.</summary>
    public class ConversionTests : IClassFixture<StandInServer>
    {
        readonly StandInServer server;

        public ConversionTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Besides returning the echoed array, the helper checks that Params comes back as ""
        /// whatever was passed in.
        /// </summary>
        object[] GetRecords(KNmECoPR component, string commandText, object parameters)
        {
            int recsOut;
            object ownerData = null;
            object[] records = (object[])component.AS_GetRecords("dsp", 1, out recsOut, 0, commandText, ref parameters, ref ownerData);
            Assert.Equal("", parameters);
            return records;
        }

        [Fact]
        public void AS_GetRecordsNormalisesCommandTextAndParams()
        {
            using (KNmECoPR component = server.Login())
            {
                // In the server's answer, index 3 holds CommandText and index 4 holds Params.
                Assert.Equal("", GetRecords(component, null, new object[0])[3]);
                Assert.Equal(new object[] { "" }, GetRecords(component, "q", DBNull.Value)[4]);
                Assert.Equal(new object[] { 5 }, GetRecords(component, "q", 5)[4]);
                Assert.Equal(new object[] { new object[] { 1, 2 }, "b" }, GetRecords(component, "q", new object[] { new object[] { 1, 2 }, "b" })[4]);
            }
        }

        [Fact]
        public void DBNullIsSentAsOneEmptyStringAndOtherValuesMustBeArrays()
        {
            using (KNmECoPR component = server.Login())
            {
                object dataOut;
                Assert.Equal(new object[] { "dsp", new object[] { "" } }, component.AS_DataRequest("dsp", DBNull.Value));
                // Unlike Params in AS_GetRecords, the data argument of AS_DataRequest and Generic
                // must be an array or DBNull, otherwise InvalidCastException is thrown.
                Assert.Throws<InvalidCastException>(() => component.AS_DataRequest("dsp", "x"));
                Assert.Equal(1, component.Generic(DBNull.Value, out dataOut));
                Assert.Equal(new object[] { "" }, dataOut);
                Assert.Throws<InvalidCastException>(() => component.Generic(5, out dataOut));
            }
        }

        [Fact]
        public void ServerFaultReachesTheCallerAsCOMExceptionWithItsText()
        {
            using (KNmECoPR component = new KNmECoPR())
            {
                component.Set_Appserver("localhost", server.Port);
                // This component never logged in, so the server faults, and the message must be
                // that fault's text unchanged.
                Assert.Equal("No hay una sesión abierta, ingrese nuevamente", Assert.Throws<COMException>(() => component.BuscarFechaServidor()).Message);
            }
        }
    }

    /// <summary>Each test stops its own stand-in.</summary>
    public class ConnectionTests
    {
        [Fact]
        public void ProgramLoginWithTheServerGoneReturnsTheErrorText()
        {
            using (StandInServer server = new StandInServer())
            {
                KNmECoPR component = new KNmECoPR();
                component.Set_Appserver("localhost", server.Port);
                object dataOut;
                string error;
                // A refused login first, so that the server has read all that the channel sent.
                Assert.Equal(1, component.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
                // Killing the process leaves the component's channel pointing at a port with no
                // listener.
                server.Stop();
                // The test expects 0 together with a non-empty error that is not the server's
                // refusal text, so a 0 result alone does not prove the login succeeded.
                Assert.Equal(0, component.ProgramLogin(new object[] { "ana", "secreta" }, out dataOut, out error));
                Assert.NotEqual("Usuario o clave vacíos", error);
                Assert.NotEmpty(error);
            }
        }

        [Fact]
        public void LostConnectionReconnectsAndLogsInAgainWhereTheCallRetries()
        {
            using (StandInServer server = new StandInServer())
            {
                // Both sessions open before the restart, and the new process holds neither of
                // them.
                KNmECoPR retrying = server.Login("rosa");
                KNmECoPR generic = server.Login("ana");
                server.Stop();
                server.Start();
                object dataOut;
                string error;
                // EjecutarSQL is expected to return 1 and to log in again with the stored user,
                // which the server confirms by writing the ProgramLogin line for that user.
                Assert.Equal(1, retrying.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                server.WaitFor("ProgramLogin rosa");
                // Generic is instead expected to fail with a COMException whose message ends in
                // the inactivity text.
                Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente",
                    Assert.Throws<COMException>(() => generic.Generic(new object[] { "x" }, out dataOut)).Message);
            }
        }
    }
}
