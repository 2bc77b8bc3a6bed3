// The host program's engine (stand-in; its namespace Rhino.Runtime is one the plug-in imports):
// loads a plug-in as the host does, keeps the command registry and the document, and runs the
// command line: tokens from typed lines, scripts (RhinoApp.RunScript) and prompts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Rhino.Commands;
using Rhino.PlugIns;

namespace Rhino.Runtime
{
    public static class HostEngine
    {
        private sealed class Frame
        {
            public readonly Queue<string> Tokens = new Queue<string>();
        }

        internal sealed class HostCommand
        {
            public string Name;
            public Guid Id;
            public bool RecordsUndo = true;
            public Func<RhinoDoc, Result> Run;
        }

        private static readonly Dictionary<string, Command> commands = new Dictionary<string, Command>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, HostCommand> hostCommands = new Dictionary<string, HostCommand>(StringComparer.OrdinalIgnoreCase);
        private static readonly Stack<Frame> frames = new Stack<Frame>();
        private static readonly List<PlugIn> plugIns = new List<PlugIn>();
        private static TextReader input;
        private static int commandDepth;
        private static bool exitRequested;

        static HostEngine()
        {
            HostCommands.Register(hostCommands);
        }

        /// <summary>The plug-in whose commands are being constructed (read by the Command base ctor).</summary>
        public static PlugIn PlugInBeingLoaded { get; private set; }

        /// <summary>Plug-ins loaded so far.</summary>
        public static IReadOnlyList<PlugIn> PlugIns => plugIns;

        /// <summary>English names of the registered plug-in commands.</summary>
        public static IEnumerable<string> CommandNames => commands.Keys;

        /// <summary>The result of the last command that ran.</summary>
        public static Result LastCommandResult { get; private set; } = Result.Nothing;

        /// <summary>True once the Exit command ran.</summary>
        public static bool ExitRequested => exitRequested;

        /// <summary>Where prompts read their answers when the pending tokens are used up
        /// (null: a prompt with nothing left to read gets Cancel).</summary>
        public static void SetInput(TextReader reader) { input = reader; }

        // ---- plug-in loading ----------------------------------------------------------------

        /// <summary>Loads a plug-in as the host does: creates its PlugIn subclass, calls OnLoad
        /// (throws InvalidOperationException with the plug-in's message if it refuses to load),
        /// creates and registers every Command subclass, then makes a new document.</summary>
        public static PlugIn LoadPlugIn(Assembly assembly)
        {
            if (assembly == null) throw new ArgumentNullException(nameof(assembly));
            Rhino.UI.EtoPlatform.HostEtoPlatform.Register(); // the host supplies Eto's platform before plug-ins load
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }

            Type plugInType = types.FirstOrDefault(t => Is<PlugIn>(t));
            if (plugInType == null)
                throw new InvalidOperationException($"No plug-in class in {assembly.GetName().Name}.");

            var plugIn = (PlugIn)Activator.CreateInstance(plugInType, true);
            string message = string.Empty;
            LoadReturnCode code = plugIn.CallOnLoad(ref message);
            if (code != LoadReturnCode.Success)
                throw new InvalidOperationException($"Unable to load {assembly.GetName().Name}: {message}");

            PlugInBeingLoaded = plugIn;
            try
            {
                foreach (Type t in types.Where(t => Is<Command>(t) && t.GetConstructor(Type.EmptyTypes) != null))
                {
                    Command cmd;
                    try { cmd = (Command)Activator.CreateInstance(t); }
                    catch (Exception ex)
                    {
                        var cause = (ex as TargetInvocationException)?.InnerException ?? ex;
                        Console.Out.WriteLine($"Unable to create command {t.Name}: {cause.GetType().Name}: {cause.Message}");
                        continue;
                    }
                    string name = cmd.EnglishName;
                    if (string.IsNullOrEmpty(name) || commands.ContainsKey(name) || hostCommands.ContainsKey(name)) continue;
                    commands[name] = cmd;
                }
            }
            finally { PlugInBeingLoaded = null; }

            plugIns.Add(plugIn);
            if (RhinoDoc.ActiveDoc == null) NewDocument();
            return plugIn;
        }

        /// <summary>True for a concrete subclass of T. A type that cannot be loaded here (it names
        /// WPF types, which this runtime lacks) is skipped.</summary>
        private static bool Is<T>(Type t)
        {
            try { return !t.IsAbstract && typeof(T).IsAssignableFrom(t); }
            catch (TypeLoadException) { return false; }
            catch (FileNotFoundException) { return false; }
            catch (FileLoadException) { return false; }
        }

        /// <summary>Closes the active document (raising CloseDocument) and makes a new one,
        /// raising RhinoDoc.NewDocument.</summary>
        public static RhinoDoc NewDocument()
        {
            CloseDocument();
            var doc = new RhinoDoc { IsCreating = true };
            RhinoDoc.ActiveDoc = doc;
            try { RhinoDoc.RaiseNewDocument(doc); }
            finally { doc.IsCreating = false; doc.IsAvailable = true; }
            return doc;
        }

