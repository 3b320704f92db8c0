using System.Drawing;
using System.Drawing.Imaging;
using System.Xml;
using ElroMex.Core;
using Xunit;

namespace ElroMex.Tests
{
    /// <summary>
    /// Drives effects the way RenderStatus does: Begin, then Proccess and Update for each frame
    /// with alpha from 0 to 1, then End. Slides: a red 40x20 source, a blue 20x40 destination,
    /// a 60x30 frame buffer; the source fills the frame, the destination stands in its middle
    /// between black bars.
    /// </summary>
    static class EffectDriver
    {
        public const int Frames = 10;
        public static readonly Point Middle = new Point(30, 15), Side = new Point(3, 15);

        public static Bitmap Solid(int _Width, int _Height, Color _Color)
        {
            Bitmap b = new Bitmap(_Width, _Height, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(b)) g.Clear(_Color);
            return b;
        }

        static Bitmap Source() { return Solid(40, 20, Color.Red); }
        static Bitmap Destination() { return Solid(20, 40, Color.Blue); }
        static Bitmap FrameBuffer() { return Solid(60, 30, Color.Green); }

        /// <summary>Returns copies of the first and the last frame of a crossing.</summary>
        public static Bitmap[] Cross(IPluginCrossing _Effect)
        {
            return Cross(_Effect, Source(), Destination(), Frames);
        }

        /// <summary>Runs a crossing of two pictures that fill the frame, dark red into dark blue, up to its middle frame.</summary>
        public static Bitmap Halfway(IPluginCrossing _Effect)
        {
            return Cross(_Effect, Solid(60, 30, Color.FromArgb(200, 0, 0)), Solid(60, 30, Color.FromArgb(0, 0, 200)), Frames / 2)[1];
        }

        /// <summary>Returns copies of the first frame and of frame _Last of a crossing.</summary>
        static Bitmap[] Cross(IPluginCrossing _Effect, Bitmap _Src, Bitmap _Dst, int _Last)
        {
            Bitmap fb = FrameBuffer(), first = null;
            _Effect.Begin(1.0, _Src, _Dst, fb);
            for (int i = 0; i <= _Last; i++)
            {
                _Effect.Proccess(i / (double)Frames, _Src, _Dst, fb);
                if (i == 0) first = new Bitmap(fb);
                _Effect.Update(1.0 / (1 + Frames));
            }
            Bitmap last = new Bitmap(fb);
            _Effect.End();
            return new[] { first, last };
        }

        /// <summary>Returns copies of the first and the last frame of a display.</summary>
        public static Bitmap[] Display(IPluginDisplay _Effect)
        {
            Bitmap src = Source(), fb = FrameBuffer(), first = null;
            _Effect.Begin(1.0, src, fb);
            for (int i = 0; i <= Frames; i++)
            {
                _Effect.Proccess(i / (double)Frames, src, fb);
                if (i == 0) first = new Bitmap(fb);
                _Effect.Update(1.0 / (1 + Frames));
            }
            Bitmap last = new Bitmap(fb);
            _Effect.End();
            return new[] { first, last };
        }

        public static void AssertColor(Color _Expected, Bitmap _Frame, Point _At)
        {
            Color c = _Frame.GetPixel(_At.X, _At.Y);
            Assert.True(System.Math.Abs(c.R - _Expected.R) < 24 && System.Math.Abs(c.G - _Expected.G) < 24
                && System.Math.Abs(c.B - _Expected.B) < 24, "expected " + _Expected + " at " + _At + ", got " + c);
        }

        /// <summary>A crossing starts on the source and ends on the fitted destination.</summary>
        public static void AssertSourceToDestination(IPluginCrossing _Effect)
        {
            Bitmap[] f = Cross(_Effect);
            AssertColor(Color.Red, f[0], Middle);
            AssertColor(Color.Red, f[0], Side);
            AssertColor(Color.Blue, f[1], Middle);
            AssertColor(Color.Black, f[1], Side);
        }

        /// <summary>The parameters element that SaveConfiguration fills.</summary>
        public static XmlNode Save(IPluginCrossing _Effect)
        {
            XmlDocument doc = new XmlDocument();
            XmlNode node = doc.CreateElement("Parameters");
            _Effect.SaveConfiguration(doc, node);
            return node;
        }
    }
}
