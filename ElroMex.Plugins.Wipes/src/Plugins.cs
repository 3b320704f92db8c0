/*
 * Wipe transitions that replace a source picture with a destination picture in a frame buffer, as
 * IPluginCrossing plugins: three with a hard edge (bottom-top, top-bottom, right-left) and one
 * bottom-top with a graded soft edge. Each plugin needs Begin first, then any number of Proccess
 * calls with a progress value _Alpha, then End. Begin draws both pictures into private caches
 * sized like the frame buffer, each over black at the rectangle TwoRectanglesPacker.Pack returns.
 * Proccess composes every frame from those caches, and End disposes them. The soft-edge plugin
 * also keeps a radius that SaveConfiguration, LoadConfiguration and the SoftEdgeConfigure dialog
 * write and read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Xml;
using ElroMex.Core;
using ElroMex.Plugins.Wipes.GUI;
using QUASALIX.Math.Geometry.Rectangles;
using QUASALIX.Math.Numeric.Interpolation;

namespace ElroMex.Plugins.Wipes
{
  /// <summary>
  /// Wipe vertically with hard edge (bottom to top) 
  /// </summary>
  public class VerticalWipeHardEdgeBT : IPluginCrossing
  {
    /// <summary>
    /// The source picture placed on black at frame-buffer size by Begin, and its destination
    /// counterpart below; both are null before Begin and after End.
    /// </summary>
    private Bitmap _CachedSrc;
    private Bitmap _CachedDst;

    public string Name
    {
      get { return "[Wipe][Vertical][Bottom-Top][HardEdge]"; }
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
      get
      {
        List<string> Lines = new List<string>();

        Lines.Add("Vertical bottom-top wipe blending. No edge filtering.");

        return Lines.ToArray();
      }
    }

    public void SaveConfiguration(XmlDocument _Doc, XmlNode _Add)
    {
    }
    public void LoadConfiguration(XmlNode _Node)
    {
    }
    /// <summary>
    /// Returns false, and Configure, SaveConfiguration and LoadConfiguration have empty bodies:
    /// this wipe keeps no settings.
    /// </summary>
    public bool CanConfigure
    {
      get { return false; }
    }
    public void Configure()
    {
    }
    /// <summary>
    /// Fills both caches once per crossing, so each Proccess call only copies pixel blocks and
    /// never rescales the input pictures.
    /// </summary>
    public void Begin(double _CrossingTime, Bitmap _Src, Bitmap _Dst, Bitmap _FrameBuffer)
    {
      // Pack receives the picture's size and the frame buffer's size; the rectangle it returns is
      // where that picture lands inside its cache.
      Rectangle SrcRect = TwoRectanglesPacker.Pack(_Src.Width, _Src.Height, _FrameBuffer.Width, _FrameBuffer.Height);
      Rectangle DstRect = TwoRectanglesPacker.Pack(_Dst.Width, _Dst.Height, _FrameBuffer.Width, _FrameBuffer.Height);

      // new Bitmap(Image) yields a bitmap with the frame buffer's size; the pixels it copies do
      // not matter, because Clear below overwrites them.
      _CachedSrc = new Bitmap(_FrameBuffer);
      _CachedDst = new Bitmap(_FrameBuffer);

      Graphics SrcGraphic = Graphics.FromImage(_CachedSrc);
      Graphics DstGraphics = Graphics.FromImage(_CachedDst);

      SrcGraphic.CompositingQuality = CompositingQuality.HighQuality;
      SrcGraphic.InterpolationMode = InterpolationMode.HighQualityBicubic;
      DstGraphics.CompositingQuality = CompositingQuality.HighQuality;
      DstGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

      // Black is left wherever the packed rectangle does not reach.
      SrcGraphic.Clear(Color.Black);
      DstGraphics.Clear(Color.Black);

      SrcGraphic.DrawImage(_Src, SrcRect, // dest rect
        new Rectangle(0, 0, _Src.Width, _Src.Height), GraphicsUnit.Pixel);
      DstGraphics.DrawImage(_Dst, DstRect, // dest rect
        new Rectangle(0, 0, _Dst.Width, _Dst.Height), GraphicsUnit.Pixel);

      // The Graphics objects are released here, before Proccess reads the caches.
      SrcGraphic.Dispose();
      DstGraphics.Dispose();
    }
    public void Update(double _T)
    {
    }
    /// <summary>
    /// The bottom HalfSeparate rows show the destination and the rows above show the source. For a
    /// 480-row frame at _Alpha 0.25, HalfSeparate is 120: rows 360 to 479 come from _CachedDst and
    /// rows 0 to 359 from _CachedSrc. _Alpha 0 leaves the whole frame as source, and 1 makes it all
    /// destination.
    /// </summary>
    public void Proccess(double _Alpha, Bitmap _Src, Bitmap _Dst, Bitmap _FrameBuffer)
    {
      Graphics FrameBufferGraphics = Graphics.FromImage(_FrameBuffer);

      // The cast truncates: 480 rows at _Alpha 0.3 give 144.
      int HalfSeparate = (int)(_FrameBuffer.Height * _Alpha);

      FrameBufferGraphics.CompositingQuality = CompositingQuality.HighQuality;
      FrameBufferGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

      // Source and destination rectangles share coordinates, so cached pixels land where they came
      // from, without scaling.
      FrameBufferGraphics.DrawImage(_CachedDst,
        new Rectangle(0, _FrameBuffer.Height - HalfSeparate, _FrameBuffer.Width, _FrameBuffer.Height), // dst
        0, _FrameBuffer.Height - HalfSeparate, _FrameBuffer.Width, _FrameBuffer.Height, // src
        GraphicsUnit.Pixel);

      FrameBufferGraphics.DrawImage(_CachedSrc,
        new Rectangle(0, 0, _FrameBuffer.Width, _FrameBuffer.Height - HalfSeparate), // dst
        0, 0, _FrameBuffer.Width, _FrameBuffer.Height - HalfSeparate, // src
        GraphicsUnit.Pixel);

      FrameBufferGraphics.Dispose();
    }
    /// <summary>
    /// Disposes and nulls both caches; thanks to the null checks, a second call or a call before
    /// Begin does nothing.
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
  /// <summary>
  /// Wipe vertically with hard edge (top to bottom) 
  /// </summary>
  public class VerticalWipeHardEdgeTB : IPluginCrossing
  {
    private Bitmap _CachedSrc;
    private Bitmap _CachedDst;

    public string Name
    {
      get { return "[Wipe][Vertical][Top-Bottom][HardEdge]"; }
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
      get
      {
        List<string> Lines = new List<string>();

        Lines.Add("Vertical top-bottom wipe blending. No edge filtering.");

        return Lines.ToArray();
      }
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
    /// <summary>
    /// Fills the caches exactly as VerticalWipeHardEdgeBT.Begin does.
    /// </summary>
    public void Begin(double _CrossingTime, Bitmap _Src, Bitmap _Dst, Bitmap _FrameBuffer)
    {
      Rectangle SrcRect = TwoRectanglesPacker.Pack(_Src.Width, _Src.Height, _FrameBuffer.Width, _FrameBuffer.Height);
      Rectangle DstRect = TwoRectanglesPacker.Pack(_Dst.Width, _Dst.Height, _FrameBuffer.Width, _FrameBuffer.Height);

      _CachedSrc = new Bitmap(_FrameBuffer);
      _CachedDst = new Bitmap(_FrameBuffer);

      Graphics SrcGraphic = Graphics.FromImage(_CachedSrc);
      Graphics DstGraphics = Graphics.FromImage(_CachedDst);

      SrcGraphic.CompositingQuality = CompositingQuality.HighQuality;
      SrcGraphic.InterpolationMode = InterpolationMode.HighQualityBicubic;
      DstGraphics.CompositingQuality = CompositingQuality.HighQuality;
      DstGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

      SrcGraphic.Clear(Color.Black);
      DstGraphics.Clear(Color.Black);

      SrcGraphic.DrawImage(_Src, SrcRect, // dest rect
        new Rectangle(0, 0, _Src.Width, _Src.Height), GraphicsUnit.Pixel);
      DstGraphics.DrawImage(_Dst, DstRect, // dest rect
        new Rectangle(0, 0, _Dst.Width, _Dst.Height), GraphicsUnit.Pixel);

      SrcGraphic.Dispose();
      DstGraphics.Dispose();
    }
    public void Update(double _T)
    {
    }
    /// <summary>
    /// The top HalfSeparate rows show the destination, growing downward as _Alpha rises. For a
    /// 600-row frame at _Alpha 0.5, HalfSeparate is 300: rows 0 to 299 come from _CachedDst and
    /// rows 300 to 599 from _CachedSrc.
    /// </summary>
    public void Proccess(double _Alpha, Bitmap _Src, Bitmap _Dst, Bitmap _FrameBuffer)
    {
      Graphics FrameBufferGraphics = Graphics.FromImage(_FrameBuffer);

      int HalfSeparate = (int)(_FrameBuffer.Height * _Alpha);

      FrameBufferGraphics.CompositingQuality = CompositingQuality.HighQuality;
      FrameBufferGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

      FrameBufferGraphics.DrawImage(_CachedDst,
        new Rectangle(0, 0, _FrameBuffer.Width, HalfSeparate), // dst
        0, 0, _FrameBuffer.Width, HalfSeparate, // src
        GraphicsUnit.Pixel);

      // The source fills the remainder from row HalfSeparate down, at the same coordinates in
      // cache and frame.
      FrameBufferGraphics.DrawImage(_CachedSrc,
        new Rectangle(0, HalfSeparate, _FrameBuffer.Width, _FrameBuffer.Height), // dst
        0, HalfSeparate, _FrameBuffer.Width, _FrameBuffer.Height, // src
        GraphicsUnit.Pixel);

      FrameBufferGraphics.Dispose();
    }
    /// <summary>
    /// Same release rule as the other wipes: null checks make repeated calls do nothing.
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
  /// <summary>
  /// Wipe horizontally with hard edge (right to left) 
  /// </summary>
  public class HorizontalWipeHardEdgeRL : IPluginCrossing
  {
    private Bitmap _CachedSrc;
    private Bitmap _CachedDst;

    public string Name
    {
      get { return "[Wipe][Horizontal][Right-Left][HardEdge]"; }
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
      get
      {
        List<string> Lines = new List<string>();

        Lines.Add("Horizontal right-left wipe blending. No edge filtering.");

        return Lines.ToArray();
      }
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
    /// <summary>
    /// Fills the caches exactly as VerticalWipeHardEdgeBT.Begin does.
    /// </summary>
    public void Begin(double _CrossingTime, Bitmap _Src, Bitmap _Dst, Bitmap _FrameBuffer)
    {
      Rectangle SrcRect = TwoRectanglesPacker.Pack(_Src.Width, _Src.Height, _FrameBuffer.Width, _FrameBuffer.Height);
      Rectangle DstRect = TwoRectanglesPacker.Pack(_Dst.Width, _Dst.Height, _FrameBuffer.Width, _FrameBuffer.Height);

      _CachedSrc = new Bitmap(_FrameBuffer);
      _CachedDst = new Bitmap(_FrameBuffer);

      Graphics SrcGraphic = Graphics.FromImage(_CachedSrc);
      Graphics DstGraphics = Graphics.FromImage(_CachedDst);

      SrcGraphic.CompositingQuality = CompositingQuality.HighQuality;
      SrcGraphic.InterpolationMode = InterpolationMode.HighQualityBicubic;
      DstGraphics.CompositingQuality = CompositingQuality.HighQuality;
      DstGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

      SrcGraphic.Clear(Color.Black);
      DstGraphics.Clear(Color.Black);

      SrcGraphic.DrawImage(_Src, SrcRect, // dest rect
        new Rectangle(0, 0, _Src.Width, _Src.Height), GraphicsUnit.Pixel);
      DstGraphics.DrawImage(_Dst, DstRect, // dest rect
        new Rectangle(0, 0, _Dst.Width, _Dst.Height), GraphicsUnit.Pixel);

      SrcGraphic.Dispose();
      DstGraphics.Dispose();
    }
    public void Update(double _T)
    {
    }
    /// <summary>
    /// The split runs across columns: the right HalfSeparate columns show the destination. For an
    /// 800-pixel-wide frame at _Alpha 0.1, HalfSeparate is 80: columns 720 to 799 come from
    /// _CachedDst and columns 0 to 719 from _CachedSrc.
    /// </summary>
    public void Proccess(double _Alpha, Bitmap _Src, Bitmap _Dst, Bitmap _FrameBuffer)
    {
      Graphics FrameBufferGraphics = Graphics.FromImage(_FrameBuffer);

      // Scaled by Width, not Height, because this wipe moves sideways.
      int HalfSeparate = (int)(_FrameBuffer.Width * _Alpha);

      FrameBufferGraphics.CompositingQuality = CompositingQuality.HighQuality;
      FrameBufferGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

      FrameBufferGraphics.DrawImage(_CachedDst,
        new Rectangle(_FrameBuffer.Width - HalfSeparate, 0, _FrameBuffer.Width, _FrameBuffer.Height), // dst
        _FrameBuffer.Width - HalfSeparate, 0, _FrameBuffer.Width, _FrameBuffer.Height, // src
        GraphicsUnit.Pixel);

      FrameBufferGraphics.DrawImage(_CachedSrc,
        new Rectangle(0, 0, _FrameBuffer.Width - HalfSeparate, _FrameBuffer.Height), // dst
        0, 0, _FrameBuffer.Width - HalfSeparate, _FrameBuffer.Height, // src
        GraphicsUnit.Pixel);

      FrameBufferGraphics.Dispose();
    }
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
  /// <summary>
  /// Wipe vertically with soft edge (bottom to top)
  /// </summary>
  public class VerticalWipeSoftEdgeBT : IPluginCrossing
  {
    /// <summary>
    /// Height of the soft band as a fraction of frame height: 0.1 on a 480-row frame gives 48 rows.
    /// Configure, SaveConfiguration and LoadConfiguration change or persist it.
    /// </summary>
    private double _Radius = 0.1;
    private Bitmap _CachedSrc;
    private Bitmap _CachedDst;
    /// <summary>
    /// 32bpp ARGB copy of the destination whose alpha bytes _BuildAlpha rewrites each frame; the
    /// two 24bpp caches above carry no alpha.
    /// </summary>
    private Bitmap _CachedDstAlpha;

    public string Name
    {
      get { return "[Wipe][Vertical][Bottom-Top][SoftEdge]"; }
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
      get
      {
        List<string> Lines = new List<string>();

        Lines.Add("Vertical bottom-top wipe blending. Soft filtering.");

        return Lines.ToArray();
      }
    }


    public bool CanConfigure
    {
      get { return true; }
    }
    /// <summary>
    /// Appends a SoftEdgeRadius element holding _Radius as its text child under _Add.
    /// </summary>
    public void SaveConfiguration(XmlDocument _Doc, XmlNode _Add)
    {
      XmlNode Element = _Doc.CreateNode(XmlNodeType.Element, "SoftEdgeRadius", "");
      XmlNode Content = _Doc.CreateNode(XmlNodeType.Text, "SoftEdgeRadius", "");

      // Written with a decimal point whatever the culture; LoadConfiguration reads it back.
      Content.Value = _Radius.ToString(System.Globalization.CultureInfo.InvariantCulture);
      Element.AppendChild(Content);
      _Add.AppendChild(Element);
    }
    public void LoadConfiguration(XmlNode _Node)
    {
      foreach (XmlNode Node in _Node.ChildNodes)
      {

        switch (Node.Name)
        {
          case "SoftEdgeRadius":
            {
              // Reads the first child's text, with a decimal point or, as older files have it,
              // a comma, whatever the culture.
              _Radius = Convert.ToDouble(Node.ChildNodes.Item(0).Value.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
            }
            break;
        }
      }
    }
    /// <summary>
    /// The dialog shows the radius as a percentage: 0.1 sets the bar to 10. The bar accepts 1 to
    /// 109, so setting Value throws if 100 * _Radius rounds outside that range. With the default
    /// LargeChange of 10, dragging reaches at most 100 (109 − 10 + 1), and Min caps it there
    /// anyway. On OK a bar value of 35 becomes 0.35; any other result leaves _Radius unchanged.
    /// </summary>
    public void Configure()
    {
      SoftEdgeConfigure SoftEdgeConfigureForm = new SoftEdgeConfigure();

      SoftEdgeConfigureForm.
        hScrollBarRadius.Value = ((int)Math.Round(100 * _Radius, 0, MidpointRounding.AwayFromZero));

      DialogResult Result = SoftEdgeConfigureForm.ShowDialog();
      if (Result == DialogResult.OK)
      {
        _Radius = Math.Min(100, SoftEdgeConfigureForm.hScrollBarRadius.Value) / 100.0;
      }

      // A form shown with ShowDialog is not disposed when it closes, so it is released here.
      SoftEdgeConfigureForm.Dispose();
    }
    /// <summary>
    /// Builds caches like the hard-edge wipes, plus _CachedDstAlpha, which receives the same
    /// destination drawing in a format with an alpha channel.
    /// </summary>
    public void Begin(double _CrossingTime, Bitmap _Src, Bitmap _Dst, Bitmap _FrameBuffer)
    {
      Rectangle SrcRect = TwoRectanglesPacker.Pack(_Src.Width, _Src.Height, _FrameBuffer.Width, _FrameBuffer.Height);
      Rectangle DstRect = TwoRectanglesPacker.Pack(_Dst.Width, _Dst.Height, _FrameBuffer.Width, _FrameBuffer.Height);

      _CachedSrc = new Bitmap(_FrameBuffer.Width, _FrameBuffer.Height, PixelFormat.Format24bppRgb);
      _CachedDst = new Bitmap(_FrameBuffer.Width, _FrameBuffer.Height, PixelFormat.Format24bppRgb);
      _CachedDstAlpha = new Bitmap(_FrameBuffer.Width, _FrameBuffer.Height, PixelFormat.Format32bppArgb);

      Graphics SrcGraphic = Graphics.FromImage(_CachedSrc);
      Graphics DstGraphics = Graphics.FromImage(_CachedDst);
      Graphics DstAlphaGraphics = Graphics.FromImage(_CachedDstAlpha);

      SrcGraphic.CompositingQuality = CompositingQuality.HighQuality;
      SrcGraphic.InterpolationMode = InterpolationMode.HighQualityBicubic;
      DstGraphics.CompositingQuality = CompositingQuality.HighQuality;
      DstGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
      DstAlphaGraphics.CompositingQuality = CompositingQuality.HighQuality;
      DstAlphaGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

      SrcGraphic.Clear(Color.Black);
      DstGraphics.Clear(Color.Black);
      // Color.Black is opaque, so every alpha byte starts at 255.
      DstAlphaGraphics.Clear(Color.Black);

      SrcGraphic.DrawImage(_Src, SrcRect, // dest rect
        new Rectangle(0, 0, _Src.Width, _Src.Height), GraphicsUnit.Pixel);
      DstGraphics.DrawImage(_Dst, DstRect, // dest rect
        new Rectangle(0, 0, _Dst.Width, _Dst.Height), GraphicsUnit.Pixel);
      DstAlphaGraphics.DrawImage(_Dst, DstRect, // dest rect
        new Rectangle(0, 0, _Dst.Width, _Dst.Height), GraphicsUnit.Pixel);

      SrcGraphic.Dispose();
      DstGraphics.Dispose();
      DstAlphaGraphics.Dispose();
    }
    public void Update(double _T)
    {
    }
    /// <summary>
    /// Writes a graded alpha into rows _From to _To of _Out; the caller may pass a band that lies
    /// partly outside the bitmap, and only the rows inside are written. Only the alpha byte of each
    /// pixel changes, so the colour drawn into _Out stays.
    /// </summary>
    private unsafe void _BuildAlpha(int _From, int _To, Bitmap _Out)
    {
      // Clips the band to the bitmap's rows.
      int From = Math.Max(0, _From);
      int To = Math.Min(_Out.Height, _To);
      int ToRelative = To - From;

      // An empty clipped band returns before LockBits.
      if (ToRelative == 0) return;

      // Calib0 and Calib1 are the positions, as fractions of the unclipped band, where the visible
      // part starts and ends, passed through Interpolator.Calibration.Sin. For _From −22 and _To
      // 26, rows 0 to 25 are written, Calib0 is taken at 22/48 and Calib1 at 1, so the visible
      // part continues the gradient instead of restarting it.
      double Calib0 = Interpolator.Calibration.Sin((double)(From - _From) / (_To - _From));
      double Calib1 = Interpolator.Calibration.Sin(
        1.0 - ((double)(_To - To) / (_To - _From)));


      // libgdiplus writes a partly locked rectangle back to the wrong pixels, so the whole bitmap is
      // locked and the band is reached by offset.
      BitmapData OutAlphaData = _Out.LockBits(
        new Rectangle(0, 0, _Out.Width, _Out.Height),
        ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

      // Starts at row From of the locked bitmap; Stride is the byte length of one row.
      byte* pOutAlphaScan0 = (byte*)OutAlphaData.Scan0.ToPointer() + OutAlphaData.Stride * From;
      byte* pOutAlphaScan;

      int OutAlphaStrideByte = OutAlphaData.Stride; // in bytes


      int y, x;
      byte BgraAlpha;
      double Calibrated;

      // Each row except the last gets an alpha from Interpolator.Linear between Calib0 and Calib1
      // at t = y / (ToRelative − 1), mapped through Calibration.Sin and scaled by 255.
      for (y = 0; y < ToRelative - 1; y++)
      {
        Calibrated = Interpolator.Linear(Calib0, Calib1, (double)y / (ToRelative - 1));
        BgraAlpha = (byte)(255 * Interpolator.Calibration.Sin(Calibrated));

        pOutAlphaScan = pOutAlphaScan0;

        // Each pixel is 4 bytes in B, G, R, A memory order, so offset 3 is its alpha.
        for (x = 0; x < OutAlphaData.Width; x++)
        {
          // Out Alpha
          pOutAlphaScan[3] = BgraAlpha;

          // Next pixel
          pOutAlphaScan += 4;
        }
        // Next row
        pOutAlphaScan0 += OutAlphaStrideByte;
      }
      // The last row takes Calib1 directly. With a one-row band the loop above is skipped, which
      // avoids the 0/0 its t would give.
      for (; y < ToRelative; y++)
      {
        Calibrated = Calib1;
        BgraAlpha = (byte)(255 * Interpolator.Calibration.Sin(Calibrated));

        pOutAlphaScan = pOutAlphaScan0;

        for (x = 0; x < OutAlphaData.Width; x++)
        {
          // Out Alpha
          pOutAlphaScan[3] = BgraAlpha;

          // Next pixel
          pOutAlphaScan += 4;
        }
        // Next row
        pOutAlphaScan0 += OutAlphaStrideByte;
      }

      // Unlocking writes the changed alpha bytes back into _Out.
      _Out.UnlockBits(OutAlphaData);
    }
    /// <summary>
    /// Source fills rows 0 to To, destination fills the rows below, and the soft band from From to
    /// To is blended over the source. For 480 rows, _Radius 0.1 and _Alpha 0.5: rSeparate 48,
    /// rInflates 264, j 216, so the band covers rows 216 to 263. At _Alpha 0, j is 480 and the
    /// frame is all source; at 1, rInflates is 0 and it is all destination.
    /// </summary>
    public void Proccess(double _Alpha, Bitmap _Src, Bitmap _Dst, Bitmap _FrameBuffer)
    {
      Graphics FrameBufferGraphics = Graphics.FromImage(_FrameBuffer);

      int rSeparate = (int)(_FrameBuffer.Height * _Radius);
      // The edge travels over Height + rSeparate rows, so the band can enter from below the frame
      // and leave through its top.
      int rInflates = (int)((_FrameBuffer.Height + rSeparate) * (1.0 - _Alpha));
      int j = rInflates - rSeparate;

      // The clipped band bounds; the unclipped j and rInflates go to _BuildAlpha so it can place
      // the gradient.
      int From = Math.Max(0, j);
      int To = Math.Min(rInflates, _FrameBuffer.Height);

      FrameBufferGraphics.CompositingQuality = CompositingQuality.HighQuality;
      FrameBufferGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
      // SourceCopy writes the cached pixels over the frame without blending with what it held.
      FrameBufferGraphics.CompositingMode = CompositingMode.SourceCopy;
      FrameBufferGraphics.DrawImage(_CachedSrc,
        new Rectangle(0, 0, _FrameBuffer.Width, To), // dst
        0, 0, _FrameBuffer.Width, To, // src
        GraphicsUnit.Pixel);

      // The destination fills everything below the band opaquely.
      FrameBufferGraphics.DrawImage(_CachedDst,
        new Rectangle(0, To, _FrameBuffer.Width, _FrameBuffer.Height - To), // dst
        0, To, _FrameBuffer.Width, _FrameBuffer.Height - To, // src
        GraphicsUnit.Pixel);

      // Combining alpha plane
      FrameBufferGraphics.CompositingMode = CompositingMode.SourceOver;

      // libgdiplus keeps ARGB pixels premultiplied, so colours under an alpha lowered in an
      // earlier frame are lost: the destination is copied in again before the alpha is set.
      using (Graphics _GA = Graphics.FromImage(_CachedDstAlpha)) _GA.DrawImageUnscaled(_CachedDst, 0, 0);
      // Alpha is rebuilt every frame because the band moves; rows outside it keep the alpha the
      // fresh copy gave them.
      _BuildAlpha(j, rInflates, _CachedDstAlpha);

      // Blends only the band rows, SourceOver, onto the source drawn beneath them.
      FrameBufferGraphics.DrawImage(_CachedDstAlpha,
        new Rectangle(0, From, _FrameBuffer.Width, To - From), // dst
        0, From, _FrameBuffer.Width, To - From, // src
        GraphicsUnit.Pixel);

      FrameBufferGraphics.Dispose();
    }
    /// <summary>
    /// Disposes the three caches; null checks let repeated calls do nothing.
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
