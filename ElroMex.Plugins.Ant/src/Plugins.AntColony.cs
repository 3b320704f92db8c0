/*
 * Runs a transition in which the destination image is split into ants, one per pixel of a reduced
 * colony bitmap, and each ant flies from a random start point to its own pixel. Begin must run
 * first: it builds the cached bitmaps and the per-ant arrays, and it paints the source into the
 * frame buffer. Proccess is then called once per frame with the overall progress. It moves the
 * ants inside the colony bitmap, stretches that bitmap over the frame buffer and fades the full
 * destination in on top. End releases the bitmaps. ConfigureForm edits the three settings, which
 * are saved to and loaded from XML.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using QUASALIX.Math;
using QUASALIX.Math.Geometry.Rectangles;
using QUASALIX.Math.Geometry;
using ElroMex.Core;

namespace ElroMex.Plugins.Ant
{
    public class CenteredAntColony : IPluginCrossing
    {
        /// <summary>
        /// _CachedSrc and _CachedDstOriginal are frame-buffer-sized copies of the source and
        /// destination. _CachedDst is the smaller colony bitmap that ants are painted into, and it
        /// keeps its pixels from one frame to the next.
        /// </summary>
        Bitmap _CachedSrc, _CachedDstOriginal;
        Bitmap _CachedDst;
        /// <summary>
        /// Parallel per-ant arrays, all indexed by ant number: start point, target point, target
        /// color, start color (filled only when _InterpolateColors is set) and the progress at
        /// which the ant arrives.
        /// </summary>
        Point[] _AntColonySrc, _AntColonyDst;
        Color[] _AntColonyColors, _AntColonyColorsSrc;
        Double[] _Times;
        /// <summary>
        /// Seeded from the bitwise complement of the tick count truncated to int.
        /// </summary>
        Random _rnd = new Random(~(int)DateTime.Now.Ticks);
        /// <summary>
        /// _Volume is the colony size as a fraction of the frame buffer, and _TimeFrom is the
        /// earliest progress at which an ant may arrive.
        /// </summary>
        double _Volume = 0.3;
        double _TimeFrom = 0.8;
        bool _InterpolateColors = true;

        /// <summary>
        /// Appends the MinimumFinishTime, PopulationSize and UseSourceColor elements under _Add, in
        /// that order. Numbers use the invariant culture, and the flag is written as True or False.
        /// </summary>
        public void SaveConfiguration(XmlDocument _Doc, XmlNode _Add)
        {
            XmlNode _MinTime = _Doc.CreateNode(XmlNodeType.Element, "MinimumFinishTime", "");
            XmlNode _MinTimeText = _Doc.CreateNode(XmlNodeType.Text, "MinimumFinishTime", "");
            _MinTimeText.Value = _TimeFrom.ToString(System.Globalization.CultureInfo.InvariantCulture);
            _MinTime.AppendChild(_MinTimeText);

            XmlNode _PopSize = _Doc.CreateNode(XmlNodeType.Element, "PopulationSize", "");
            XmlNode _PopSizeText = _Doc.CreateNode(XmlNodeType.Text, "PopulationSize", "");
            _PopSizeText.Value = _Volume.ToString(System.Globalization.CultureInfo.InvariantCulture);
            _PopSize.AppendChild(_PopSizeText);

            XmlNode _UseSourceColor = _Doc.CreateNode(XmlNodeType.Element, "UseSourceColor", "");
            XmlNode _UseSourceColorText = _Doc.CreateNode(XmlNodeType.Text, "UseSourceColor", "");
            _UseSourceColorText.Value = _InterpolateColors.ToString();
            _UseSourceColor.AppendChild(_UseSourceColorText);

            _Add.AppendChild(_MinTime);
            _Add.AppendChild(_PopSize);
            _Add.AppendChild(_UseSourceColor);
        }
        /// <summary>
        /// Unknown elements are skipped, and missing ones keep their current values. An element
        /// without a text child throws. Numbers are written with a decimal point whatever the
        /// culture, and read with a point or a comma, as files saved before have it.
        /// </summary>
        public void LoadConfiguration(XmlNode _Node)
        {
            foreach (XmlNode _tmpNode in _Node.ChildNodes)
            {
                switch (_tmpNode.Name)
                {
                    case "MinimumFinishTime":
                        _TimeFrom = Convert.ToDouble(_tmpNode.ChildNodes.Item(0).Value.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "PopulationSize":
                        _Volume = Convert.ToDouble(_tmpNode.ChildNodes.Item(0).Value.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "UseSourceColor":
                        // Convert.ToBoolean accepts True or False in any letter case; any other
                        // text throws FormatException.
                        _InterpolateColors = Convert.ToBoolean(_tmpNode.ChildNodes.Item(0).Value);
                        break;
                }
            }
        }
        #region Fast Blending
        /// <summary>
        /// A 16 MiB lookup holding every (from, to, weight) byte triple, filled once by the static
        /// constructor before any instance is used.
        /// </summary>
        static byte[] _BlendTable;

        /// <summary>
        /// The index puts _a in bits 16-23, _b in bits 8-15 and _c in bits 0-7. The result is _a
        /// moved toward _b by _c/255.
        /// </summary>
        public static byte _blendValues(byte _a, byte _b, byte _c) { return _BlendTable[(_a << 16) + (_b << 8) + _c]; }

        static CenteredAntColony()
        {
            double _OneOver255 = 1.0 / 255.0;
            _BlendTable = new byte[256 * 256 * 256];

            for (int _X = 0; _X < 256; _X++)
            {
                for (int _Y = 0; _Y < 256; _Y++)
                {
                    for (int _Alpha = 0; _Alpha < 256; _Alpha++)
                    {
                        double _tmp = _OneOver255 * _Alpha;
                        // Example: X=200, Y=0, _Alpha=128 gives 200·127/255 = 99.6, stored as 100.
                        // An _Alpha of 0 yields X and 255 yields Y.
                        _BlendTable[(_X << 16) + (_Y << 8) + _Alpha] = (byte)Math.Round(_X * (1 - _tmp) + _Y * _tmp);
                    }
                }
            }
        }
        #endregion
        public string Name { get { return "[AntColony][UniformDistr]"; } }
        public string Version { get { return "1.0"; } }
        public string Build { get { return "000"; } }
        public string[] Description 
        { 
            get 
            {
                return new string[2]{"Ant colony blending. Moving speed is constant. Begin ",
                                     "distribution is uniform."};
            } 
        }
        #region IPluginFade Members
        #region Configure Subfunctions
        public bool CanConfigure { get { return true; } }
        /// <summary>
        /// Fractions are shown as whole percents, so 0.3 becomes 30. The scroll bars accept only
        /// 1..109, so setting Value throws for a stored value outside 0.01..1.09. Only OK copies
        /// the controls back, clamped to 100% so that _Volume and _TimeFrom stay at most 1.0.
        /// </summary>
        public void Configure()
        {
            GUI.ConfigureForm _Config = new GUI.ConfigureForm();
            _Config.hScrollBar.Value = (int)Math.Round(_Volume * 100, 0, MidpointRounding.AwayFromZero);
            _Config.hScrollBarFinish.Value = (int)Math.Round(_TimeFrom * 100, 0, MidpointRounding.AwayFromZero);
            _Config.checkBoxUseSourceColor.Checked = _InterpolateColors;
            _Config.UpdateGUI();
            if (_Config.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _Volume = Math.Min(100, _Config.hScrollBar.Value) / 100.0;
                _TimeFrom = Math.Min(100, _Config.hScrollBarFinish.Value) / 100.0;
                _InterpolateColors = _Config.checkBoxUseSourceColor.Checked;
            }
            _Config.Dispose();
        }
        #endregion
        /// <summary>
        /// An _alpha of 0 returns _From and 1 returns _To. The weight is first rounded to a byte
        /// (0.5 becomes 128), and every channel, A included, goes through the blend table.
        /// </summary>
        static Color _BlendColors(double _alpha, Color _From, Color _To)
        {
            byte _cAlpha = (byte)Math.Round(_alpha * 255.0, 0, MidpointRounding.AwayFromZero);
            byte _cA = _blendValues(_From.A, _To.A, _cAlpha);
            byte _cR = _blendValues(_From.R, _To.R, _cAlpha);
            byte _cG = _blendValues(_From.G, _To.G, _cAlpha);
            byte _cB = _blendValues(_From.B, _To.B, _cAlpha);
            return Color.FromArgb(_cA, _cR, _cG, _cB);
        }
        public void Begin(double _CrossingTime, Bitmap _Src, Bitmap _Dst, Bitmap _FrameBuffer)
        {
            /// BEGIN PART
            Rectangle _rSrc = TwoRectanglesPacker.Pack(_Src.Width, _Src.Height, _FrameBuffer.Width, _FrameBuffer.Height);
            Rectangle _rDst = TwoRectanglesPacker.Pack(_Dst.Width, _Dst.Height, _FrameBuffer.Width, _FrameBuffer.Height);

            // The colony is the frame buffer scaled by _Volume and truncated: 640x480 at 0.3 gives
            // 192x144, which is 27648 ants. If either side truncates to 0, the colony takes the
            // full frame buffer size instead.
            int _wC = (int)(_FrameBuffer.Width * _Volume);
            int _hC = (int)(_FrameBuffer.Height * _Volume);

            // some safe
            if(_wC == 0 || _hC == 0)
            {
                _wC = _FrameBuffer.Width;
                _hC = _FrameBuffer.Height;  
            }
            
            // These rectangles place the source and destination inside the colony bitmap, just as
            // _rSrc and _rDst place them in the frame buffer.
            Rectangle _rColonyDst = TwoRectanglesPacker.Pack(_Dst.Width, _Dst.Height, _wC, _hC);
            Rectangle _rColonySrc = TwoRectanglesPacker.Pack(_Src.Width, _Src.Height, _wC, _hC);

            // These two copies are sized like the frame buffer; they are cleared to black below
            // before the images are drawn into them.
            _CachedSrc = new Bitmap(_FrameBuffer);
            _CachedDst = new Bitmap(_wC, _hC, PixelFormat.Format32bppArgb);
            _CachedDstOriginal = new Bitmap(_FrameBuffer);

            Graphics _GS = Graphics.FromImage(_CachedSrc);
            Graphics _GD = Graphics.FromImage(_CachedDst);
            Graphics _GOriginalDstCopy = Graphics.FromImage(_CachedDstOriginal);
            Graphics _GFrameBuffer = Graphics.FromImage(_FrameBuffer);

            _GS.CompositingQuality = CompositingQuality.HighQuality;
            _GS.InterpolationMode = InterpolationMode.HighQualityBicubic;
            _GD.CompositingQuality = CompositingQuality.HighQuality;
            _GD.InterpolationMode = InterpolationMode.HighQualityBicubic;
            _GOriginalDstCopy.CompositingQuality = CompositingQuality.HighQuality;
            _GOriginalDstCopy.InterpolationMode = InterpolationMode.HighQualityBicubic;

            _GS.Clear(Color.Black);
            _GD.Clear(Color.Black);
            _GOriginalDstCopy.Clear(Color.Black);
           
            _GS.DrawImage(_Src, _rSrc, new Rectangle(0, 0, _Src.Width, _Src.Height), GraphicsUnit.Pixel);
            // _CachedDst first holds the destination at colony size, which the loop below reads as
            // each ant's target color.
            _GD.DrawImage(_Dst, _rColonyDst, new Rectangle(0, 0, _Dst.Width, _Dst.Height), GraphicsUnit.Pixel);
            _GOriginalDstCopy.DrawImage(_Dst, _rDst, new Rectangle(0, 0, _Dst.Width, _Dst.Height), GraphicsUnit.Pixel);

            // colony gen
            _AntColonySrc = new Point[_CachedDst.Width * _CachedDst.Height];
            _AntColonyDst = new Point[_CachedDst.Width * _CachedDst.Height];
            _AntColonyColors = new Color[_CachedDst.Width * _CachedDst.Height];
            _Times = new Double[_CachedDst.Width * _CachedDst.Height];
            BitmapData _bmpdata = _CachedDst.LockBits(new Rectangle(0, 0, _CachedDst.Width, _CachedDst.Height),
                                                      ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            // Stride is in bytes; shifting it right by 2 gives the number of 32-bit pixels per
            // row, used to step the int pointer one row at a time.
            int _Stride = _bmpdata.Stride >> 2;
                unsafe
                {
                    int _Count = 0;
                    // gen target pixels and source colors
                    for (int _Y = 0; _Y < _CachedDst.Height; _Y++)
                    {
                        int* _Pix = ((int*)_bmpdata.Scan0.ToPointer())+(_Stride*_Y);
                        for (int _X = 0; _X < _CachedDst.Width; _X++)
                        {
                            // Ants are numbered row by row, so ant i targets its own colony pixel.
                            // Its start point is uniform over the colony, and its finish time is
                            // uniform in [_TimeFrom, 1): for example, 0.8 + 0.2·0.5 = 0.9.
                            _AntColonyDst[_Count] = new Point(_X, _Y);
                            _AntColonySrc[_Count] = new Point((int)(_CachedDst.Width * _rnd.NextDouble()), (int)(_CachedDst.Height * _rnd.NextDouble()));
                            _AntColonyColors[_Count] = Color.FromArgb(*_Pix);
                            _Times[_Count] = _TimeFrom + (1 - _TimeFrom) * (_rnd.NextDouble());
                            _Count++;
                            _Pix++;
                        }
                    }        
                }
            _CachedDst.UnlockBits(_bmpdata);
            // The same bitmap is reused to hold the source at colony size, so each ant's start
            // color can be read at its random start point.
            _GD.Clear(Color.Black);

            // src new part gen
            _GD.DrawImage(_Src, _rColonySrc, new Rectangle(0, 0, _Src.Width, _Src.Height), GraphicsUnit.Pixel);

            // def src colors
            if (_InterpolateColors)
            {
                _AntColonyColorsSrc = new Color[_CachedDst.Width * _CachedDst.Height];

                _bmpdata = _CachedDst.LockBits(new Rectangle(0, 0, _CachedDst.Width, _CachedDst.Height),
                                               ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                _Stride = _bmpdata.Stride >> 2;
                unsafe
                {
                    int _Count = 0;
                    for (int _Y = 0; _Y < _CachedDst.Height; _Y++)
                    {
                        
                        for (int _X = 0; _X < _CachedDst.Width; _X++)
                        {
                            // This addresses the pixel at the ant's start point, not at _X and _Y.
                            int* _Pix = ((int*)_bmpdata.Scan0.ToPointer()) + (_Stride * _AntColonySrc[_Count].Y) + _AntColonySrc[_Count].X;
                            _AntColonyColorsSrc[_Count] = Color.FromArgb(*_Pix);
                            _Count++;
                            _Pix++;
                        }
                    }
                }
                _CachedDst.UnlockBits(_bmpdata);
            }
            // The frame buffer starts as the source image; SourceCopy replaces its pixels instead
            // of blending with them.
            _GFrameBuffer.Clear(Color.Black);
            _GFrameBuffer.CompositingMode = CompositingMode.SourceCopy;
            _GFrameBuffer.DrawImageUnscaled(_CachedSrc, 0, 0);

            // Fully transparent, so pixels no ant has touched let the frame buffer show through
            // when Proccess draws with SourceOver. A new bitmap starts so: libgdiplus never draws
            // a bitmap that Graphics.Clear made transparent, whatever is written into it later.
            _GD.Dispose();
            _CachedDst.Dispose();
            _CachedDst = new Bitmap(_wC, _hC, PixelFormat.Format32bppArgb);

            _GS.Dispose();
            _GOriginalDstCopy.Dispose();
            _GFrameBuffer.Dispose();
        }
        /// <summary>
        /// Does nothing; all per-frame work happens in Proccess.
        /// </summary>
        public void Update(double _T) { }
        /// <summary>
        /// Draws one frame for overall progress _Alpha, expected to run from 0 to 1. Each call
        /// paints every ant once into _CachedDst on top of what earlier frames left there, so
        /// moving ants leave trails.
        /// </summary>
        public void Proccess(double _Alpha, Bitmap _Src, Bitmap _Dst, Bitmap _FrameBuffer)
        {
            Graphics _GFrameBuffer = Graphics.FromImage(_FrameBuffer);

            int xTmp, yTmp;
            ColorMatrix _ClrXForm = new ColorMatrix();
            ImageAttributes _ImgAttr = new ImageAttributes();

            // _Temperature is _Alpha to the fourth power: 0.5 gives 0.0625 and 0.9 gives 0.656, so
            // the full destination fades in mostly near the end.
            double _Temperature = _Alpha * _Alpha * _Alpha * _Alpha;
            
            // A diagonal of ones leaves colors unchanged; only [3,3] is set later, to scale alpha.
            for (int i = 0; i < 5; i++) _ClrXForm[i, i] = 1.0f;

            _GFrameBuffer.CompositingQuality = CompositingQuality.HighQuality;
            _GFrameBuffer.InterpolationMode = InterpolationMode.HighQualityBicubic;

            double _alpha, _kg, _kh;
            double _Temp;
            Color _cBlend;

            BitmapData _BmpData = _CachedDst.LockBits(new Rectangle(0, 0, _CachedDst.Width, _CachedDst.Height),
                                                      ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            int _lStride = _BmpData.Stride >> 2;
            for (int i = 0; i < _AntColonyDst.Length; i++)
            {
                unsafe
                {
                    // This is the ant's own progress, which reaches 1 when _Alpha reaches its
                    // finish time. With _Times[i] = 0.8, an _Alpha of 0.4 gives 0.5 and any _Alpha
                    // of 0.8 or more gives 1.
                    _alpha = Math.Min(1, _Alpha / _Times[i]);
                    // An easing curve with kg(0) = 0, kg(0.5) = 0.7 and kg(1) = -0.4 - 0.2 + 1.6 =
                    // 1. Its slope is 1.6 at 0 and falls to 0 at 1, staying positive in between,
                    // so the ant starts fast and settles onto its target.
                    _kg = -0.4 * _alpha*_alpha*_alpha - 0.2 * _alpha * _alpha + 1.6 * _alpha;
                    _kh = 1 - _kg;
               
                    // moving
                    xTmp = (int)Math.Round(_kg * _AntColonyDst[i].X + _kh * _AntColonySrc[i].X, 0, MidpointRounding.AwayFromZero);
                    yTmp = (int)Math.Round(_kg * _AntColonyDst[i].Y + _kh * _AntColonySrc[i].Y, 0, MidpointRounding.AwayFromZero);

                    // muh blend
                    if (!_InterpolateColors) 
                        _cBlend = _AntColonyColors[i];
                    else
                        _cBlend = _BlendColors(_alpha, _AntColonyColorsSrc[i], _AntColonyColors[i]);

                    // _Temp is 1 at the start and on arrival and 0.5 halfway. Mid-flight, an ant
                    // is mixed half with the pixel already there; at either end it overwrites that
                    // pixel fully.
                    _Temp = 1 - 0.5 * Math.Sin(Math.PI * _alpha);
                    int* _Pix = ((int*)_BmpData.Scan0.ToPointer());
                    _Pix += _lStride * yTmp + xTmp;
                    // The blend is weighted _Temp toward the ant color. The stored alpha is
                    // _Temp·255 truncated, so it is 127 halfway and 255 at either end.
                    _cBlend = _BlendColors(_Temp, Color.FromArgb(*_Pix), _cBlend);
                    *_Pix = ((byte)(_Temp * 255.0) << 24) +
                            (_cBlend.R << 16) +
                            (_cBlend.G << 8) +
                            (_cBlend.B);
                }
            }
            _CachedDst.UnlockBits(_BmpData);

            // The colony bitmap is stretched over the whole frame buffer and alpha-blended over
            // its current content.
            _GFrameBuffer.CompositingMode = CompositingMode.SourceOver;
            _GFrameBuffer.DrawImage(_CachedDst, new Rectangle(0, 0, _FrameBuffer.Width, _FrameBuffer.Height), 0, 0, _CachedDst.Width, _CachedDst.Height, GraphicsUnit.Pixel);
            // The destination copy is then drawn on top with its alpha multiplied by _Temperature,
            // so at an _Alpha of 1 it covers the frame at its own opacity.
            _ClrXForm[3, 3] = (float)(_Temperature);
            _ImgAttr.SetColorMatrix(_ClrXForm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            _GFrameBuffer.DrawImage(_CachedDstOriginal, new Rectangle(0, 0, _FrameBuffer.Width, _FrameBuffer.Height),
                0, 0, _CachedDstOriginal.Width, _CachedDstOriginal.Height, GraphicsUnit.Pixel, _ImgAttr);
            _GFrameBuffer.Dispose();
            _ImgAttr.Dispose();
        }
        /// <summary>
        /// Disposes and clears the three cached bitmaps. Thanks to the null checks, a repeated call
        /// or a call without Begin does nothing. The per-ant arrays are kept.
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
            if (_CachedDstOriginal != null)
            {
                _CachedDstOriginal.Dispose();
                _CachedDstOriginal = null;
            }
        }
        #endregion
    }
}
