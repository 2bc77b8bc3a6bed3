// Stand-in for the host SDK's Rhino.Display.Color4f: a colour with red, green, blue and alpha as floats from 0 to 1.
using System;
using System.Drawing;

namespace Rhino.Display
{
    [Serializable]
    public struct Color4f
    {
        public Color4f(Color color)
        {
            R = color.R / 255f;
            G = color.G / 255f;
            B = color.B / 255f;
            A = color.A / 255f;
        }

        public float R { get; }
        public float G { get; }
        public float B { get; }
        public float A { get; }

        public Color AsSystemColor()
        {
            return Color.FromArgb(ToByte(A), ToByte(R), ToByte(G), ToByte(B));
        }

        private static int ToByte(float channel)
        {
            if (float.IsNaN(channel)) return 0;
            return (int)Math.Round(Math.Max(0f, Math.Min(1f, channel)) * 255f);
        }
    }
}
