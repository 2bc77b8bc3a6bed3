/*
 * Holds a colour as four ARGB bytes and converts it to and from System.Drawing, Eto and Rhino
 * float colours, the API colour type, hex strings and an underscore-separated text form.
 * Conversions into AFColour go through constructors or implicit operators, and conversions out go
 * through implicit operators or the To* methods. Rhino float channels are scaled by 255, truncated
 * and taken modulo 256, so 1.0 becomes 255 and 0.5 becomes 127. Equality and hashing look only at
 * the four channels. TryParse reads the ToString layout, bare hex digits, and whatever
 * ColorTranslator.FromHtml accepts.
 */
using System;
using System.Drawing;

using IxlaRia.API;

namespace IxlaRia.Kernel.Types.Colour
{
    /// <summary>
    /// Colourclass representing a colour with Argb bytes
    /// </summary>
    [Serializable]
    public struct AFColour : IEquatable<AFColour>
    {
        #region fields

        /// <summary>
        /// Public mutable fields; because this is a struct, changing them through a copy (for
        /// example one returned by a property getter) leaves the original untouched.
        /// </summary>
        public byte A, R, G, B;
        #endregion

        #region constructors

        /// <summary>
        /// A new colour based on argb
        /// </summary>
        public AFColour(byte a, byte r, byte g, byte b)
        {
            this.A = a; this.R = r; this.G = g; this.B = b;
        }

		/// <summary>
		/// Copies the four channels one to one from the API colour; ToAPIColour goes the other way.
		/// </summary>
		internal AFColour(APIColour colour)
		{
            this.A = colour.A; this.R = colour.R; this.G = colour.G; this.B = colour.B;
		}

        /// <summary>
        /// A new colour based on rhino system.drawing exc
        /// </summary>
        public AFColour(Color color) : this(color.A, color.R, color.G, color.B)
        { }

        /// <summary>
        /// A new colour based on float colour vector
        /// </summary>
        public AFColour(Rhino.Display.Color4f color) : this((byte)((int)(color.A*255) % 256),
            (byte)((int)(color.R * 255) % 256), (byte)((int)(color.G * 255) % 256), (byte)((int)(color.B * 255) % 256))
        { }

        /// <summary>
        /// A new colour based on eto forms exc
        /// </summary>
        public AFColour(Eto.Drawing.Color color) : this((byte)color.Ab, (byte)color.Rb, (byte)color.Gb, (byte)color.Bb)
        { }
        #endregion

        #region casting operators

        #region from other colour implementations

        /// <summary>
        /// Lets System.Drawing colours be assigned directly to AFColour variables and parameters,
        /// reusing the Color constructor.
        /// </summary>
        public static implicit operator AFColour(Color colour) { return new AFColour(colour); }
        /// <summary>
        /// Same as the Eto constructor: the Eto byte properties are copied channel for channel.
        /// </summary>
        public static implicit operator AFColour(Eto.Drawing.Color colour)
        { return new AFColour((byte)colour.Ab, (byte)colour.Rb, (byte)colour.Gb, (byte)colour.Bb); }
        #endregion


        #region from object

        /// <summary>
        /// Removes every '#' and reads the rest as a 32-bit 0xAARRGGBB number: "#FF0489FF" gives
        /// A=255, R=4, G=137, B=255, while a six-digit string gives A=0. Non-hex or over-long text
        /// throws rather than yielding a default.
        /// </summary>
        public static implicit operator AFColour(string hex)
        {
            var num = Int32.Parse(hex.Replace("#", ""), System.Globalization.NumberStyles.HexNumber);
            return new AFColour(System.Drawing.Color.FromArgb(num));
        }
        #endregion

        #region to colour implementations

        /// <summary>
        /// Passes the channels alpha first, matching System.Drawing's FromArgb(a, r, g, b).
        /// </summary>
        public static implicit operator Color(AFColour colour)
        { return Color.FromArgb((int)colour.A, (int)colour.R, (int)colour.G, (int)colour.B); }

        /// <summary>
        /// Eto's FromArgb takes alpha last, so the arguments are ordered R, G, B, A; ToEtoColor
        /// does the same.
        /// </summary>
        public static implicit operator Eto.Drawing.Color(AFColour colour)
        { return Eto.Drawing.Color.FromArgb((int)colour.R, (int)colour.G, (int)colour.B, (int)colour.A); }
        #endregion
        #endregion

        #region methods
        /// <summary>
        /// Mark a colour as transparent based on a precentage.
        /// </summary>
        public AFColour AddTransparency(double percent)
        {
            // Treats percent as a factor on the current alpha: 0.5 on A=255 gives 127.5, truncated
            // to 127. It changes this value and also returns a copy, so both the variable and the
            // result carry the new alpha.
            this.A = (byte)(this.A*percent);
            return this;
        }

