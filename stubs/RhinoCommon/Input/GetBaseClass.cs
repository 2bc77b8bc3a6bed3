// Stand-in for the host SDK's command-line getters (Rhino.Input.Custom.GetBaseClass, GetString,
// GetPoint, CommandLineOption, OptionToggle, OptionColor) and Rhino.Input.GetResult. A prompt is
// written to standard output with its options; its answer is the next command-line token: an
// option's name picks it, Name=Value sets a list item / toggle / colour in one go, Escape cancels,
// an empty token (Enter) gives Nothing (or Cancel when nothing is not accepted), anything else is
// the prompt's own answer.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Input
{
    public enum GetResult
    {
        NoResult = 0,
        Cancel = 1,
        Nothing = 2,
        Option = 3,
        Number = 4,
        Color = 5,
        Point = 7,
        Object = 9,
        String = 10,
    }
}

namespace Rhino.Input.Custom
{
    public class OptionToggle
    {
        public OptionToggle(bool initialValue, string offValue, string onValue)
        {
            CurrentValue = initialValue;
            OffValue = offValue ?? "Off";
            OnValue = onValue ?? "On";
        }
        public bool CurrentValue { get; set; }
        internal string OffValue { get; }
        internal string OnValue { get; }
        internal string Text => CurrentValue ? OnValue : OffValue;
    }

    public class OptionColor
    {
        public OptionColor(Color initialValue) { CurrentValue = initialValue; }
        public Color CurrentValue { get; set; }
    }

    public class CommandLineOption
    {
        internal CommandLineOption(string englishName, int index, int listIndex, string value)
        {
            EnglishName = englishName; Index = index; CurrentListOptionIndex = listIndex; StringOptionValue = value;
        }
        internal string EnglishName { get; }
        public int Index { get; }
        public int CurrentListOptionIndex { get; }
        public string StringOptionValue { get; }
    }

    public abstract class GetBaseClass : IDisposable
    {
        private enum Kind { Plain, List, Toggle, Color }

        private sealed class Opt
        {
            public Kind Kind;
            public string Name;
            public int Index;
            public List<string> Items;
            public int Current;
            public OptionToggle Toggle;
            public OptionColor Color;

            public string Display()
            {
                switch (Kind)
                {
                    case Kind.List: return $"{Name}={(Current >= 0 && Current < Items.Count ? Items[Current] : "")}";
                    case Kind.Toggle: return $"{Name}={Toggle.Text}";
                    case Kind.Color: var c = Color.CurrentValue; return $"{Name}={c.R},{c.G},{c.B}";
                    default: return Name;
                }
            }
        }

        private readonly List<Opt> options = new List<Opt>();
        private string prompt = string.Empty;
        private bool acceptNothing;
        private CommandLineOption lastOption;
        private int lastOptionIndex = -1;
        private Result commandResult = Result.Success;
        private string stringResult;
        private Point3d point;
        internal readonly List<ObjRef> PickedObjects = new List<ObjRef>();

        public void SetCommandPrompt(string prompt) { this.prompt = prompt ?? string.Empty; }
        public void AcceptNothing(bool enable) { acceptNothing = enable; }
        internal bool AcceptsNothing => acceptNothing;

        public void ClearCommandOptions() { options.Clear(); }

        public int AddOption(string englishOption) => Add(new Opt { Kind = Kind.Plain, Name = englishOption });

        public int AddOptionList(string englishOptionName, IEnumerable<string> listValues, int listCurrentIndex) =>
            Add(new Opt { Kind = Kind.List, Name = englishOptionName, Items = (listValues ?? Enumerable.Empty<string>()).ToList(), Current = listCurrentIndex });

        public int AddOptionToggle(string englishName, ref OptionToggle toggleValue) =>
            toggleValue == null ? -1 : Add(new Opt { Kind = Kind.Toggle, Name = englishName, Toggle = toggleValue });

        public int AddOptionColor(string englishName, ref OptionColor colorValue) =>
            colorValue == null ? -1 : Add(new Opt { Kind = Kind.Color, Name = englishName, Color = colorValue });

        private int Add(Opt o)
        {
            // An option with no name gives -1 here, whereas RhinoCommon returns 0 for an option it
            // cannot add; in both, the indexes of added options start at 1.
            if (string.IsNullOrEmpty(o.Name)) return -1;
            o.Index = options.Count + 1;
            options.Add(o);
            return o.Index;
        }

