/*
 * Checks the transition plugins through EffectDriver, which runs them over a red 40x20 source, a
 * blue 20x40 destination and a 60x30 frame. It also checks the geometry, interpolation and noise
 * helpers the plugins use. Most tests look at a few pixels within a tolerance. Others sweep every
 * pixel, compare numbers exactly, or round-trip saved settings through a comma-decimal culture.
 */
using System.Drawing;
using System.Xml;
using ElroMex.Core;
using QUASALIX.Math.Geometry.Rectangles;
using QUASALIX.Math.Numeric.Interpolation;
using QUASALIX.Math.Numeric.Random;
using Xunit;
using static ElroMex.Tests.EffectDriver;

namespace ElroMex.Tests
{
    public class EffectsTests
    {
        [Fact]
        public void NoneShowsTheSlideAndCutsAtHalfTime()
        {
            Bitmap[] d = Display(new Plugins.None.NoneDisplay());
            AssertColor(Color.Red, d[0], Side);
            AssertColor(Color.Red, d[1], Middle);

            Plugins.None.NoneCross cross = new Plugins.None.NoneCross();
            Bitmap src = Solid(40, 20, Color.Red), dst = Solid(20, 40, Color.Blue), fb = Solid(60, 30, Color.Green);
            cross.Begin(1, src, dst, fb);
            // Before half time the frame still shows the source, and from 0.5 on the destination
            // appears fitted. 20x40 in 60x30 scales by 0.75 to 15x30 at x 22..37, so Middle
            // (30,15) is blue and Side (3,15) falls in the black bar.
            cross.Proccess(0.4, src, dst, fb);
            AssertColor(Color.Red, fb, Middle);
            cross.Proccess(0.5, src, dst, fb);
            AssertColor(Color.Blue, fb, Middle);
            AssertColor(Color.Black, fb, Side);
        }

        [Theory]
        [InlineData(typeof(Plugins.LerpFades.BlackLinearFade), 0)]
        [InlineData(typeof(Plugins.LerpFades.WhiteLinearFade), 255)]
        [InlineData(typeof(Plugins.SinInterpolationFades.BlackSinFade), 0)]
        [InlineData(typeof(Plugins.SinInterpolationFades.WhiteSinFade), 255)]
        public void FadesCrossThroughBlackOrWhite(System.Type _Type, int _Through)
        {
            IPluginCrossing fade = (IPluginCrossing)System.Activator.CreateInstance(_Type);
            AssertSourceToDestination(fade);

            Bitmap src = Solid(40, 20, Color.Red), dst = Solid(20, 40, Color.Blue), fb = Solid(60, 30, Color.Green);
            fade.Begin(1, src, dst, fb);
            // At alpha 0.5 the middle pixel is the plain colour the fade passes through: black for
            // 0, white for 255.
            fade.Proccess(0.5, src, dst, fb);
            AssertColor(Color.FromArgb(_Through, _Through, _Through), fb, Middle);
            fade.End();
        }

        [Theory]
        [InlineData(typeof(Plugins.LerpFades.DisplayBlackLinearFadeBegin), 0, true)]
        [InlineData(typeof(Plugins.LerpFades.DisplayWhiteLinearFadeBegin), 255, true)]
        [InlineData(typeof(Plugins.LerpFades.DisplayBlackLinearFadeEnd), 0, false)]
        [InlineData(typeof(Plugins.LerpFades.DisplayWhiteLinearFadeEnd), 255, false)]
        public void DisplayFadesInFromOrOutToBlackOrWhite(System.Type _Type, int _Plain, bool _In)
        {
            Bitmap[] d = Display((IPluginDisplay)System.Activator.CreateInstance(_Type));
            // A fade-in starts on the plain colour and ends on the red slide; a fade-out runs the
            // other way.
            AssertColor(Color.FromArgb(_Plain, _Plain, _Plain), d[_In ? 0 : 1], Middle);
            AssertColor(Color.Red, d[_In ? 1 : 0], Middle);
        }

