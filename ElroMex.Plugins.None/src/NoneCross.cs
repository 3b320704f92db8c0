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
	/// No blending between slides.
	/// </summary>
	public class NoneCross : IPluginCrossing
	{
		/// <summary>
		/// Set once the target slide has been drawn, so later passes past the halfway point leave
		/// the frame buffer untouched instead of redrawing it every frame.
		/// </summary>
		private bool _AfterHalfBorder;

		/// <summary>
		/// Name of the crossing
		/// </summary>
		public string Name
		{
			get { return "None"; }
		}

		/// <summary>
		/// Version of the crossing
		/// </summary>
		public string Version
		{
			get { return "1.0"; }
		}

		/// <summary>
		/// Build of the crossing
		/// </summary>
		public string Build
		{
			get { return "100"; }
		}

		/// <summary>
		/// Description of the crossing
		/// </summary>
		public string[] Description
		{
			get
			{
				string[] _desc = new string[1];
				_desc[0] = "No blending";
				return _desc;
			}
		}

		/// <summary>
		/// Saves the cross configuration to existing document
		/// </summary>
		/// <param name="_Doc">The document</param>
		/// <param name="_Add">The node to add</param>
		public void SaveConfiguration(XmlDocument _Doc, XmlNode _Add)
		{
		}

		/// <summary>
		/// Loads the configuration of the cross
		/// </summary>
		/// <param name="_Node">XML node to load from</param>
		public void LoadConfiguration(XmlNode _Node)
		{
		}

		/// <summary>
		/// The crossing has no configuration
		/// </summary>
		public bool CanConfigure
		{
			get { return false; }
		}

		/// <summary>
		/// Configures the crossing
		/// </summary>
		public void Configure()
		{
		}

		/// <summary>
		/// The crossing start, internal buffers are initialized + 1st image is rendered
		/// </summary>
		/// <param name="_CrossingTime">the total crossing time of the cross</param>
		/// <param name="_Src">image on which the crossing begins.</param>
		/// <param name="_Dst">target image for which is prepared the crossing.</param>
		/// <param name="_FrameBuffer">frame buffer which will be rendered on screen after
		/// each pass.</param>
		public void Begin(double _CrossingTime, Bitmap _Src, Bitmap _Dst, Bitmap _FrameBuffer)
		{
			// The source is scaled to fit the frame buffer; the area around the returned rectangle
			// stays black from the clear below.
			Rectangle _rc = TwoRectanglesPacker.Pack(_Src.Width, _Src.Height, _FrameBuffer.Width, _FrameBuffer.Height);
			Graphics _gfx = Graphics.FromImage(_FrameBuffer);
			_gfx.CompositingQuality = CompositingQuality.HighQuality;
			_gfx.InterpolationMode = InterpolationMode.HighQualityBicubic;

			// Clearing first keeps the previous frame from showing in the margins when the image
			// aspect differs from the screen.
			_gfx.Clear(Color.Black);
			_gfx.DrawImage(_Src, _rc, new Rectangle(0, 0, _Src.Width, _Src.Height), GraphicsUnit.Pixel);

			_gfx.Dispose();
			// Reset here so a reused instance switches again on the next crossing.
			_AfterHalfBorder = false;
		}

		/// <summary>
		/// Update to newer parameters (animation time)... The update should run on crossing
		/// parameters changed and not altered during the crossing. Do not call proccess
		/// after update.
		/// </summary>
		/// <param name="_T">new crossing time (given with begin)</param>
		public void Update(double _T)
		{
		}

		/// <summary>
		/// Crossing pass
		/// </summary>
		/// <param name="_Alpha">the animation parameter in range &lt;0; 1&gt;</param>
		/// <param name="_Src">the source image/slide</param>
		/// <param name="_Dst">the target image/slide</param>
		/// <param name="_FrameBuffer">the frame buffer to be rendered on screen</param>
		public void Proccess(double _Alpha, Bitmap _Src, Bitmap _Dst, Bitmap _FrameBuffer)
		{
			// The switch happens on the first pass with alpha at or above 0.5. If no pass reaches
			// 0.5, the source stays on screen for the whole crossing.
			if (_Alpha >= 0.5 && !_AfterHalfBorder)
			{
				Rectangle _rc = TwoRectanglesPacker.Pack(_Dst.Width, _Dst.Height, _FrameBuffer.Width, _FrameBuffer.Height);
				Graphics _gfx = Graphics.FromImage(_FrameBuffer);
				_gfx.CompositingQuality = CompositingQuality.HighQuality;
				_gfx.InterpolationMode = InterpolationMode.HighQualityBicubic;

				_gfx.Clear(Color.Black);
				_gfx.DrawImage(_Dst, _rc, new Rectangle(0, 0, _Dst.Width, _Dst.Height), GraphicsUnit.Pixel);

				_gfx.Dispose();
				// Set only after drawing, so later passes leave the buffer holding the target
				// slide.
				_AfterHalfBorder = true;
			}
		}

		/// <summary>
		/// Crossing end
		/// </summary>
		public void End()
		{
		}
	}
}
