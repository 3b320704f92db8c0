/*
 * Plays a vertical squeeze transition. The incoming image grows downward from the top edge as
 * alpha rises, and the outgoing image is compressed into the shrinking bottom band. Begin renders
 * each input once into the cache fields. Proccess scales those caches into the frame buffer for
 * each alpha. End disposes them, so Begin must run before any Proccess call.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Xml;

namespace ElroMex.Plugins.Squeeze
{
	public class SqueezeTB : Core.IPluginCrossing
	{
		/// <summary>
		/// Source and destination images prepared by Begin at frame-buffer size on a black
		/// background. They are read by Proccess and released by End.
		/// </summary>
		Bitmap _CachedSrc = null;
		Bitmap _CachedDst = null;
	
		public string Name
		{
			get
			{
				return "[Squeeze][Vertical][Top-Bottom]";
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
					"Vertical top-bottom squeeze blending."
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
			// The copy only supplies size and format. Clear discards its pixels so that areas the
			// packed rectangle does not cover stay black.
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
				// This is the height of the top band given to the destination, truncated by the
				// cast. For example, height 480 and alpha 0.25 give 120 destination rows and 360
				// source rows beneath them.
				int PartHeight=(int)(_FrameBuffer.Height*_Alpha);
				G.CompositingQuality=System.Drawing.Drawing2D.CompositingQuality.HighQuality;
				G.InterpolationMode=System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				// Both draws use the entire cache as the source rectangle, so each image is
				// squeezed vertically into its band rather than cropped.
				G.DrawImage(_CachedDst,new Rectangle(0,0,_FrameBuffer.Width,PartHeight),0,0,_FrameBuffer.Width,_FrameBuffer.Height,GraphicsUnit.Pixel);
				G.DrawImage(_CachedSrc,new Rectangle(0,PartHeight,_FrameBuffer.Width,_FrameBuffer.Height-PartHeight),0,0,_FrameBuffer.Width,_FrameBuffer.Height,GraphicsUnit.Pixel);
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
