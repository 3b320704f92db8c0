/*
 * Cross-fades two images for a transition plugin that has a fixed name and no configuration. Begin
 * draws the source and the destination, each into the rectangle TwoRectanglesPacker.Pack gives for
 * it, on black canvases the size of the frame buffer, and keeps them in _CachedSrc and _CachedDst.
 * Proccess runs once per frame. It copies the cached source into the frame buffer, then draws the
 * cached destination over it with its alpha scaled by a Calibration.Sin factor. End disposes both
 * caches, so the calls must come in the order Begin, Proccess, End.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml;
using ElroMex.Core;

namespace ElroMex.Plugins.SinInterpolation
{
	public class SinInterpolation : IPluginCrossing
	{
		/// <summary>
		/// Frame-buffer-sized copy of the source, created in Begin and released in End; it is null
		/// outside that span, and Proccess reads it in place of its own _Src argument.
		/// </summary>
		private System.Drawing.Image _CachedSrc = null;
		private System.Drawing.Image _CachedDst = null;

		public string Name
		{
			get
			{
				return "[Interpolation][Sinus]";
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
				string[] desc=new string[1];
				desc[0]="Sinus interpolation blending";
				return desc;
			}
		}
		public void SaveConfiguration(XmlDocument _Doc,XmlNode _Add)
		{
			
		}
		public void LoadConfiguration(XmlNode _Node)
		{
			
		}
		/// <summary>
		/// Reports false; to match, Configure, SaveConfiguration and LoadConfiguration have empty
		/// bodies.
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
//----------------------------------
		/// <summary>
		/// Begin crossing
		/// </summary>
		/// <param name="_CrossingTime">Crossing time in milliseconds</param>
		/// <param name="_Src">Source image (for crossing-current)</param>
		/// <param name="_Dst">Dest image (for crossing-next)</param>
		/// <param name="_FrameBuffer">An frame</param>
		public void Begin(double _CrossingTime,Bitmap _Src,Bitmap _Dst,Bitmap _FrameBuffer)
		{
			// Each rectangle comes from Pack, given the image's size and the frame buffer's size,
			// and is used only as the target area of the DrawImage calls below.
			Rectangle rsrc=QUASALIX.Math.Geometry.Rectangles.TwoRectanglesPacker.Pack(_Src.Width,_Src.Height,_FrameBuffer.Width,_FrameBuffer.Height);
			Rectangle rdst=QUASALIX.Math.Geometry.Rectangles.TwoRectanglesPacker.Pack(_Dst.Width,_Dst.Height,_FrameBuffer.Width,_FrameBuffer.Height);

			// Copying the frame buffer only fixes the size of the caches, since Clear below
			// overwrites every pixel; areas outside the packed rectangles stay black.
			this._CachedSrc=new Bitmap(_FrameBuffer);
			this._CachedDst=new Bitmap(_FrameBuffer);

			Graphics g1=Graphics.FromImage(this._CachedSrc);
			Graphics g2=Graphics.FromImage(this._CachedDst);

			g1.CompositingQuality=System.Drawing.Drawing2D.CompositingQuality.HighQuality;
			g1.InterpolationMode=System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

			g2.CompositingQuality=System.Drawing.Drawing2D.CompositingQuality.HighQuality;
			g2.InterpolationMode=System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
			g1.Clear(Color.Black);
			g2.Clear(Color.Black);
			// The scaling is done once here with bicubic filtering, so the per-frame work in
			// Proccess is plain compositing at 1:1 size.
			g1.DrawImage(_Src,rsrc,new Rectangle(0,0,_Src.Width,_Src.Height),GraphicsUnit.Pixel);
			g2.DrawImage(_Dst,rdst,new Rectangle(0,0,_Dst.Width,_Dst.Height),GraphicsUnit.Pixel);
		
			// Only the Graphics objects are released; the bitmaps they drew into live on until
			// End.
			g1.Dispose();
			g2.Dispose();
	}
		/// <summary>
		/// Update crossing
		/// </summary>
		/// <param name="_T">Crossing time</param>
		public void Update(double _T)
		{

		}
		/// <summary>
		/// Process crossing - called every crossing frame
		/// </summary>
		/// <param name="_Alpha">Alpha time in range 1.0 - 0.0</param>
		/// <param name="_Src">Source image (for crossing-current)</param>
		/// <param name="_Dst">Dest image (for crossing-next)</param>
		/// <param name="_FrameBuffer">An frame</param>
		public void Proccess(double _Alpha,Bitmap _Src,Bitmap _Dst,Bitmap _FrameBuffer)
		{
			Graphics g=Graphics.FromImage(_FrameBuffer);
			ColorMatrix cm=new ColorMatrix();
			ImageAttributes ia=new ImageAttributes();
			for(int c=0;c<5;c++)
				cm[c,c]=1.0f;
			// Entry [3,3] multiplies each pixel's alpha, and the other diagonal entries keep the
			// colors as they are. For an opaque pixel and a factor of 0.25, the frame becomes 75%
			// source and 25% destination.
			cm[3,3]=(float)QUASALIX.Math.Numeric.Interpolation.Interpolator.Calibration.Sin(_Alpha);
			ia.SetColorMatrix(cm,ColorMatrixFlag.Default,ColorAdjustType.Bitmap);

				g.CompositingQuality=System.Drawing.Drawing2D.CompositingQuality.HighQuality;
					g.InterpolationMode=System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
					// SourceCopy replaces the frame buffer pixels, alpha included, so nothing from
					// the previous frame shows through.
					g.CompositingMode=System.Drawing.Drawing2D.CompositingMode.SourceCopy;
					g.DrawImageUnscaled(this._CachedSrc,0,0);

					// SourceOver is needed so that the second draw blends by the scaled alpha
					// instead of overwriting.
					g.CompositingMode=System.Drawing.Drawing2D.CompositingMode.SourceOver;

					g.DrawImage(this._CachedDst,new Rectangle(0,0,_FrameBuffer.Width,_FrameBuffer.Height),0,0,_FrameBuffer.Width,_FrameBuffer.Height,GraphicsUnit.Pixel,ia);

					g.Dispose();
					ia.Dispose();
		}

		public void End()
		{
			// The null checks and resets let End run twice, or before any Begin, without touching
			// a disposed image.
			if(this._CachedSrc!=null)
			{
				this._CachedSrc.Dispose();this._CachedSrc=null;
			}
			if(this._CachedDst!=null)
			{
				this._CachedDst.Dispose();this._CachedDst=null;
			}

		}
	}
}
