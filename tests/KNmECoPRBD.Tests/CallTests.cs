/*
 * xUnit tests that send the component's calls over the net.tcp channel to the server process run
 * by StandInServer and check what comes back. The class fixture shares one server process across
 * the tests of this class. xUnit builds a new instance for each test, so the constructor logs in a
 * new component and Dispose releases it, giving every test its own session. The server answers by
 * echoing what it received, so most assertions compare the result with the arguments. Calls that
 * return nothing are checked through the lines the server writes, read with WaitFor.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmECoPRBD.Tests
{
    /// <summary>Each call goes through KNmECoPR to the stand-in and back.</summary>
    public class CallTests : IClassFixture<StandInServer>, IDisposable
    {
        readonly StandInServer server;
        readonly KNmECoPR component;

        public CallTests(StandInServer server)
        {
            this.server = server;
            // A fresh login for each test keeps session state, such as the company set by
            // AsignaEmpresa, from carrying over. The tests that expect that company to be null
            // rely on this.
            component = server.Login();
        }

        public void Dispose()
        {
            component.Dispose();
        }

        [Fact]
        public void ProgramLoginOpensTheSession()
        {
            // A component of its own, so the login under test opens a new session instead of
            // reusing the shared one.
            using (KNmECoPR fresh = new KNmECoPR())
            {
                fresh.Set_Appserver("localhost", server.Port);
                object dataOut;
                string error;
                Assert.Equal(0, fresh.ProgramLogin(new object[] { "luis", "clave" }, out dataOut, out error));
                Assert.Equal("luis", ((object[])dataOut)[0]);
                Assert.Equal("", error);
                // The server writes "ProgramLogin " followed by the user; WaitFor polls for up to
                // 15 seconds (300 × 50 ms).
                server.WaitFor("ProgramLogin luis");
                // This call has to pass the server's session check, which only succeeds after a
                // login was accepted.
                fresh.ActualizarSalidas("PRG-LOGIN");
            }
        }

        [Fact]
        public void ProgramLoginRefusedReturnsTheServersText()
        {
            object dataOut;
            string error;
            // An empty password is refused with result 1 and the server's text. The server keeps
            // the earlier login, so this session stays usable.
            Assert.Equal(1, component.ProgramLogin(new object[] { "luis", "" }, out dataOut, out error));
            Assert.Equal("Usuario o clave vacíos", error);
        }

        [Fact]
        public void Generic()
        {
            object dataOut;
            // The server returns the array's length and echoes the array, so two elements give 2.
            Assert.Equal(2, component.Generic(new object[] { "NOMINA", 7 }, out dataOut));
            Assert.Equal(new object[] { "NOMINA", 7 }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            // The server's clock is checked only within a one-minute window around the local time,
            // since both processes run on the same machine.
            Assert.InRange(component.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas()
        {
            component.ActualizarSalidas("PRG-ACT");
            // Nothing is returned, so the check is the line the server writes. The argument
            // appears as "[PRG-ACT]" because the server renders the received arguments as an
            // array.
            server.WaitFor("ActualizarSalidas [PRG-ACT]");
        }

        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            object dataOut;
            component.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "p=1", "A", "ana", out dataOut);
            // The four arguments come back as one array, in order, with the first one still
            // nested.
            Assert.Equal(new object[] { new object[] { "NM001", "NM002" }, "p=1", "A", "ana" }, dataOut);
        }

        [Fact]
        public void GenerarRMT()
        {
            Assert.Equal(3, component.GenerarRMT(new object[] { "RMT", 2026, 12 }));
            server.WaitFor("GenerarRMT [RMT, 2026, 12]");
        }

        [Fact]
        public void AsignaEmpresaIsKeptInTheSession()
        {
            component.AsignaEmpresa(new object[] { "EMP01", "Bogota" });
            // AsignaEmpresa stores the array in the server's session and AS_GetProviderNames
            // reports it, so this passes only if both calls use the same session.
            Assert.Equal("Empresa [EMP01, Bogota]", component.AS_GetProviderNames());
        }

        [Fact]
        public void EjecutarSQL()
        {
            object dataOut;
            string error;
            Assert.Equal(2, component.EjecutarSQL(new object[] { "SELECT NOMBRE FROM EMPLEADOS WHERE ID = :ID", 4 }, out dataOut, out error));
            // The second element is null because this test's session never called AsignaEmpresa.
            Assert.Equal(new object[] { new object[] { "SELECT NOMBRE FROM EMPLEADOS WHERE ID = :ID", 4 }, null }, dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void AS_GetProviderNames()
        {
            // Null for the same reason: this is a fresh session with no company set.
            Assert.Equal("Empresa null", component.AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetRecords()
        {
            int recsOut;
            object parameters = new object[] { "CO", 5 };
            object ownerData = "own";
            object records = component.AS_GetRecords("dsp", -1, out recsOut, 4, "SELECT 1", ref parameters, ref ownerData);
            Assert.Equal(new object[] { "dsp", -1, 4, "SELECT 1", new object[] { "CO", 5 }, "own" }, records);
            // RecsOut is the length of Params at the server, so two elements give 2.
            Assert.Equal(2, recsOut);
        }

        [Fact]
        public void AS_ApplyUpdatesWithoutErrorsReturnsDBNull()
        {
            int errorCount;
            object ownerData = "own";
            // The server returns null, and the test expects the component to hand it on as
            // DBNull.Value. OwnerData is replaced by the array the server built.
            Assert.Same(DBNull.Value, component.AS_ApplyUpdates("dsp", new object[] { 1, "x" }, 10, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            Assert.Equal(new object[] { "dsp", new object[] { 1, "x" }, 10, "own" }, ownerData);
        }

        [Fact]
        public void AS_DataRequest()
        {
            Assert.Equal(new object[] { "dsp", new object[] { "a", 1 } }, component.AS_DataRequest("dsp", new object[] { "a", 1 }));
        }

        [Fact]
        public void AS_GetParams()
        {
            object ownerData = new object[] { "o", 1 };
            Assert.Equal(new object[] { "dsp", new object[] { "o", 1 } }, component.AS_GetParams("dsp", ref ownerData));
        }

        [Fact]
        public void AS_RowRequest()
        {
            object ownerData = "own";
            Assert.Equal(new object[] { "dsp", new object[] { "r", 2 }, 3, "own" },
                component.AS_RowRequest("dsp", new object[] { "r", 2 }, 3, ref ownerData));
        }

        [Fact]
        public void AS_Execute()
        {
            object parameters = new object[] { "p", 1 };
            object ownerData = "own";
            component.AS_Execute("dsp", "DELETE FROM T WHERE ID = :ID", ref parameters, ref ownerData);
            // The server replaces OwnerData with everything it received, including the earlier
            // "own".
            Assert.Equal(new object[] { "dsp", "DELETE FROM T WHERE ID = :ID", new object[] { "p", 1 }, "own" }, ownerData);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            component.Dispose();
            // The test expects the disposed channel's error to arrive wrapped in a COMException
            // whose message names ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => component.BuscarFechaServidor()).Message);
        }
    }
}
