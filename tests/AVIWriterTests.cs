/*
 * Writes five solid frames with AVIWriter and checks the file using the external ffprobe and
 * ffmpeg programs, which must be on the path. A second test checks that Open fails on a path that
 * cannot be written.
 */
using System.Diagnostics;
using System.Drawing;
using System.IO;
using QUASALIX.Multimedia.Video.AviIO;
using Xunit;

namespace ElroMex.Tests
{
    public class AVIWriterTests
    {
        /// <summary>Runs ffmpeg's ffprobe or ffmpeg and returns what it printed.</summary>
        public static string Run(string _Program, string _Arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(_Program, _Arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process p = Process.Start(info))
            {
                // Output is read to the end before WaitForExit, so a full output pipe cannot block
                // the child while this method waits.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output.Trim();
            }
        }

        /// <summary>Frame count, width, height and rate of the AVI's video stream, as ffprobe reads them.</summary>
        public static string Probe(string _File)
        {
            return Run("ffprobe", "-v error -count_frames -select_streams v:0 -show_entries stream=nb_read_frames,width,height,r_frame_rate -of csv=p=0 \"" + _File + "\"");
        }

        [Fact]
        public void FramesAreReadBackBySizeRateCountAndColour()
        {
            string file = Path.Combine(Path.GetTempPath(), "avi-writer-test.avi");
            Color[] colours = { Color.Red, Color.Lime, Color.Blue, Color.White, Color.Black };
            AVIWriter wr = new AVIWriter();
            wr.FrameRate = 10;
            wr.Open(file, 33, 20, true);
            foreach (Color c in colours) wr.AddFrame(EffectDriver.Solid(33, 20, c));
            wr.Close();
            // Closing a second time must not throw.
            wr.Close();

            // Width 33, height 20, rate 10/1 from FrameRate, and 5 frames counted by decoding.
            Assert.Equal("33,20,10/1,5", Probe(file));
            // One pixel of each frame, as RGB.
            string raw = file + ".rgb";
            // Crops the pixel at (16,10), the middle of 33x20, from each frame: 3 bytes per frame,
            // 15 bytes for five frames.
            Run("ffmpeg", "-v error -y -i " + file + " -vf crop=1:1:16:10 -f rawvideo -pix_fmt rgb24 " + raw);
            byte[] pixels = File.ReadAllBytes(raw);
            Assert.Equal(15, pixels.Length);
            for (int i = 0; i < colours.Length; i++)
                Assert.Equal(new byte[] { colours[i].R, colours[i].G, colours[i].B }, new[] { pixels[3 * i], pixels[3 * i + 1], pixels[3 * i + 2] });
        }

        [Fact]
        public void OpenThrowsWhereTheFileCannotBeWritten()
        {
            // ThrowsAny also accepts subtypes such as DirectoryNotFoundException.
            Assert.ThrowsAny<IOException>(() => new AVIWriter().Open("/no/such/folder/clip.avi", 8, 8, true));
        }
    }
}
