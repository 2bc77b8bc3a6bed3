using System;
using System.IO;
using Rhino.Runtime;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxlaRia.Tests
{
    /// <summary>
    /// Loads the plug-in once through the host stand-in's loader, as the host does at start-up, and
    /// runs command lines on it the way a user types them, returning what the command line printed.
    /// </summary>
    internal static class Host
    {
        static Host()
        {
            HostEngine.LoadPlugIn(typeof(IxlaRiaPlugin).Assembly);
        }

        /// <summary>Closes the active document and starts a new one, as the host's New does.</summary>
        internal static Rhino.RhinoDoc NewDocument()
        {
            return HostEngine.NewDocument();
        }

        internal static string Run(params string[] lines)
        {
            return Printed(() =>
            {
                HostEngine.SetInput(new StringReader(string.Empty));
                foreach (string line in lines)
                {
                    HostEngine.RunLine(line);
                }
            });
        }

        /// <summary>What the action printed.</summary>
        internal static string Printed(Action action)
        {
            var output = new StringWriter();
            TextWriter old = Console.Out;
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(old);
            }
            return output.ToString();
        }

        internal static int Count(string text, string part)
        {
            int count = 0;
            for (int i = text.IndexOf(part, StringComparison.Ordinal); i >= 0; i = text.IndexOf(part, i + part.Length, StringComparison.Ordinal))
            {
                count++;
            }
            return count;
        }
    }
}
