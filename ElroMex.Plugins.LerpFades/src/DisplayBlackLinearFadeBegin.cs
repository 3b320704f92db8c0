/*
 * Fades a single image up from solid black. Begin draws the image into a black canvas the size of
 * the frame buffer and also builds a plain black image. Each Proccess call lays the black image
 * down and then draws the cached image over it with opacity equal to _Alpha. End disposes both
 * caches, so Begin has to precede Proccess.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace ElroMex.Plugins.LerpFades
{
    using Core;
    using QUASALIX.Math.Geometry.Rectangles;

    public class DisplayBlackLinearFadeBegin : IPluginDisplay
    {
        /// <summary>
        /// Both images are sized like the frame buffer by Begin and freed by End.
        /// </summary>
        private Image _CachedSrc;
        private Image _Black;

        public string Name
        {
            get { return "[Fade][Begin][Linear][Black]"; }
        }
        public string Version
        {
            get { return "1.0"; }
        }
        public string Build
        {
            get { return "000"; }
        }
        public string[] Description
        {
            get { return new string[]{"Linear fade from the black image to the destination image."}; }
        }
        public void SaveConfiguration(XmlDocument _Doc, XmlNode _Add)
        {

        }
        public void LoadConfiguration(XmlNode _Node)
        {
        }
        public bool CanConfigure
        {
            get { return false; }
        }
        public void Configure()
        {
        }
        public void Begin(double _CrossingTime, Bitmap _Src, Bitmap _FrameBuffer)
        {
            // The packer's rectangle, computed from the image and frame buffer sizes, is the
            // target area for the image; everything outside it stays black after the Clear below.
            Rectangle srcRectangle = TwoRectanglesPacker.Pack(_Src.Width, _Src.Height, _FrameBuffer.Width, _FrameBuffer.Height); ;
            // Copying the frame buffer only fixes the size so later draws line up at 0,0; its
            // pixels are wiped by Clear.
            _CachedSrc = new Bitmap(_FrameBuffer);
            _Black = new Bitmap(_FrameBuffer);
            // RENDER
            Graphics
                gSrc = Graphics.FromImage(_CachedSrc),
                gBlack = Graphics.FromImage(_Black);
            gSrc.CompositingQuality = CompositingQuality.HighQuality;
            gSrc.InterpolationMode = InterpolationMode.HighQualityBicubic;
            gSrc.Clear(Color.Black);
            gBlack.Clear(Color.Black);
            gSrc.DrawImage(_Src, srcRectangle, new Rectangle(0, 0, _Src.Width, _Src.Height), GraphicsUnit.Pixel);
            gSrc.Dispose();
            gBlack.Dispose();
        }
        public void Update(double _T)
        {
        }
        /// <summary>
        /// Only _Alpha drives the output; the image drawn is the cache from Begin, not _Src.
        /// </summary>
        public void Proccess(double _Alpha, Bitmap _Src, Bitmap _FrameBuffer)
        {
            Graphics g = Graphics.FromImage(_FrameBuffer);

            // COLOR FADE MATRIX
            ColorMatrix matrix = new ColorMatrix();
            ImageAttributes attributes = new ImageAttributes();
            for (int i = 0; i < 5; i++)
                matrix[i, i] = 1;
            // The opacity equals progress directly: _Alpha 0 shows pure black, 0.3 shows the image
            // at 30 percent over black, and 1 shows the full image.
            matrix[3, 3] = (float)(_Alpha);
            attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

            g.CompositingQuality = CompositingQuality.HighQuality;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            // SourceCopy makes the black layer replace the previous frame completely, and
            // SourceOver then blends the faded image onto it.
            g.CompositingMode = CompositingMode.SourceCopy;
            g.DrawImageUnscaled(_Black, 0, 0);
            g.CompositingMode = CompositingMode.SourceOver;
            g.DrawImage(_CachedSrc, new Rectangle(0, 0, _FrameBuffer.Width, _FrameBuffer.Height), 0, 0, _FrameBuffer.Width, _FrameBuffer.Height, GraphicsUnit.Pixel, attributes);
            g.Dispose();
            attributes.Dispose();

        }
        public void End()
        {
            // Each cache is disposed and nulled, so a second End is harmless and Begin can run
            // again.
            if (_CachedSrc != null)
            {
                _CachedSrc.Dispose();
                _CachedSrc = null;
            }
            if (_Black != null)
            {
                _Black.Dispose();
                _Black = null;
            }
        }
    }

}
