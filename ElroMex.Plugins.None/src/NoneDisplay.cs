using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using System.Xml;

using QUASALIX.Math.Geometry.Rectangles;

using ElroMex.Core;

namespace ElroMex.Plugins.None
{
	/// <summary>
	/// Display of the slide without any effect.
	/// </summary>
	public class NoneDisplay : IPluginDisplay
	{
		/// <summary>
		/// Name of the display
		/// </summary>
		public string Name
		{
			get { return "None"; }
		}

		/// <summary>
		/// Version of the display
		/// </summary>
		public string Version
		{
			get { return "1.0"; }
		}

		/// <summary>
		/// Build of the display
		/// </summary>
		public string Build
		{
			get { return "100"; }
		}

		/// <summary>
		/// Description of the display
		/// </summary>
		public string[] Description
		{
			get
			{
				string[] _desc = new string[1];
				_desc[0] = "Display the slide without any effect";
				return _desc;
			}
		}

		/// <summary>
		/// Saves the configuration to existing document
		/// </summary>
		/// <param name="_Doc">The document</param>
		/// <param name="_Add">The node to add</param>
		public void SaveConfiguration(XmlDocument _Doc, XmlNode _Add)
		{
		}

		/// <summary>
		/// Loads the configuration of the display
		/// </summary>
		/// <param name="_Node">XML node to load from</param>
		public void LoadConfiguration(XmlNode _Node)
		{
		}

		/// <summary>
		/// The display has no configuration
		/// </summary>
		public bool CanConfigure
		{
			get { return false; }
		}

		/// <summary>
		/// Configures the display
		/// </summary>
		public void Configure()
		{
		}

		/// <summary>
		/// The display start, internal buffers are initialized + 1st image is rendered
		/// </summary>
		/// <param name="_CrossingTime">the total time of the display</param>
		/// <param name="_Src">image which is displayed.</param>
		/// <param name="_FrameBuffer">frame buffer which will be rendered on screen after
		/// each pass.</param>
		public void Begin(double _CrossingTime, Bitmap _Src, Bitmap _FrameBuffer)
		{
			// Fits the slide into the frame buffer by its own width and height; the rectangle
			// marks where the picture lands.
			Rectangle _rc = TwoRectanglesPacker.Pack(_Src.Width, _Src.Height, _FrameBuffer.Width, _FrameBuffer.Height);
			Graphics _gfx = Graphics.FromImage(_FrameBuffer);
			_gfx.CompositingQuality = CompositingQuality.HighQuality;
			_gfx.InterpolationMode = InterpolationMode.HighQualityBicubic;

			// Black fills any area the scaled slide does not cover.
			_gfx.Clear(Color.Black);
			// The whole source bitmap is the source rectangle, so nothing is cropped; only scaling
			// to the fit rectangle applies.
			_gfx.DrawImage(_Src, _rc, new Rectangle(0, 0, _Src.Width, _Src.Height), GraphicsUnit.Pixel);

			// The frame buffer is drawn only once, here. Proccess leaves it as it is, so the
			// picture stays unchanged for the whole display time.
			_gfx.Dispose();
		}

		/// <summary>
		/// Update to newer parameters (animation time)... The update should run on display
		/// parameters changed and not altered during the display. Do not call proccess
		/// after update.
		/// </summary>
		/// <param name="_T">new display time (given with begin)</param>
		public void Update(double _T)
		{
		}

		/// <summary>
		/// display pass
		/// </summary>
		/// <param name="_Alpha">the animation parameter in range &lt;0; 1&gt;</param>
		/// <param name="_Src">the source image/slide</param>
		/// <param name="_FrameBuffer">the frame buffer to be rendered on screen</param>
		public void Proccess(double _Alpha, Bitmap _Src, Bitmap _FrameBuffer)
		{
		}

		/// <summary>
		/// display end
		/// </summary>
		public void End()
		{
		}
	}
}
