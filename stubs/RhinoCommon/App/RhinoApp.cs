// Stand-in for the host SDK's application object (Rhino.RhinoApp): the command-line output,
// scripted commands (RunScript) and the application events. The work is done by
// Rhino.Runtime.HostEngine.
using System;

namespace Rhino
{
    public static class RhinoApp
    {
        /// <summary>Raised by the host after each top-level command, when it is idle.</summary>
        public static event EventHandler Idle;

        /// <summary>Raised when Escape is given at a prompt.</summary>
        public static event EventHandler EscapeKeyPressed;

        public static void WriteLine(string message) => Console.Out.WriteLine(message);

        /// <summary>Runs the script's tokens as command lines; works at top level and from inside a
        /// running command.</summary>
        public static bool RunScript(string script, bool echo) => Runtime.HostEngine.RunScript(script, echo);

        public static void SetFocusToMainWindow() { }

        internal static void RaiseIdle() => Idle?.Invoke(null, EventArgs.Empty);
        internal static void RaiseEscapeKeyPressed() => EscapeKeyPressed?.Invoke(null, EventArgs.Empty);
    }
}
