/*
 * Picks a library demo from the first command-line word and passes it the remaining arguments. An
 * unknown or missing word prints the usage line and returns 1.
 */
using System;

namespace Example
{
    /// <summary>
    /// Does the host's part for the libraries: Example licence|history|capture [arguments].
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string part = args.Length > 0 ? args[0] : "";
            // For example, with args ["history", "/data"], part is "history" and rest is
            // ["/data"]. With no arguments, rest is empty and the copy starts at index 0 with
            // length 0, so nothing is read.
            string[] rest = new string[Math.Max(0, args.Length - 1)];
            Array.Copy(args, Math.Min(1, args.Length), rest, 0, rest.Length);
            switch (part)
            {
                case "licence": return LicenceExample.Run(rest);
                case "history": return HistoryExample.Run(rest);
                case "capture": return CaptureExample.Run(rest);
                default:
                    Console.WriteLine("usage: Example licence <host> <port> | history <folder> | capture [module folder]");
                    return 1;
            }
        }
    }
}
