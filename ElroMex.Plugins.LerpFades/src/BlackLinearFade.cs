/*
 * Renders a two-stage crossing that darkens the source image to solid black during the first half
 * of progress and then brings the destination image up out of black during the second half. Begin
 * prepares three images the size of the frame buffer once: the source and the destination, each
 * drawn onto a black canvas at a rectangle computed by TwoRectanglesPacker, plus a plain black
 * image. Proccess rebuilds every frame from these cached images with a ColorMatrix that scales
 * alpha. End disposes them, so Begin must run before any Proccess call and End after the last one.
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

    public class BlackLinearFade : IPluginCrossing
    {
        /// <summary>
        /// Created by Begin at the frame buffer's size and released by End; null outside that
        /// window.
        /// </summary>
        private Image _CachedSrc, _Black, _CachedDst;

        public string Name
        {
            get { return "[Fade][Linear][Black]"; }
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
            get { return new string[]{"Linear fade from the source image to a solid black image",
                "and after fade from the black image to the destination."}; }
        }
        /// <summary>
        /// There are no settings to store, so nothing is written or read, and CanConfigure returns
        /// false to match the empty Configure.
        /// </summary>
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
        public void Begin(double _CrossingTime, Bitmap _Src, Bitmap _Dst, Bitmap _FrameBuffer)
        {
            // Each rectangle is where the packer places the image inside the frame buffer,
            // computed from the image size and the frame buffer size; it becomes the DrawImage
            // target below.
            Rectangle srcRectangle = TwoRectanglesPacker.Pack(_Src.Width, _Src.Height, _FrameBuffer.Width, _FrameBuffer.Height),
                dstRectangle = TwoRectanglesPacker.Pack(_Dst.Width, _Dst.Height, _FrameBuffer.Width, _FrameBuffer.Height);
            // Copying the frame buffer gives each cache its exact width and height, which lets
            // Proccess draw them unscaled at 0,0 to cover the whole frame.
            _CachedSrc = new Bitmap(_FrameBuffer);
            _CachedDst = new Bitmap(_FrameBuffer);
            _Black = new Bitmap(_FrameBuffer);
            // RENDER
            Graphics
                gSrc = Graphics.FromImage(_CachedSrc),
                gDst = Graphics.FromImage(_CachedDst),
                gBlack = Graphics.FromImage(_Black);
            gSrc.CompositingQuality = CompositingQuality.HighQuality;
            gSrc.InterpolationMode = InterpolationMode.HighQualityBicubic;
            gDst.CompositingQuality = CompositingQuality.HighQuality;
            gDst.InterpolationMode = InterpolationMode.HighQualityBicubic;
            // Clearing to black first means any part of the frame outside the packed rectangle
            // shows black instead of the copied frame-buffer pixels.
            gSrc.Clear(Color.Black);
            gDst.Clear(Color.Black);
            gBlack.Clear(Color.Black);
            gSrc.DrawImage(_Src, srcRectangle, new Rectangle(0, 0, _Src.Width, _Src.Height), GraphicsUnit.Pixel);
            gDst.DrawImage(_Dst, dstRectangle, new Rectangle(0, 0, _Dst.Width, _Dst.Height), GraphicsUnit.Pixel);
            // Only the Graphics objects are released here; the bitmaps they drew into stay in the
            // fields until End.
            gSrc.Dispose();
            gDst.Dispose();
            gBlack.Dispose();
        }
        public void Update(double _T)
        {
        }
        /// <summary>
        /// _Alpha is the crossing progress; _Src and _Dst are not read here, because the caches
        /// prepared by Begin are drawn instead.
        /// </summary>
        public void Proccess(double _Alpha, Bitmap _Src, Bitmap _Dst, Bitmap _FrameBuffer)
        {
            Graphics g = Graphics.FromImage(_FrameBuffer);

            // COLOR FADE MATRIX
            ColorMatrix matrix = new ColorMatrix();
            ImageAttributes attributes = new ImageAttributes();
            // Ones on the diagonal pass red, green, blue and alpha through unchanged, so after
            // [3,3] is set the overlaid image keeps its colours and only gets a uniform opacity.
            for (int i = 0; i < 5; i++)
                matrix[i, i] = 1;
            if (_Alpha <= 0.5)
            {
                // First half: the black overlay's opacity rises from 0 to 1 as _Alpha goes from 0
                // to 0.5; _Alpha 0.25 gives 0.5, so black covers the source at half strength.
                matrix[3, 3] = (float)(2.0 * _Alpha);
                attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

                g.CompositingQuality = CompositingQuality.HighQuality;
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                // SourceCopy overwrites the frame buffer's pixels outright, alpha included, so
                // nothing from the previous frame shows through; SourceOver is then restored so
                // the faded layer blends on top.
                g.CompositingMode = CompositingMode.SourceCopy;
                g.DrawImageUnscaled(_CachedSrc, 0, 0);
                g.CompositingMode = CompositingMode.SourceOver;
                g.DrawImage(_Black, new Rectangle(0, 0, _FrameBuffer.Width, _FrameBuffer.Height), 0, 0, _FrameBuffer.Width, _FrameBuffer.Height, GraphicsUnit.Pixel, attributes);
            }
            else
            {
                // Second half: the opacity starts again from 0, now over a black base; _Alpha 0.75
                // gives 0.5, and _Alpha 1.0 gives 1, which leaves only the destination.
                matrix[3, 3] = (float)(2.0 * (_Alpha - 0.5));
                attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

                g.CompositingQuality = CompositingQuality.HighQuality;
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.CompositingMode = CompositingMode.SourceCopy;
                g.DrawImageUnscaled(_Black, 0, 0);
                g.CompositingMode = CompositingMode.SourceOver;
                g.DrawImage(_CachedDst, new Rectangle(0, 0, _FrameBuffer.Width, _FrameBuffer.Height), 0, 0, _FrameBuffer.Width, _FrameBuffer.Height, GraphicsUnit.Pixel, attributes);
            }


            // A new Graphics and a new ImageAttributes are made for each frame, so both are
            // disposed on every call.
            g.Dispose();
            attributes.Dispose();

        }
        public void End()
        {
            // Each field is checked and then set to null, so calling End again does nothing and a
            // later Begin can allocate fresh images.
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
            if (_Black != null)
            {
                _Black.Dispose();
                _Black = null;
            }
        }
    }

}
