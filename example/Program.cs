// Does the desktop client's part: creates the component, logs in and makes a few ordinary calls.
// Usage: mono Example.exe HOST PORT USER PASSWORD
using KNmECoPRBD;
using System;

namespace Example
{
    class Program
    {
        /// <summary>
        /// Renders a value for the console: object arrays recursively as "[a, b]", null as "null",
        /// anything else by ToString, so {"CO", {1, 2}} prints "[CO, [1, 2]]".
        /// </summary>
        static string Show(object value)
        {
            object[] array = value as object[];
            return array != null ? "[" + string.Join(", ", Array.ConvertAll(array, Show)) + "]" : value == null ? "null" : value.ToString();
        }

        /// <summary>
        /// args must hold host, port, user and password in that order; fewer than four throws
        /// IndexOutOfRangeException.
        /// </summary>
        static void Main(string[] args)
        {
            KNmECoPR component = new KNmECoPR();
            // The address is set before the first call, as every test also does.
            component.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            int result = component.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + result + " " + Show(dataOut) + " '" + error + "'");
            // The other calls are made only when ProgramLogin returned 0; the refused case in the
            // tests returns 1 with the reason in error.
            if (result == 0)
            {
                Console.WriteLine("BuscarFechaServidor: " + component.BuscarFechaServidor());
                int recsOut;
                // A single string rather than an array: ConversionTests expects a non-array Params
                // to reach the server as a one-element array and to come back to the caller as "".
                object parameters = "CO";
                object ownerData = null;
                object records = component.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, "SELECT * FROM EMPLEADOS WHERE PAIS = :PAIS", ref parameters, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + Show(records) + " RecsOut " + recsOut);
                result = component.EjecutarSQL(new object[] { "SELECT COUNT(*) FROM EMPLEADOS" }, out dataOut, out error);
                Console.WriteLine("EjecutarSQL: " + result + " " + Show(dataOut) + " '" + error + "'");
            }
            // CallTests expects any call made after Dispose to throw a COMException.
            component.Dispose();
        }
    }
}
