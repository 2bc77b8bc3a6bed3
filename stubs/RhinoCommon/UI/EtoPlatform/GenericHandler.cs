// Stands in for the Eto platform that the host program supplies to Eto.Forms: one generic handler
// (a RealProxy) for any Eto handler interface. It keeps the values set on it (property setters and
// getters by name) and answers defaults; it draws nothing. File dialogs read the file name from the
// command line; a modal dialog prints its title and its buttons' texts, clicks the button whose text
// is typed (Button.PerformClick), or closes on Escape (or at the end of input); either close raises the
// window's Closed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Eto.Forms;

namespace Rhino.UI.EtoPlatform
{
    internal sealed class GenericHandler : RealProxy, IRemotingTypeInfo
    {
        private readonly Type handlerType;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private bool closed;

        private GenericHandler(Type handlerType) : base(handlerType) { this.handlerType = handlerType; }

        internal static object Create(Type handlerType) => new GenericHandler(handlerType).GetTransparentProxy();

        public string TypeName { get => handlerType.FullName; set { } }

        public bool CanCastTo(Type fromType, object o) => fromType.IsAssignableFrom(handlerType);

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var method = (MethodInfo)call.MethodBase;
            object result;
            if (method.DeclaringType == typeof(object))
                result = method.Name == "GetType" ? handlerType : method.Name == "ToString" ? handlerType.Name
                    : method.Name == "GetHashCode" ? (object)GetHashCode() : (object)ReferenceEquals(this, RemotingServices.GetRealProxy(call.Args[0]));
            else
                result = Answer(method, call.Args);
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }

        private object Answer(MethodInfo method, object[] args)
        {
            string name = method.Name;
            if (name.StartsWith("set_") && args.Length == 1) { values[name.Substring(4)] = args[0]; return null; }
            // A getter returns only the last value set through this handler, and a property never
            // set gives its type's default (Enabled and Visible excepted), whereas a real Eto
            // platform handler reports the native control's own state.
            if (name.StartsWith("get_") && args.Length == 0 && values.TryGetValue(name.Substring(4), out object v)) return v;
            if (name == "ShowDialog" && typeof(FileDialog.IHandler).IsAssignableFrom(handlerType)) return ShowFileDialog();
            if (name == "ShowModal" && typeof(Dialog.IHandler).IsAssignableFrom(handlerType)) { ShowModal(); return null; }
            if (name == "Close") closed = true;
            if (name == "get_Enabled" || name == "get_Visible") return true; // controls start enabled and visible
            return DefaultOf(method.ReturnType);
        }

        private static object DefaultOf(Type t) => t.IsValueType && t != typeof(void) ? Activator.CreateInstance(t) : null;

        private T Value<T>(string name) => values.TryGetValue(name, out object v) && v is T t ? t : default(T);

        private DialogResult ShowFileDialog()
        {
            string ext = null;
            if (typeof(Eto.Forms.SaveFileDialog.IHandler).IsAssignableFrom(handlerType))
            {
                var filter = Value<FileDialog>("Widget")?.CurrentFilter ?? Value<FileDialog>("Widget")?.Filters.FirstOrDefault();
                ext = filter?.Extensions?.FirstOrDefault(e => e != ".*" && e != "*");
            }
            string file = Dialogs.ReadFileName(Value<string>("Title"), ext);
            if (file == null) return DialogResult.Cancel;
            values["FileName"] = file;
            return DialogResult.Ok;
        }

        private void ShowModal()
        {
            closed = false;
            var dialog = Value<Dialog>("Widget");
            Console.Out.WriteLine(Value<string>("Title") ?? string.Empty);
            while (!closed)
            {
                var buttons = Buttons(dialog).ToList();
                Rhino.Runtime.CommandLine.WritePrompt($"Button ( {string.Join(" ", buttons.Select(b => Quote(Text(b))))} )");
                string token = Rhino.Runtime.HostEngine.NextPromptToken();
                // Escape ends the loop without clicking the dialog's AbortButton, which Eto's
                // desktop platforms click on Escape, so no abort handler runs here.
                if (token == null || token.Equals("Escape", StringComparison.OrdinalIgnoreCase)) { closed = true; break; }
                var button = buttons.FirstOrDefault(b => Text(b).Equals(token, StringComparison.OrdinalIgnoreCase));
                if (button == null) Console.Out.WriteLine($"No button '{token}'.");
                else button.PerformClick();
            }
            if (dialog != null) ((Window.ICallback)((Eto.ICallbackSource)dialog).Callback).OnClosed(dialog, EventArgs.Empty);
        }

        private static string Text(Button b) => (b.Text ?? string.Empty).Replace("&", string.Empty);

        private static string Quote(string s) => s.Contains(" ") ? "\"" + s + "\"" : s;

        /// <summary>The dialog's buttons: those in its content and its positive/negative buttons.</summary>
        private static IEnumerable<Button> Buttons(Dialog dialog)
        {
            if (dialog == null) return Enumerable.Empty<Button>();
            return Walk(dialog.Content).Concat(dialog.PositiveButtons).Concat(dialog.NegativeButtons).OfType<Button>().Distinct();
        }

        private static IEnumerable<Control> Walk(Control control)
        {
            if (control == null) yield break;
            yield return control;
            IEnumerable<Control> children = control is StackLayout stack ? stack.Items.Select(i => i.Control)
                : control is TableLayout table ? table.Rows.SelectMany(r => r.Cells).Select(c => c.Control)
                : control is Container container ? container.Controls : null;
            if (children == null) yield break;
            foreach (var c in children)
                foreach (var d in Walk(c)) yield return d;
        }
    }
}
