/*
 * Holds one ARGB colour as four bytes and converts it to and from System.Drawing, Eto, Grasshopper
 * GH_Colour and kernel AFColour. Equality compares all four channels, which lets it serve as a
 * value key.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel.Types;

namespace IxlaRia.API
{
    
    [Serializable]
    public struct APIColour : IEquatable<APIColour>
    {
        public byte A;
        public byte R;
        public byte G;
        public byte B;

        public APIColour(byte a, byte r, byte g, byte b)
        {
            this.A = a;
            this.R = r;
            this.G = g;
            this.B = b;
        }

        public APIColour(Kernel.Types.Colour.AFColour colour) : this(colour.A, colour.R, colour.G, colour.B)
        {
        }

        public APIColour(Color color) : this(color.A, color.R, color.G, color.B)
        {
        }

        
        /// <summary>
        /// Eto exposes each channel as an int byte value (Ab, Rb, Gb, Bb), which is cast down here.
        /// </summary>
        public APIColour(Eto.Drawing.Color colour)
        {
            this.A = (byte)colour.Ab;
            this.R = (byte)colour.Rb;
            this.G = (byte)colour.Gb;
            this.B = (byte)colour.Bb;
        }

        public APIColour(GH_Colour colour) : this(colour.Value.A, colour.Value.R, colour.Value.G, colour.Value.B)
        {
        }

        public static implicit operator Color(APIColour colour) => Color.FromArgb(colour.A, colour.R, colour.G, colour.B);
        public static implicit operator Eto.Drawing.Color(APIColour colour) => Eto.Drawing.Color.FromArgb(colour.R, colour.G, colour.B, colour.A);
        /// <summary>
        /// Boxed comparison: any object that is not an APIColour is unequal.
        /// </summary>
        public override readonly bool Equals(object obj) => obj is APIColour && Equals((APIColour)obj);
        private readonly bool Equals(APIColour other) => other.A == this.A && other.B == this.B && other.G == this.G && other.R == this.R;
        /// <summary>
        /// Byte.GetHashCode returns the byte itself, and unchecked lets the product wrap. For
        /// A=255, B=2, G=3, R=4 the hash is 255*2*3*4 = 6120.
        /// </summary>
        public override readonly int GetHashCode()
        {
            unchecked
            {
                int hash = A.GetHashCode();
                hash = hash * B.GetHashCode();
                hash = hash * G.GetHashCode();
                hash = hash * R.GetHashCode();
                return hash;
            }
        }

        bool IEquatable<APIColour>.Equals(APIColour other) => Equals(other);

        /// <summary>
        /// Both operators go through the channel-wise Equals, so they agree with it.
        /// </summary>
        public static bool operator ==(APIColour left, APIColour right) => left.Equals(right);
        public static bool operator !=(APIColour left, APIColour right) => !(left == right);
        /// <summary>
        /// Channels are passed in A, R, G, B order, the same order the AFColour constructor above
        /// reads them.
        /// </summary>
        internal readonly Kernel.Types.Colour.AFColour ToAFColour() => new Kernel.Types.Colour.AFColour(this.A, this.R, this.G, this.B);
        public readonly System.Drawing.Color ToDrawingColor() => System.Drawing.Color.FromArgb(this.A, this.R, this.G, this.B);
    }
}