        public CommandLineOption Option() => lastOption;
        public int OptionIndex() => lastOptionIndex;
        public string StringResult() => stringResult;
        public Result CommandResult() => commandResult;
        public Point3d Point() => point;
        /// <summary>
        /// This is always the active document's active view, or null when there is none;
        /// RhinoCommon's View() gives the view the user clicked in.
        /// </summary>
        public Rhino.Display.RhinoView View() => RhinoDoc.ActiveDoc?.Views.ActiveView;
        public ObjRef[] Objects() => PickedObjects.ToArray();
        public ObjRef Object(int index) => index >= 0 && index < PickedObjects.Count ? PickedObjects[index] : null;
        public int ObjectCount => PickedObjects.Count;

        internal void SetStringResult(string s) => stringResult = s;
        internal void SetPoint(Point3d p) => point = p;

        /// <summary>
        /// This frees nothing, whereas RhinoCommon's getter releases its native object on Dispose.
        /// </summary>
        public void Dispose() { }

        /// <summary>The prompt loop shared by the getters. answer interprets a token that is not an
        /// option (null: not accepted, the prompt repeats); onEnter decides what Enter gives.</summary>
        internal GetResult Prompt(Func<string, GetResult?> answer, Func<GetResult?> onEnter = null)
        {
            while (true)
            {
                GetResult r = PromptOnce(answer, onEnter, out bool repeat);
                if (!repeat)
                {
                    commandResult = r == GetResult.Cancel ? Result.Cancel : r == GetResult.Nothing ? Result.Nothing : Result.Success;
                    return r;
                }
            }
        }

        private GetResult PromptOnce(Func<string, GetResult?> answer, Func<GetResult?> onEnter, out bool repeat)
        {
            repeat = false;
            string text = options.Count == 0 ? prompt : $"{prompt} ( {string.Join(" ", options.Select(o => o.Display()))} )";
            Rhino.Runtime.CommandLine.WritePrompt(text);
            string token = Rhino.Runtime.HostEngine.NextPromptToken();
            if (token == null) return GetResult.Cancel;
            if (token.Length == 0)
            {
                stringResult = string.Empty; // Enter leaves an empty string result
                GetResult? e = onEnter?.Invoke();
                return e ?? (acceptNothing ? GetResult.Nothing : GetResult.Cancel);
            }
            if (token.Equals("Escape", StringComparison.OrdinalIgnoreCase))
            {
                RhinoApp.RaiseEscapeKeyPressed();
                return GetResult.Cancel;
            }

            int eq = token.IndexOf('=');
            if (eq > 0)
            {
                Opt o = Find(token.Substring(0, eq));
                if (o != null)
                {
                    if (SetValue(o, token.Substring(eq + 1))) return PickedOption(o);
                    RhinoApp.WriteLine($"Invalid value for {o.Name}: {token.Substring(eq + 1)}");
                    repeat = true;
                    return GetResult.NoResult;
                }
            }
            Opt picked = Find(token);
            if (picked != null)
            {
                return Pick(picked) ? PickedOption(picked) : GetResult.Cancel;
            }

            GetResult? result = answer(token);
            if (result == null) { repeat = true; return GetResult.NoResult; }
            return result.Value;
        }

        private Opt Find(string name) => options.FirstOrDefault(o => string.Equals(o.Name, name, StringComparison.OrdinalIgnoreCase));

        private GetResult PickedOption(Opt o)
        {
            string value;
            switch (o.Kind)
            {
                case Kind.List: value = o.Current >= 0 && o.Current < o.Items.Count ? o.Items[o.Current] : null; break;
                case Kind.Toggle: value = o.Toggle.Text; break;
                case Kind.Color: var c = o.Color.CurrentValue; value = $"{c.R},{c.G},{c.B}"; break;
                default: value = o.Name; break;
            }
            lastOption = new CommandLineOption(o.Name, o.Index, o.Kind == Kind.List ? o.Current : -1, value);
            lastOptionIndex = o.Index;
            return GetResult.Option;
        }

