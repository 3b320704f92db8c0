/*
 * Renders a crossing from one image to another as a linear crossfade overlaid with a glass-like
 * refraction whose displacement comes from a time-varying 3D Perlin noise height map. Begin fits
 * both images into framebuffer-sized cached bitmaps and allocates the height maps. Update advances
 * time and, on every other call, builds a new noise map and averages it with the previous one to
 * get an in-between map. Proccess blends the cached images into the frame buffer, then displaces
 * its pixels by the gradient of the current map, and End releases the bitmaps. Begin must run
 * first, since Update and Proccess use the bitmaps and maps it creates.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml;
using System.Drawing.Drawing2D;
using QUASALIX.Math.Numeric.Random;
using QUASALIX.Math.Numeric.Interpolation;
using QUASALIX.Math.Geometry.Rectangles;

namespace ElroMex.Plugins.Glass
{
  /// <summary>
  /// Glass deformation using perlin noise. Blending is linear.
  /// </summary>
  public class GlassPerlinNoise : ElroMex.Core.IPluginCrossing
  {
    #region Constants and Variables
      private Bitmap            _CachedSrc;
      private Bitmap            _CachedDst;
      /// <summary>
      /// Output of _ApplyHeightMap, reused and overwritten on every call.
      /// </summary>
      private Bitmap            _RefractedFrame;
      /// <summary>
      /// Used only when Proccess runs before the first Update has built the interleaved maps.
      /// </summary>
      private int[]             _hMap;
      /// <summary>
      /// Maps 0 and 2 are built from noise two time steps apart, and map 1 is their average;
      /// Proccess shows them in the order 0, 1, 2.
      /// </summary>
      private int[]             _hMapInterleaved0;
      private int[]             _hMapInterleaved1;
      private int[]             _hMapInterleaved2;
      private int               _frame;
      /// <summary>
      /// -1 until the first Update; afterwards the index of the map Proccess draws next, reset to 0
      /// by every Update that builds a map.
      /// </summary>
      private int               _sub;
      /// <summary>
      /// Sum of all time steps passed to Update, used as the noise time coordinate.
      /// </summary>
      private double            _alphaLocal;
      /// <summary>
      /// Scales noise frequency with frame size, e.g. a 1280x720 buffer gives 720 / 640 = 1.125, so
      /// 0.025 becomes 0.028125 per pixel.
      /// </summary>
      private double            _aspect;
    #endregion
    #region Interface of IPlugin
      public string Name     { get { return "[Glass][PerlinNoise][Linear]"; } }
      public string Version  { get { return "1.0"; } }
      public string Build    { get { return "000"; } }
      public string[] Description  { get { return new string[] { "Glass deformation using perlin noise. Blending is linear." }; } }
      public void SaveConfiguration(XmlDocument _Doc, XmlNode _Add){}
      public void LoadConfiguration(XmlNode _Node) { }
      public bool CanConfigure    { get { return false; } }
      public void Configure()   { }
    #endregion
    #region Interface of IPluginCrossing
      public void Begin(double _CrossingTime, Bitmap _Src, Bitmap _Dst, Bitmap _FrameBuffer)
      {
        // Проецируем картинку _Src на _FrameBuffer по всем правилам, получая картинку _CachedSrc
        Rectangle RectSrc = TwoRectanglesPacker.Pack(_Src.Width, _Src.Height, _FrameBuffer.Width, _FrameBuffer.Height);
        // Проецируем картинку _Dst на _FrameBuffer по всем правилам, получая картинку _CachedDst
        Rectangle RectDst = TwoRectanglesPacker.Pack(_Dst.Width, _Dst.Height, _FrameBuffer.Width, _FrameBuffer.Height);
        // Подготовка кэшированных изображений
        _CachedSrc = new Bitmap(_FrameBuffer.Width, _FrameBuffer.Height, PixelFormat.Format32bppArgb);
        // All three bitmaps match the frame buffer size, which _ApplyHeightMap and the height maps
        // rely on.
        _CachedDst = new Bitmap(_FrameBuffer.Width, _FrameBuffer.Height, PixelFormat.Format32bppArgb);
        _RefractedFrame = new Bitmap(_FrameBuffer.Width, _FrameBuffer.Height, PixelFormat.Format32bppArgb);
        // Отрисовка
        Graphics GFXSrc = Graphics.FromImage(_CachedSrc);
        Graphics GFXDst = Graphics.FromImage(_CachedDst);
        GFXSrc.CompositingQuality = CompositingQuality.HighQuality;
        GFXSrc.InterpolationMode  = InterpolationMode.HighQualityBicubic;
        GFXDst.CompositingQuality = CompositingQuality.HighQuality;
        GFXDst.InterpolationMode  = InterpolationMode.HighQualityBicubic;
        // Areas of the buffer not covered by the packed rectangle stay black.
        GFXSrc.Clear(Color.Black);
        GFXDst.Clear(Color.Black);
        GFXSrc.DrawImage(_Src, RectSrc,  new Rectangle(0, 0, _Src.Width, _Src.Height), GraphicsUnit.Pixel);
        GFXDst.DrawImage(_Dst, RectDst, new Rectangle(0, 0, _Dst.Width, _Dst.Height), GraphicsUnit.Pixel);
        // Подготовительные работы
        _hMap = new int[_FrameBuffer.Width * _FrameBuffer.Height];
        _hMapInterleaved0 = new int[_FrameBuffer.Width * _FrameBuffer.Height];
        _hMapInterleaved1 = new int[_FrameBuffer.Width * _FrameBuffer.Height];
        _hMapInterleaved2 = new int[_FrameBuffer.Width * _FrameBuffer.Height];
        GFXSrc.Dispose();
        GFXDst.Dispose();
        _frame = 0;
        _sub = -1;
        _alphaLocal = 0;
        _aspect = Math.Min(_FrameBuffer.Width, _FrameBuffer.Height) / 640.0f;
      }
      unsafe private void _Interpolate()
      {
        int i;
        fixed (int* F05 = _hMapInterleaved0)
          fixed (int* F10 = _hMapInterleaved2)
            fixed (int* F15 = _hMapInterleaved1)
            {
              int* P05 = F05;
              int* P10 = F10;
              int* P15 = F15;
              // Addition binds tighter than >>, so each entry of map 1 is (map0 + map2) / 2
              // rounded down; for example, 100 and 151 give 125.
              for (i = 0; i < _hMapInterleaved0.Length; ++i, ++P05, ++P10, ++P15)
                *P15 = *P05 + *P10 >> 1;
            }
      }
      public void Update(double _T)
      {
        _alphaLocal += _T;
        // В два раза занизим время расчетов.
        _frame++;
        // The counter is incremented first, so the first call computes, the second returns, and so
        // on.
        if (0 == _frame % 2)
          return;
        if (_sub == -1)
        {
          _BuildHeightMap((float)_alphaLocal, 0.025f * (float)_aspect, 0.025f * (float)_aspect, 13.0f, _hMapInterleaved0, _CachedSrc.Width, _CachedSrc.Height);
          // Map 2 lies two time steps ahead, matching the two calls between computing frames.
          _BuildHeightMap((float)(_alphaLocal + 2 * _T), 0.025f * (float)_aspect, 0.025f * (float)_aspect, 13.0f, _hMapInterleaved2, _CachedSrc.Width, _CachedSrc.Height);
          _Interpolate();
          _sub = 0;
        }
        else
        {
          // The old future map becomes the current one, so only one new map is computed per cycle.
          int[] T = _hMapInterleaved0;
          _hMapInterleaved0 = _hMapInterleaved2;
          _hMapInterleaved2 = T;
          _BuildHeightMap((float)(_alphaLocal + 2 * _T), 0.025f * (float)_aspect, 0.025f * (float)_aspect, 13.0f, _hMapInterleaved2, _CachedSrc.Width, _CachedSrc.Height);
          _Interpolate();
          _sub = 0;
        }
      }
      static private float _PerlinNoiseRnd(int _Seed)
      {
        int X = (_Seed << 13) ^ _Seed;
        // The masked value is in 0..2^31-1, so Y lies in (-1, 1] and the returned value in (0, 1].
        double Y = 1.0 - ((X * (X * X * 15731 + 789221) + 1376312589) & 0x7fffffff) / 1073741824.0;
        return (float)((Y + 1.0) / 2.0);
      }
      static private float _Interpolation(float _x, float _y, float _alpha)
      {
        // Linear blend: alpha 0 gives _x, alpha 1 gives _y.
        return _x * (1.0f - _alpha) + _alpha * _y;
      }
      unsafe public void _BuildHeightMap(float _Alpha, float _scaleX, float _scaleY, float _scaleT, int[] _Out, int _Width, int _Height)
      {
        int i, j;
        fixed (int* F10 = _Out)
        {
          PerlinNoise3Float Noise = PerlinNoise3Float.Build(_PerlinNoiseRnd, _Interpolation, 57, 2513);
          int* P10 = F10;
          // Fills _Out row by row, so index = row * _Width + column, the layout _ApplyHeightMap
          // expects.
          for (i = 0; i < _Height; ++i)
            for (j = 0; j < _Width; ++j, ++P10)
              *P10 = (int)(255.0f * Noise.RandomFloat(i * _scaleX, j * _scaleY, _scaleT * _Alpha, 0.5f, 3));
        }
      }
      unsafe public Bitmap _ApplyHeightMap(double _Refraction, int[] _in, Bitmap _Frame)
      {
        int i, j, k, d;
        Bitmap Result = _RefractedFrame;
        fixed (int* F10 = _in)
        {
          // Refraction as fixed point with 14 fraction bits, undone by the >> 14 shifts below.
          k = (int)(_Refraction * 16384);
          int* P10 = F10;
          BitmapData SrcData = _Frame.LockBits(new Rectangle(0, 0, _Frame.Width, _Frame.Height), 
            System.Drawing.Imaging.ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
          BitmapData DstData = Result.LockBits(new Rectangle(0, 0, Result.Width, Result.Height), 
            System.Drawing.Imaging.ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
          uint* SrcPtr, DstPtr, SrcPtrEnd, DstPtrEnd;
          int SrcStep, DstStep;
          SrcPtr = (uint*)SrcData.Scan0.ToPointer();
          DstPtr = (uint*)DstData.Scan0.ToPointer();
          SrcStep = SrcData.Stride >> 2;
          DstStep = DstData.Stride >> 2;
          // The last row is skipped here because each pixel reads the height one row below; it is
          // copied unchanged afterwards.
          for (i = 0; i < _Frame.Height - 1; ++i)
          {
            SrcPtrEnd = SrcPtr + i * SrcStep;
            DstPtrEnd = DstPtr;
            d = 0;
            for (j = 0; d < _Frame.Width-1; ++j, ++d, ++P10, ++SrcPtrEnd, ++DstPtrEnd)
            {
              int x, y, z;
              // F10[j] *z
              z = k * P10[0];
              // Displacement is height times the difference to the right neighbour; for example, k
              // = 546, heights 200 and 190 give z = 109200, and 1092000 >> 14 = 66, so the pixel
              // samples 66 columns to the left.
              x = -((z * (P10[0] - P10[1])) >> 14);
              y = -((z * (P10[0] - P10[_Frame.Width])) >> 14);
              x += d; y += i;                
              // Clamping keeps the sample inside the source frame.
              if (x < 0)
                x = 0;
              else if (x >= _Frame.Width)
                x = _Frame.Width - 1;
              if (y < 0)
                y = 0;
              else if (y >= _Frame.Height)
                y = _Frame.Height - 1;
              *DstPtrEnd = SrcPtr[x + y * SrcStep];
            }
            // last in a row - copy
            *DstPtrEnd = *SrcPtrEnd;
            // Skips the last column's height so P10 starts the next row aligned with it.
            ++P10;
            DstPtr += DstStep;
          }
          // The bottom row is copied straight from the source.
          SrcPtrEnd = SrcPtr + (_Frame.Height - 1) * SrcStep;
          DstPtrEnd = DstPtr;
          d = 0;
          for (j = 0; d < _Frame.Width; ++j, ++d, ++SrcPtrEnd, ++DstPtrEnd)
            *DstPtrEnd = *SrcPtrEnd;
          _Frame.UnlockBits(SrcData);
          Result.UnlockBits(DstData);
        }
        return Result;
      }
      public void Proccess(double _Alpha, Bitmap _Src, Bitmap _Dst, Bitmap _FrameBuffer)
      {
        Graphics GFX = Graphics.FromImage(_FrameBuffer);
        ColorMatrix CM = new ColorMatrix();
        ImageAttributes IA = new ImageAttributes();
        int i;
        float refraction;
        for (i = 0; i < 5; ++i)
          CM[i, i] = 1.0f;
        // With an identity matrix otherwise, only the alpha channel of _CachedDst is scaled by
        // _Alpha, giving the linear blend.
        CM[3, 3] = (float)_Alpha;
        IA.SetColorMatrix(CM, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
        GFX.CompositingQuality = CompositingQuality.HighQuality;
        GFX.InterpolationMode = InterpolationMode.HighQualityBicubic;
        // SourceCopy replaces the whole buffer with the source image before the faded destination
        // is drawn over it.
        GFX.CompositingMode = CompositingMode.SourceCopy;
        GFX.DrawImageUnscaled(_CachedSrc, 0, 0);
        GFX.CompositingMode = CompositingMode.SourceOver;
        GFX.DrawImage(_CachedDst, new Rectangle(0, 0, _FrameBuffer.Width, _FrameBuffer.Height), 0, 0,
          _FrameBuffer.Width, _FrameBuffer.Height, GraphicsUnit.Pixel, IA);
        // The refraction end values are 0 and 1/30 in the first half and 1/30 and 0 in the second,
        // each with the square root of the doubled progress within its half as position.
        if (_Alpha <= 0.5)
          refraction = (float)Interpolator.Linear(0.0, 1.0 / 15.0 / 2.0, Math.Sqrt(_Alpha * 2));
        else
          refraction = (float)Interpolator.Linear(1.0 / 15.0 / 2.0, 0, Math.Sqrt((_Alpha - 0.5) * 2));
        // A negative _sub means Update has not run yet, so a map is built directly for this frame,
        // on the same time base and noise scale as Update's maps.
        if (_sub < 0)
        {
          _BuildHeightMap((float)_alphaLocal, 0.025f * (float)_aspect, 0.025f * (float)_aspect, 13.0f, _hMap, _FrameBuffer.Width, _FrameBuffer.Height);
          GFX.DrawImageUnscaled(_ApplyHeightMap(refraction, _hMap, _FrameBuffer), 0, 0);
        }
        else
        {
          // Each Proccess call after an Update moves to the next map; once _sub passes 2, map 2 is
          // reused until the next Update resets it.
          if (_sub == 0)
            GFX.DrawImageUnscaled(_ApplyHeightMap(refraction, _hMapInterleaved0, _FrameBuffer), 0, 0);
          else if (_sub == 1)
            GFX.DrawImageUnscaled(_ApplyHeightMap(refraction, _hMapInterleaved1, _FrameBuffer), 0, 0);
          else
            GFX.DrawImageUnscaled(_ApplyHeightMap(refraction, _hMapInterleaved2, _FrameBuffer), 0, 0);
          _sub++;
        }
        GFX.Dispose();
        IA.Dispose();
      }
      public void End()
      {
        // Each bitmap is set to null after disposal, so a repeated End skips it.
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
        if (_RefractedFrame != null)
        {
          _RefractedFrame.Dispose();
          _RefractedFrame = null;
        }
      }
    #endregion
  }
}
