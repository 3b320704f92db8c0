/*
 * Plays a vertical squeeze transition. The outgoing image is compressed into a top band that
 * shrinks as alpha rises, and the incoming image fills the band below it. Begin renders each input
 * once into the two cache fields. Proccess scales both caches into the frame buffer for a given
 * alpha. End releases the caches, so Begin must run before any Proccess call.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Xml;

namespace ElroMex.Plugins.Squeeze
{
	public class SqueezeBT : Core.IPluginCrossing
	{
		/// <summary>
		/// Frame-buffer-sized renderings of the outgoing and incoming images. They are created in
		/// Begin, read by every Proccess call, and disposed and set back to null in End.
		/// </summary>
		Bitmap _CachedSrc = null;
		Bitmap _CachedDst = null;
	
		public string Name
		{
			get
			{
				return "[Squeeze][Vertical][Bottom-Top]";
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
				return new string[1]
				{
					"Vertical bottom-top squeeze blending."
				};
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
			get
			{
				return false;
			}
		}
		public void Configure()
		{
			Debug.Assert(CanConfigure);
		}
		public void Begin(double _CrossingTime,Bitmap _Src,Bitmap _Dst,Bitmap _FrameBuffer)
		{
			Rectangle SrcRectangle=QUASALIX.Math.Geometry.Rectangles.TwoRectanglesPacker.Pack(_Src.Width,_Src.Height,_FrameBuffer.Width,_FrameBuffer.Height);
			Rectangle DstRectangle=QUASALIX.Math.Geometry.Rectangles.TwoRectanglesPacker.Pack(_Dst.Width,_Dst.Height,_FrameBuffer.Width,_FrameBuffer.Height);
			// Copying the frame buffer only sets the cache's size and format. Clear then wipes the
			// copied pixels, so any area outside the packed rectangle stays black.
			_CachedSrc=new Bitmap(_FrameBuffer);
			_CachedDst=new Bitmap(_FrameBuffer);
			using(Graphics Src_G=Graphics.FromImage(_CachedSrc),Dst_G=Graphics.FromImage(_CachedDst))
			{
				Src_G.CompositingQuality=Dst_G.CompositingQuality=System.Drawing.Drawing2D.CompositingQuality.HighQuality;
				Src_G.InterpolationMode=Dst_G.InterpolationMode=System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				Src_G.Clear(Color.Black);
				Dst_G.Clear(Color.Black);
				Src_G.DrawImage(_Src,SrcRectangle,new Rectangle(0,0,_Src.Width,_Src.Height),GraphicsUnit.Pixel);
				Dst_G.DrawImage(_Dst,DstRectangle,new Rectangle(0,0,_Dst.Width,_Dst.Height),GraphicsUnit.Pixel);
			}
		}
		public void Update(double _T)
		{
			// Do nothing.
		}
		public void Proccess(double _Alpha,Bitmap _Src,Bitmap _Dst,Bitmap _FrameBuffer)
		{
			using(Graphics G=Graphics.FromImage(_FrameBuffer))
			{
				// This is the height of the top band that still shows the source, truncated by the
				// cast. For example, height 480 and alpha 0.25 give 360 source rows and 120
				// destination rows, and alpha 1 gives no source rows.
				int PartHeight=(int)(_FrameBuffer.Height*(1.0-_Alpha));
				G.CompositingQuality=System.Drawing.Drawing2D.CompositingQuality.HighQuality;
				G.InterpolationMode=System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				// The source rectangle covers the whole cache, so each image is scaled into its
				// band rather than cropped, which produces the squeeze.
				G.DrawImage(_CachedSrc,new Rectangle(0,0,_FrameBuffer.Width,PartHeight),0,0,_FrameBuffer.Width,_FrameBuffer.Height,GraphicsUnit.Pixel);
				G.DrawImage(_CachedDst,new Rectangle(0,PartHeight,_FrameBuffer.Width,_FrameBuffer.Height-PartHeight),0,0,_FrameBuffer.Width,_FrameBuffer.Height,GraphicsUnit.Pixel);
			}
		}
		public void End()
		{
			if(_CachedSrc!=null)
			{
				_CachedSrc.Dispose();
				_CachedSrc=null;
			}
			if(_CachedDst!=null)
			{
				_CachedDst.Dispose();
				_CachedDst=null;
			}
		}
	}
}