        private static bool SetValue(Opt o, string value)
        {
            switch (o.Kind)
            {
                case Kind.List:
                    int i = o.Items.FindIndex(s => string.Equals(s, value, StringComparison.OrdinalIgnoreCase));
                    if (i < 0) return false;
                    o.Current = i;
                    return true;
                case Kind.Toggle:
                    if (string.Equals(value, o.Toggle.OnValue, StringComparison.OrdinalIgnoreCase)) { o.Toggle.CurrentValue = true; return true; }
                    if (string.Equals(value, o.Toggle.OffValue, StringComparison.OrdinalIgnoreCase)) { o.Toggle.CurrentValue = false; return true; }
                    return false;
                case Kind.Color:
                    if (!TryParseColor(value, out Color c)) return false;
                    o.Color.CurrentValue = c;
                    return true;
                default:
                    return true;
            }
        }

        /// <summary>An option picked by name alone: a toggle flips, a list reads its item, a colour
        /// reads R,G,B. False when the input ended.</summary>
        private static bool Pick(Opt o)
        {
            switch (o.Kind)
            {
                case Kind.Toggle:
                    o.Toggle.CurrentValue = !o.Toggle.CurrentValue;
                    return true;
                case Kind.List:
                    while (true)
                    {
                        Rhino.Runtime.CommandLine.WritePrompt($"{o.Name} <{(o.Current >= 0 && o.Current < o.Items.Count ? o.Items[o.Current] : "")}> ( {string.Join(" ", o.Items)} )");
                        string t = Rhino.Runtime.HostEngine.NextPromptToken();
                        if (t == null) return false;
                        if (t.Length == 0 || t.Equals("Escape", StringComparison.OrdinalIgnoreCase)) return true;
                        if (SetValue(o, t)) return true;
                        RhinoApp.WriteLine($"Unknown {o.Name}: {t}");
                    }
                case Kind.Color:
                    Color colour = o.Color.CurrentValue;
                    if (!ReadColor(ref colour, out bool ended) && ended) return false;
                    o.Color.CurrentValue = colour;
                    return true;
                default:
                    return true;
            }
        }

        /// <summary>Reads "R,G,B" (or "R,G,B,A") from the command line, as the host's colour dialog
        /// does here. False when cancelled (Enter, Escape) or at the end of input.</summary>
        internal static bool ReadColor(ref Color colour, out bool inputEnded)
        {
            inputEnded = false;
            while (true)
            {
                Rhino.Runtime.CommandLine.WritePrompt($"Colour <{colour.R},{colour.G},{colour.B}> (R,G,B)");
                string t = Rhino.Runtime.HostEngine.NextPromptToken();
                if (t == null) { inputEnded = true; return false; }
                if (t.Length == 0 || t.Equals("Escape", StringComparison.OrdinalIgnoreCase)) return false;
                if (TryParseColor(t, out Color c)) { colour = c; return true; }
                RhinoApp.WriteLine($"Invalid colour: {t}");
            }
        }

        internal static bool TryParseColor(string text, out Color colour)
        {
            colour = Color.Empty;
            var parts = (text ?? string.Empty).Split(',');
            if (parts.Length != 3 && parts.Length != 4) return false;
            var v = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                if (!int.TryParse(parts[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out v[i]) || v[i] < 0 || v[i] > 255) return false;
            colour = parts.Length == 4 ? Color.FromArgb(v[3], v[0], v[1], v[2]) : Color.FromArgb(v[0], v[1], v[2]);
            return true;
        }
    }

    public class GetString : GetBaseClass
    {
        public GetString() { }

        public Rhino.Input.GetResult Get() => Prompt(t => { SetStringResult(t); return Rhino.Input.GetResult.String; });
    }

    public class GetPoint : GetBaseClass
    {
        public GetPoint() { }

        /// <summary>
        /// The argument is ignored and nothing is constrained; RhinoCommon's version makes later
        /// picked points lie on the construction plane.
        /// </summary>
        public bool ConstrainToConstructionPlane(bool throughBasePoint) => true;

        public Rhino.Input.GetResult Get() => Prompt(t =>
        {
            if (Point3d.TryParse(t, out Point3d p)) { SetPoint(p); return Rhino.Input.GetResult.Point; }
            RhinoApp.WriteLine($"Invalid point: {t} (expected x,y,z)");
            return null;
        });
    }
}
