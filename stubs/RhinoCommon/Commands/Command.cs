// Stand-in for the host SDK's command base class (Rhino.Commands.Command) and its companion types
// (CommandStyleAttribute, Style, Result, RunMode, CustomUndoEventArgs, UndoRedoEventArgs).
// The host engine (Rhino.Runtime.HostEngine) creates one instance of each Command subclass of a
// plug-in, registers it by EnglishName and calls RunCommand when its name is typed.
using System;
using System.Runtime.InteropServices;

namespace Rhino.Commands
{
    public enum Result
    {
        Success = 0,
        Cancel = 1,
        Nothing = 2,
        Failure = 3,
        UnknownCommand = 4,
    }

    public enum RunMode
    {
        Interactive = 0,
        Scripted = 1,
    }

    [Flags]
    public enum Style
    {
        None = 0,
        Hidden = 1,
        ScriptRunner = 2,
        Transparent = 4,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CommandStyleAttribute : Attribute
    {
        public CommandStyleAttribute(Style styles) { Styles = styles; }
        public Style Styles { get; }
    }

    public abstract class Command
    {
        protected Command()
        {
            // The engine sets the plug-in being loaded before it constructs the plug-in's commands.
            PlugIn = Rhino.Runtime.HostEngine.PlugInBeingLoaded;
            Type t = GetType();
            var guid = (GuidAttribute)Attribute.GetCustomAttribute(t, typeof(GuidAttribute));
            Id = guid != null ? new Guid(guid.Value) : t.GUID;
            if (Id == Guid.Empty)
            {
                using (var md5 = System.Security.Cryptography.MD5.Create())
                    Id = new Guid(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(t.FullName ?? t.Name)));
            }
        }

        public Rhino.PlugIns.PlugIn PlugIn { get; }
        public Guid Id { get; }
        public abstract string EnglishName { get; }
        public virtual string LocalName => EnglishName;

        protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);

        internal Result Run(RhinoDoc doc, RunMode mode) => RunCommand(doc, mode);

        /// <summary>Raised when the host begins and ends recording a command's undo step.</summary>
        public static event EventHandler<UndoRedoEventArgs> UndoRedo;

        internal static void RaiseUndoRedo(Guid commandId, bool begin)
        {
            UndoRedo?.Invoke(null, new UndoRedoEventArgs(commandId, begin));
        }
    }

    public class CustomUndoEventArgs : EventArgs
    {
        internal CustomUndoEventArgs(RhinoDoc doc, string description, bool isRedo)
        {
            Document = doc;
            ActionDescription = description;
            CreatedByRedo = isRedo;
        }
        public RhinoDoc Document { get; }
        internal string ActionDescription { get; }
        internal bool CreatedByRedo { get; }
    }

    public class UndoRedoEventArgs : EventArgs
    {
        internal UndoRedoEventArgs(Guid commandId, bool isBeginRecording)
        {
            CommandId = commandId;
            IsBeginRecording = isBeginRecording;
        }
        public Guid CommandId { get; }
        public bool IsBeginRecording { get; }
    }
}
