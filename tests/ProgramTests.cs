/*
 * End-to-end tests of FormGeneral. ProgramDriver reaches its private fields and handlers by name
 * and calls them. Answer must be queued before the handler that opens a modal dialog, because that
 * call blocks until the dialog is closed. The answers are taken in the order the dialogs appear.
 * Pictures writes the fixture images into a shared temp folder, and StartWith and Project build
 * the states that several tests begin from.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using QUASALIX.Controls;
using QUASALIX.Multimedia.Images.DragAndDrop;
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
            // The folder's name is fixed, so every call writes the same files again over the ones
            // already there.
            string folder = Path.Combine(Path.GetTempPath(), "elromex-pictures");
            Directory.CreateDirectory(folder);
            EffectDriver.Solid(64, 48, Color.Red).Save(Path.Combine(folder, "a.png"), ImageFormat.Png);
            EffectDriver.Solid(48, 64, Color.Blue).Save(Path.Combine(folder, "b.jpg"), ImageFormat.Jpeg);
            EffectDriver.Solid(80, 40, Color.Lime).Save(Path.Combine(folder, "c.png"), ImageFormat.Png);
            EffectDriver.Solid(30, 30, Color.White).Save(Path.Combine(folder, "d.bmp"), ImageFormat.Bmp);
            // The file has a picture's extension but holds text, so it checks that adding pictures
            // skips it.
            File.WriteAllText(Path.Combine(folder, "note.png"), "not a picture");
            return folder;
        }

        /// <summary>Starts the program and adds pictures as the toolbar's handler does after its dialog.</summary>
        static FormGeneral StartWith(params string[] _Files)
        {
            FormGeneral form = Start();
            form.Show();
            string folder = Pictures();
            // The same steps as the toolbar handler after its dialog: each file is added, then the
            // bar is sorted once and shown.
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
            FormGeneral form = Start();
            form.Show();
            // The first answer types the folder and the second the quoted names of files in it.
            // The dialog is still open after the folder is entered, so both answers go to the same
            // dialog.
            Answer("Open", FileName(Pictures()));
            Answer("Open", FileName("\"c.png\" \"a.png\" \"note.png\""));
            Call(form, "buttonAddImage_Click", null, EventArgs.Empty);
            Answer("Open", FileName("\"a.png\" \"b.jpg\""));
            Call(form, "buttonAddImage_Click", null, EventArgs.Empty);
            List<ImageSlide> bar = Thumbnails(form);
            // a.png was picked twice and note.png is no picture, so the bar holds three
            // thumbnails, each named once.
            Assert.Equal(new[] { "c.png", "b.jpg", "a.png" }, bar.ConvertAll(s => s.TextLine1));
            // The second text line gives width x height, so b.jpg shows as 48x64.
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
            // Each combo box lists exactly as many entries as its plugin collection holds, and
            // both start on None.
            Assert.Equal(5, display.Items.Count);
            Assert.Equal(23, cross.Items.Count);
            Assert.Equal("None", display.SelectedItem);
            Assert.Equal("None", cross.SelectedItem);
            Assert.Same(form, assignator.Parent);
            form.Dispose();

            // Started from a folder with no plugins beside it, the program still starts.
            Environment.CurrentDirectory = Path.GetTempPath();
            new FormGeneral().Dispose();
        }

        /// <summary>
        /// The same left click at (5,5) is shared by the tests that press a thumbnail.
        /// </summary>
        static readonly MouseEventArgs Click = new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);

        [Fact]
        public void LookAtPicturesMoveWithArrowsAndDelete()
        {
            FormGeneral form = StartWith("a.png", "b.jpg", "c.png");
            List<ImageSlide> bar = Thumbnails(form);
            ImageSlide big = Get<ImageSlide>(form, "slideBig");
            Raise(bar[1], "OnMouseDown", Click);
            // EndsWith is used because the large view's first line may hold more than the bare
            // file name.
            Assert.EndsWith("b.jpg", big.TextLine1);
            Assert.Equal("48x64", big.TextLine2);
            // Orange is the border that marks the selected thumbnail.
            Assert.Equal(Color.Orange, bar[1].BorderColor);

            // The bar is sorted c.png, b.jpg, a.png, so Left from b.jpg selects a.png at index 2.
            // That picture is then deleted, and the view falls back to b.jpg.
            Raise(bar[1], "OnPreviewKeyDown", new PreviewKeyDownEventArgs(Keys.Left));
            Assert.EndsWith("a.png", big.TextLine1);
            Raise(bar[2], "OnKeyDown", new KeyEventArgs(Keys.Delete));
            Assert.Equal(2, bar.Count);
            Assert.EndsWith("b.jpg", big.TextLine1);

            // A picture added after the selection sorts before it; Delete still takes the focused one.
            ImageSlide selected = bar[1];
            Call(form, "AddPhoto", Path.Combine(Pictures(), "d.bmp"));
            Call(form, "SortSlides");
            // The selected slide was b.jpg, now last after d.bmp sorted in ahead of it, and that
            // is the one removed.
            Raise(selected, "OnKeyDown", new KeyEventArgs(Keys.Delete));
            Assert.Equal(new[] { "d.bmp", "c.png" }, bar.ConvertAll(s => s.TextLine1));
            form.Dispose();
        }

        /// <summary>Drops a content-bar picture onto a tape slot, as its drag does.</summary>
        static void Drop(FormGeneral _Form, ImageSlide _Photo, int _Slot)
        {
            PictureTape tape = Get<PictureTape>(_Form, "projectTape");
            ImageDragAndDropArgs args = new ImageDragAndDropArgs { Image = _Photo.Slide, Tag = _Photo.Tag };
            // Slot _Slot starts _Slot frame heights down, so 10 pixels past the indent and that
            // top lands inside it. The point is made screen-relative, as DragEventArgs expect.
            Point at = tape.PointToScreen(new Point(tape.HorizontalIndent + 10, _Slot * tape.FrameHeight + 10));
            Raise(tape, "OnDragDrop", new DragEventArgs(new DataObject(args), 0, at.X, at.Y, DragDropEffects.Link, DragDropEffects.Link));
        }

        /// <summary>The program with a.png then b.jpg on the tape, the first slide's crossing a box blur at 40 %.</summary>
        static FormGeneral Project()
        {
            FormGeneral form = StartWith("a.png", "b.jpg");
            // The sorted bar holds b.jpg, a.png, so index 1 puts a.png into slot 0 and index 0
            // puts b.jpg into slot 1.
            Drop(form, Thumbnails(form)[1], 0);
            Drop(form, Thumbnails(form)[0], 1);
            // A press at y 10 selects slot 0, which gives the assignator that slide to edit.
            Raise(Get<PictureTape>(form, "projectTape"), "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 60, 10, 0));

            EffectsAssignator assignator = Get<EffectsAssignator>(form, "_EffectsAssignator");
            ComboBox cross = Get<ComboBox>(assignator, "comboBoxCrossEffect");
            cross.SelectedIndex = cross.Items.IndexOf("[Blur][Box][Linear]");
            // The scroll value 40 is stored as a radius of 0.4, as the test of the saved settings
            // expects.
            Answer("OK", f => ((Plugins.Blur.GUI.BlurConfigure)f).hScrollBarRadius.Value = 40);
            Call(assignator, "buttonCrossConfig_Click", null, EventArgs.Empty);
            return form;
        }

        static FormGeneral.SlideTag Slide(FormGeneral _Form, int _Index)
        {
            // Tags of empty slots are null, which is how the tests tell an inserted blank slot
            // apart.
            return (FormGeneral.SlideTag)Get<PictureTape>(_Form, "projectTape").GetSlideTag(_Index);
        }

        [Fact]
        public void TapeTakesDroppedPicturesSelectsInsertsAndDeletes()
        {
            FormGeneral form = StartWith("a.png", "b.jpg");
            PictureTape tape = Get<PictureTape>(form, "projectTape");
            Drop(form, Thumbnails(form)[1], 0);
            Drop(form, Thumbnails(form)[0], 1);
            Assert.Equal(2, tape.ImageCount);
            Assert.EndsWith("b.jpg", Slide(form, 1).FileName);
            // Any change to the tape adds " (Changed)" to the window title.
            Assert.EndsWith(" (Changed)", form.Text);

            Raise(tape, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 60, 10, 0));
            // Height 48 is a.png (64x48), so selecting slot 0 loads its picture into the large
            // view.
            Assert.Equal(48, Get<ImageSlide>(form, "slideBig").Slide.Height);
            Assert.Same(tape.GetSlide(0), tape.SelectedImage);
            // The assignator edits the slide's own EffectsInfo object, so a setting changed there
            // lands in the tape's tag.
            Assert.Same(Slide(form, 0).EffectsInfo, Get<EffectsAssignator>(form, "_EffectsAssignator").currentSlide);

            // Insert puts an empty slot at the selected index and pushes the pictures down, and
            // Delete takes that slot out again.
            Raise(tape, "OnKeyDown", new KeyEventArgs(Keys.Insert));
            Assert.Equal(3, tape.ImageCount);
            Assert.Null(Slide(form, 0));
            Raise(tape, "OnKeyDown", new KeyEventArgs(Keys.Delete));
            Assert.Equal(2, tape.ImageCount);
            Assert.NotNull(Slide(form, 0));

            // The trailing empty slot stays, and so does the selection on it.
            Raise(tape, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 60, 2 * tape.FrameHeight + 10, 0));
            Raise(tape, "OnKeyDown", new KeyEventArgs(Keys.Delete));
            Assert.Equal(2, tape.ImageCount);
            Assert.Equal(2, tape.SelectedImageIndex);
            form.Dispose();
        }

        [Fact]
        public void AssignedEffectsKeepTheirSettingsAndTheAssignatorOnlyHides()
        {
            FormGeneral form = Project();
            Assert.Equal("None", Slide(form, 0).EffectsInfo.display.Name);
            // Nothing was picked for display, so it stays None, and the blur's saved settings hold
            // only its radius.
            Assert.Equal("<BlurRadius>0.4</BlurRadius>", EffectDriver.Save(Slide(form, 0).EffectsInfo.cross).InnerXml);

            EffectsAssignator assignator = Get<EffectsAssignator>(form, "_EffectsAssignator");
            // Back from the empty slot, the slide's blur can be configured again.
            PictureTape tape = Get<PictureTape>(form, "projectTape");
            // Selecting the empty slot and then slot 0 again must enable the configure button once
            // more.
            Raise(tape, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 60, 2 * tape.FrameHeight + 10, 0));
            Raise(tape, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 60, 10, 0));
            Assert.True(Get<Button>(assignator, "buttonCrossConfig").Enabled);

            // Closing only hides the assignator, so the same instance can be shown again.
            assignator.Close();
            Assert.False(assignator.Visible);
            Assert.False(assignator.IsDisposed);
            form.Dispose();
        }

        [Fact]
        public void SavedProjectOpensWithItsSlidesEffectsAndSettings()
        {
            string file = Path.Combine(Pictures(), "show.slides");
            File.Delete(file);
            FormGeneral form = Project();
            // An empty slot is inserted before saving. The Yes answer is queued first, so it
            // answers a window that comes up ahead of the Save dialog.
            Raise(Get<PictureTape>(form, "projectTape"), "OnKeyDown", new KeyEventArgs(Keys.Insert));
            Answer("Yes");
            Answer("Save", FileName(file));
            Call(form, "buttonSaveProj_Click", null, EventArgs.Empty);
            // After a save the title shows the file name in quotes and brackets, with no change
            // marker.
            Assert.Equal("['" + file + "'] - ElroMex", form.Text);
            form.Dispose();

            FormGeneral opened = Start();
            opened.Show();
            Answer("Open", FileName(file));
            Call(opened, "buttonOpenProj_Click", null, EventArgs.Empty);
            // Only the two picture slots come back, and the content bar is rebuilt from their
            // pictures.
            Assert.Equal(2, Get<PictureTape>(opened, "projectTape").ImageCount);
            Assert.EndsWith("b.jpg", Slide(opened, 1).FileName);
            Assert.Equal("<BlurRadius>0.4</BlurRadius>", EffectDriver.Save(Slide(opened, 0).EffectsInfo.cross).InnerXml);
            Assert.Equal(2, Thumbnails(opened).Count);
            opened.Dispose();
        }

        [Fact]
        public void CloseWithChangesStaysOnCancelAndQuitsOnNo()
        {
            FormGeneral form = Project();
            // Cancel on the changes question keeps the window. No closes it without saving and
            // disposes it.
            Answer("Cancel");
            form.Close();
            Assert.False(form.IsDisposed);
            Answer("No");
            form.Close();
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void OpenTurnsUnknownEffectsIntoNoneAndRefusesOtherFiles()
        {
            string folder = Pictures(), file = Path.Combine(folder, "unknown.slides"), other = Path.Combine(folder, "other.slides");
            // A hand-written project: one slide names a cross plugin that is not loaded, and one
            // points to a picture that does not exist.
            File.WriteAllText(file, "<?xml version=\"1.0\"?><Project><Slides><Slide><Path>" + Path.Combine(folder, "a.png")
                + "</Path><CrossPlugin><Name>[Gone]</Name><Version>1.0</Version><Build>000</Build></CrossPlugin></Slide>"
                + "<Slide><Path>" + Path.Combine(folder, "gone.png") + "</Path></Slide></Slides></Project>");
            // A valid XML file whose root is not Project, which Open must refuse.
            File.WriteAllText(other, "<?xml version=\"1.0\"?><Other/>");
            FormGeneral form = Start();
            form.Show();
            Answer("Open", FileName(file));
            Call(form, "buttonOpenProj_Click", null, EventArgs.Empty);
            Assert.Equal("None", Slide(form, 0).EffectsInfo.cross.Name);
            // A picture that is gone keeps its slide.
            Assert.EndsWith("gone.png", Slide(form, 1).FileName);

            Answer("Open", FileName(other));
            // OK dismisses the message that refuses the file. The tape keeps the project opened
            // before.
            Answer("OK");
            Call(form, "buttonOpenProj_Click", null, EventArgs.Empty);
            Assert.Equal(2, Get<PictureTape>(form, "projectTape").ImageCount);
            form.Dispose();
        }

        [Fact]
        public void NewProjectClearsEverything()
        {
            FormGeneral form = Project();
            Call(form, "buttonNewProj_Click", null, EventArgs.Empty);
            Assert.Equal(0, Get<PictureTape>(form, "projectTape").ImageCount);
            Assert.Empty(Thumbnails(form));
            // A new project also resets the title to Untitled with no change marker.
            Assert.Equal("['Untitled'] - ElroMex", form.Text);
            form.Dispose();
        }

        [Fact]
        public void RenderRefusesEmptySlotsThenWritesTheFramesItCounts()
        {
            FormGeneral form = Project();
            PictureTape tape = Get<PictureTape>(form, "projectTape");
            // With an empty slot on the tape, rendering shows a message, answered OK, and no
            // render state is created.
            Raise(tape, "OnKeyDown", new KeyEventArgs(Keys.Insert));
            Answer("OK");
            Call(form, "buttonEval_Click", null, EventArgs.Empty);
            Assert.Null(Get<FormGeneral._RenderState>(form, "_rs"));
            Raise(tape, "OnKeyDown", new KeyEventArgs(Keys.Delete));

            string avi = Path.Combine(Pictures(), "show.avi");
            File.Delete(avi);
            int announced = 0;
            // These answers follow the dialogs in order: the render settings, then the Save dialog
            // for the AVI, then the status window whose progress maximum is recorded.
            Answer("OK", f =>
            {
                RenderSetup setup = (RenderSetup)f;
                setup.ClipWidth = 64; setup.ClipHeight = 48; setup.FrameRate = 10;
                setup.DisplayTimeFirst = 0.5; setup.DisplayTimeLast = 0.8; setup.CrossTime = 0.3;
            });
            Answer("Save", FileName(avi));
            Answer("OK", f => announced = ((RenderStatus)f).progressBar.Maximum);
            Call(form, "buttonEval_Click", null, EventArgs.Empty);
            // The expected total is written as its three parts, 6, 9 and 4, giving 19 frames.
            Assert.Equal(6 + 9 + 4, announced);
            // The written clip must have the chosen 64x48 size, a rate of 10/1 and the frame count
            // the status window announced.
            Assert.Equal("64,48,10/1," + announced, AVIWriterTests.Probe(avi));
            form.Dispose();
        }
    }
}
