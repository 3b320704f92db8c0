using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace QUASALIX.Multimedia.Video.AviIO {
    /// <summary>
    /// Writes an AVI file (RIFF, AVI 1.0) with one uncompressed 24-bit video stream. Each frame is
    /// stored as a bottom-up DIB with rows padded to four bytes; Close writes the idx1 index and
    /// sets the frame counts and sizes in the headers.
    /// </summary>
    public class AVIWriter {
        /// <summary>
        /// Frames per second; set it before Open
        /// </summary>
        public int FrameRate {
            get { return frameRate; }
            set { frameRate = value; }
        }

        /// <summary>
        /// Creates the file and writes the headers.
        /// </summary>
        /// <param name="_FileName">AVI file to write</param>
        /// <param name="_Width">Frame width in pixels</param>
        /// <param name="_Height">Frame height in pixels</param>
        /// <param name="_Overwrite">true replaces a file that is already there; false refuses it
        /// with an IOException</param>
        public void Open(string _FileName, int _Width, int _Height, bool _Overwrite) {
            writer = new BinaryWriter(new FileStream(_FileName, _Overwrite ? FileMode.Create : FileMode.CreateNew));

            width = _Width;
            height = _Height;
            // Rows are padded to four bytes.
            row = new byte[(width * 3 + 3) & ~3];
            frameSize = row.Length * height;
            frames = 0;
            index = new List<int>();

            fourCC("RIFF"); writer.Write(0); fourCC("AVI ");

            fourCC("LIST"); writer.Write(4 + 8 + 56 + 12 + 8 + 56 + 8 + 40); fourCC("hdrl");

            fourCC("avih"); writer.Write(56);
            writer.Write(1000000 / frameRate);          // microseconds per frame
            writer.Write(frameSize * frameRate);        // max bytes per second
            writer.Write(0);                            // padding granularity
            writer.Write(0x10);                         // AVIF_HASINDEX
            totalFramesAt = writer.BaseStream.Position;
            writer.Write(0);                            // total frames, set on Close
            writer.Write(0);                            // initial frames
            writer.Write(1);                            // streams
            writer.Write(frameSize);                    // suggested buffer size
            writer.Write(width);
            writer.Write(height);
            writer.Write(new byte[16]);                 // reserved

            fourCC("LIST"); writer.Write(4 + 8 + 56 + 8 + 40); fourCC("strl");

            fourCC("strh"); writer.Write(56);
            fourCC("vids"); fourCC("DIB ");
            writer.Write(0);                            // flags
            writer.Write(0);                            // priority and language
            writer.Write(0);                            // initial frames
            writer.Write(1);                            // scale
            writer.Write(frameRate);                    // rate: rate / scale frames per second
            writer.Write(0);                            // start
            lengthAt = writer.BaseStream.Position;
            writer.Write(0);                            // length in frames, set on Close
            writer.Write(frameSize);                    // suggested buffer size
            writer.Write(-1);                           // quality
            writer.Write(0);                            // sample size
            writer.Write((short)0); writer.Write((short)0); writer.Write((short)width); writer.Write((short)height);

            fourCC("strf"); writer.Write(40);
            writer.Write(40);                           // BITMAPINFOHEADER size
            writer.Write(width);
            writer.Write(height);                       // positive: bottom-up rows
            writer.Write((short)1);                     // planes
            writer.Write((short)24);                    // bits per pixel
            writer.Write(0);                            // BI_RGB
            writer.Write(frameSize);
            writer.Write(0); writer.Write(0); writer.Write(0); writer.Write(0);

            moviAt = writer.BaseStream.Position;
            fourCC("LIST"); writer.Write(0); fourCC("movi");
        }

        /// <summary>
        /// Appends one frame; the bitmap has the size given to Open.
        /// </summary>
        public void AddFrame(Bitmap _Frame) {
            index.Add((int)(writer.BaseStream.Position - (moviAt + 8)));
            fourCC("00db"); writer.Write(frameSize);

            BitmapData data = _Frame.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            try {
                for (int y = height - 1; y >= 0; y--) {
                    Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), row, 0, width * 3);
                    writer.Write(row);
                }
            }
            finally {
                _Frame.UnlockBits(data);
            }

            frames++;
        }

        /// <summary>
        /// Writes the index, completes the headers and closes the file. A second call does nothing.
        /// </summary>
        public void Close() {
            if (writer == null) return;

            long moviEnd = writer.BaseStream.Position;

            fourCC("idx1"); writer.Write(16 * index.Count);
            foreach (int offset in index) {
                fourCC("00db");
                writer.Write(0x10);                     // AVIIF_KEYFRAME
                writer.Write(offset);
                writer.Write(frameSize);
            }

            long end = writer.BaseStream.Position;

            patch(4, (int)(end - 8));
            patch(totalFramesAt, frames);
            patch(lengthAt, frames);
            patch(moviAt + 4, (int)(moviEnd - moviAt - 8));

            writer.Close();
            writer = null;
        }

        private void fourCC(string _Code) {
            writer.Write(Encoding.ASCII.GetBytes(_Code));
        }

        private void patch(long _Position, int _Value) {
            writer.BaseStream.Position = _Position;
            writer.Write(_Value);
        }

        private int frameRate = 25;
        private BinaryWriter writer;
        private int width;
        private int height;
        private byte[] row;
        private int frameSize;
        private int frames;
        private List<int> index;
        private long totalFramesAt;
        private long lengthAt;
        private long moviAt;
    }
}