        internal static void CloseDocument()
        {
            var old = RhinoDoc.ActiveDoc;
            if (old == null) return;
            old.IsClosing = true;
            try { RhinoDoc.RaiseCloseDocument(old); }
            finally { old.IsClosing = false; old.IsAvailable = false; RhinoDoc.ActiveDoc = null; }
        }

        internal static IEnumerable<PlugIn> LoadedPlugIns => plugIns;

        // ---- the command line ---------------------------------------------------------------

        /// <summary>Reads lines from reader until its end or the Exit command, running each as a
        /// typed command line.</summary>
        public static void Run(TextReader reader)
        {
            input = reader;
            exitRequested = false;
            while (!exitRequested)
            {
                CommandLine.WritePrompt("Command");
                string line = reader.ReadLine();
                if (line == null) { CommandLine.EndPromptLine(); break; }
                if (!CommandLine.IsInteractive(reader)) CommandLine.EchoInput(line);
                RunLine(line);
            }
        }

        /// <summary>Runs one typed command line at top level: each token runs the command of that
        /// name; the command's prompts take the following tokens.</summary>
        public static void RunLine(string line) => RunTokens(CommandLine.Tokenize(line), RunMode.Interactive, echo: false);

        internal static bool RunScript(string script, bool echo)
        {
            if (script == null) return false;
            RunTokens(CommandLine.Tokenize(script), RunMode.Scripted, echo);
            return true;
        }

        private static void RunTokens(IEnumerable<string> tokens, RunMode mode, bool echo)
        {
            if (frames.Count == 0) exitRequested = false; // a new top-level line after Exit runs again
            var frame = new Frame();
            foreach (var t in tokens) frame.Tokens.Enqueue(t);
            frames.Push(frame);
            try
            {
                while (frame.Tokens.Count > 0 && !exitRequested)
                {
                    string token = frame.Tokens.Dequeue();
                    if (token.Length == 0) continue; // Enter at the command prompt does nothing here
                    if (echo) Console.Out.WriteLine("Command: " + token);
                    RunCommand(token, mode);
                }
            }
            finally { frames.Pop(); }
        }

        /// <summary>Runs the command with that English name (a leading '_' or '-' is ignored).</summary>
        public static Result RunCommand(string name, RunMode mode = RunMode.Interactive)
        {
            string key = (name ?? string.Empty).TrimStart('_', '-');
            var doc = RhinoDoc.ActiveDoc;
            Command cmd = null;
            if (!hostCommands.TryGetValue(key, out HostCommand host) && !commands.TryGetValue(key, out cmd))
            {
                Console.Out.WriteLine($"Unknown command: {name}");
                LastCommandResult = Result.UnknownCommand;
                return LastCommandResult;
            }
            if (doc == null) doc = NewDocument();

            Guid id = host?.Id ?? cmd.Id;
            bool records = (host == null || host.RecordsUndo) && doc.BeginUndoRecord(host?.Name ?? cmd.EnglishName);
            commandDepth++;
            Result result;
            try
            {
                if (records) Command.RaiseUndoRedo(id, true);
                result = host != null ? host.Run(doc) : cmd.Run(doc, mode);
            }
            catch (Exception ex)
            {
                Console.Out.WriteLine($"Command {key} failed: {ex.GetType().Name}: {ex.Message}");
                Console.Error.WriteLine(ex);
                result = Result.Failure;
            }
            finally
            {
                commandDepth--;
                if (records)
                {
                    doc.EndUndoRecord();
                    try { Command.RaiseUndoRedo(id, false); } catch (Exception ex) { Console.Error.WriteLine(ex); }
                }
            }
            LastCommandResult = result;
            if (commandDepth == 0) RaiseIdle();
            return result;
        }

        /// <summary>Raises RhinoApp.Idle (the host does so after each top-level command).</summary>
        public static void RaiseIdle()
        {
            try { RhinoApp.RaiseIdle(); }
            catch (Exception ex)
            {
                Console.Out.WriteLine($"Idle handler failed: {ex.GetType().Name}: {ex.Message}");
                Console.Error.WriteLine(ex);
            }
        }

        internal static void RequestExit() => exitRequested = true;

        /// <summary>The next token for a prompt: pending tokens first, then a line from the input;
        /// null at the end of input.</summary>
        internal static string NextPromptToken()
        {
            Frame frame = frames.Count > 0 ? frames.Peek() : looseFrame;
            if (frame.Tokens.Count > 0)
            {
                string t = frame.Tokens.Dequeue();
                CommandLine.EchoInput(t);
                return t;
            }
            string line = input?.ReadLine();
            if (line == null) { CommandLine.EndPromptLine(); return null; }
            var tokens = CommandLine.Tokenize(line);
            string first = tokens[0];
            for (int i = 1; i < tokens.Count; i++) frame.Tokens.Enqueue(tokens[i]);
            if (!CommandLine.IsInteractive(input)) CommandLine.EchoInput(first);
            return first;
        }

        private static readonly Frame looseFrame = new Frame();
    }
}