        [Theory]
        [InlineData(typeof(Plugins.SinInterpolation.SinInterpolation))]
        [InlineData(typeof(Plugins.SinInterpolation.SinInterpolationTransparentBlack))]
        [InlineData(typeof(Plugins.SinInterpolation.SinInterpolationTransparentWhite))]
        [InlineData(typeof(Plugins.Squeeze.SqueezeLR))]
        [InlineData(typeof(Plugins.Squeeze.SqueezeRL))]
        [InlineData(typeof(Plugins.Squeeze.SqueezeTB))]
        [InlineData(typeof(Plugins.Squeeze.SqueezeBT))]
        [InlineData(typeof(Plugins.Wipes.HorizontalWipeHardEdgeLR))]
        [InlineData(typeof(Plugins.Wipes.HorizontalWipeHardEdgeRL))]
        [InlineData(typeof(Plugins.Wipes.VerticalWipeHardEdgeTB))]
        [InlineData(typeof(Plugins.Wipes.VerticalWipeHardEdgeBT))]
        [InlineData(typeof(Plugins.Wipes.HorizontalWipeSoftEdgeLR))]
        [InlineData(typeof(Plugins.Wipes.HorizontalWipeSoftEdgeRL))]
        [InlineData(typeof(Plugins.Wipes.VerticalWipeSoftEdgeTB))]
        [InlineData(typeof(Plugins.Wipes.VerticalWipeSoftEdgeBT))]
        [InlineData(typeof(Plugins.Ant.CenteredAntColony))]
        [InlineData(typeof(Plugins.Blur.Box))]
        [InlineData(typeof(Plugins.Glass.GlassPerlinNoise))]
        public void CrossingsGoFromSourceToDestination(System.Type _Type)
        {
            // Each listed type needs a public parameterless constructor for
            // Activator.CreateInstance.
            AssertSourceToDestination((IPluginCrossing)System.Activator.CreateInstance(_Type));
        }

        [Theory]
        [InlineData(typeof(Plugins.Wipes.HorizontalWipeSoftEdgeLR))]
        [InlineData(typeof(Plugins.Wipes.HorizontalWipeSoftEdgeRL))]
        [InlineData(typeof(Plugins.Wipes.VerticalWipeSoftEdgeTB))]
        [InlineData(typeof(Plugins.Wipes.VerticalWipeSoftEdgeBT))]
        public void SoftEdgeBandBlendsBothPicturesFrameAfterFrame(System.Type _Type)
        {
            IPluginCrossing wipe = (IPluginCrossing)System.Activator.CreateInstance(_Type);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<Parameters><SoftEdgeRadius>0.4</SoftEdgeRadius></Parameters>");
            wipe.LoadConfiguration(doc.DocumentElement);
            // Halfway the band crosses the middle of the frame, and every pixel, in it or beside
            // it, mixes dark red and dark blue into one full share.
            Bitmap frame = Halfway(wipe);
            for (int x = 0; x < frame.Width; x++)
                for (int y = 0; y < frame.Height; y++)
                {
                    Color c = frame.GetPixel(x, y);
                    // Dark red and dark blue are 200 each, so wherever the band lies, a pixel
                    // holding share s of one and 1 - s of the other has R + B near 200, here
                    // within 12.
                    Assert.True(System.Math.Abs(c.R + c.B - 200) < 12, c + " at " + x + "," + y);
                }
            AssertColor(Color.FromArgb(100, 0, 100), frame, Middle);
        }

        [Fact]
        public void AntsBringTheNextPictureBeforeItFadesIn()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<Parameters><UseSourceColor>False</UseSourceColor></Parameters>");
            IPluginCrossing ants = new Plugins.Ant.CenteredAntColony();
            ants.LoadConfiguration(doc.DocumentElement);
            Bitmap frame = Halfway(ants);
            // Counts pixels whose blue exceeds 100; more than a quarter of 1800, that is over 450,
            // must pass at alpha 0.5.
            int blue = 0;
            for (int x = 0; x < frame.Width; x++)
                for (int y = 0; y < frame.Height; y++)
                    if (frame.GetPixel(x, y).B > 100) blue++;
            // The blue picture itself is laid over at alpha^4, 6% halfway; the ants bring much more.
            Assert.True(blue > frame.Width * frame.Height / 4, blue + " blue pixels");
        }

