/*
 * Produces a crossing between two images through a blur: while alpha rises to 0.5 the source grows
 * more blurred and the fully blurred destination fades in over it, and after 0.5 the destination
 * sharpens over the fully blurred source. Begin fits both images into frame-sized buffers, sets
 * the largest radius and caches both fully blurred images. Update advances its own alpha and on
 * odd frames prepares a pair of blur levels. Proccess draws each frame, and End frees the buffers.
 * _ApplyBlur writes through the shared _Temp and _Blured, so its result lasts only until the next
 * call.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QUASALIX.Math.Geometry;
using QUASALIX.Math.Geometry.Rectangles;
using ElroMex.Core;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using System.Xml;
using ElroMex.Plugins.Blur.GUI;

namespace ElroMex.Plugins.Blur {
	/// <summary>
	/// Begin must run before Update and Proccess, since they read the buffers and the radius it
	/// sets.
	/// </summary>
	public class Box : IPluginCrossing {
		#region IPluginDescription Members
		public string Name {
			get {
				return "[Blur][Box][Linear]";

			}
		}
		public string Version {
			get {
				return "1.0";

			}
		}
		public string Build {
			get {
				return "000";

			}
		}
		public string[] Description {
			get {
				return new string[] { "Box blur blending. Interpolation linear." };
			}
		}

		#endregion

		#region IPluginConfiguration Members

		public bool CanConfigure {
			get {
				return true;

			}
		}

		/// <summary>
		/// Stores the blur strength as a fraction, where 1.0 is the full radius, in a BlurRadius
		/// element. It is written with the invariant culture so LoadConfiguration reads it back
		/// under any locale.
		/// </summary>
		public void SaveConfiguration(System.Xml.XmlDocument _Doc, System.Xml.XmlNode _Add) {
			XmlNode node = _Doc.CreateNode("element", "BlurRadius", "");
			XmlNode text = _Doc.CreateNode("text", "BlurRadius", "");
			text.Value = _MaxBlurPercent.ToString(System.Globalization.CultureInfo.InvariantCulture);
			node.AppendChild(text);
			_Add.AppendChild(node);
		}

		/// <summary>
		/// Only BlurRadius children are read and any other element is skipped. If it is absent, the
		/// setting keeps its current value.
		/// </summary>
		public void LoadConfiguration(System.Xml.XmlNode _Node) {
			foreach (XmlNode node in _Node.ChildNodes) {
				switch (node.Name) {
					case "BlurRadius":
						// A decimal comma, as older files have it, reads the same as a point.
						_MaxBlurPercent = Convert.ToDouble(node.ChildNodes.Item(0).Value.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
						break;
				}
			}
		}

		/// <summary>
		/// The scroll bar works in percent, so a stored 0.35 shows as 35. On OK the value is capped
		/// at 100 and divided back, so 35 becomes 0.35 again. Cancel leaves the setting unchanged.
		/// </summary>
		public void Configure() {
			BlurConfigure conf = new BlurConfigure();

			conf.hScrollBarRadius.Value =
				(int)Math.Round(100d * _MaxBlurPercent, 0, MidpointRounding.AwayFromZero);

			if (DialogResult.OK == conf.ShowDialog()) {
				_MaxBlurPercent = Math.Min(100,
				conf.hScrollBarRadius.Value) / (double)100;
			}
			conf.Dispose();
		}

		#endregion

		#region Settings
		/// <summary>
		/// Fraction of the largest radius that Begin derives from the frame size. 1.0 means a full
		/// tenth of the shorter side.
		/// </summary>
		double _MaxBlurPercent = 1.0f;
		#endregion

		#region Algoritm Varibles
		Bitmap _CachedSrc = null;
		Bitmap _CachedDst = null;
		/// <summary>
		/// Source and destination blurred at _MaxBlurRadius. Proccess draws them as the fully
		/// blurred overlay and background.
		/// </summary>
		Bitmap _CachedDstBlured = null;
		Bitmap _CachedSrcBlured = null;
		/// <summary>
		/// Pair of blur levels that Update prepares: index 0 for the current frame and index 1 for
		/// two steps later.
		/// </summary>
		Bitmap[] _CahedBluredInterleaved = new Bitmap[2];
		/// <summary>
		/// _Temp holds the horizontal pass of _ApplyBlur and doubles as the blend target in
		/// Proccess. _Blured receives every _ApplyBlur result.
		/// </summary>
		Bitmap _Temp = null;
		Bitmap _Blured = null;
		Bitmap _Compound = null;
		/// <summary>
		/// Largest blur radius in pixels, reached at alpha 0.5.
		/// </summary>
		double _MaxBlurRadius = 0.0;
		int _FrameNumber = 0;
		/// <summary>
		/// -1 makes Proccess blur directly from a cached image. 0 and up count the blend steps
		/// between the two prepared levels.
		/// </summary>
		int _SubFrameNumber = 0;
		#endregion

		#region BoxBlurMap
		unsafe class BoxMap {
			public int Center;

			/// <summary>
			/// Radii below 1 give Center 0, which _ApplyBlur treats as a plain copy. Larger radii
			/// are truncated, so 3.9 gives 3.
			/// </summary>
			public static BoxMap BuildKernel(double _Sigma) {
				BoxMap map = new BoxMap();
				if (_Sigma < 1) {
					map.Center = 0;
					return map;
				}

				map.Center = (int)_Sigma;

				return map;
			}
		}

		#endregion

		/// <summary>
		/// Separable box blur: a horizontal pass averages each row of _input into _Temp, then a
		/// vertical pass averages each column of _Temp into _Blured, which is returned. _input is
		/// walked using _Temp's width and height, so it must be at least frame-sized.
		/// </summary>
		Bitmap _ApplyBlur(Bitmap _input, double _Radius) {
			BoxMap kernel = BoxMap.BuildKernel(_Radius);

			Bitmap temp = _Temp;
			Bitmap output = _Blured;

			// With no kernel the input is copied, so callers still find the result in _Blured.
			if (kernel.Center == 0) {
				Graphics g = Graphics.FromImage(output);
				g.DrawImageUnscaled(_input, 0, 0);
				g.Dispose();


				return output;
			}

			unsafe {
				BitmapData in_bitmap_data = _input.LockBits(new Rectangle(0, 0, _input.Width, _input.Height),
				ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

				BitmapData temp_bitmap_data = temp.LockBits(new Rectangle(0, 0, temp.Width, temp.Height),
				ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

				#region Horizontal pass

				int temp_read_stride = in_bitmap_data.Stride;
				int temp_write_stride = temp_bitmap_data.Stride;

				// Each pixel averages the window from x - Center up to, but not including, x +
				// Center, clipped to the row, so Div is 2*Center inside and fewer at the edges.
				// With Center 2: x = 0 averages pixels 0 and 1, x = 1 averages pixels 0 to 2, and
				// x = 5 averages pixels 3 to 6.
				int[] SummRGB = new int[3];
				byte* temp_read_ptr = (byte*)in_bitmap_data.Scan0.ToPointer();
				byte* temp_write_ptr = (byte*)temp_bitmap_data.Scan0.ToPointer();

				for (int y = 0; y < temp_bitmap_data.Height; ++y) {
					// The *0 pointers step pixel by pixel for writing and for the alpha copy,
					// while sums are read from the row start plus the window offset. Alpha is not
					// averaged; it is copied from the same position.
					byte* temp_read_ptr0 = temp_read_ptr, temp_write_ptr0 = temp_write_ptr;
					// Left edge: the window always starts at pixel 0.
					for (int x = 0; x < kernel.Center; ++x) {
						for (int i = 0; i < 3; ++i) SummRGB[i] = 0;

						int Div = 0, _Start = 0, _End = (x + kernel.Center);

						int* offset_temp_read_ptr = (int*)(temp_read_ptr);

						for (int x1 = _Start; x1 < _End; ++x1) {
							int Pixel = *(offset_temp_read_ptr);

							Div++;

							// As an int, a 32bpp ARGB pixel has red in bits 16-23 and blue in bits
							// 0-7. The sums are written with red into byte 0 and blue into byte 2,
							// which hold blue and red in memory. The vertical pass writes the same
							// way and swaps them back, so the two passes must stay paired.
							SummRGB[0] += ((Pixel & 0x00FF0000) >> 16);
							SummRGB[1] += ((Pixel & 0x0000FF00) >> 8);
							SummRGB[2] += ((Pixel & 0x000000FF));

							offset_temp_read_ptr++;
						}

						(*temp_write_ptr0) = (byte)(SummRGB[0] / Div);
						(*(temp_write_ptr0 + 1)) = (byte)(SummRGB[1] / Div);
						(*(temp_write_ptr0 + 2)) = (byte)(SummRGB[2] / Div);
						(*(temp_write_ptr0 + 3)) = *(temp_read_ptr0 + 3);

						temp_read_ptr0 += 4;
						temp_write_ptr0 += 4;
					}

					// Middle: a full window of 2*Center pixels.
					for (int x = kernel.Center; x < temp_bitmap_data.Width - kernel.Center; ++x) {
						for (int i = 0; i < 3; ++i) SummRGB[i] = 0;

						int Div = 0, _Start = 0;

						_Start = x - kernel.Center;
						int* offset_temp_read_ptr = (int*)temp_read_ptr + _Start;

						for (int x1 = _Start; x1 < (x + kernel.Center); ++x1) {
							int Pixel = *(offset_temp_read_ptr);
							Div++;

							SummRGB[0] += ((Pixel & 0x00FF0000) >> 16);
							SummRGB[1] += ((Pixel & 0x0000FF00) >> 8);
							SummRGB[2] += ((Pixel & 0x000000FF));

							offset_temp_read_ptr++;
						}

						(*temp_write_ptr0) = (byte)(SummRGB[0] / Div);
						(*(temp_write_ptr0 + 1)) = (byte)(SummRGB[1] / Div);
						(*(temp_write_ptr0 + 2)) = (byte)(SummRGB[2] / Div);
						(*(temp_write_ptr0 + 3)) = *(temp_read_ptr0 + 3);

						temp_read_ptr0 += 4;
						temp_write_ptr0 += 4;
					}

					// Right edge: the window is cut at the row end, so the last pixel averages
					// only Center + 1 pixels.
					for (int x = temp_bitmap_data.Width - kernel.Center;
					x < temp_bitmap_data.Width; ++x) {
						for (int i = 0; i < 3; ++i) SummRGB[i] = 0;

						int Div = 0, _Start = 0;

						_Start = x - kernel.Center;
						int* offset_temp_read_ptr = (int*)temp_read_ptr + _Start;

						for (int x1 = _Start; x1 < temp_bitmap_data.Width; ++x1) {
							int Pixel = *(offset_temp_read_ptr);
							Div++;

							SummRGB[0] += ((Pixel & 0x00FF0000) >> 16);
							SummRGB[1] += ((Pixel & 0x0000FF00) >> 8);
							SummRGB[2] += ((Pixel & 0x000000FF));

							offset_temp_read_ptr++;
						}

						(*temp_write_ptr0) = (byte)(SummRGB[0] / Div);
						(*(temp_write_ptr0 + 1)) = (byte)(SummRGB[1] / Div);
						(*(temp_write_ptr0 + 2)) = (byte)(SummRGB[2] / Div);
						(*(temp_write_ptr0 + 3)) = *(temp_read_ptr0 + 3);

						temp_read_ptr0 += 4;
						temp_write_ptr0 += 4;
					}

					// Rows advance by Stride, which may include padding, rather than by Width * 4.
					temp_read_ptr += (temp_read_stride);
					temp_write_ptr += (temp_write_stride);
				}

				#endregion

				_input.UnlockBits(in_bitmap_data);
				temp.UnlockBits(temp_bitmap_data);

				// _Temp is relocked read-only after its write lock is released, so the vertical
				// pass reads what the horizontal pass wrote.
				temp_bitmap_data = temp.LockBits(new Rectangle(0, 0, temp.Width, temp.Height),
				ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

				BitmapData output_bitmap_data = output.LockBits(new Rectangle(0, 0, output.Width, output.Height),
				ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

				#region Vertical pass

				int[] SummRGBV = new int[3];
				temp_read_stride = temp_bitmap_data.Stride;
				// Stride counted in ints, so adding it to an int pointer moves down one row.
				int temp_read_stride_ = temp_read_stride >> 2;
				temp_write_stride = output_bitmap_data.Stride;

				byte* temp_read_ptr1 = (byte*)temp_bitmap_data.Scan0.ToPointer();
				byte* temp_write_ptr1 = (byte*)output_bitmap_data.Scan0.ToPointer();

				// Top rows: the window runs from row 0 up to, but not including, y + Center, in
				// column x.
				for (int y = 0; y < kernel.Center; ++y) {
					byte* temp_read_ptr10 = temp_read_ptr1, temp_write_ptr10 = temp_write_ptr1;

					for (int x = 0; x < output_bitmap_data.Width; ++x) {
						for (int i = 0; i < 3; ++i) SummRGBV[i] = 0;

						int Div = 0, _Start = 0, _End = 0;

						_End = y + kernel.Center;
						int* _Readptr = (int*)temp_bitmap_data.Scan0.ToPointer() + x;

						for (int y1 = _Start; y1 < _End; ++y1) {
							int Pixel = *(_Readptr);
							Div++;

							SummRGBV[0] += ((Pixel & 0x00FF0000) >> 16);
							SummRGBV[1] += ((Pixel & 0x0000FF00) >> 8);
							SummRGBV[2] += ((Pixel & 0x000000FF));

							_Readptr += temp_read_stride_;
						}

						(*temp_write_ptr10) = (byte)(SummRGBV[0] / Div);
						(*(temp_write_ptr10 + 1)) = (byte)(SummRGBV[1] / Div);
						(*(temp_write_ptr10 + 2)) = (byte)(SummRGBV[2] / Div);
						(*(temp_write_ptr10 + 3)) = *(temp_read_ptr10 + 3);

						temp_read_ptr10 += 4;
						temp_write_ptr10 += 4;
					}

					temp_read_ptr1 += (temp_read_stride);
					temp_write_ptr1 += (temp_write_stride);
				}

				// Middle rows average rows y - Center through y + Center - 1 of the same column.
				for (int y = kernel.Center; y < output_bitmap_data.Height - kernel.Center; ++y) {
					byte* temp_read_ptr10 = temp_read_ptr1, temp_write_ptr10 = temp_write_ptr1;

					for (int x = 0; x < output_bitmap_data.Width; ++x) {
						for (int i = 0; i < 3; ++i) SummRGBV[i] = 0;

						int Div = 0, _Start = 0, _End = 0;
						_Start = y - kernel.Center; _End = y + kernel.Center;

						int* _Readptr = (int*)temp_bitmap_data.Scan0.ToPointer() + x + (temp_read_stride_ * _Start);


						for (int y1 = _Start; y1 < _End; ++y1) {
							int Pixel = *(_Readptr);
							Div++;

							SummRGBV[0] += ((Pixel & 0x00FF0000) >> 16);
							SummRGBV[1] += ((Pixel & 0x0000FF00) >> 8);
							SummRGBV[2] += ((Pixel & 0x000000FF));

							_Readptr += temp_read_stride_;
						}

						(*temp_write_ptr10) = (byte)(SummRGBV[0] / Div);
						(*(temp_write_ptr10 + 1)) = (byte)(SummRGBV[1] / Div);
						(*(temp_write_ptr10 + 2)) = (byte)(SummRGBV[2] / Div);
						(*(temp_write_ptr10 + 3)) = *(temp_read_ptr10 + 3);

						temp_read_ptr10 += 4;
						temp_write_ptr10 += 4;
					}

					temp_read_ptr1 += (temp_read_stride);
					temp_write_ptr1 += (temp_write_stride);
				}

				// Bottom rows are cut at the last row, mirroring the right edge of the horizontal
				// pass.
				for (int y = output_bitmap_data.Height - kernel.Center; y < output_bitmap_data.Height; ++y) {
					byte* temp_read_ptr10 = temp_read_ptr1, temp_write_ptr10 = temp_write_ptr1;

					for (int x = 0; x < output_bitmap_data.Width; ++x) {
						for (int i = 0; i < 3; ++i) SummRGBV[i] = 0;

						int Div = 0, _Start = 0, _End = 0;
						_Start = y - kernel.Center; _End = temp_bitmap_data.Height;

						int* _Readptr = (int*)temp_bitmap_data.Scan0.ToPointer() +
						x + (temp_read_stride_ * _Start);

						for (int y1 = _Start; y1 < _End; ++y1) {
							int Pixel = *(_Readptr);
							Div++;

							SummRGBV[0] += ((Pixel & 0x00FF0000) >> 16);
							SummRGBV[1] += ((Pixel & 0x0000FF00) >> 8);
							SummRGBV[2] += ((Pixel & 0x000000FF));

							_Readptr += temp_read_stride_;
						}

						(*temp_write_ptr10) = (byte)(SummRGBV[0] / Div);
						(*(temp_write_ptr10 + 1)) = (byte)(SummRGBV[1] / Div);
						(*(temp_write_ptr10 + 2)) = (byte)(SummRGBV[2] / Div);
						(*(temp_write_ptr10 + 3)) = *(temp_read_ptr10 + 3);

						temp_read_ptr10 += 4;
						temp_write_ptr10 += 4;
					}

					temp_read_ptr1 += (temp_read_stride);
					temp_write_ptr1 += (temp_write_stride);
				}

				#endregion
				temp.UnlockBits(temp_bitmap_data);
				output.UnlockBits(output_bitmap_data);
			}

			return output;
		}

		#region IPlugin Members

		/// <summary>
		/// Both images are drawn with bicubic scaling into black, frame-sized buffers, at the
		/// rectangles returned by TwoRectanglesPacker.
		/// </summary>
		public void Begin(double _CrossingTime, Bitmap _Src, Bitmap _Dst, Bitmap _FrameBuffer) {
			Rectangle src_rect = TwoRectanglesPacker.Pack(_Src.Width, _Src.Height,
			_FrameBuffer.Width, _FrameBuffer.Height);

			Rectangle dst_rect = TwoRectanglesPacker.Pack(_Dst.Width, _Dst.Height,
			_FrameBuffer.Width, _FrameBuffer.Height);

			#region Buffer allocation
			// Every buffer takes the frame buffer's size, which _ApplyBlur relies on.
			_CachedSrc = new Bitmap(_FrameBuffer);
			_CachedDst = new Bitmap(_FrameBuffer);
			_Temp = new Bitmap(_FrameBuffer);
			_Blured = new Bitmap(_FrameBuffer);
			_Compound = new Bitmap(_FrameBuffer);
			_CachedSrcBlured = new Bitmap(_FrameBuffer);
			_CachedDstBlured = new Bitmap(_FrameBuffer);
			#endregion

			#region Source-Destination fitting graphics
			Graphics g = Graphics.FromImage(_CachedSrc);
			Graphics gg = Graphics.FromImage(_CachedDst);
			g.CompositingQuality = CompositingQuality.HighQuality;
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;
			gg.CompositingQuality = CompositingQuality.HighQuality;
			gg.InterpolationMode = InterpolationMode.HighQualityBicubic;
			#endregion

			g.Clear(Color.Black);
			gg.Clear(Color.Black);
			g.DrawImage(_Src, src_rect, new Rectangle(0, 0, _Src.Width, _Src.Height), GraphicsUnit.Pixel);
			gg.DrawImage(_Dst, dst_rect, new Rectangle(0, 0, _Dst.Width, _Dst.Height), GraphicsUnit.Pixel);

			#region Get max blur radius.
			// A tenth of the shorter side less one, scaled by the setting: a 641 x 481 frame at
			// 1.0 gives (481 - 1) / 10 = 48 pixels.
			_MaxBlurRadius = _MaxBlurPercent *
			(Math.Min(_FrameBuffer.Width, _FrameBuffer.Height) - 1d) / 10d;
			#endregion

			#region Cache blured images
			// Each result is copied out of _Blured at once, because the next _ApplyBlur overwrites
			// it.
			_ApplyBlur(_CachedDst, _MaxBlurRadius);

			Graphics gs = Graphics.FromImage(_CachedDstBlured);
			gs.DrawImageUnscaled(_Blured, 0, 0);
			gs.Dispose();

			_ApplyBlur(_CachedSrc, _MaxBlurRadius);

			gs = Graphics.FromImage(_CachedSrcBlured);
			gs.DrawImageUnscaled(_Blured, 0, 0);
			gs.Dispose();

			#endregion

			_CahedBluredInterleaved[0] = null;
			_CahedBluredInterleaved[1] = null;

			#region Release Graphics
			g.Dispose();
			gg.Dispose();
			#endregion

			#region Zeroing
			// _SubFrameNumber -1 makes Proccess blur directly until Update prepares a pair.
			_FrameNumber = 0;
			_LocalAlpha = 0;
			_SubFrameNumber = -1;
			#endregion
		}
		double _LocalAlpha = 0;
		/// <summary>
		/// _T is the alpha step per frame, summed into _LocalAlpha.
		/// </summary>
		public void Update(double _T) {
			_FrameNumber++;
			_LocalAlpha += _T;

			// Fires while _LocalAlpha lies in (0.5 - _T, 0.5 + _T], where a prepared pair would
			// mix source and destination levels. The pair is dropped so Proccess blurs directly
			// there.
			if (_LocalAlpha - _T <= 0.5 && _LocalAlpha + _T > 0.5) {
				_SubFrameNumber = -1;
				if (_CahedBluredInterleaved[0] != null) _CahedBluredInterleaved[0].Dispose();
				if (_CahedBluredInterleaved[1] != null) _CahedBluredInterleaved[1].Dispose();
				_CahedBluredInterleaved[0] = null;
				_CahedBluredInterleaved[1] = null;
				return;
			}

			// Even frames prepare nothing, and Proccess reuses the pair from the previous odd
			// frame at the next blend step.
			if (_FrameNumber % 2 == 0) {
				return;
			}

			Bitmap Src = null;
			double BlurKoef, BlurKoef2;

			// The radius is 2 * alpha times the maximum in the first half and 2 * (1 - alpha)
			// times it in the second; BlurKoef2 is the radius two steps ahead. At alpha 0.25 with
			// a 48-pixel maximum, BlurKoef is 24.
			if (_LocalAlpha <= 0.5f) {
				Src = _CachedSrc;
				BlurKoef = _MaxBlurRadius * 2 * (_LocalAlpha);
				BlurKoef2 = _MaxBlurRadius * 2 * (_LocalAlpha + 2 * (_T));
			} else {
				Src = _CachedDst;
				BlurKoef = _MaxBlurRadius * 2 * (1 - _LocalAlpha);
				BlurKoef2 = _MaxBlurRadius * 2 * (1 - _LocalAlpha - 2 * (_T));
			}
			// Only the look-ahead radius is clamped to [0, _MaxBlurRadius], since two steps ahead
			// can pass the midpoint or the end.
			if (BlurKoef2 < 0) BlurKoef2 = 0;
			if (BlurKoef2 > _MaxBlurRadius) BlurKoef2 = _MaxBlurRadius;

			Bitmap bit;
			Graphics g;
			// With a pair present and _T constant, the old look-ahead level was built for the
			// current alpha, so it moves to index 0. Its freed bitmap is reused for the new
			// look-ahead, leaving one blur per odd frame.
			if (_CahedBluredInterleaved[0] != null) {
				//shift
				bit = _CahedBluredInterleaved[0];
				_CahedBluredInterleaved[0] = _CahedBluredInterleaved[1];
				_ApplyBlur(Src, BlurKoef2);
				_CahedBluredInterleaved[1] = bit;

				g = Graphics.FromImage(_CahedBluredInterleaved[1]);
				g.DrawImageUnscaled(_Blured, 0, 0);
				g.Dispose();
			} else {
				// With no pair yet, both levels are blurred and each is copied into a new bitmap.
				_ApplyBlur(Src, BlurKoef);
				_CahedBluredInterleaved[0] = new Bitmap(_Blured);
				g = Graphics.FromImage(_CahedBluredInterleaved[0]);
				g.DrawImageUnscaled(_Blured, 0, 0);
				g.Dispose();

				_ApplyBlur(Src, BlurKoef2);
				_CahedBluredInterleaved[1] = new Bitmap(_Blured);
				g = Graphics.FromImage(_CahedBluredInterleaved[1]);
				g.DrawImageUnscaled(_Blured, 0, 0);
				g.Dispose();
			}
			// Restarts the blend so the next Proccess shows index 0 unmixed.
			_SubFrameNumber = 0;
		}

		/// <summary>
		/// _Alpha picks the half and sets the overlay opacity. The blur level is blurred directly
		/// when _SubFrameNumber is negative, and otherwise comes from the pair that Update
		/// prepared.
		/// </summary>
		public void Proccess(double _Alpha, Bitmap _Src, Bitmap _Dst, Bitmap _FrameBuffer) {
			Graphics g = Graphics.FromImage(_FrameBuffer);
			Graphics gs = null;

			ColorMatrix cm = new ColorMatrix();
			ImageAttributes att = new ImageAttributes();

			Bitmap bit_temp = null;

			g.CompositingQuality = CompositingQuality.HighQuality;
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;

			// Identity colour matrix; only cm[3, 3], the alpha scale, is changed below.
			for (int i = 0; i < 5; ++i)
				cm[i, i] = 1;

			if (_Alpha <= 0.5) {
				double AKoef, AKoef2 = _Alpha;
				if (_SubFrameNumber < 0) {
					AKoef = _MaxBlurRadius * 2 * (_Alpha);

					_ApplyBlur(_CachedSrc, AKoef);
					g.DrawImageUnscaled(_Blured, 0, 0);
				} else {
					// _Temp can serve as the blend target here because no _ApplyBlur runs in this
					// branch.
					bit_temp = _Temp;
					gs = Graphics.FromImage(bit_temp);

					gs.DrawImageUnscaled(_CahedBluredInterleaved[0], 0, 0);

					// Index 1 is laid over index 0 at opacity _SubFrameNumber / 2, so the first
					// call shows index 0 and the next shows an even mix, near the level one step
					// ahead.
					cm[3, 3] = (float)(_SubFrameNumber / (double)2);
					g.CompositingMode = CompositingMode.SourceOver;
					att.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
					gs.DrawImage(_CahedBluredInterleaved[1], new Rectangle(0, 0, _FrameBuffer.Width,
					_FrameBuffer.Height), 0, 0, _FrameBuffer.Width, _FrameBuffer.Height, GraphicsUnit.Pixel, att);
					g.DrawImageUnscaled(bit_temp, 0, 0);
					_SubFrameNumber++;
				}
				// The fully blurred destination is drawn over at opacity _Alpha, between 0 and 0.5
				// in this half.
				cm[3, 3] = ((float)AKoef2);

				g.CompositingMode = CompositingMode.SourceOver;
				att.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
				g.DrawImage(_CachedDstBlured, new Rectangle(0, 0, _FrameBuffer.Width,
				_FrameBuffer.Height), 0, 0, _FrameBuffer.Width, _FrameBuffer.Height, GraphicsUnit.Pixel, att);
			} else {
				double AKoef, AKoef2 = _Alpha;

				// Second half: the fully blurred source is the background, and the sharpening
				// destination is laid over it at opacity _Alpha, between 0.5 and 1.
				g.DrawImageUnscaled(_CachedSrcBlured, 0, 0);
				g.CompositingMode = CompositingMode.SourceOver;

				if (_SubFrameNumber < 0) {
					AKoef = _MaxBlurRadius * 2 * (1 - _Alpha);

					_ApplyBlur(_CachedDst, AKoef);

					cm[3, 3] = (float)AKoef2;
					att.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

					g.DrawImage(_Blured, new Rectangle(0, 0, _FrameBuffer.Width,
					_FrameBuffer.Height), 0, 0, _FrameBuffer.Width, _FrameBuffer.Height, GraphicsUnit.Pixel, att);
				} else {
					bit_temp = _Temp;
					gs = Graphics.FromImage(bit_temp);

					gs.DrawImageUnscaled(_CahedBluredInterleaved[0], 0, 0);

					cm[3, 3] = (float)(_SubFrameNumber / (double)2);
					att.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
					gs.DrawImage(_CahedBluredInterleaved[1], new Rectangle(0, 0, _FrameBuffer.Width,
					_FrameBuffer.Height), 0, 0, _FrameBuffer.Width, _FrameBuffer.Height, GraphicsUnit.Pixel, att);

					// The blended level is drawn over the background at opacity _Alpha.
					cm[3, 3] = (float)AKoef2;
					att.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
					g.DrawImage(bit_temp, new Rectangle(0, 0, _FrameBuffer.Width,
					_FrameBuffer.Height), 0, 0, _FrameBuffer.Width, _FrameBuffer.Height, GraphicsUnit.Pixel, att);
					_SubFrameNumber++;
				}
			}

			if (gs != null)
				gs.Dispose();
			g.Dispose();
			att.Dispose();
		}

		/// <summary>
		/// Frees each buffer that Begin or Update allocated and nulls it, so a later Begin starts
		/// from nothing.
		/// </summary>
		public void End() {
			if (_CachedSrc != null) {
				_CachedSrc.Dispose();
				_CachedSrc = null;
			}
			if (_CachedDst != null) {
				_CachedDst.Dispose();
				_CachedDst = null;
			}
			if (_CachedDstBlured != null) {
				_CachedDstBlured.Dispose();
				_CachedDstBlured = null;
			}
			if (_CachedSrcBlured != null) {
				_CachedSrcBlured.Dispose();
				_CachedSrcBlured = null;
			}
			if (_CahedBluredInterleaved[0] != null) {
				_CahedBluredInterleaved[0].Dispose();
				_CahedBluredInterleaved[1].Dispose();

				_CahedBluredInterleaved[0] = null;
				_CahedBluredInterleaved[1] = null;
			}
			if (_Temp != null) {
				_Temp.Dispose();
				_Temp = null;
			}
			if (_Blured != null) {
				_Blured.Dispose();
				_Blured = null;
			}
			if (_Compound != null) {
				_Compound.Dispose();
				_Compound = null;
			}
		}

		#endregion

	}
}
