// Stand-in for the host SDK's dialogs (Rhino.UI.Dialogs, SaveFileDialog, OpenFileDialog): nothing
// is shown; the colour dialog reads "R,G,B" and the file dialogs read a file name from the command
// line. Enter or Escape cancels.
using System;
using System.Drawing;
using System.IO;
using Rhino.Display;
using Rhino.Input.Custom;

namespace Rhino.UI
{
    public static class Dialogs
    {
        public static bool ShowColorDialog(ref Color color)
        {
            Color c = color;
            if (!GetBaseClass.ReadColor(ref c, out _)) return false;
            color = c;
            return true;
        }

        public static bool ShowColorDialog(ref Color4f color, bool allowAlpha)
        {
            Color c = color.AsSystemColor();
            if (!GetBaseClass.ReadColor(ref c, out _)) return false;
            if (!allowAlpha) c = Color.FromArgb(255, c);
            color = new Color4f(c);
            return true;
        }

        /// <summary>Reads a file name at a prompt; adds the default extension when it has none.</summary>
        internal static string ReadFileName(string title, string defaultExt)
        {
            Rhino.Runtime.CommandLine.WritePrompt(string.IsNullOrEmpty(title) ? "File name" : $"{title} (file name)");
            string t = Rhino.Runtime.HostEngine.NextPromptToken();
            if (string.IsNullOrEmpty(t) || t.Equals("Escape", StringComparison.OrdinalIgnoreCase)) return null;
            if (!string.IsNullOrEmpty(defaultExt) && string.IsNullOrEmpty(Path.GetExtension(t)))
                t += defaultExt.StartsWith(".") ? defaultExt : "." + defaultExt;
            return t;
        }
    }

    public class SaveFileDialog
    {
        public SaveFileDialog() { }
        public string DefaultExt { get; set; }
        public string FileName { get; set; }
        public string Filter { get; set; }
        public string Title { get; set; }

        public bool ShowSaveDialog()
        {
            string name = Dialogs.ReadFileName(Title ?? "Save", DefaultExt);
            if (name == null) return false;
            FileName = name;
            return true;
        }
    }

    public class OpenFileDialog
    {
        public OpenFileDialog() { }
        public string DefaultExt { get; set; }
        public string FileName { get; set; }
        public string Filter { get; set; }
        public string Title { get; set; }
        public bool MultiSelect { get; set; }

        /// <summary>
        /// MultiSelect and Filter are ignored and one name is read at the prompt, whereas the
        /// host's open dialog lets the user browse for files matching Filter.
        /// </summary>
        public bool ShowOpenDialog()
        {
            string name = Dialogs.ReadFileName(Title ?? "Open", DefaultExt);
            if (name == null) return false;
            FileName = name;
            return true;
        }
    }
}
