/*
 * Runs a short licence session against a server named on the command line and prints what each
 * client call returns. Run checks for a host and a numeric port, then creates one client inside a
 * using block so it is disposed after the last call. Each call goes through Report, which prints
 * either the call's result or the licence exception it throws. Run returns 0 once the calls are
 * made, even if every call failed, and 1 only for bad arguments.
 */
using System;
using LSClientAPI;

namespace Example
{
    /// <summary>
    /// Calls the licence-server client as the product would: Example licence host port.
    /// </summary>
    public static class LicenceExample
    {
        public static int Run(string[] args)
        {
            int port;
            // The length check runs first and short-circuits, so args[1] is never read when fewer
            // than two arguments are given. The port is only parsed; a value outside the valid
            // port range is not rejected here.
            if (args.Length < 2 || !int.TryParse(args[1], out port))
            {
                Console.WriteLine("usage: Example licence <host> <port>");
                return 1;
            }

            // The using block disposes the client when the calls end, including when an exception
            // other than a licence exception escapes Report.
            using (LSClientAPI.LSClientAPI client = new LSClientAPI.LSClientAPI(args[0], port, "",
                APP_TYPE.QAWP, APP_VERSION.QAWP, null, 0))
            {
                Console.WriteLine("client created for " + args[0] + ":" + port);
                Report("ProductStartup", () => client.ProductStartup(""));
                // Calls that return nothing are wrapped to return "ok", so Report still has a
                // value to print when they succeed.
                Report("ProductUpdate", () => { client.ProductUpdate(""); return "ok"; });
                Report("AuthenticateUser", () => client.AuthenticateUser("user", "password"));
                Report("AuthenticateSSO", () => client.AuthenticateSSO(new byte[16]));
                Report("IsVersionCompatible", () => client.IsVersionCompatible((int)APP_VERSION.QAWP));
                Report("getLSVersionString", () => client.getLSVersionString());
                Report("ProductShutdown", () => { client.ProductShutdown(); return "ok"; });
            }
            Console.WriteLine("client disposed");
            return 0;
        }

        /// <summary>
        /// Only LSClientAPIException and its subclasses are caught; any other exception leaves Run
        /// through the using block.
        /// </summary>
        private static void Report(string call, Func<object> action)
        {
            try
            {
                // String concatenation prints a bool result as True or False and a null result as
                // nothing after the arrow.
                Console.WriteLine(call + " -> " + action());
            }
            catch (LSClientAPIException e)
            {
                Console.WriteLine(call + " -> " + e.GetType().Name + " (code " + e.ErrorCode + "): " + e.Message);
            }
        }
    }
}
