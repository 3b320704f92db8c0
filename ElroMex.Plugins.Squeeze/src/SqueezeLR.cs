/*
 * Plays a horizontal squeeze transition. The incoming image grows from the left edge as alpha
 * rises, while the outgoing image is compressed into the shrinking band on the right. Begin
 * renders both inputs once into the cache fields. Proccess scales those caches into the frame
 * buffer for each alpha. End disposes the caches, so Begin must come before any Proccess call.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Xml;

namespace ElroMex.Plugins.Squeeze
{
	public class SqueezeLR : Core.IPluginCrossing
	{
		/// <summary>
		/// Black-cleared, frame-buffer-sized images holding the packed source and destination. Both
		/// exist only between Begin and End.
		/// </summary>
		Bitmap _CachedSrc = null;
		Bitmap _CachedDst = null;
	
		public string Name
		{
			get
			{
				return "[Squeeze][Horizontal][Left-Right]";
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
					"Horizontal left-right squeeze blending."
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
			// The copy fixes the size and format of each cache. Clear below discards its pixels,
			// so uncovered margins are black.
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
				// This is the width of the left band given to the destination, truncated by the
				// cast. For example, width 640 and alpha 0.25 give 160 destination columns and 480
				// source columns, and alpha 0 gives the whole frame to the source.
				int PartWidth=(int)(_FrameBuffer.Width*_Alpha);
				G.CompositingQuality=System.Drawing.Drawing2D.CompositingQuality.HighQuality;
				G.InterpolationMode=System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				// Each draw takes the entire cache as its source rectangle, so the image is
				// squeezed to the band width instead of being clipped.
				G.DrawImage(_CachedDst,new Rectangle(0,0,PartWidth,_FrameBuffer.Height),0,0,_FrameBuffer.Width,_FrameBuffer.Height,GraphicsUnit.Pixel);
				G.DrawImage(_CachedSrc,new Rectangle(PartWidth,0,_FrameBuffer.Width-PartWidth,_FrameBuffer.Height),0,0,_FrameBuffer.Width,_FrameBuffer.Height,GraphicsUnit.Pixel);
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
