/*
 * Performs a right-to-left wipe with a blended edge: the destination enters from the right, and a
 * band of Radius times the frame width fades it over the source. Begin renders both images once
 * into frame-sized caches, plus a 32-bit ARGB copy of the destination whose alpha channel is
 * rewritten each frame. Proccess splits the frame at the column for the current alpha and copies
 * source to the left and destination to the right. It then rebuilds the alpha ramp with
 * _BuildAlpha and draws the band on top. The radius is the only setting, stored in XML and edited
 * through GUI.SoftEdgeConfigure; End releases the caches.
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
    public class HorizontalWipeSoftEdgeRL : Core.IPluginCrossing
    {

        public string Name
        {
            get { 
                return "[Wipe][Horizontal][Right-Left][SoftEdge]";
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
                    "Horizontal right-left wipe blending. Soft filtering."
                };
                }
        } // Description

        public void SaveConfiguration(XmlDocument _Doc, XmlNode _Add)
        {
            // Writes the radius as a SoftEdgeRadius element with one text child, in invariant
            // culture, so the default 0.1 is stored as the text 0.1 whatever the locale.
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
                // Only a child named SoftEdgeRadius is read; other children are skipped, and with
                // none the radius keeps its current value.
                switch (_n.Name)
                {
                    case "SoftEdgeRadius":
                        // The text child holds the value written by SaveConfiguration; a decimal
                        // comma, as older files have it, reads the same as a point.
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

            // The scroll bar works in hundredths: a radius of 0.125 becomes 12.5 and rounds away
            // from zero to 13.
            _ConfigBox.hScrollBarRadius.Value = (int)Math.Round(100 * _Radius, 0, MidpointRounding.AwayFromZero);
            System.Windows.Forms.DialogResult _RES = _ConfigBox.ShowDialog();
            if (_RES == System.Windows.Forms.DialogResult.OK)
            {
                // Only OK stores a new value, capped at 100 before the division so the radius
                // can't exceed 1.0; any other result leaves it unchanged, and the dialog is
                // disposed in both cases.
                _Radius = Math.Min(100, _ConfigBox.hScrollBarRadius.Value) / 100.0;
            }
            _ConfigBox.Dispose();

        } // Configure

        /// <summary>
        /// Band width as a fraction of the frame width; 0.1 on a 640-pixel frame gives a 64-pixel
        /// band.
        /// </summary>
        private double _Radius = 0.1;

        private Bitmap _CachedSrc = null;
        private Bitmap _CachedDst = null;
        /// <summary>
        /// Only this cache has an alpha channel; _BuildAlpha overwrites it in the band's columns
        /// every frame.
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

            // The two 24-bit caches have no alpha channel and are drawn as opaque; the Clear below
            // leaves black wherever the packed rectangle doesn't reach.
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
            // The destination is drawn into both destination caches the same way, so the band
            // lines up pixel for pixel with the hard destination area beside it.
            _GDstA.DrawImage(_Dst, _RDst, new Rectangle(0, 0, _Dst.Width, _Dst.Height), GraphicsUnit.Pixel);

            _GSrc.Dispose();
            _GDst.Dispose();
            _GDstA.Dispose();

        } // Begin

        public void Update(double _T)
        {
        } // Update

        /// <summary>
        /// Writes a ramp of alpha values, one per column, into _Out for the band from _From up to
        /// _To, clipped to the bitmap width; the colour bytes are left as they are. Where a frame
        /// edge cuts the band, the ramp's ends are taken at the clipped fractions of the band
        /// instead of at 0 and 1.
        /// </summary>
        private unsafe void _BuildAlpha(int _From, int _To, Bitmap _Out)
        {
            int _B = Math.Max(0, _From);
            int _R = Math.Min(_Out.Width, _To);

            int _W = _R - _B;
            // An empty band, as at _Alpha 0 where both ends sit at the frame width, leaves the
            // alpha untouched and skips the lock.
            if (_W == 0) return;

            // _l and _r are the band fractions at the clipped ends, passed through
            // Interpolator.Calibration.Sin. With _From -20, _To 44 and width 640, _B is 0, so the
            // left fraction is 20/64 = 0.3125, and the right fraction is 1.0.
            double _l = Interpolator.Calibration.Sin((_B - _From) / (double)(_To - _From));
            double _r = Interpolator.Calibration.Sin(1.0 - (_To - _R) / (double)(_To - _From));

            // libgdiplus writes a partly locked rectangle back to the wrong pixels, so the whole bitmap is
            // locked and the band is reached by offset.
            BitmapData _L = _Out.LockBits(new Rectangle(0, 0, _Out.Width, _Out.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            // Scan0 plus 4 bytes times _B points at the band's first column in row 0; rows are
            // then reached by adding the stride.
            byte* _Ptr = (byte*)_L.Scan0.ToPointer() + 4 * _B;
            byte* _C;
            int _STR = _L.Stride;


            int _X;
            int _Y;

            byte _ALPHA;
            double _ISN = 0.0;

            // Every column but the last interpolates linearly from _l to _r at X/(W-1), passes the
            // result through the calibration again, scales it to 0-255 and copies it down the
            // whole column.
            for (_X = 0; _X < _W-1; _X++)
            {

                _ISN = Interpolator.Linear(_l,_r, _X / (double)(_W-1));
                
                _ALPHA = (byte)(255.0 * Interpolator.Calibration.Sin(_ISN));

                _C = _Ptr;
                // Byte 3 of each 4-byte pixel is the alpha, since Format32bppArgb lies in memory
                // as blue, green, red, alpha.
                for (_Y = 0; _Y < _L.Height; _Y++)
                {
                    *(_C + 3) = _ALPHA; // set  X - Y alpha

                    _C += _STR;
                }

                _Ptr += 4;

            }

            // The last column takes _r directly. When the band is one pixel wide the first loop
            // doesn't run, so X/(W-1) is never computed with W-1 equal to zero.
            _ISN = _r;
            _ALPHA = (byte)(255.0 * Interpolator.Calibration.Sin(_ISN));
            for (; _X < _W; _X++)
            {
                _C = _Ptr;
                for (_Y = 0; _Y < _L.Height; _Y++)
                {

                    *(_C + 3) = _ALPHA; // set  X - Y alpha
                    _C += _STR;
                }
                _Ptr += 4;
            }

            _Out.UnlockBits(_L);

        } // _BuildAlpha

        public void Proccess(double _Alpha, Bitmap _Src, Bitmap _Dst, Bitmap _FrameBuffer)
        {

            Graphics _G = Graphics.FromImage(_FrameBuffer);

            // _RADT is the band width in pixels, truncated by the cast: 0.1 of a 645-pixel frame
            // gives 64.
            int _RADT = (int)(_FrameBuffer.Width * _Radius);
            
            // _TG, the band's right end, moves from the width plus _RADT at _Alpha 0 down to 0 at
            // _Alpha 1, so the band leaves the frame at both ends. With width 640, _RADT 64 and
            // _Alpha 0.5, _TG is 352, _SC and _HARD are 288 and _BL is 352: columns 0-287 show
            // source, 288-351 the band and 352-639 destination.
            int _TG = (int)((_FrameBuffer.Width + _RADT) * (1.0 - _Alpha));
            int _SC = _TG - _RADT;
            int _HARD = Math.Max(0, _SC);
            int _BL = Math.Min(_TG, _FrameBuffer.Width);

            // Setup device
            _G.CompositingQuality = CompositingQuality.HighQuality;
            _G.InterpolationMode = InterpolationMode.HighQualityBicubic;


            // With SourceCopy the two cache copies overwrite the frame buffer's pixels without
            // blending.
            _G.CompositingMode = CompositingMode.SourceCopy;

            _G.DrawImage(_CachedSrc, new Rectangle(0, 0, _BL, _FrameBuffer.Height),
                0, 0, _BL, _FrameBuffer.Height, GraphicsUnit.Pixel);

            _G.DrawImage(_CachedDst, new Rectangle(_BL, 0, _FrameBuffer.Width - _BL, _FrameBuffer.Height),
                _BL, 0, _FrameBuffer.Width - _BL, _FrameBuffer.Height, GraphicsUnit.Pixel);

            // SourceOver is needed for the band, so that its alpha mixes the destination over the
            // source columns already copied beneath it.
            _G.CompositingMode = CompositingMode.SourceOver;

            // libgdiplus keeps ARGB pixels premultiplied, so colours under an alpha lowered in an
            // earlier frame are lost: the destination is copied in again before the alpha is set.
            using (Graphics _GA = Graphics.FromImage(_CachedDstAlpha)) _GA.DrawImageUnscaled(_CachedDst, 0, 0);
            _BuildAlpha(_SC, _TG, _CachedDstAlpha);

            // Only columns _HARD to _BL are drawn, the part of the band inside the frame; in the
            // example above that is 288-351.
            _G.DrawImage(_CachedDstAlpha, new Rectangle(_HARD, 0, _BL - _HARD, _FrameBuffer.Height),
                _HARD, 0, _BL - _HARD, _FrameBuffer.Height, GraphicsUnit.Pixel);

            _G.Dispose();


        } // Proccess

        /// <summary>
        /// Disposes and nulls all three caches, so a repeated End does nothing; Proccess needs a
        /// new Begin afterwards.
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