        /// <summary>
        /// Mark a colour as fully opaque.
        /// </summary>
        public AFColour RemoveTransparency()
        {
            // Sets alpha to 255 in place and returns a copy, in the same way as AddTransparency.
            this.A = ((byte)255);
            return this;
        }

        #region Overrides

        public override bool Equals(object obj)
        {
            // A boxed AFColour is unboxed and compared channel by channel; any other type, or
            // null, gives false.
            if (obj is AFColour other)
            { return Equals(other); }
            return false;
        }

        /// <summary>
        /// Private channel-by-channel comparison used by Equals(object) and by the == operator.
        /// </summary>
        private bool Equals(AFColour other)
        {
            return other.A == this.A &&
                   other.B == this.B &&
                   other.G == this.G &&
                   other.R == this.R;
        }

        /// <summary>
        /// Multiplies the channel values (a byte's hash is its value), so equal colours hash
        /// equally; any zero channel makes the hash 0, for example (255, 0, 10, 20).
        /// </summary>
        public override int GetHashCode() { return (A.GetHashCode() * R.GetHashCode() * G.GetHashCode() * B.GetHashCode()); }

        #endregion

        /// <summary>
        /// Explicit interface implementation, reached only through an IEquatable&lt;AFColour&gt;
        /// reference such as generic collections use; it applies the same four-channel test.
        /// </summary>
        bool IEquatable<AFColour>.Equals(AFColour other)
        {
            if (this.A.Equals(other.A) && this.R.Equals(other.R) && this.G.Equals(other.G) && this.B.Equals(other.B))
            { return true; }
            return false;
        }

        /// <summary>
        /// Overload resolution inside the struct picks the private Equals(AFColour), so the
        /// comparison needs no boxing.
        /// </summary>
        public static bool operator ==(AFColour left, AFColour right) { return left.Equals(right); }

        public static bool operator !=(AFColour left, AFColour right) { return !(left == right); }

        public APIColour ToAPIColour() { return new APIColour(this); }
        
        /// <summary>
        /// Converts this AFColour to a System.Drawing.Color implementation
        /// </summary>
        public Color ToDrawingColor() { return Color.FromArgb(A, R, G, B); }

        /// <summary>
        /// Converts this AFColour to an eto colour implementation
        /// </summary>
        public Eto.Drawing.Color ToEtoColor() { return Eto.Drawing.Color.FromArgb(R, G, B, A); }

        /// <summary>
        /// Converts a AFColour to a hex string
        /// </summary>
        public string ToHex() { return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", this.A, this.R, this.G, this.B); }

        /// <summary>
        /// Writes the decimal A_R_G_B form, for example "255_4_137_255", which TryParse reads back.
        /// </summary>
        public override string ToString() { return A+"_"+R+"_"+G+"_"+B; }

        /// <summary>
        /// This method attempts to creat an AFColour from a string,
        /// supported inputs are aa_rr_gg_bb
        /// or hex value for example #ff0489ff
        /// an html precise colourname ie. forestGreen or "darkGreen"
        /// </summary>
        public static bool TryParse(string s, out AFColour colour)
        {
            try
            {
                #region in case of aa_rr_gg_bb method
                // Split up front; the parts are used only if the hex attempt below fails.
                var numbers = s.Split('_');
                #endregion

                #region in case of hex s value
                int colo;

                // Only bare hex digits pass here, since the HexNumber style allows no '#' or '_'.
                // The number is read as 0xAARRGGBB, so "FF" gives A=0, R=0, G=0, B=255.
                if (Int32.TryParse(s, System.Globalization.NumberStyles.HexNumber, IxlaRia.CI, out colo))
                {
                    colour = new AFColour(Color.FromArgb(colo));
                    return true;
                }
                #endregion
                else
                {
                    // Needs exactly four parts, each a decimal byte from 0 to 255; otherwise
                    // control falls through to the HTML attempt.
                    if (numbers.Length == 4)
                    {
                        byte red;
                        if (Byte.TryParse(numbers[0], out red))
                        {
                            byte green;
                            if (Byte.TryParse(numbers[1], out green))
                            {
                                byte blue;
                                if (Byte.TryParse(numbers[2], out blue))
                                {
                                    byte alpha;
                                    if (Byte.TryParse(numbers[3], out alpha))
                                    {
                                        // Passed by position to the (a, r, g, b) constructor, so
                                        // the parts fill A, R, G and B in order, matching the
                                        // ToString layout.
                                        colour = new AFColour(red, green, blue, alpha);
                                        return true;
                                    }
                                }
                            }
                        }
                    }

                    #region try parse using system.drawing method
                    // Last resort: ColorTranslator.FromHtml handles colour names such as
                    // ForestGreen; if it throws, the catch below turns that into a false result.
                    colour = new AFColour(ColorTranslator.FromHtml(s));
                    return true;
                    #endregion
                }
            }
            catch
            {
                // Any exception, including a null input failing at Split, ends here with an
                // all-zero colour and false.
                colour = new AFColour();
                return false;
            }
        }
        #endregion
    }
}
