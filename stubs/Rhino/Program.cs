// The console program that plays the host program: loads the plug-in (assembly IxlaRia) into the
// host engine of the stand-in SDK, then runs the command line on the script file given as the first
// argument, or on standard input.
using System;
using System.IO;
using Rhino.Runtime;

namespace RhinoHost
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            try
            {
                HostEngine.LoadPlugIn(typeof(global::IxlaRia.IxlaRiaPlugin).Assembly);
            }
            catch (InvalidOperationException ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 1;
            }

            if (args.Length > 0)
            {
                if (!File.Exists(args[0]))
                {
                    Console.Error.WriteLine($"Script file not found: {args[0]}");
                    return 2;
                }
                using (var reader = File.OpenText(args[0]))
                {
                    HostEngine.Run(reader);
                }
            }
            else
            {
                HostEngine.Run(Console.In);
            }
            return 0;
        }
    }
}
