#region Using Directives

using System;

using System.Xml;

using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

using ElroMex.Core;
using ElroMex.Plugins.Wipes.GUI;

using QUASALIX.Math.Geometry.Rectangles;
using QUASALIX.Math.Numeric.Interpolation;

#endregion Using Directives

namespace ElroMex.Plugins.Wipes
{
  /// <summary>
  /// Horizontal soft wipe, left to right direction
  /// </summary>
  public class HorizontalWipeSoftEdgeLR : IPluginCrossing
  {

    #region Members

    /// <summary>
    /// Soft-edge width as a fraction of the frame width: 0.1 is 10% of the width. The dialog shows
    /// it on a 0 to 100 scale.
    /// </summary>
    private Double _Radius = 0.1;

    #endregion Members

    #region Creation

    #endregion Creation

    #region Predefined Methods

    #region Properties

    /// <summary>
    /// Gets the plugin name.
    /// </summary>
    /// <value>The name.</value>
    public String Name
    {
      get { return "[Wipe][Horizontal][Left-Right][SoftEdge]"; }
    }
    /// <summary>
    /// Gets the plugin version.
    /// </summary>
    /// <value>The version.</value>
    public String Version
    {
      get { return "1.0"; }
    }
    /// <summary>
    /// Gets the plugin build.
    /// </summary>
    /// <value>The build.</value>
    public String Build
    {
      get { return "000"; }
    }

    /// <summary>
    /// Gets the plugin description.
    /// </summary>
    /// <value>The description.</value>
    public String[] Description
    {
      get { return new String[] {"Horizontal left-right wipe blending. Soft filtering."}; }
    }
    /// <summary>
    /// Gets whether plugin can be configured.
    /// </summary>
    /// <value><c>true</c> if this instance can configure; otherwise, <c>false</c>.</value>
    public Boolean CanConfigure
    {
      get { return true; }
    }

    #endregion Properties


    #region Plugin Configuration

    /// <summary>
    /// Saves the configuration.
    /// </summary>
    /// <param name="_Doc">The _ doc.</param>
    /// <param name="_Add">Adding node.</param>
    public void SaveConfiguration(XmlDocument _Doc, XmlNode _Add)
    {
      XmlNode _Node = _Doc.CreateNode(XmlNodeType.Element, "SoftEdgeRadius", "");
      XmlNode _Value = _Doc.CreateNode(XmlNodeType.Text, "SoftEdgeRadius", "");
      _Value.Value = _Radius.ToString(System.Globalization.CultureInfo.InvariantCulture);

      _Node.AppendChild(_Value);
      _Add.AppendChild(_Node);
    }

