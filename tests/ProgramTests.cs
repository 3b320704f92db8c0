using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using QUASALIX.Controls;
using ElroMex.Forms;
using Xunit;
using static ElroMex.Tests.ProgramDriver;

namespace ElroMex.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// A folder with pictures of different sizes and kinds, and a file that is not a picture.
        /// </summary>
        static string Pictures()
        {
            string folder = Path.Combine(Path.GetTempPath(), "elromex-pictures");
            Directory.CreateDirectory(folder);
            EffectDriver.Solid(64, 48, Color.Red).Save(Path.Combine(folder, "a.png"), ImageFormat.Png);
            EffectDriver.Solid(48, 64, Color.Blue).Save(Path.Combine(folder, "b.jpg"), ImageFormat.Jpeg);
            EffectDriver.Solid(80, 40, Color.Lime).Save(Path.Combine(folder, "c.png"), ImageFormat.Png);
            EffectDriver.Solid(30, 30, Color.White).Save(Path.Combine(folder, "d.bmp"), ImageFormat.Bmp);
            File.WriteAllText(Path.Combine(folder, "note.png"), "not a picture");
            return folder;
        }

        /// <summary>Starts the program and adds pictures as the toolbar's handler does after its dialog.</summary>
        static FormGeneral StartWith(params string[] _Files)
        {
            FormGeneral form = Start();
            form.Show();
            string folder = Pictures();
            foreach (string f in _Files) Call(form, "AddPhoto", Path.Combine(folder, f));
            Call(form, "SortSlides");
            Call(form, "ShowSlides");
            return form;
        }

        static List<ImageSlide> Thumbnails(FormGeneral _Form)
        {
            return Get<List<ImageSlide>>(_Form, "_ProjectSlides");
        }

        [Fact]
        public void AddPicturesSkipsOthersAndDuplicatesAndSortsTheBar()
        {
            FormGeneral form = StartWith("c.png", "a.png", "note.png", "a.png", "b.jpg");
            List<ImageSlide> bar = Thumbnails(form);
            Assert.Equal(new[] { "c.png", "b.jpg", "a.png" }, bar.ConvertAll(s => s.TextLine1));
            Assert.Equal("48x64", bar[1].TextLine2);
            Assert.True(bar.TrueForAll(s => s.Visible));
            form.Dispose();
        }

        [Fact]
        public void StartLoadsEveryPluginAndTheAssignatorOffersNone()
        {
            FormGeneral form = Start();
            FormGeneral.PluginsCollection plugins = Get<FormGeneral.PluginsCollection>(form, "_Plugins");
            Assert.Equal(5, plugins.DisplayCollection.Count);
            Assert.Equal(23, plugins.CrossCollection.Count);

            EffectsAssignator assignator = Get<EffectsAssignator>(form, "_EffectsAssignator");
            ComboBox display = Get<ComboBox>(assignator, "comboBoxDisplayEffect"), cross = Get<ComboBox>(assignator, "comboBoxCrossEffect");
            Assert.Equal(5, display.Items.Count);
            Assert.Equal(23, cross.Items.Count);
            Assert.Equal("None", display.SelectedItem);
            Assert.Equal("None", cross.SelectedItem);
            Assert.Same(form, assignator.Parent);
            form.Dispose();
        }
    }
}
