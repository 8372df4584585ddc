/*
 * Logs in to the application server named on the command line (args[0] as host:port, args[1] the
 * service, then user and password), prints the outcome, then prints the server's date and closes
 * the channel.
 */
using System;
using KNmPrtgeBD;

namespace Example
{
    /// <summary>
    /// Does the COM host's part: Example.exe server:port service user password
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            KNmPrtge appServer = new KNmPrtge();
            appServer.Set_Appserver(args[0], args[1]);

            object dataOut;
            string error;
            int result = appServer.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: {0}, data: {1}, error: {2}", result,
                dataOut is object[] ? string.Join(", ", (object[])dataOut) : dataOut, error);
            // Only a refusal (1) ends the run early.
            if (result == 1) return 1;

            Console.WriteLine("BuscarFechaServidor: {0}", appServer.BuscarFechaServidor());
            appServer.Dispose();
            return 0;
        }
    }
}
