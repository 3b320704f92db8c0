/*
 * Performs a left-to-right wipe with a hard edge between two images, drawn into a frame buffer the
 * caller supplies, and has no settings. Begin scales the source and the destination once into two
 * frame-sized bitmaps cleared to black, each placed in the rectangle that TwoRectanglesPacker.Pack
 * returns. For each alpha, Proccess then copies destination pixels left of a cut column and source
 * pixels right of it. End releases both caches, so Proccess needs a Begin since the last End.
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
    public class HorizontalWipeHardEdgeLR : Core.IPluginCrossing
    {


        public string Name
        {
            get { 
                return "[Wipe][Horizontal][Left-Right][HardEdge]";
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
                    "Horizontal left-right wipe blending. No edge filtering."
                };
                }
        } // Description

        public void SaveConfiguration(XmlDocument _Doc, XmlNode _Add)
        {
        } // SaveConfiguration

        public void LoadConfiguration(XmlNode _Node)
        {
        } // LoadConfiguration

        public bool CanConfigure
        {
            get { 
                return false;
                }
        } // CanConfigure

        public void Configure()
        {
        } // Configure

        /// <summary>
        /// Both caches hold the placed images at frame-buffer size between Begin and End, and are
        /// null outside that span.
        /// </summary>
        private Bitmap _CachedSrc = null;
        private Bitmap _CachedDst = null;

        public void Begin(double _CrossingTime, Bitmap _Src, Bitmap _Dst, Bitmap _FrameBuffer)
        {

            Rectangle _RSrc = TwoRectanglesPacker.Pack(_Src.Width, _Src.Height, _FrameBuffer.Width, _FrameBuffer.Height);
            Rectangle _RDst = TwoRectanglesPacker.Pack(_Dst.Width, _Dst.Height, _FrameBuffer.Width, _FrameBuffer.Height);

            // new Bitmap(_FrameBuffer) gives each cache the frame buffer's size. The Clear below
            // then blacks out the copied pixels, so any area outside the packed rectangle stays
            // black.
            _CachedSrc = new Bitmap(_FrameBuffer);
            _CachedDst = new Bitmap(_FrameBuffer);

            Graphics _GSrc = Graphics.FromImage(_CachedSrc);
            Graphics _GDst = Graphics.FromImage(_CachedDst);

            _GSrc.CompositingQuality = CompositingQuality.HighQuality;
            _GSrc.InterpolationMode = InterpolationMode.HighQualityBicubic;
            _GDst.CompositingQuality = CompositingQuality.HighQuality;
            _GDst.InterpolationMode = InterpolationMode.HighQualityBicubic;

            _GSrc.Clear(Color.Black);
            _GDst.Clear(Color.Black);

            // Each whole image is scaled into its rectangle with bicubic filtering once per
            // crossing, so Proccess only has to copy pixels.
            _GSrc.DrawImage(_Src, _RSrc, new Rectangle(0,0,_Src.Width, _Src.Height), GraphicsUnit.Pixel);
            _GDst.DrawImage(_Dst, _RDst, new Rectangle(0, 0, _Dst.Width, _Dst.Height), GraphicsUnit.Pixel);

            _GSrc.Dispose();
            _GDst.Dispose();

        } // Begin

        /// <summary>
        /// Does nothing; the wipe position comes only from the _Alpha passed to Proccess.
        /// </summary>
        public void Update(double _T)
        {
        } // Update

        public void Proccess(double _Alpha, Bitmap _Src, Bitmap _Dst, Bitmap _FrameBuffer)
        {

            Graphics _G = Graphics.FromImage(_FrameBuffer);

            // _BL is the cut column. On a 640-pixel frame with _Alpha 0.25 it is 160, so columns
            // 0-159 show the destination and the rest the source; _Alpha 0 shows only source and 1
            // only destination.
            int _BL = (int)(_FrameBuffer.Width * _Alpha);

            // Setup device
            _G.CompositingQuality = CompositingQuality.HighQuality;
            _G.InterpolationMode = InterpolationMode.HighQualityBicubic;

            // Clip region
            _G.DrawImage(_CachedDst, new Rectangle(0, 0, _BL, _FrameBuffer.Height),
                0, 0, _BL, _FrameBuffer.Height, GraphicsUnit.Pixel);

            // Clip region
            _G.DrawImage(_CachedSrc, new Rectangle(_BL, 0, _FrameBuffer.Width, _FrameBuffer.Height),
                _BL, 0, _FrameBuffer.Width, _FrameBuffer.Height, GraphicsUnit.Pixel);
            
            _G.Dispose();


        } // Proccess

        /// <summary>
        /// Disposes and nulls both caches; the null checks make a repeated End, or an End with no
        /// Begin, do nothing.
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
        }
    }
}
