/*
 * Performs a top-to-bottom wipe with a blended edge: the destination grows down from the top, and
 * a band of Radius times the frame height fades it over the source. Begin renders both images once
 * into frame-sized caches, plus a 32-bit ARGB copy of the destination whose alpha channel is
 * rewritten each frame. For the current alpha, Proccess finds the band's rows and copies
 * destination above them and source from them down. It then refreshes the alpha copy, fills the
 * band's rows with an alpha ramp through _BuildAlpha and draws them over the source. The radius is
 * the only setting, stored as XML and edited in GUI.SoftEdgeConfigure; End releases the caches.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using QUASALIX.Math.Geometry.Rectangles;
using QUASALIX.Math.Numeric.Interpolation;

namespace ElroMex.Plugins.Wipes
{
    public class VerticalWipeSoftEdgeTB : Core.IPluginCrossing
    {

        public string Name
        {
            get { 
                return "[Wipe][Vertical][Top-Bottom][SoftEdge]";
                }
        } // Name

        public string Version
        {
            get { 
                return "1.0";
                }
        } // Version

        public string Build
        {
            get { 
                return "000";
                }
        } // Build


        public string[] Description
        {
            get {
                return new string[] {
                    "Vertical top-bottom wipe blending. Soft filtering."
                };
                }
        } // Description

        public void SaveConfiguration(XmlDocument _Doc, XmlNode _Add)
        {
            // Stores the radius as invariant-culture text inside a SoftEdgeRadius element under
            // _Add, in the form LoadConfiguration parses back.
            XmlNode _Ne = _Doc.CreateNode(XmlNodeType.Element, "SoftEdgeRadius", "");
            XmlNode _Vl = _Doc.CreateNode(XmlNodeType.Text, "SoftEdgeRadius", "");
            _Vl.Value = _Radius.ToString(System.Globalization.CultureInfo.InvariantCulture);
            _Ne.AppendChild(_Vl);
            _Add.AppendChild(_Ne);
        } // SaveConfiguration

        public void LoadConfiguration(XmlNode _Node)
        {
            // Load configuration if this is a configuration node
            foreach (XmlNode _n in _Node.ChildNodes)
            {
                // Children other than SoftEdgeRadius are ignored, and without one the radius stays
                // as it is, 0.1 unless changed; the value comes from the element's first child
                // node.
                switch (_n.Name)
                {
                    case "SoftEdgeRadius":
                        // A decimal comma, as older files have it, reads the same as a point.
                        _Radius = Convert.ToDouble(_n.ChildNodes.Item(0).Value.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
                        break;
                }
            }
        } // LoadConfiguration

        public bool CanConfigure
        {
            get { 
                return true;
                }
        } // CanConfigure

        public void Configure()
        {
            // Create configuration unit
            GUI.SoftEdgeConfigure _ConfigBox = new GUI.SoftEdgeConfigure();

            // The dialog's scroll bar counts hundredths: 0.1 shows as 10, and 0.125 rounds away
            // from zero to 13.
            _ConfigBox.hScrollBarRadius.Value = (int)Math.Round(100 * _Radius, 0, MidpointRounding.AwayFromZero);
            System.Windows.Forms.DialogResult _RES = _ConfigBox.ShowDialog();
            if (_RES == System.Windows.Forms.DialogResult.OK)
            {
                // On OK the value is capped at 100 and divided back, so 25 gives 0.25 and the
                // radius never exceeds 1.0; any other result keeps the old radius.
                _Radius = Math.Min(100, _ConfigBox.hScrollBarRadius.Value) / 100.0;
            }
            _ConfigBox.Dispose();

        } // Configure

        /// <summary>
        /// Band height as a fraction of the frame height; 0.1 on a 480-pixel frame gives a 48-pixel
        /// band.
        /// </summary>
        private double _Radius = 0.1;

        private Bitmap _CachedSrc = null;
        private Bitmap _CachedDst = null;
        /// <summary>
        /// ARGB copy of the placed destination; its alpha bytes are rewritten in the band's rows
        /// each frame, while its colours are copied back in from _CachedDst.
        /// </summary>
        private Bitmap _CachedDstAlpha = null;

        /// <summary>
        /// Fits each image into the frame with TwoRectanglesPacker.Pack and scales it there once
        /// per crossing, so Proccess only copies pixels.
        /// </summary>
        public void Begin(double _CrossingTime, Bitmap _Src, Bitmap _Dst, Bitmap _FrameBuffer)
        {
        
            Rectangle _RSrc = TwoRectanglesPacker.Pack(_Src.Width, _Src.Height, _FrameBuffer.Width, _FrameBuffer.Height);
            Rectangle _RDst = TwoRectanglesPacker.Pack(_Dst.Width, _Dst.Height, _FrameBuffer.Width, _FrameBuffer.Height);

            // The source and destination caches are 24-bit and so opaque; areas the packed
            // rectangle doesn't cover stay black after the Clear.
            _CachedSrc = new Bitmap(_FrameBuffer.Width, _FrameBuffer.Height, PixelFormat.Format24bppRgb);
            _CachedDst = new Bitmap(_FrameBuffer.Width, _FrameBuffer.Height, PixelFormat.Format24bppRgb);
            _CachedDstAlpha = new Bitmap(_FrameBuffer.Width, _FrameBuffer.Height, PixelFormat.Format32bppArgb);

            Graphics _GSrc = Graphics.FromImage(_CachedSrc);
            Graphics _GDst = Graphics.FromImage(_CachedDst);
            Graphics _GDstA = Graphics.FromImage(_CachedDstAlpha);

            _GSrc.CompositingQuality = CompositingQuality.HighQuality;
            _GSrc.InterpolationMode = InterpolationMode.HighQualityBicubic;
            _GDst.CompositingQuality = CompositingQuality.HighQuality;
            _GDst.InterpolationMode = InterpolationMode.HighQualityBicubic;
            _GDstA.CompositingQuality = CompositingQuality.HighQuality;
            _GDstA.InterpolationMode = InterpolationMode.HighQualityBicubic;

            _GSrc.Clear(Color.Black);
            _GDst.Clear(Color.Black);
            _GDstA.Clear(Color.Black);

            _GSrc.DrawImage(_Src, _RSrc, new Rectangle(0,0,_Src.Width, _Src.Height), GraphicsUnit.Pixel);
            _GDst.DrawImage(_Dst, _RDst, new Rectangle(0, 0, _Dst.Width, _Dst.Height), GraphicsUnit.Pixel);
            _GDstA.DrawImage(_Dst, _RDst, new Rectangle(0, 0, _Dst.Width, _Dst.Height), GraphicsUnit.Pixel);

            _GSrc.Dispose();
            _GDst.Dispose();
            _GDstA.Dispose();

        } // Begin

        /// <summary>
        /// Does nothing; the wipe position comes only from the _Alpha passed to Proccess.
        /// </summary>
        public void Update(double _T)
        {
        } // Update

        /// <summary>
        /// Sets the alpha byte of every pixel in the rows from _From up to _To, clipped to the
        /// bitmap height, with a ramp that varies by row only. Where the band runs past the top or
        /// bottom, the ramp's ends are taken at the clipped fractions of the band instead of at 0
        /// and 1.
        /// </summary>
        private unsafe void _BuildAlpha(int _From, int _To, Bitmap _Out)
        {
            int _B = Math.Max(0, _From);
            int _F = Math.Min(_Out.Height, _To);

            int _W = _F - _B;
            // There are no rows to write at _Alpha 0, where _From is negative and _To is 0, so _B
            // and _F are both 0.
            if (_W == 0) return;

            // Example: _From 440, _To 488 and height 480 give _F 480, so the bottom fraction is 1
            // - 8/48, about 0.833, and the top fraction is 0.
            double _l = Interpolator.Calibration.Sin((_B - _From) / (double)(_To - _From));
            double _r = Interpolator.Calibration.Sin(1.0 - (_To - _F) / (double)(_To - _From));

            // libgdiplus writes a partly locked rectangle back to the wrong pixels, so the whole bitmap is
            // locked and the band is reached by offset.
            BitmapData _L = _Out.LockBits(new Rectangle(0, 0, _Out.Width, _Out.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            // The pointer starts at row _B; each row is Stride bytes long, and pixels within it
            // are 4 bytes apart.
            byte* _Ptr = (byte*)_L.Scan0.ToPointer() + _L.Stride * _B;
            byte* _C;
            int _STR = _L.Stride;

            int _Y;
            int _X;

            byte _ALPHA;
            double _ISN = 0.0;

            // Rows before the last interpolate from _l to _r at Y/(W-1), pass the result through
            // the calibration again, scale it to 0-255 and subtract it from 255, which reverses
            // the ramp's direction over the band.
            for (_Y = 0; _Y < _W-1; _Y++)
            {

                _ISN = Interpolator.Linear(_l, _r, _Y / (double)(_W - 1));

                _ALPHA = (byte)(255 - (byte)(255.0 * Interpolator.Calibration.Sin(_ISN)));

                _C = _Ptr;
                // Byte 3 of each pixel is the alpha, since Format32bppArgb lies in memory as blue,
                // green, red, alpha; the whole row receives the same value.
                for (_X = 0; _X < _L.Width; _X++)
                {
                    *(_C + 3) = _ALPHA; // set  X - Y alpha

                    _C += 4; // next pixel
                }

                _Ptr += _STR; // Next scan line

            }

            // The last row takes _r as is. With a one-row band the first loop is skipped, so no
            // division by a W-1 of zero happens.
            _ISN = _r;
            _ALPHA = (byte)(255 - (byte)(255.0 * Interpolator.Calibration.Sin(_ISN)));
            for (; _Y < _W; _Y++)
            {
                _C = _Ptr;
                for (_X = 0; _X < _L.Width; _X++)
                {

                    *(_C + 3) = _ALPHA; // set  X - Y alpha
                    _C += 4; // next pixel
                }
                _Ptr += _STR; // Next scan line
            }

            _Out.UnlockBits(_L);

        } // _BuildAlpha

        public void Proccess(double _Alpha, Bitmap _Src, Bitmap _Dst, Bitmap _FrameBuffer)
        {

            Graphics _G = Graphics.FromImage(_FrameBuffer);

            // _RADT is the band height in pixels, truncated by the cast: 0.1 of 485 rows gives 48.
            int _RADT = (int)(_FrameBuffer.Height * _Radius);
            
            // _TG, the band's lower end, runs from 0 at _Alpha 0 to the height plus _RADT at
            // _Alpha 1, so the band starts above the frame and ends below it. With height 480,
            // _RADT 48 and _Alpha 0.5, _TG is 264, _SC and _HARD are 216 and _BL is 264: rows
            // 0-215 show destination, 216-263 the band and 264-479 source.
            int _TG = (int)((_FrameBuffer.Height + _RADT) * _Alpha);
            int _SC = _TG - _RADT;
            int _HARD = Math.Max(0, _SC);
            int _BL = Math.Min(_TG, _FrameBuffer.Height);

            // Setup device
            _G.CompositingQuality = CompositingQuality.HighQuality;
            _G.InterpolationMode = InterpolationMode.HighQualityBicubic;


            // With SourceCopy the two opaque cache copies overwrite the frame buffer's pixels
            // without blending.
            _G.CompositingMode = CompositingMode.SourceCopy;

            // Source fills from _HARD to the bottom, band rows included, so the band has source
            // beneath it to blend onto.
            _G.DrawImage(_CachedSrc, new Rectangle(0, _HARD, _FrameBuffer.Width, _FrameBuffer.Height - _HARD),
                0, _HARD, _FrameBuffer.Width, _FrameBuffer.Height - _HARD, GraphicsUnit.Pixel);

            // Rows above _HARD are wholly destination; at _Alpha 0 _HARD is 0 and this draw is
            // empty.
            _G.DrawImage(_CachedDst, new Rectangle(0, 0, _FrameBuffer.Width, _HARD),
                0, 0, _FrameBuffer.Width, _HARD, GraphicsUnit.Pixel);

            // SourceOver lets the band's alpha mix the destination over the source drawn just
            // before it.
            _G.CompositingMode = CompositingMode.SourceOver;

            // The alpha must be rebuilt before the band is drawn, because the cache keeps the
            // values from the previous frame.
            // libgdiplus keeps ARGB pixels premultiplied, so colours under an alpha lowered in an
            // earlier frame are lost: the destination is copied in again before the alpha is set.
            using (Graphics _GA = Graphics.FromImage(_CachedDstAlpha)) _GA.DrawImageUnscaled(_CachedDst, 0, 0);
            _BuildAlpha(_SC, _TG, _CachedDstAlpha);

            // Only the band rows inside the frame, _HARD to _BL, are drawn; at _Alpha 1 both equal
            // the frame height and nothing is drawn.
            _G.DrawImage(_CachedDstAlpha, new Rectangle(0, _HARD, _FrameBuffer.Width, _BL - _HARD),
                0, _HARD, _FrameBuffer.Width, _BL - _HARD, GraphicsUnit.Pixel);

            _G.Dispose();


        } // Proccess

        /// <summary>
        /// Releases and nulls all three caches, so a repeated End does nothing; a new Begin is
        /// needed before Proccess runs again.
        /// </summary>
        public void End()
        {
            if (_CachedSrc != null)
            {
                _CachedSrc.Dispose();
                _CachedSrc = null;
            }

            if (_CachedDst != null)
            {
                _CachedDst.Dispose();
                _CachedDst = null;
            }

            if (_CachedDstAlpha != null)
            {
                _CachedDstAlpha.Dispose();
                _CachedDstAlpha = null;
            }

        }
    }
}
