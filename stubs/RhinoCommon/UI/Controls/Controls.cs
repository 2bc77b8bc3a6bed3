// Stand-in for the host SDK's Eto controls (Rhino.UI.Controls.Divider,
// NumericUpDownWithUnitParsing): plain Eto.Forms controls with the members the plug-in sets.
using System;

namespace Rhino.UI.Controls
{
    public class Divider : Eto.Forms.Drawable
    {
        public Divider() { }
        public Eto.Drawing.Color Color { get; set; }
    }

    /// <summary>A text box holding a number: Value follows the text when it parses, and setting
    /// Value writes the text; ValueChanged is raised when Value changes.</summary>
    public class NumericUpDownWithUnitParsing : Eto.Forms.TextBox
    {
        private double value;
        private bool settingText;

        public NumericUpDownWithUnitParsing(bool distanceMode) { DistanceMode = distanceMode; }
        internal bool DistanceMode { get; }

        public event EventHandler<EventArgs> ValueChanged;

        public double Value
        {
            get => value;
            set
            {
                if (this.value.Equals(value)) return;
                this.value = value;
                settingText = true;
                try { Text = value.ToString("F" + Math.Max(0, DecimalPlaces), System.Globalization.CultureInfo.CurrentCulture); }
                finally { settingText = false; }
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public double Increment { get; set; } = 1;
        public int DecimalPlaces { get; set; }
        public int MaximumDecimalPlaces { get; set; }
        public bool ShowStepper { get; set; } = true;
        public string AlternateText { get; set; }
        public Eto.Drawing.Color AlternateTextColor { get; set; }
        public bool IsAlternateTextVisible { get; set; }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (!settingText && double.TryParse(Text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out double v))
                Value = v;
        }
    }
}