        [Fact]
        public void PackFitsWideAndTallPicturesCentred()
        {
            // 200x100 into 100x75 scales by min(0.5, 0.75) = 0.5 to 100x50 and is centred at y =
            // 25 / 2 = 12 by integer division. 30x60 into 100x100 scales by min(3.33, 1.67) to
            // 50x100 at x = 25.
            Assert.Equal(new Rectangle(0, 12, 100, 50), TwoRectanglesPacker.Pack(200, 100, 100, 75));
            Assert.Equal(new Rectangle(25, 0, 50, 100), TwoRectanglesPacker.Pack(30, 60, 100, 100));
        }

        [Fact]
        public void SinCalibrationRunsFromZeroToOne()
        {
            Assert.Equal(0.0, Interpolator.Calibration.Sin(0), 6);
            Assert.Equal(0.5, Interpolator.Calibration.Sin(0.5), 6);
            Assert.Equal(1.0, Interpolator.Calibration.Sin(1), 6);
            // 2 + (4 - 2) * 0.25 = 2.5.
            Assert.Equal(2.5, Interpolator.Linear(2, 4, 0.25), 6);
        }

        [Fact]
        public void NoiseStaysInRangeRepeatsAndVariesSmoothly()
        {
            // Lattice noise comes from a Random seeded by the hash, so a point gives the same
            // value on every call, in 0..1. Blending is linear, and 57 and 2513 are the y and z
            // strides.
            PerlinNoise3Float noise = PerlinNoise3Float.Build(
                s => (float)new System.Random(s).NextDouble(), (a, b, t) => a + (b - a) * t, 57, 2513);
            float min = 1, max = 0;
            for (int i = 0; i < 400; i++)
            {
                float x = i * 0.37f, v = noise.RandomFloat(x, x * 0.5f, 1.3f, 0.5f, 3);
                // Equal arguments must give an equal value.
                Assert.Equal(v, noise.RandomFloat(x, x * 0.5f, 1.3f, 0.5f, 3));
                // A step of 0.001 along x must change the value by less than 0.02.
                Assert.True(System.Math.Abs(v - noise.RandomFloat(x + 0.001f, x * 0.5f, 1.3f, 0.5f, 3)) < 0.02f);
                min = System.Math.Min(min, v);
                max = System.Math.Max(max, v);
            }
            // Octave weights 1, 0.5 and 0.25 sum to 1.75, and dividing by that keeps the result a
            // weighted mean of lattice values in 0..1. Across 400 points the spread must still
            // exceed 0.3.
            Assert.True(min >= 0 && max <= 1 && max - min > 0.3f, min + ".." + max);
        }

        [Theory]
        [InlineData(typeof(Plugins.Wipes.HorizontalWipeSoftEdgeLR), "<SoftEdgeRadius>0.37</SoftEdgeRadius>")]
        [InlineData(typeof(Plugins.Wipes.VerticalWipeSoftEdgeBT), "<SoftEdgeRadius>0.37</SoftEdgeRadius>")]
        [InlineData(typeof(Plugins.Blur.Box), "<BlurRadius>0.42</BlurRadius>")]
        [InlineData(typeof(Plugins.Ant.CenteredAntColony),
            "<MinimumFinishTime>0.5</MinimumFinishTime><PopulationSize>0.7</PopulationSize><UseSourceColor>False</UseSourceColor>")]
        public void SettingsSurviveSaveAndLoad(System.Type _Type, string _Settings)
        {
            // Settings saved with decimal commas load on a machine with decimal points, then save
            // and load again on a machine with decimal commas.
            XmlDocument doc = new XmlDocument();
            // Every point in the settings becomes a comma; for example, 0.37 becomes 0,37.
            doc.LoadXml("<Parameters>" + _Settings.Replace('.', ',') + "</Parameters>");
            IPluginCrossing first = (IPluginCrossing)System.Activator.CreateInstance(_Type);
            // This load runs under whatever culture the test starts in, so comma text must be read
            // regardless of culture.
            first.LoadConfiguration(doc.DocumentElement);

            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Under de-DE the comma is the decimal separator, yet the saved text must still match
            // the dotted original exactly.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                IPluginCrossing second = (IPluginCrossing)System.Activator.CreateInstance(_Type);
                second.LoadConfiguration(Save(first));
                Assert.Equal(_Settings, Save(second).InnerXml);
            }
            finally
            {
                // Restores the thread culture even when an assertion fails, so later tests on this
                // thread are unaffected.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
