/*
 * Cross-fades two images with a Calibration.Sin factor. It also sets a color key on the
 * destination draw whose range ends at white and starts at a gray level that rises with the
 * factor. Begin renders the source and the destination into black, frame-buffer-sized caches,
 * which Proccess composites into the frame buffer each frame and End disposes. Proccess needs
 * Begin to have run first.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml;
using ElroMex.Core;

namespace ElroMex.Plugins.SinInterpolation
{
	public class SinInterpolationTransparentWhite : IPluginCrossing
	{
		/// <summary>
		/// Holds the source at frame-buffer size between Begin and End; Proccess uses it in place
		/// of its _Src argument.
		/// </summary>
		private System.Drawing.Image _CachedSrc = null;
		private System.Drawing.Image _CachedDst = null;

		public string Name
		{
			get
			{
				return "[Interpolation][Sinus][Transparent][White]";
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
				string[] desc=new string[2];
				desc[0]="Sinus interpolation blending using transparent range. ";
				desc[1]="The color range is white based.";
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
		/// Reports false; the configuration methods have empty bodies.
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
			// and serves as the target area of the draws below.
			Rectangle rsrc=QUASALIX.Math.Geometry.Rectangles.TwoRectanglesPacker.Pack(_Src.Width,_Src.Height,_FrameBuffer.Width,_FrameBuffer.Height);
			Rectangle rdst=QUASALIX.Math.Geometry.Rectangles.TwoRectanglesPacker.Pack(_Dst.Width,_Dst.Height,_FrameBuffer.Width,_FrameBuffer.Height);

			// Copying the frame buffer only sets the size of the caches, because Clear overwrites
			// every pixel.
			this._CachedSrc=new Bitmap(_FrameBuffer);
			this._CachedDst=new Bitmap(_FrameBuffer);

			Graphics g1=Graphics.FromImage(this._CachedSrc);
			Graphics g2=Graphics.FromImage(this._CachedDst);

			g1.CompositingQuality=System.Drawing.Drawing2D.CompositingQuality.HighQuality;
			g1.InterpolationMode=System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

			g2.CompositingQuality=System.Drawing.Drawing2D.CompositingQuality.HighQuality;
			g2.InterpolationMode=System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
			// Borders outside the packed rectangles stay black, which lies inside the white-based
			// key range only when z is 0.
			g1.Clear(Color.Black);
			g2.Clear(Color.Black);
			g1.DrawImage(_Src,rsrc,new Rectangle(0,0,_Src.Width,_Src.Height),GraphicsUnit.Pixel);
			g2.DrawImage(_Dst,rdst,new Rectangle(0,0,_Dst.Width,_Dst.Height),GraphicsUnit.Pixel);
		
			// The caches outlive these Graphics objects and stay until End disposes them.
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
			// Only the alpha channel is scaled by the factor, since the other diagonal entries
			// stay at 1.
			cm[3,3]=(float)QUASALIX.Math.Numeric.Interpolation.Interpolator.Calibration.Sin(_Alpha);
			// z is the lower gray level of the key range and rises with the factor, truncated by
			// the int cast: factor 0 gives 0, 0.25 gives 63 (from 63.75), 0.5 gives 127 (from
			// 127.5), and 1.0 gives 255.
			int z=(int)(255.0*cm[3,3]);

			ia.SetColorMatrix(cm,ColorMatrixFlag.Default,ColorAdjustType.Bitmap);
			// Only an exact _Alpha of 1.0 clears the key. The test reads _Alpha, not the computed
			// factor, so every other value keeps a range from z up to white.
			if(_Alpha!=1.0)
			{
				// Each channel is bounded separately, from gray (z,z,z) to opaque white.
				ia.SetColorKey(System.Drawing.Color.FromArgb(255,z,z,z),System.Drawing.Color.FromArgb(255,255,255,255));
			}
			else
				ia.ClearColorKey();
				

				g.CompositingQuality=System.Drawing.Drawing2D.CompositingQuality.HighQuality;
					g.InterpolationMode=System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
					// SourceCopy replaces the frame buffer pixels, alpha included, with the cached
					// source, so no earlier frame shows through.
					g.CompositingMode=System.Drawing.Drawing2D.CompositingMode.SourceCopy;
					g.DrawImageUnscaled(this._CachedSrc,0,0);

					// SourceOver makes the destination blend by its scaled alpha instead of
					// overwriting.
					g.CompositingMode=System.Drawing.Drawing2D.CompositingMode.SourceOver;

					g.DrawImage(this._CachedDst,new Rectangle(0,0,_FrameBuffer.Width,_FrameBuffer.Height),0,0,_FrameBuffer.Width,_FrameBuffer.Height,GraphicsUnit.Pixel,ia);

					// Only the Graphics and the ImageAttributes need disposal; ColorMatrix holds
					// no unmanaged resource.
					g.Dispose();
					ia.Dispose();
		}

		public void End()
		{
			// Because each cache is nulled after disposal, End can run more than once, or before
			// Begin, without error.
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
