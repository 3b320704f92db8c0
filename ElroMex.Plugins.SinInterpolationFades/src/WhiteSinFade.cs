/*
 * Renders a two-stage transition into a frame buffer: the source image fades to solid white during
 * the first half of the crossing, then the white gives way to the destination during the second
 * half. Begin prepares three bitmaps the size of the frame buffer: letterboxed source, letterboxed
 * destination and a white sheet. Proccess composites two of them into the frame buffer for each
 * _Alpha. End disposes them, so Begin must run before any Proccess call. In each half, the
 * overlay's opacity is Interpolator.Calibration.Sin of that half's progress, rescaled to 0..1.
 */
using System;
using System.Drawing;
using System.Xml;
using ElroMex.Core;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using QUASALIX.Math.Numeric;
using QUASALIX.Math.Geometry;
using QUASALIX.Math.Geometry.Rectangles;
using QUASALIX.Math.Numeric.Interpolation;

namespace ElroMex.Plugins.SinInterpolationFades
{
    public class WhiteSinFade : IPluginCrossing
    {
          /// <summary>
          /// Bitmaps the size of the frame buffer, shared between Begin, Proccess and End; they are
          /// null outside a Begin/End pair.
          /// </summary>
          Image _CachedSrc;
          Image _White;
          Image _CachedDst;

        #region Metainformation

        public string Name
        {
          get
          {
            return "[Fade][Sinus][White]";
          }
        }

        public string Version
        {
          get
          {
            return "1.0";
          }
        }

        public string Build
        {
          get
          {
            return "000";
          }
        }

        public string[] Description
        {
          get
          {
            return new string[] {
                "Sinus fade from the source image to a solid white image",
                "and after fade from the white image to the destination." };
          }
        }
      
        #endregion

        #region IPluginBase Members

        public void SaveConfiguration(XmlDocument _Doc, XmlNode _Add)
        {

        }
        
        public void LoadConfiguration(XmlNode _Node)
        {
            
        }

        /// <summary>
        /// Nothing is configurable; the configuration methods are empty, so no state is saved or
        /// loaded.
        /// </summary>
        public bool CanConfigure
        {
          get
          {
            return false;
          }
        }
        
        public void Configure()
        {
          
        }

        #endregion
        #region IPluginCrossing Members

        public void Begin(double _CrossingTime, Bitmap _Src, Bitmap _Dst, Bitmap _FrameBuffer)
        {
          // Each image gets its own region from Pack, because source and destination sizes can
          // differ from each other and from the frame buffer.
          Rectangle SrcRegion = TwoRectanglesPacker.Pack(_Src.Width, _Src.Height, _FrameBuffer.Width, _FrameBuffer.Height);
          Rectangle DstRegion = TwoRectanglesPacker.Pack(_Dst.Width, _Dst.Height, _FrameBuffer.Width, _FrameBuffer.Height);
          // Constructing from the frame buffer fixes each bitmap's size to match it, which lets
          // Proccess draw them unscaled at 0,0.
          _CachedSrc = new Bitmap(_FrameBuffer);
           _CachedDst = new Bitmap(_FrameBuffer);
          _White= new Bitmap(_FrameBuffer);
          Graphics Src = Graphics.FromImage(_CachedSrc);
          Graphics Dst = Graphics.FromImage(_CachedDst);
          Graphics White = Graphics.FromImage(_White);

          Src.CompositingQuality = CompositingQuality.HighQuality;
          Src.InterpolationMode = InterpolationMode.HighQualityBicubic;

          Dst.CompositingQuality = CompositingQuality.HighQuality;
          Dst.InterpolationMode = InterpolationMode.HighQualityBicubic;
          // The letterbox bars around the images are black even in this fade; only the midpoint
          // sheet is white.
          Src.Clear(Color.Black);
          Dst.Clear(Color.Black);
          White.Clear(Color.White);
          
          // The bicubic scaling into each region happens once here rather than on every frame.
          Src.DrawImage(_Src, SrcRegion, new Rectangle(0, 0, _Src.Width, _Src.Height), GraphicsUnit.Pixel);
          Dst.DrawImage(_Dst, DstRegion, new Rectangle(0, 0, _Dst.Width, _Dst.Height), GraphicsUnit.Pixel);

          // The drawing surfaces are released now, but the bitmaps are kept until End.
          Src.Dispose();
          Dst.Dispose();
          White.Dispose();
        }

        public void Update(double _T)
        {
        }

        public void Proccess(double _Alpha,Bitmap _Src, Bitmap _Dst, Bitmap _FrameBuffer)
        {
          Graphics Final = Graphics.FromImage(_FrameBuffer);
          ColorMatrix Cm = new ColorMatrix();
          ImageAttributes Ia = new ImageAttributes();
          // Starting from identity leaves red, green and blue untouched. Entry [3,3] then becomes
          // the alpha multiplier for the overlay.
          for (int i = 0 ; i < 5 ; i++) Cm[i, i] = 1.0F;

          // For _Alpha up to and including 0.5, white is laid over the source. For example, _Alpha
          // 0.2 gives Sin(0.4), and _Alpha 0.5 gives Sin(1.0).
          if (_Alpha <= 0.5)
          {
            Cm[3, 3] = (float)Interpolator.Calibration.Sin(2 * _Alpha);
            Ia.SetColorMatrix(Cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            Final.CompositingQuality = CompositingQuality.HighQuality;
            Final.InterpolationMode = InterpolationMode.HighQualityBicubic;
            // SourceCopy writes the base image straight into the frame buffer, discarding whatever
            // the previous frame left there.
            Final.CompositingMode = CompositingMode.SourceCopy;
            Final.DrawImageUnscaled(_CachedSrc, 0, 0);
            // Switching to SourceOver lets the overlay's reduced alpha blend it over the base.
            Final.CompositingMode = CompositingMode.SourceOver;
            Final.DrawImage(_White, new Rectangle(0, 0, _FrameBuffer.Width, _FrameBuffer.Height),
                0, 0, _FrameBuffer.Width, _FrameBuffer.Height, GraphicsUnit.Pixel, Ia);
          }
          else
          {
            // Above 0.5 the factor's input restarts from near 0. For example, _Alpha 0.6 gives
            // 2*(0.6-0.5) = 0.2, so the destination is blended over white.
            Cm[3, 3] = (float)Interpolator.Calibration.Sin(2 * (_Alpha -0.5));
            Ia.SetColorMatrix(Cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            Final.CompositingQuality = CompositingQuality.HighQuality;
            Final.InterpolationMode = InterpolationMode.HighQualityBicubic;
            Final.CompositingMode = CompositingMode.SourceCopy;
            Final.DrawImageUnscaled(_White, 0, 0);
            Final.CompositingMode = CompositingMode.SourceOver;
            Final.DrawImage(_CachedDst, new Rectangle(0, 0, _FrameBuffer.Width, _FrameBuffer.Height),
                0, 0, _FrameBuffer.Width, _FrameBuffer.Height, GraphicsUnit.Pixel, Ia);
          }
          // Each call creates its own Graphics and ImageAttributes objects, so it releases them
          // before returning.
          Final.Dispose();
          Ia.Dispose();
        }

        public void End()
        {
          // Disposing and then setting each field to null makes repeated End calls harmless;
          // Proccess must not run again until Begin restores them.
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
          if (_White != null)
          {
              _White.Dispose();
              _White = null;
          }
        }

        #endregion
    }
}
