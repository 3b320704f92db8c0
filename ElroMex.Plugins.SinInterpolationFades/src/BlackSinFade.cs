/*
 * Renders a two-stage transition into a frame buffer: the source image fades to solid black during
 * the first half of the crossing, then the black gives way to the destination during the second
 * half. Begin builds three bitmaps the size of the frame buffer. Proccess redraws the frame buffer
 * from them for each _Alpha. End releases them. The calls must therefore run in the order Begin,
 * any number of Proccess calls, then End. In each half, the overlay's opacity comes from
 * Interpolator.Calibration.Sin applied to that half's progress, rescaled so that _Alpha 0..1 maps
 * to 0..1 twice.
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
    public class BlackSinFade : IPluginCrossing
    {
          /// <summary>
          /// Letterboxed source, solid black and letterboxed destination, each the size of the
          /// frame buffer. They are set in Begin, read by Proccess and released and set to null by
          /// End.
          /// </summary>
          Image _CachedSrc;
          Image _Black;
          Image _CachedDst;

        #region Metainformation

        public string Name
        {
          get
          {
            return "[Fade][Sinus][Black]";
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
                "Sinus fade from the source image to a solid black image",
                "and after fade from the black image to the destination." };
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
        /// No settings exist; the save, load and configure methods read and store nothing.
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
          // Pack returns the rectangle inside the frame buffer where each image is drawn. Source
          // and destination can have different sizes, so each gets its own region.
          Rectangle SrcRegion = TwoRectanglesPacker.Pack(_Src.Width, _Src.Height, _FrameBuffer.Width, _FrameBuffer.Height);
          Rectangle DstRegion = TwoRectanglesPacker.Pack(_Dst.Width, _Dst.Height, _FrameBuffer.Width, _FrameBuffer.Height);
          // Copying the frame buffer gives each cache the frame buffer's width and height, so
          // Proccess can draw them at 0,0 without scaling. The copied pixels are overwritten by
          // the Clear calls below.
          _CachedSrc = new Bitmap(_FrameBuffer);
           _CachedDst = new Bitmap(_FrameBuffer);
          _Black = new Bitmap(_FrameBuffer);
          Graphics Src = Graphics.FromImage(_CachedSrc);
          Graphics Dst = Graphics.FromImage(_CachedDst);
          Graphics Black = Graphics.FromImage(_Black);

          Src.CompositingQuality = CompositingQuality.HighQuality;
          Src.InterpolationMode = InterpolationMode.HighQualityBicubic;

          Dst.CompositingQuality = CompositingQuality.HighQuality;
          Dst.InterpolationMode = InterpolationMode.HighQualityBicubic;
          // Clearing first means any area outside SrcRegion or DstRegion is black instead of
          // showing old frame-buffer pixels.
          Src.Clear(Color.Black);
          Dst.Clear(Color.Black);
          Black.Clear(Color.Black);
          
          // The images are scaled into their regions once here, so each frame only has to
          // composite and never resamples the originals.
          Src.DrawImage(_Src, SrcRegion, new Rectangle(0, 0, _Src.Width, _Src.Height), GraphicsUnit.Pixel);
          Dst.DrawImage(_Dst, DstRegion, new Rectangle(0, 0, _Dst.Width, _Dst.Height), GraphicsUnit.Pixel);

          // Only the Graphics objects are released here; the bitmaps stay alive for Proccess until
          // End.
          Src.Dispose();
          Dst.Dispose();
          Black.Dispose();
        }

        public void Update(double _T)
        {
        }

        public void Proccess(double _Alpha,Bitmap _Src, Bitmap _Dst, Bitmap _FrameBuffer)
        {
          Graphics Final = Graphics.FromImage(_FrameBuffer);
          ColorMatrix Cm = new ColorMatrix();
          ImageAttributes Ia = new ImageAttributes();
          // Identity matrix, so colours pass through unchanged. Only entry [3,3] is changed below,
          // and it multiplies every pixel's alpha by that factor.
          for (int i = 0 ; i < 5 ; i++) Cm[i, i] = 1.0F;

          // First half: black is laid over the source. For example, _Alpha 0.25 gives Sin(0.5).
          // _Alpha exactly 0.5 also lands here, with argument 1.0, the end of this half's range.
          if (_Alpha <= 0.5)
          {
            Cm[3, 3] = (float)Interpolator.Calibration.Sin(2 * _Alpha);
            Ia.SetColorMatrix(Cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            Final.CompositingQuality = CompositingQuality.HighQuality;
            Final.InterpolationMode = InterpolationMode.HighQualityBicubic;
            // SourceCopy replaces the frame-buffer pixels outright, so nothing from the previous
            // frame shows through the blend.
            Final.CompositingMode = CompositingMode.SourceCopy;
            Final.DrawImageUnscaled(_CachedSrc, 0, 0);
            // SourceOver blends the overlay by its scaled alpha on top of the base just drawn.
            Final.CompositingMode = CompositingMode.SourceOver;
            Final.DrawImage(_Black, new Rectangle(0, 0, _FrameBuffer.Width, _FrameBuffer.Height),
                0, 0, _FrameBuffer.Width, _FrameBuffer.Height, GraphicsUnit.Pixel, Ia);
          }
          else
          {
            // Second half: black is now the base and the destination is the overlay. For example,
            // _Alpha 0.75 gives 2*(0.75-0.5) = 0.5, and _Alpha 1.0 gives 1.0.
            Cm[3, 3] = (float)Interpolator.Calibration.Sin(2 * (_Alpha -0.5));
            Ia.SetColorMatrix(Cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            Final.CompositingQuality = CompositingQuality.HighQuality;
            Final.InterpolationMode = InterpolationMode.HighQualityBicubic;
            Final.CompositingMode = CompositingMode.SourceCopy;
            Final.DrawImageUnscaled(_Black, 0, 0);
            Final.CompositingMode = CompositingMode.SourceOver;
            Final.DrawImage(_CachedDst, new Rectangle(0, 0, _FrameBuffer.Width, _FrameBuffer.Height),
                0, 0, _FrameBuffer.Width, _FrameBuffer.Height, GraphicsUnit.Pixel, Ia);
          }
          // The Graphics and ImageAttributes objects are created on every call, so they are
          // released on every call.
          Final.Dispose();
          Ia.Dispose();
        }

        public void End()
        {
          // The null checks let End run twice, or without Begin, harmlessly. After End, Begin must
          // run again before Proccess, because Proccess draws from these fields.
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

        #endregion
    }
}
