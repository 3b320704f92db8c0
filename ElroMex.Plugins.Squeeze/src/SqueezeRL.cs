/*
 * Plays a horizontal squeeze transition. The outgoing image is compressed into a left band that
 * narrows as alpha rises, and the incoming image takes the widening band on the right. Begin
 * paints each input once into the cache fields. Proccess scales both caches into the frame buffer
 * for the given alpha. End disposes the caches, so Begin must precede any Proccess call.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Xml;

namespace ElroMex.Plugins.Squeeze
{
	public class SqueezeRL : Core.IPluginCrossing
	{
		/// <summary>
		/// Cached renderings sized like the frame buffer. They are set in Begin, read by every
		/// Proccess call, and disposed and nulled in End.
		/// </summary>
		Bitmap _CachedSrc = null;
		Bitmap _CachedDst = null;
	
		public string Name
		{
			get
			{
				return "[Squeeze][Horizontal][Right-Left]";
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
					"Horizontal right-left squeeze blending."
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
			// Only the size and format of the copied frame buffer matter, because Clear
			// immediately blackens the pixels before the input is drawn into its packed rectangle.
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
				// This is the width of the left band still holding the source, truncated by the
				// cast. For example, width 640 and alpha 0.25 give 480 source columns and 160
				// destination columns on the right.
				int PartWidth=(int)(_FrameBuffer.Width*(1.0-_Alpha));
				G.CompositingQuality=System.Drawing.Drawing2D.CompositingQuality.HighQuality;
				G.InterpolationMode=System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				// The whole cache is the source rectangle, so each image is scaled to its band's
				// width, which is what squeezes it.
				G.DrawImage(_CachedSrc,new Rectangle(0,0,PartWidth,_FrameBuffer.Height),0,0,_FrameBuffer.Width,_FrameBuffer.Height,GraphicsUnit.Pixel);
				G.DrawImage(_CachedDst,new Rectangle(PartWidth,0,_FrameBuffer.Width-PartWidth,_FrameBuffer.Height),0,0,_FrameBuffer.Width,_FrameBuffer.Height,GraphicsUnit.Pixel);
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