    /// <summary>
    /// Loads the configuration.
    /// </summary>
    /// <param name="_Node">The node.</param>
    public void LoadConfiguration(XmlNode _Node)
    {
      // Unknown child nodes are ignored. If SoftEdgeRadius is absent, the current radius is kept.
      foreach (XmlNode _Child in _Node.ChildNodes)
      {
        switch (_Child.Name)
        {

          case "SoftEdgeRadius":
            // A decimal comma, as older files have it, reads the same as a point.
            _Radius = Convert.ToDouble(_Child.ChildNodes.Item(0).Value.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
            break;
        }
      }

    }

    /// <summary>
    /// Configure plugin parameters.
    /// </summary>
    public void Configure()
    {
      SoftEdgeConfigure _Conf = new SoftEdgeConfigure();

      // The scrollbar works in hundredths of the radius, rounded half away from zero: 0.125 shows
      // as 13.
      _Conf.hScrollBarRadius.Value = (Int32)Math.Round(100 * _Radius, 0, MidpointRounding.AwayFromZero);

      DialogResult _Result = _Conf.ShowDialog();
      switch (_Result)
      {
        case DialogResult.OK:
          // Values above 100 are capped, so the radius never goes past 1.0, the full frame width.
          // Cancel leaves the radius unchanged.
          _Radius = Math.Min(100, _Conf.hScrollBarRadius.Value) / 100.0;
          break;
        case DialogResult.Cancel:
        default:
          break;
      }

      _Conf.Dispose();
    }

    #endregion Plugin Configuration

    #region Plugin Implementation

    /// <summary>
    /// Begins the animation.Initialize all needed buffers. Scale the images if necessary
    /// </summary>
    /// <param name="_CrossingTime">The _ crossing time.</param>
    /// <param name="_Src">The _Src image.</param>
    /// <param name="_Dst">The _Dst image.</param>
    /// <param name="_FrameBuffer">The _ frame buffer.</param>
    public void Begin(Double _CrossingTime, Bitmap _Src, Bitmap _Dst, Bitmap _FrameBuffer)
    {
      // Each image is packed into the frame size. Clearing to black first fills any area the
      // packed image leaves uncovered.
      Rectangle _SrcRect = TwoRectanglesPacker.Pack(_Src.Width, _Src.Height, _FrameBuffer.Width, _FrameBuffer.Height);
      Rectangle _DstRect = TwoRectanglesPacker.Pack(_Dst.Width, _Dst.Height, _FrameBuffer.Width, _FrameBuffer.Height);

      _CachedSrc = new Bitmap(_FrameBuffer.Width, _FrameBuffer.Height, PixelFormat.Format24bppRgb);
      _CachedDst = new Bitmap(_FrameBuffer.Width, _FrameBuffer.Height, PixelFormat.Format24bppRgb);
      // This is a 32bpp ARGB copy of the destination, so its alpha channel can be rewritten per
      // frame by _BuildAlpha.
      _CachedDstAlpha = new Bitmap(_FrameBuffer.Width, _FrameBuffer.Height, PixelFormat.Format32bppArgb);
      Graphics _GC_Src = Graphics.FromImage(_CachedSrc);
      Graphics _GC_Dst = Graphics.FromImage(_CachedDst);
      Graphics _GC_DstA = Graphics.FromImage(_CachedDstAlpha);
      _GC_Src.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
      _GC_Src.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
      _GC_Dst.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
      _GC_Dst.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
      _GC_DstA.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
      _GC_DstA.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

      _GC_Src.Clear(Color.Black);
      _GC_Dst.Clear(Color.Black);
      _GC_DstA.Clear(Color.Black);
      _GC_Src.DrawImage(_Src, _SrcRect, new Rectangle(0, 0, _Src.Width, _Src.Height), GraphicsUnit.Pixel);
      _GC_Dst.DrawImage(_Dst, _DstRect, new Rectangle(0, 0, _Dst.Width, _Dst.Height), GraphicsUnit.Pixel);
      _GC_DstA.DrawImage(_Dst, _DstRect, new Rectangle(0, 0, _Dst.Width, _Dst.Height), GraphicsUnit.Pixel);

      _GC_Src.Dispose(); _GC_Dst.Dispose(); _GC_DstA.Dispose();
    }
    private Bitmap _CachedSrc;
    private Bitmap _CachedDst;

    private Bitmap _CachedDstAlpha;
    /// <summary>
    /// Updates anmation state by new value t
    /// </summary>
    /// <param name="_T">The _ t.</param>
    public void Update(Double _T)
    {

    }

    private unsafe void _BuildAlpha(Int32 _From, Int32 _To, Bitmap _Out)
    {

      Int32 _HardEdgeFirst = Math.Max(0, _From);
      Int32 _HardEdgeLast = Math.Min(_Out.Width, _To);
      // A band that is fully off screen, or a zero radius, leaves nothing to lock and returns
      // before the divisions below.
      if ((_HardEdgeLast - _HardEdgeFirst) == 0)
        return;

      // Clipped bands start and end partway along the curve, so the fade profile stays the same
      // when the band is only partly on screen.
      Double _Min = QUASALIX.Math.Numeric.Interpolation.Interpolator.Calibration.Sin((_HardEdgeFirst - _From) / (Double)(_To - _From));
      Double _Max = QUASALIX.Math.Numeric.Interpolation.Interpolator.Calibration.Sin(1.0 - (_To - _HardEdgeLast) / (Double)(_To - _From));

      // libgdiplus writes a partly locked rectangle back to the wrong pixels, so the whole bitmap is
      // locked and the band is reached by offset.
      BitmapData _DA = _Out.LockBits(new Rectangle(0, 0, _Out.Width, _Out.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

      Byte* _Input0 = (Byte*)_DA.Scan0.ToPointer() + 4 * _HardEdgeFirst;
      Byte* _Input;

      Int32 _Stride = _DA.Stride;

      Int32 _i = 0, _j;
      Byte _Alpha;
      Double _Cal;
      // Columns run from 0 to Width - 2 across the curve, from _Min to _Max. The last column is
      // set to _Max separately, so a one-pixel band gets _Max and never divides by zero.
      for (; _i < (_HardEdgeLast - _HardEdgeFirst) - 1; _i++)
      {

        _Cal = Interpolator.Linear(_Min, _Max, _i / (Double)((_HardEdgeLast - _HardEdgeFirst) - 1));
        // Alpha is 255 minus the scaled calibrated value, so the overlay's opacity follows the
        // curve, inverted.
        _Alpha = (Byte)(255 - (Byte)(255.0 * Interpolator.Calibration.Sin(_Cal)));

        _Input = _Input0;
        for (_j = 0; _j < _DA.Height; _j++)
        {
          // Offset 3 is the alpha byte of a 32bpp ARGB pixel. Only alpha is written, and each
          // column steps 4 bytes.
          _Input[3] = _Alpha;
          _Input += _Stride;
        }

        _Input0 += 4;
      }

      for (; _i < (_HardEdgeLast - _HardEdgeFirst); _i++)
      {

        _Cal = _Max;
        _Alpha = (Byte)(255 - (Byte)(255.0 * Interpolator.Calibration.Sin(_Cal)));

        _Input = _Input0;
        for (_j = 0; _j < _DA.Height; _j++)
        {
          _Input[3] = _Alpha;
          _Input += _Stride;
        }

        _Input0 += 4;
      }

      _Out.UnlockBits(_DA);
    }

    /// <summary>
    /// Proccesses the specified alpha.
    /// </summary>
    /// <param name="_Alpha">The _ alpha.</param>
    /// <param name="_Src">The _Src image.</param>
    /// <param name="_Dst">The _Dst image.</param>
    /// <param name="_FrameBuffer">The _ frame buffer.</param>
    public void Proccess(Double _Alpha, Bitmap _Src, Bitmap _Dst, Bitmap _FrameBuffer)
    {

      Graphics _GC = Graphics.FromImage(_FrameBuffer);

      Int32 _CachedR = (Int32)(_FrameBuffer.Width * _Radius);

      // The band travels Width + R pixels so it starts fully off the left edge and ends fully past
      // the right. Example: width 800, radius 0.1 gives R = 80; at alpha 0.5 the band's right end
      // is 440 and its left end is 360.
      Int32 _IntAlpha = (Int32)((_FrameBuffer.Width + _CachedR) * _Alpha);
      Int32 _BlendedSrcX = _IntAlpha - _CachedR;

      // Clip the band to the frame. At alpha 0 both ends are 0, and at alpha 1 both are the frame
      // width.
      Int32 _HardEdgeFirst = Math.Max(0, _BlendedSrcX);
      Int32 _HardEdgeLast = Math.Min(_IntAlpha, _FrameBuffer.Width);

      _GC.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
      _GC.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
      
      // SourceCopy makes the two opaque fills overwrite the frame instead of blending with the
      // previous frame.
      _GC.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
      _GC.DrawImage(_CachedDst,
        new Rectangle(0, 0, _HardEdgeFirst, _FrameBuffer.Height),
        0, 0, _HardEdgeFirst, _FrameBuffer.Height,
        GraphicsUnit.Pixel);

      // The source fills everything from the band start rightwards, including the band itself, so
      // the blended overlay below has something to mix with.
      _GC.DrawImage(_CachedSrc,
        new Rectangle(_HardEdgeFirst, 0, _FrameBuffer.Width-_HardEdgeFirst, _FrameBuffer.Height),
        _HardEdgeFirst, 0, _FrameBuffer.Width-_HardEdgeFirst, _FrameBuffer.Height, 
        GraphicsUnit.Pixel);

      // The overlay must come after both fills. SourceOver then mixes the destination into the
      // band by the per-column alpha.
      _GC.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
      // Alpha is rebuilt every frame over the unclipped band. The colour channels stay as Begin
      // drew them.
      // libgdiplus keeps ARGB pixels premultiplied, so colours under an alpha lowered in an
      // earlier frame are lost: the destination is copied in again before the alpha is set.
      using (Graphics _GA = Graphics.FromImage(_CachedDstAlpha)) _GA.DrawImageUnscaled(_CachedDst, 0, 0);
      _BuildAlpha(_BlendedSrcX, _IntAlpha, _CachedDstAlpha);
        _GC.DrawImage(_CachedDstAlpha,
          new Rectangle(_HardEdgeFirst, 0,  _HardEdgeLast-_HardEdgeFirst, _FrameBuffer.Height),
          _HardEdgeFirst, 0, _HardEdgeLast - _HardEdgeFirst, _FrameBuffer.Height,
          GraphicsUnit.Pixel);
        _GC.Dispose();
    }

    /// <summary>
    /// Ends the animation. Free all resources here.
    /// </summary>
    public void End()
    {
      // Each buffer is nulled after disposal, so End can be called again without disposing a
      // bitmap twice.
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
    #endregion Plugin Implementation
    #endregion
  }
}
