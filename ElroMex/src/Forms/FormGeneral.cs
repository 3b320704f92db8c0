/*
 * Main window of a slideshow editor. At construction it loads effect plugin types from a plugins
 * folder and embeds an EffectsAssignator child window. Pictures chosen in a file dialog become
 * thumbnail ImageSlide controls in the content bar (_ProjectSlides, with the parallel path list
 * _ProjectFiles). Dragging a thumbnail onto the vertical projectTape fills a slot with a SlideTag
 * that carries the picture path and its display and cross effects. Selecting a thumbnail or a tape
 * slot reloads that picture from disk into the slideBig preview, and a tape selection also hands
 * the slot's effects to the assignator. Projects are saved to and loaded from XML, rendering
 * passes the tape's tags and a shared _RenderState to a RenderStatus dialog, and _ProjectChanged
 * drives the title suffix and the save prompts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;
using QUASALIX.Controls;
using ElroMex.Core;
using QUASALIX.Multimedia.Images.DragAndDrop;
using QUASALIX.Multimedia.Video.AviIO;
using QUASALIX.General.FileDialogs;

namespace ElroMex.Forms
{
    public partial class FormGeneral : Form
    {
        //Control
        public class PluginsCollection
        {
            /// <summary>
            /// Types whose instances implement IPluginDisplay and could be constructed with no
            /// arguments while loading. The list is sorted by the plugin's Name, Version and Build.
            /// </summary>
            public List<Type> DisplayCollection;
            /// <summary>
            /// Types implementing IPluginCrossing that passed the same construction test, kept
            /// sorted the same way.
            /// </summary>
            public List<Type> CrossCollection;

            /// <summary>
            /// Both lists start empty, so callers can walk them even when no plugin folder exists
            /// and nothing gets loaded.
            /// </summary>
            public PluginsCollection()
	        {
                DisplayCollection = new List<Type>();
                CrossCollection = new List<Type>();
	        }

            /// <summary>
            /// Orders display plugin types by the string Name + Version + Build, read from two new
            /// instances built for each comparison, so sorting n types creates about 2·n·log n
            /// throwaway objects. For example "Fade"+"1.0"+"3" gives "Fade1.03", which sorts before
            /// "Zoom1.01".
            /// </summary>
            private class DisplayComparer : IComparer<Type>
            {
                public int Compare(Type _t1, Type _t2)
                {
                    IPluginDisplay o1;
                    IPluginDisplay o2;
                    // CreateInstance needs a public parameterless constructor. LoadFromDirectory
                    // admits only types whose construction succeeded once, so these calls are
                    // expected to work.
                    o1 = Activator.CreateInstance(_t1) as IPluginDisplay;
                    o2 = Activator.CreateInstance(_t2) as IPluginDisplay;
                    // The parts are joined with no separator, so "A"+"12"+"3" and "A1"+"2"+"3"
                    // both give "A123" and compare as equal. List.Sort is not stable, so such
                    // types keep no fixed order between them.
                    String s1 = o1.Name + o1.Version + o1.Build;
                    String s2 = o2.Name + o2.Version + o2.Build;
                    // String.CompareTo is culture-sensitive, so the order follows the current
                    // culture's rules rather than raw character codes.
                    return s1.CompareTo(s2);
                }
            }

            /// <summary>
            /// Same ordering as DisplayComparer, applied to crossing (transition) plugin types.
            /// </summary>
            private class CrossComparer : IComparer<Type>
            {
                public int Compare(Type _t1, Type _t2)
                {
                    IPluginCrossing o1;
                    IPluginCrossing o2;
                    o1 = Activator.CreateInstance(_t1) as IPluginCrossing;
                    o2 = Activator.CreateInstance(_t2) as IPluginCrossing;
                    // Same key as for display plugins: Name, Version and Build joined with no
                    // separator.
                    String s1 = o1.Name + o1.Version + o1.Build;
                    String s2 = o2.Name + o2.Version + o2.Build;
                    return s1.CompareTo(s2);
                }
            }

            /// <summary>
            /// Scans only the given folder, not subfolders, and only files whose extension is
            /// exactly ".dll"; the compare is case-sensitive. A file that fails to load as an
            /// assembly, or whose types can't be listed, is skipped. Each matching type is kept
            /// only if it can be built with no arguments. A missing folder loads nothing.
            /// </summary>
            public void LoadFromDirectory(String _Path)
            {
                // The path is used as given. The constructor passes either the working directory's
                // plugins folder or the one beside the executable.
                DirectoryInfo dir = new DirectoryInfo(_Path);
                // Returning here happens before any progress window is shown, and both lists keep
                // whatever they held.
                if (!dir.Exists) return;
                // GetFiles lists every file in the folder, not just DLLs. The progress bar
                // therefore counts all of them, and non-DLL files also advance it.
                FileInfo[] FileList = dir.GetFiles();
                List<String> ExternLibs = new List<String>();

                Assembly loaded;

                // A separate LoadProcess window shows progress, since the main form isn't visible
                // yet during construction. With an empty folder Maximum is 0 and the loop body
                // never runs, so the division below never sees a zero.
                LoadProcess lproc = new LoadProcess();
                lproc.progressBar.Value = 0;
                lproc.progressBar.Maximum = FileList.Length;
                lproc.Show();


                foreach (FileInfo f in FileList)
                {
                    // Integer percentage, counted before the extension check. For the 3rd of 8
                    // files, 100*3/8 = 37, so "37 %" is shown.
                    lproc.progressBar.Value += 1;
                    lproc.label.Text = "ElroMex. Loading..." + (100 * lproc.progressBar.Value / lproc.progressBar.Maximum).ToString() + " %. ";
                    lproc.label.Text += "Trying to load '" + Path.GetFileName(f.FullName) + "' file.'";
                    // Refresh repaints the window at once, because this loop runs on the UI thread
                    // and no messages are pumped between files.
                    lproc.Refresh();

                    if (f.Extension != ".dll")
                        continue;

                    try
                    {
                        // Assembly.LoadFrom throws for files that aren't managed assemblies or
                        // can't be read; such files are skipped quietly.
                        loaded = Assembly.LoadFrom(f.FullName);
                    }
                    catch
                    {
                        continue;
                    }

                    try
                    {
                        // Only public types are listed. If listing throws, the outer catch skips
                        // the rest of this file, but types already added from it stay.
                        foreach (Type t in loaded.GetExportedTypes())
                        {
                            // Interfaces are matched by their full name string. Because of the
                            // else-if, a type implementing both interfaces goes only into
                            // DisplayCollection.
                            if (t.GetInterface("ElroMex.Core.IPluginDisplay") != null)
                            {
                                try
                                {
                                    // The instance is built and thrown away only to prove
                                    // construction works. A constructor that throws keeps the type
                                    // out of the list, so later CreateInstance calls in the
                                    // comparers and searches can rely on it.
                                    Activator.CreateInstance(t);
                                }
                                catch
                                {
                                    continue;
                                }
                                DisplayCollection.Add(t);
                                continue;
                            }
                            else if (t.GetInterface("ElroMex.Core.IPluginCrossing") != null)
                            {
                                try
                                {
                                    Activator.CreateInstance(t);
                                }
                                catch
                                {
                                    continue;
                                }
                                CrossCollection.Add(t);
                                continue;
                            }
                        }
                    }
                    catch
                    {
                    }

                    // Sorting runs after every file, inside the loop, so both lists are in order
                    // at each step. The final order is the same as sorting once at the end.
                    DisplayCollection.Sort(new DisplayComparer());
                    CrossCollection.Sort(new CrossComparer());
                }

                lproc.progressBar.Hide();
                // Disposing the progress form closes it. The progress bar was hidden first, so it
                // is no longer drawn while the window goes away.
                lproc.Dispose();
            }
        }

        //SlideTag: Contain type of cross and display effects
        public class _SlideInfo
        {
            /// <summary>
            /// Transition effect for the slide. It is null when none is assigned, for example right
            /// after a drop onto the tape or when the project file had no CrossPlugin element.
            /// </summary>
            public IPluginCrossing cross;
            /// <summary>
            /// Display effect for the slide, null in the same cases. Saving writes a plugin element
            /// only for effects that are not null.
            /// </summary>
            public IPluginDisplay display;
        }

        /// <summary>
        /// Stored as the tag of each projectTape slot. A slot without a tag counts as empty:
        /// rendering refuses to start and saving leaves it out. _SlideInfo is a class, so the
        /// assignator and the tag share the same effects object.
        /// </summary>
        public class SlideTag
        {
            public _SlideInfo EffectsInfo;
            /// <summary>
            /// Full path of the slide's picture. The picture is reloaded from this path whenever
            /// the slide is previewed, and it is written as the Path element when saving.
            /// </summary>
            public String FileName = "";
        }

        // Render helper
        public class _RenderState
        {
            /// <summary>
            /// The _RenderState fields are copied into RenderSetup before the dialog opens and
            /// copied back afterwards. They then go to RenderStatus, which renders in the
            /// background.
            /// </summary>
            public double DisplayTime;
            public double DisplayTimeFirst;
            public double DisplayTimeLast;
            public double CrossTime;
            public double Step;

            /// <summary>
            /// Clip width and height in pixels, passed to AVIWriter.Open.
            /// </summary>
            public int W;
            public int H;

            /// <summary>
            /// Frame rate, copied to the writer before it is opened.
            /// </summary>
            public int FrameRate;

            public bool UseCrossFirst;
            public bool UseCrossLast;

            /// <summary>
            /// A new writer is created and opened for each render in buttonEval_Click before
            /// RenderStatus receives this state.
            /// </summary>
            public AVIWriter wr;
        }

        //Project core
        private List<String> _ProjectFiles;
        /// <summary>
        /// Thumbnail controls in the content bar. SortSlides reorders this list and re-adds the
        /// controls in the same order. _ProjectFiles is appended alongside it but never reordered.
        /// </summary>
        private List<ImageSlide> _ProjectSlides;

        //Internal Data
        private int _SelectedSlide = -1;
        /// <summary>
        /// Text placed in the window title. It holds the full file path after a project has been
        /// opened or saved.
        /// </summary>
        private String _ProjectName = "";
        /// <summary>
        /// Set by tape insert and delete events and by the public ProjectChanged method. Cleared by
        /// new, open and a successful save. It decides whether the title shows " (Changed)" and
        /// whether open and close ask to save.
        /// </summary>
        private bool _ProjectChanged = false;

        //Control Helpers
        private FileDialogManager _DialogEx;
        /// <summary>
        /// One progress window is reused for adding, showing and loading slides; it is shown and
        /// hidden, never disposed here.
        /// </summary>
        private LoadProcess _LoadingState;
        /// <summary>
        /// Child window for editing the effects of the selected tape slot. It shares the loaded
        /// plugin collection.
        /// </summary>
        private EffectsAssignator _EffectsAssignator;
        /// <summary>
        /// Exists only while a render dialog is open; it is set to null again afterwards.
        /// </summary>
        private RenderStatus _RenderStatus;
        private PluginsCollection _Plugins;
        /// <summary>
        /// Null until the first render. After that it keeps the last settings, so the setup dialog
        /// opens prefilled.
        /// </summary>
        private _RenderState _rs;

        /// <summary>
        /// The order of steps matters: plugins must be loaded before the assignator receives them
        /// and before it is added to the form.
        /// </summary>
        public FormGeneral()
        {
            InitializeComponent();

            //Init core vars

            _ProjectFiles = new List<String>();
            _ProjectSlides = new List<ImageSlide>();
            _DialogEx = new FileDialogManager();
            _LoadingState = new LoadProcess();
            _Plugins = new PluginsCollection();

            //Load Plugins
            String pluginsPath = Environment.CurrentDirectory + "\\plugins";
            // Started from another folder, the plug-ins beside the program are loaded.
            if (!Directory.Exists(pluginsPath)) pluginsPath = Path.Combine(Application.StartupPath, "plugins");
            // Plugin loading runs in the constructor and shows its own progress window before the
            // main form appears.
            _Plugins.LoadFromDirectory(pluginsPath);

            //Create the Effects assignator object
            _EffectsAssignator = new EffectsAssignator();
            _EffectsAssignator.Plugins = _Plugins;
            // A Form can only be added to another control's Controls collection when it is not
            // top-level. Windows Forms throws otherwise, so TopLevel must be false before the Add
            // call below.
            _EffectsAssignator.TopLevel = false;

            //Add Effects assignator object to cotrols collection AFTER plugins loading
            this.Controls.Add(_EffectsAssignator);

            //Set Effects assignator always on the top
            _EffectsAssignator.BringToFront();

            //SetProjectName
            _SetProjectName("Untitled");
        }

        /// <summary>
        /// Rebuilds the title from the stored name and then adds " (Changed)" when the flag is set.
        /// Callers change the flag first and then call this overload.
        /// </summary>
        private void _SetProjectName()
        {
            _SetProjectName(_ProjectName);
            if (_ProjectChanged)
            {
                this.Text += " (Changed)";
            }
        }

        /// <summary>
        /// Sets the title and stores the name, but never adds the changed suffix. Open and save
        /// therefore call this, clear the flag, and then call the overload with no arguments.
        /// </summary>
        private void _SetProjectName(String _Name)
        {
            this.Text = "['" + _Name + "'] - ElroMex";
            _ProjectName = _Name;
        }

        /// <summary>
        /// Runs before the main form is first shown. The intro window is modal with a FadeTime of
        /// 0.8, and the assignator appears only after the intro closes.
        /// </summary>
        private void General_Load(object sender, EventArgs e)
        {
            FormIntro fi = new FormIntro();
            fi.FadeTime = 0.800;
            fi.ShowDialog();
            fi.Dispose();
            _EffectsAssignator.Show();
        }

        /// <summary>
        /// Orders thumbnails by their Tag (the file path) in descending culture-sensitive order,
        /// with null tags last. For "a.jpg" and "b.jpg", String.Compare gives -1 and the negation
        /// gives 1, so b comes first. With Dock set to Left, the last-added control sits nearest
        /// the left edge, so descending add order shows names ascending from left to right.
        /// </summary>
        private class SlidesControlComparer : IComparer<ImageSlide>
        {
            public int Compare(ImageSlide _X, ImageSlide _Y)
            {
                if (_X.Tag == null && _Y.Tag == null)
                    return 0;
                if (_X.Tag != null && _Y.Tag == null)
                    return -1;
                if (_X.Tag == null && _Y.Tag != null)
                    return 1;

                // AddPhoto always stores the file path string in Tag, so this cast holds for every
                // thumbnail it created.
                String _s1 = (String)_X.Tag;
                String _s2 = (String)_Y.Tag;
                return -String.Compare(_s1, _s2);
            }
        }

        /// <summary>
        /// The panel's control order decides where docked thumbnails land, so every thumbnail is
        /// removed and then re-added in sorted order. _ProjectFiles keeps its insertion order,
        /// since it is only used to detect duplicate paths.
        /// </summary>
        private void SortSlides()
        {
            foreach (ImageSlide slide in _ProjectSlides)
            {
                panelProjectCore.Controls.Remove(slide);
            }


            _ProjectSlides.Sort(new SlidesControlComparer());

            foreach (ImageSlide slide in _ProjectSlides)
            {
                panelProjectCore.Controls.Add(slide);
            }
        }

        /// <summary>
        /// Makes every thumbnail visible while showing percent progress. With no slides Maximum is
        /// 0 and the loop never divides by it.
        /// </summary>
        private void ShowSlides()
        {
            _LoadingState.progressBar.Value = 0;
            _LoadingState.progressBar.Maximum = _ProjectSlides.Count;
            _LoadingState.Show();

            foreach (ImageSlide slide in _ProjectSlides)
            {
                _LoadingState.progressBar.Value += 1;
                _LoadingState.label.Text = "Show slides..." + (100 * _LoadingState.progressBar.Value / _LoadingState.progressBar.Maximum).ToString() + " %";
                _LoadingState.Refresh();

                slide.Visible = true;
            }

            _LoadingState.Hide();
        }

        /// <summary>
        /// Hides all thumbnails before a bulk add, so the content bar is shown again only once,
        /// after sorting.
        /// </summary>
        private void HideSlides()
        {
            foreach (ImageSlide slide in _ProjectSlides)
            {
                slide.Visible = false;
            }
        }

        /// <summary>
        /// Releases each thumbnail's bitmap and control and empties both lists. It leaves the tape
        /// and the slideBig preview alone; callers clear those separately.
        /// </summary>
        private void ClearPhotos()
        {
            foreach (ImageSlide slide in _ProjectSlides)
            {
                panelProjectCore.Controls.Remove(slide);
                slide.Slide.Dispose();
                slide.Dispose();
            }

            _ProjectFiles.Clear();
            _ProjectSlides.Clear();
        }

        /// <summary>
        /// A path already in _ProjectFiles is skipped, using an exact, case-sensitive string match.
        /// So is any file that Bitmap can't open. In both cases nothing is added to the panel or
        /// the lists.
        /// </summary>
        private void AddPhoto(String FileName)
        {
            ImageSlide photo = new ImageSlide();
            Bitmap b;

            //Photo with the same name - escape adding
            foreach (String File in _ProjectFiles)
            {
                if (File == FileName)
                    return;
            }

            //Escape wrong file format
            try
            {
                // The bitmap is kept as the thumbnail's image and disposed later by ClearPhotos.
                b = new Bitmap(FileName);
            }
            catch
            {
                return;
            }

            // New thumbnails start hidden; ShowSlides makes them visible after sorting.
            photo.Visible = false;
            photo.Top = 0;
            // Initial position only, for example the third photo gets Left 258 (129*2). Once Dock
            // is set to Left below, docking decides the position.
            photo.Left = 129 * _ProjectFiles.Count;
            photo.Slide = b;
            photo.ShowLine3 = false;
            photo.TextLine2 = b.Width.ToString() + "x" + b.Height.ToString();
            photo.TextLine1 = Path.GetFileName(FileName);
            photo.ShowNavigation = false;
            photo.AllowDrag = true;
            // TurnToThumbnail is called after Slide is assigned, so there is an image to reduce.
            photo.TurnToThumbnail();
            photo.OnMouseDownSlide += new ImageSlide.OnMouseDelegate(slide_OnMouseDownSlide);
            photo.KeyDown += new KeyEventHandler(slide_KeyDown);
            photo.PreviewKeyDown += new PreviewKeyDownEventHandler(slide_PreviewKeyDown);
            photo.OnDrag += new ImageSlide.OnDragDelegate(slide_OnDrag);
            photo.BorderWidth = 2;
            photo.Cursor = Cursors.Hand;


            // Tag holds the full path. Sorting, dragging, previewing and deleting all read the
            // path from here.
            photo.Tag = FileName;
            photo.Width = 129;
            
            panelProjectCore.Controls.Add(photo);
            // Dock is set after the control joins the panel; the panel then places it by its
            // position in the Controls order.
            photo.Dock = DockStyle.Left;

            // Both lists grow together, so their counts match until a sort or a deletion.
            _ProjectFiles.Add(FileName);
            _ProjectSlides.Add(photo);
        }

        /// <summary>
        /// Puts the thumbnail's path into the drag data, and projectTape_OnDrop reads it back as a
        /// String. Without this, dropped slots would have no file name.
        /// </summary>
        void slide_OnDrag(object sender, ImageDragAndDropArgs e)
        {
            ImageSlide s = (ImageSlide)sender;
            e.Tag = s.Tag;
        }

        /// <summary>
        /// _Index must be in the range 0 to Count-1, because the list indexer throws otherwise. The
        /// method resets all borders, highlights the chosen thumbnail, reloads the preview from
        /// disk, records the selection and moves focus so the next key press reaches that
        /// thumbnail.
        /// </summary>
        private void _ActiveSlide(int _Index)
        {
            ImageSlide photo = _ProjectSlides[_Index];

            foreach (ImageSlide s in _ProjectSlides)
            {
                s.BorderColor = Color.Black;
            }

            photo.BorderColor = Color.Orange;


            // The old preview bitmap is disposed before a new one is loaded, so its memory doesn't
            // linger until collection.
            if (slideBig.Slide != null)
            {
                slideBig.Slide.Dispose();
                slideBig.Slide = null;
            }

            // If the file can no longer be read, the preview stays empty while its text lines keep
            // their previous values.
            try
            {
                slideBig.Slide = new Bitmap((String)photo.Tag);
                slideBig.TextLine1 = (String)photo.Tag;
                slideBig.TextLine2 = slideBig.Slide.Width.ToString() + "x" + slideBig.Slide.Height.ToString();
            }
            catch
            {
            }

            _SelectedSlide = _Index;

            // Focus sends later key events to this thumbnail, so its PreviewKeyDown and KeyDown
            // handlers see arrow and Delete presses.
            photo.Focus();                
         }

        /// <summary>
        /// Does the same work as _ActiveSlide, but finds the index by walking the list and
        /// comparing references, and changes the border of every thumbnail along the way.
        /// </summary>
        void slide_OnMouseDownSlide(object sender, MouseEventArgs e)
        {
            ImageSlide photo = (ImageSlide)sender;

            //Remove selection from previous selected
            //Select new
            int counter = 0;

            // counter matches the list index, so _SelectedSlide ends up as the clicked thumbnail's
            // position in _ProjectSlides.
            foreach (ImageSlide s in _ProjectSlides)
            {
                s.BorderColor = Color.Black;

                if (s == photo)
                    _SelectedSlide = counter;

                counter++;                
            }

            photo.BorderColor = Color.Orange;


            if (slideBig.Slide != null)
            {
                slideBig.Slide.Dispose();
                slideBig.Slide = null;
            }

            try
            {
                slideBig.Slide = new Bitmap((String)photo.Tag);
                slideBig.TextLine1 = (String)photo.Tag;
                slideBig.TextLine2 = slideBig.Slide.Width.ToString() + "x" + slideBig.Slide.Height.ToString();
            }
            catch
            {
            }

            photo.Focus();
        }

        /// <summary>
        /// The list is in descending order while the screen shows ascending order, so a higher
        /// index sits further left. Left therefore adds 1 and Right subtracts 1. At the ends the
        /// index is clamped: with 5 slides, Left on index 4 gives 5, which is clamped back to 4.
        /// </summary>
        void slide_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            int nextSelectedSlide;            

            switch (e.KeyCode)
            {
                case Keys.Left:

                    //Copy the index of the slide the key was pressed on
                    nextSelectedSlide = _ProjectSlides.IndexOf((ImageSlide)sender);
                    //Add 1 to go to the next slide
                    nextSelectedSlide++;
                    //Check boundaries for slide
                    if (nextSelectedSlide >= _ProjectSlides.Count)
                        nextSelectedSlide = _ProjectSlides.Count - 1;

                    // _ActiveSlide moves the highlight, the preview and the focus together, so
                    // repeated presses keep walking from the newly focused thumbnail.
                    _ActiveSlide(nextSelectedSlide);                    

                    break;

                case Keys.Right:

                    //Copy the index of the slide the key was pressed on
                    nextSelectedSlide = _ProjectSlides.IndexOf((ImageSlide)sender);
                    //Subtract 1 to go to the previous slide
                    nextSelectedSlide--;
                    //Check boundaries for slide
                    if (nextSelectedSlide < 0)
                        nextSelectedSlide = 0;

                    _ActiveSlide(nextSelectedSlide);

                    break;
            }
        }

        /// <summary>
        /// Only Delete is handled. The thumbnail is dropped from both lists and the panel, and then
        /// a neighbour is selected.
        /// </summary>
        void slide_KeyDown(object sender, KeyEventArgs e)
        {
            ImageSlide photo = (ImageSlide)sender;
                       
            int r;         //Remember current selected slide index
            int nextSlide; //The nearest slide index from the right side

            switch (e.KeyCode)
            {
                case Keys.Delete:

                    //Remove the slide the key was pressed on; a sort may have moved it since it was selected

                    r = _ProjectSlides.IndexOf(photo);

                    // Remembers the distance from the end of the list. With 5 slides [A,B,C,D,E],
                    // deleting B (r=1) gives 3. After removal Count is 4, and 4-1-3 = 0 selects A,
                    // which sits just right of B on screen.
                    nextSlide = _ProjectSlides.Count - 1 - r;

                    // The control reference and the path string are removed separately, because
                    // the two lists may be in different orders after SortSlides.
                    _ProjectSlides.Remove(photo);

                    _ProjectFiles.Remove((String)photo.Tag);

                    panelProjectCore.Controls.Remove(photo);

                    photo.Dispose();

                    // When the last thumbnail is deleted, nothing is left to select and the
                    // preview is left unchanged.
                    if (_ProjectSlides.Count == 0)
                        return;

                    // Deleting the highest-index slide gives nextSlide 0, and deleting index 0
                    // gives Count-1. The clamp keeps the second case in range: with 5 slides,
                    // deleting index 0 gives 4, which becomes 3, and 4-1-3 = 0 selects the new
                    // first slide.
                    if (nextSlide >= _ProjectSlides.Count)
                        nextSlide = _ProjectSlides.Count - 1;

                    _ActiveSlide(_ProjectSlides.Count - 1 - nextSlide);

                    break;
            }
        }

        /// <summary>
        /// Every message reaches the base form first and then FileDialogManager, which lets the
        /// manager act on the common file dialogs this form opens. Its Enabled flag is set before
        /// each dialog.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            _DialogEx.WndProc(ref m);
        }

        private void buttonAddImage_Click(object sender, EventArgs e)
        {
            // The manager is turned on with the SizesForm view only for the add-pictures dialog;
            // the project dialogs turn it off.
            _DialogEx.Enabled = true;
            _DialogEx.ViewType = FileDialogManager.ViewTypes.SizesForm;

            DialogResult Res = addPicturesDialog.ShowDialog(this);

            if (Res != DialogResult.OK)
                return;

            HideSlides();

            _LoadingState.progressBar.Value = 0;
            // Maximum counts every chosen file, including ones AddPhoto skips, so the bar still
            // reaches 100 %.
            _LoadingState.progressBar.Maximum = addPicturesDialog.FileNames.Length;
            _LoadingState.Show();

            foreach (String FileName in addPicturesDialog.FileNames)
            {
                AddPhoto(FileName);

                _LoadingState.progressBar.Value += 1;
                _LoadingState.label.Text = "Adding slides..." + (100 * _LoadingState.progressBar.Value / _LoadingState.progressBar.Maximum).ToString() + " %";
                _LoadingState.Refresh();
            }

            _LoadingState.Hide();

            // Sorting before showing means the content bar becomes visible once, already in its
            // final order.
            SortSlides();
            ShowSlides();
        }

        /// <summary>
        /// A slot without a tag clears the preview and the assignator's current slide. Otherwise it
        /// reloads the preview from the tag's path and gives the assignator the tag's _SlideInfo
        /// object itself, so effect changes made there are stored in the tag.
        /// </summary>
        private void projectTape_OnSelect(object sender, int index)
        {
            Object st = projectTape.GetSlideTag(index);

            // A null tag is how an empty tape slot shows up, for example a slot inserted but not
            // yet filled by a drop.
            if (st == null)
            {
                if (slideBig.Slide != null)
                {
                    slideBig.Slide.Dispose();
                    slideBig.Slide = null;
                }
                _EffectsAssignator.currentSlide = null;

                return;
            }

            SlideTag _slide = (SlideTag)st;

            String fileName = _slide.FileName;

            // Thumbnail highlights are cleared because the selection now belongs to the tape
            // rather than the content bar.
            foreach (ImageSlide s in _ProjectSlides)
            {
                s.BorderColor = Color.Black;
            }

            projectTape.Focus();

            if (slideBig.Slide != null)
            {
                slideBig.Slide.Dispose();
                slideBig.Slide = null;
            }

            // An unreadable file leaves the preview empty. The preview's text lines are not
            // updated here.
            try
            {
                slideBig.Slide = new Bitmap(fileName);
            }
            catch
            {
            }
            _EffectsAssignator.currentSlide = _slide.EffectsInfo;

            
        }

        /// <summary>
        /// Builds a fresh SlideTag from the dragged path with an empty _SlideInfo, so both effects
        /// start null, and replaces any tag already in that slot. The slot's picture is then
        /// reduced to a thumbnail.
        /// </summary>
        private void projectTape_OnDrop(object sender, int index, ImageDragAndDropArgs e)
        {
            SlideTag tagContent = new SlideTag();
            tagContent.FileName = (String)e.Tag;
            tagContent.EffectsInfo = new _SlideInfo();
            
            projectTape.SetSlideTag(index, tagContent);    
            projectTape.TurnToThumbnail(index);            
        }

        /// <summary>
        /// Rendering needs every tape slot filled. The settings are kept in _rs between runs, the
        /// output file is chosen, the AVI writer is opened, and the work then runs in
        /// RenderStatus's background worker while its modal dialog is open.
        /// </summary>
        private void buttonEval_Click(object sender, EventArgs e)
        {
            List<SlideTag> RenderData = new List<SlideTag>();
            DialogResult res;

            RenderSetup _Setup = null;

            //Check project slides
            for (int i = 0; i < projectTape.ImageCount; i++)
            {
                // Any slot without a tag stops the render before any dialog opens.
                SlideTag t = (SlideTag)projectTape.GetSlideTag(i);
                if (t == null)
                {
                    MessageBox.Show("Rendering will not start.\nREASON:Project consist empty slides.\nTODO:Remove empty slides and try again.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;                    
                }
            }


            _Setup = new RenderSetup();

            // The first render shows the dialog's own defaults; later renders prefill it from the
            // previous settings.
            if (_rs == null)
            {
                _rs = new _RenderState();
            }
            else
            {
                _Setup.ClipWidth = _rs.W;
                _Setup.ClipHeight = _rs.H;
                _Setup.FrameRate = _rs.FrameRate;

                _Setup.DisplayTime = _rs.DisplayTime;
                _Setup.CrossTime = _rs.CrossTime;
                _Setup.DisplayTimeFirst = _rs.DisplayTimeFirst;
                _Setup.DisplayTimeLast = _rs.DisplayTimeLast;
                _Setup.UseCrossFirst = _rs.UseCrossFirst;
                _Setup.UseCrossLast = _rs.UseCrossLast;
            }

            res = _Setup.ShowDialog(this);            
            
            // The dialog's values are copied back before its result is checked, so settings edited
            // and then cancelled still prefill the next render.
            _rs.W = _Setup.ClipWidth;
            _rs.H = _Setup.ClipHeight;
            _rs.FrameRate = _Setup.FrameRate;

            _rs.DisplayTime = _Setup.DisplayTime;
            _rs.CrossTime = _Setup.CrossTime;
            _rs.DisplayTimeFirst = _Setup.DisplayTimeFirst;
            _rs.DisplayTimeLast = _Setup.DisplayTimeLast;
            _rs.UseCrossFirst = _Setup.UseCrossFirst;
            _rs.UseCrossLast = _Setup.UseCrossLast;

            if (res != DialogResult.OK)
            {                
                _Setup.Dispose();
                return;
            }

            _Setup.Dispose();

            // Cancelling the file choice returns after the setup has been stored, with no writer
            // created.
            res = SaveVideoClipDialog.ShowDialog(this);            

            if (res != DialogResult.OK)
                return;

            String FileName = SaveVideoClipDialog.FileName;

            // A new writer is made for each render, and its frame rate is set before Open.
            _rs.wr = new AVIWriter();
            _rs.wr.FrameRate = _rs.FrameRate;

            try
            {
                // If the file can't be opened with the chosen size, the method returns without a
                // message and without starting the render.
                _rs.wr.Open(FileName, _rs.W, _rs.H, true); 
            }
            catch
            {
                return;
            }

            _RenderStatus = new RenderStatus();

            // Tags are collected in tape order; the check above has already confirmed that none is
            // null.
            for (int i = 0; i < projectTape.ImageCount; i++)
            {
                RenderData.Add((SlideTag)projectTape.GetSlideTag(i));
            }

            _RenderStatus.RenderState = _rs;            
            _RenderStatus.ProjectData = RenderData;  

            // The worker starts before ShowDialog, so rendering runs while the modal dialog blocks
            // this method. The dialog is disposed only after it closes.
            _RenderStatus.backgroundWorker.RunWorkerAsync();
            _RenderStatus.ShowDialog();

            _RenderStatus.Dispose();
            _RenderStatus = null;

            _LoadingState.Hide();
        }

        /// <summary>
        /// Returns a new instance of the first display type, in sorted order, whose Name equals
        /// _Name exactly, or null. Version and Build play no part. Each call builds new objects, so
        /// every slide gets its own plugin instance with its own configuration.
        /// </summary>
        private IPluginDisplay _SearchPluginDisplay(String _Name)
        {
            IPluginDisplay ipd = null;

            foreach (Type t in _Plugins.DisplayCollection)
            {
                ipd = Activator.CreateInstance(t) as IPluginDisplay;

                if (ipd.Name == _Name)
                    return ipd;
            }

            return null;
        }

        /// <summary>
        /// Same lookup for crossing plugins: the first exact Name match in sorted order, returned
        /// as a new instance, or null.
        /// </summary>
        private IPluginCrossing _SearchPluginCross(String _Name)
        {
            IPluginCrossing ipd = null;

            foreach (Type t in _Plugins.CrossCollection)
            {
                ipd = Activator.CreateInstance(t) as IPluginCrossing;

                if (ipd.Name == _Name)
                    return ipd;
            }

            return null;
        }

        /// <summary>
        /// Shows the embedded assignator again.
        /// </summary>
        private void buttonShowAssignator_Click(object sender, EventArgs e)
        {
            _EffectsAssignator.Show();
        }

        /// <summary>
        /// When the project has changed, the user first chooses save, discard or cancel. Then an
        /// XML project file is parsed, checked, and turned into content-bar thumbnails and tape
        /// slots with their effects.
        /// </summary>
        private void buttonOpenProj_Click(object sender, EventArgs e)
        { 
            DialogResult DlgRes;

            if (_ProjectChanged)
            {
                // Yes tries _SaveProject. A Cancel result (the save failed) asks whether to go on
                // anyway, and a No result (the save dialog was dismissed, or the user declined
                // because of empty slots) stops the open.
                DlgRes = MessageBox.Show("Do you want to save current project?", "Question", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

                switch (DlgRes)
                {
                    //To Save dialog
                    case DialogResult.Yes:
                        DlgRes = _SaveProject();
                        switch (DlgRes)
                        {
                            //Canceled saving current project. But whether shall proceed with opening a new project?
                            case DialogResult.Cancel:
                                DlgRes = MessageBox.Show("Can't save current project. Ignore error?", "Error", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                                if (DlgRes == DialogResult.No)
                                    return;
                                break;

                            case DialogResult.No:
                                return;
                        }
                        break;

                    //To Open dialog
                    case DialogResult.No:                        
                        break;

                    //Terminate proceedings
                    case DialogResult.Cancel:
                        return;
                }
            }

            //Ok. Wen't start to new project...
            _DialogEx.Enabled = false;

            // Nothing is cleared until the user has picked a file, so cancelling this dialog
            // leaves the current project as it was.
            if (openProjDialog.ShowDialog() == DialogResult.OK)
            {
                //Creates experimental objects
                XmlDocument  doc  = new XmlDocument();
                XmlTextReader read = null;

                try
                {
                    //Prepare to read file
                    read = new XmlTextReader(openProjDialog.FileName);
                    // With no resolver, no external resources such as a DTD are fetched while the
                    // file is read.
                    read.XmlResolver = null;
                    //Load File content
                    doc.Load(read);
                }
                catch
                {
                    //Fatal error occured while loading
                    MessageBox.Show(this, "Can't open the project", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    //Terminate downloading. 
                    return;
                }
                finally
                {
                    // The document holds the whole file now, so the file is let go at once.
                    if (read != null) read.Close();
                }
                //File not corrupted?

                if ((doc.ChildNodes.Count != 2)
                   || (doc.ChildNodes.Item(1).Name != "Project")
                   )
                {
                    //It seems file is corrupted or it is not the data for our software
                    MessageBox.Show(this, "Project file is corrupted", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    read.Close();
                    //Terminate downloading.
                    return;
                }

                //Try to load data
                ClearPhotos();
                // The content bar and tape are emptied only after the file has parsed and passed
                // the structure check, so a bad file leaves the current project in place.
                projectTape.Clear();

                // The second top-level node is the Project element, as the check above requires.
                XmlNode Project = doc.ChildNodes.Item(1), Slides, Slide;

                SlideTag _slide;
                String _Name, _Path;
                int j;

                //**********************************************//
                // Write all plugin configurations into         //
                // slides meta data which is stored in          //
                // the project tape component                  //
                //**********************************************//

                foreach (XmlNode pNode in Project.ChildNodes)
                {
                    // Only Slides elements under Project are read. Inside them only Slide elements
                    // count, and inside each Slide only Path, DisplayPlugin and CrossPlugin; any
                    // other element names are ignored.
                    switch (pNode.Name)
                    {
                        //Load slides
                        case "Slides":
                            Slides = pNode;
                            foreach (XmlNode sNode in Slides.ChildNodes)
                            {
                                switch (sNode.Name)
                                {

                                    //Load single slide #START
                                    case "Slide":
                                        _slide = new SlideTag();
                                        // j points at this slide's tape slot only after Path has
                                        // been read. The save writes Path before the plugin
                                        // elements, which is the order this relies on.
                                        j = 0;

                                        // Both effects start null, and a slide with no plugin
                                        // element keeps that null.
                                        _slide.EffectsInfo = new _SlideInfo();

                                        Slide = sNode;

                                        _Name = "";
                                        _Path = "";
                                        //Load Info
                                        foreach (XmlNode ss in Slide.ChildNodes)
                                        {
                                            switch (ss.Name)
                                            {
                                                case "Path":
                                                    _Path = ss.ChildNodes.Item(0).Value;
                                                    // The picture also goes into the content bar, where
                                                    // a repeated path is skipped. The tape still gets
                                                    // its own slot for every Slide element.
                                                    AddPhoto(_Path);
                                                    _slide.FileName = _Path;

                                                    j = projectTape.ImageCount;

                                                    // ImageCount is the next free index, so each loaded
                                                    // slide is appended to the end of the tape. A picture
                                                    // that can't be read leaves its slide without one.
                                                    Bitmap picture = null;
                                                    try
                                                    {
                                                        picture = new Bitmap(_Path);
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    projectTape.SetSlide(j, picture);
                                                    projectTape.TurnToThumbnail(j);
                                                    // The tag is stored right away, so a slide without
                                                    // plugins still has a tag. The plugin cases below
                                                    // store the same object again after filling it.
                                                    projectTape.SetSlideTag(j, _slide);

                                                    break;

                                                case "DisplayPlugin":
                                                    XmlNode confign = null;
                                                    foreach (XmlNode n in ss.ChildNodes)
                                                    {
                                                        switch (n.Name)
                                                        {
                                                            case "Name":
                                                                // Only Name is used for the lookup; Version and
                                                                // Build are read and not used.
                                                                _Name = n.ChildNodes.Item(0).Value;
                                                                break;

                                                            case "Version":
                                                                String v = n.ChildNodes.Item(0).Value;
                                                                break;

                                                            case "Build":
                                                                String b = n.ChildNodes.Item(0).Value;
                                                                break;

                                                            case "Parameters":
                                                                confign = n;
                                                                break;
                                                        }
                                                    }

                                                    // Looked up by name only, so a plugin of the same
                                                    // name but a different version still matches.
                                                    _slide.EffectsInfo.display = _SearchPluginDisplay(_Name);

                                                    if (_slide.EffectsInfo.display == null)
                                                    {
                                                        //Plugin has not found
                                                        //Set default - None
                                                        _slide.EffectsInfo.display = _EffectsAssignator.GetNoneDisplay();
                                                        // The saved parameters belonged to the missing
                                                        // plugin, so they are dropped and the fallback keeps
                                                        // its defaults.
                                                        confign = null;
                                                    }

                                                    // Saved parameters are applied only when the plugin
                                                    // says it can be configured and the file had a
                                                    // Parameters element.
                                                    if ((_slide.EffectsInfo.display != null)
                                                        && _slide.EffectsInfo.display.CanConfigure && confign != null)
                                                    {
                                                        _slide.EffectsInfo.display.LoadConfiguration(confign);
                                                    }

                                                    projectTape.SetSlideTag(j, _slide);

                                                    break;

                                                case "CrossPlugin":
                                                    XmlNode configin = null;
                                                    foreach (XmlNode n in ss.ChildNodes)
                                                    {
                                                        switch (n.Name)
                                                        {
                                                            case "Name":
                                                                _Name = n.ChildNodes.Item(0).Value;
                                                                break;

                                                            case "Version":
                                                                String v = n.ChildNodes.Item(0).Value;
                                                                break;

                                                            case "Build":
                                                                String b = n.ChildNodes.Item(0).Value;
                                                                break;

                                                            case "Parameters":
                                                                configin = n;
                                                                break;
                                                        }
                                                    }

                                                    // Cross effects follow the same lookup, fallback and
                                                    // configuration steps as the display effect above.
                                                    _slide.EffectsInfo.cross = _SearchPluginCross(_Name);

                                                    if (_slide.EffectsInfo.cross == null)
                                                    {
                                                        //Plugin has not found
                                                        //Set default - None
                                                        _slide.EffectsInfo.cross = _EffectsAssignator.GetNoneCross();
                                                        // As for display effects, parameters of a plugin
                                                        // that wasn't found are ignored.
                                                        configin = null;
                                                    }

                                                    if ((_slide.EffectsInfo.cross != null)
                                                        && _slide.EffectsInfo.cross.CanConfigure
                                                        && configin != null)
                                                    {
                                                        _slide.EffectsInfo.cross.LoadConfiguration(configin);
                                                    }

                                                    projectTape.SetSlideTag(j, _slide);

                                                    break;
                               
                                            }
                                        }                                        

                                        break;
                                    //Load single slide #END
                                }
                            }
                            break;
                    }                    
                }
                read.Close();

                // Same sort-then-show order as after adding pictures.
                SortSlides();
                ShowSlides();

                // The title takes the file path first. The flag is then cleared and the title
                // rebuilt, so it shows no " (Changed)" suffix right after loading.
                _SetProjectName(openProjDialog.FileName);

                // Selects the first slot and calls the handler directly, so the preview and the
                // assignator match the loaded project.
                projectTape.SelectedImageIndex = 0;
                projectTape_OnSelect(projectTape, 0);

                _ProjectChanged = false;
                _SetProjectName();
            }
        }

        //Return DialogResult Yes if saved
        //DialogResult Cancel if not complete saving
        //DialogResult No if didn't save
        private DialogResult _SaveProject()
        {
            // Returns Yes when the file was written, No when the user declined or dismissed the
            // dialog, and Cancel when a plugin or the writer threw.
            DialogResult DlgRes;

            // Only the first empty slot triggers the question; after Yes, the loop ends and every
            // empty slot is skipped when writing.
            for (int i = 0; i < projectTape.ImageCount; i++)
            {
                SlideTag t = (SlideTag)projectTape.GetSlideTag(i);
                if (t == null)
                {
                    DlgRes = MessageBox.Show("Project consist empty slides. They will be ignored. Continue saving?", "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (DlgRes == DialogResult.No)
                        return DialogResult.No;
                    break;
                }
            }

            _DialogEx.Enabled = false;

            // The file layout is Project, then Slides, then one Slide per filled slot. Each Slide
            // holds Path, then an optional DisplayPlugin and CrossPlugin, and each plugin element
            // holds Name, Version, Build and an optional Parameters, in the order the loader
            // expects.
            if (saveProjDialog.ShowDialog() == DialogResult.OK)
            {
                // Meta Data
                XmlDocument doc = null;
                XmlAttribute attr = null;

                //   File layout
                XmlNode blockNodeRoot = null;

                //   Blocks
                XmlNode blockNodeSlides = null;
                XmlNode blockNodeSlide = null;
                XmlNode blockNodeEffect = null;
                XmlNode blockNodeParams = null;

                //   Text data
                XmlNode textNodeName = null;
                XmlNode textNodeVersion = null;
                XmlNode textNodeBuild = null;
                XmlNode textNodePath = null;
                XmlNode textNode = null;

                SlideTag tagTest = null;
                XmlTextWriter write = null;

                doc = new XmlDocument();
                blockNodeParams = null;

                blockNodeRoot = doc.CreateNode(XmlNodeType.Element, "Project", "");

                attr = doc.CreateAttribute("Owner");
                attr.Value = "Quasalix Software";
                blockNodeRoot.Attributes.Append(attr);

                attr = doc.CreateAttribute("Product");
                attr.Value = "Slider";
                blockNodeRoot.Attributes.Append(attr);

                attr = doc.CreateAttribute("ConfigVersion");
                attr.Value = "1.0";
                blockNodeRoot.Attributes.Append(attr);


                // Built apart from the root and attached at the end, once every slide has been
                // written into it.
                blockNodeSlides = doc.CreateNode(XmlNodeType.Element, "Slides", "");  

                for (int i = 0; i < projectTape.ImageCount; i++)
                {
                    tagTest = (SlideTag)projectTape.GetSlideTag(i);

                    // Empty slots are left out, so a reloaded project has fewer slots than the
                    // tape had.
                    if (tagTest != null)
                    {
                        blockNodeSlide = doc.CreateNode(XmlNodeType.Element, "Slide", "");

                        textNodePath = doc.CreateNode(XmlNodeType.Element, "Path", "");
                        textNode = doc.CreateNode(XmlNodeType.Text, "Path", "");
                        textNode.Value = tagTest.FileName;
                        textNodePath.AppendChild(textNode);

                        blockNodeSlide.AppendChild(textNodePath);

                        // A null effect writes no plugin element, and loading such a slide leaves
                        // that effect null again.
                        if (tagTest.EffectsInfo.display != null)
                        {
                            
                            blockNodeEffect = doc.CreateNode(XmlNodeType.Element, "DisplayPlugin", "");
                            textNodeName = doc.CreateNode(XmlNodeType.Element, "Name", "");
                            textNodeVersion = doc.CreateNode(XmlNodeType.Element, "Version", "");
                            textNodeBuild = doc.CreateNode(XmlNodeType.Element, "Build", "");

                            textNode = doc.CreateNode(XmlNodeType.Text, "Name", "");
                            textNode.Value = tagTest.EffectsInfo.display.Name;
                            textNodeName.AppendChild(textNode);
                            
                            textNode = doc.CreateNode(XmlNodeType.Text, "Version", "");
                            textNode.Value = tagTest.EffectsInfo.display.Version;
                            textNodeVersion.AppendChild(textNode);

                            textNode = doc.CreateNode(XmlNodeType.Text, "Build", "");
                            textNode.Value = tagTest.EffectsInfo.display.Build;
                            textNodeBuild.AppendChild(textNode);

                            if (tagTest.EffectsInfo.display.CanConfigure)
                            {
                                // The plugin writes its own settings under this Parameters
                                // element, using doc to create nodes. The element is attached
                                // after Name, Version and Build.
                                blockNodeParams = doc.CreateNode(XmlNodeType.Element, "Parameters", "");
                                try
                                {
                                    // If a plugin throws while saving its settings, the project
                                    // is not saved, as when the file can't be written.
                                    tagTest.EffectsInfo.display.SaveConfiguration(doc, blockNodeParams);
                                }
                                catch
                                {
                                    // Returning here drops the document and writes nothing;
                                    // callers treat Cancel as a failed save.
                                    return DialogResult.Cancel;
                                }
                            }

                            blockNodeEffect.AppendChild(textNodeName);
                            blockNodeEffect.AppendChild(textNodeVersion);
                            blockNodeEffect.AppendChild(textNodeBuild);

                            if (tagTest.EffectsInfo.display.CanConfigure)
                            {
                                blockNodeEffect.AppendChild(blockNodeParams);
                            }

                            blockNodeSlide.AppendChild(blockNodeEffect);
                        }

                        if (tagTest.EffectsInfo.cross != null)
                        {

                            // Cross effects follow the same layout as display effects, under a
                            // CrossPlugin element.
                            blockNodeEffect = doc.CreateNode(XmlNodeType.Element, "CrossPlugin", "");
                            textNodeName = doc.CreateNode(XmlNodeType.Element, "Name", "");
                            textNodeVersion = doc.CreateNode(XmlNodeType.Element, "Version", "");
                            textNodeBuild = doc.CreateNode(XmlNodeType.Element, "Build", ""); 
                            
                            textNode = doc.CreateNode(XmlNodeType.Text, "Name", "");
                            textNode.Value = tagTest.EffectsInfo.cross.Name;
                            textNodeName.AppendChild(textNode);

                            textNode = doc.CreateNode(XmlNodeType.Text, "Version", "");
                            textNode.Value = tagTest.EffectsInfo.cross.Version;
                            textNodeVersion.AppendChild(textNode);
                            
                            textNode = doc.CreateNode(XmlNodeType.Text, "Build", "");
                            textNode.Value = tagTest.EffectsInfo.cross.Build;
                            textNodeBuild.AppendChild(textNode);

                            if (tagTest.EffectsInfo.cross.CanConfigure)
                            {
                                blockNodeParams = doc.CreateNode(XmlNodeType.Element, "Parameters", "");
                                try
                                {
                                    // As with the display plugin, a failure here fails the save.
                                    tagTest.EffectsInfo.cross.SaveConfiguration(doc, blockNodeParams);
                                }
                                catch
                                {
                                    return DialogResult.Cancel;
                                }
                            }

                            blockNodeEffect.AppendChild(textNodeName);
                            blockNodeEffect.AppendChild(textNodeVersion);
                            blockNodeEffect.AppendChild(textNodeBuild);

                            if (tagTest.EffectsInfo.cross.CanConfigure)
                            {
                                blockNodeEffect.AppendChild(blockNodeParams);
                            }

                            blockNodeSlide.AppendChild(blockNodeEffect);
                        }

                        blockNodeSlides.AppendChild(blockNodeSlide);
                    }
                }

                blockNodeRoot.AppendChild(blockNodeSlides);
                // The root is appended last, after the whole tree is built in memory, so a plugin
                // failure above leaves no half-built document behind.
                doc.AppendChild(blockNodeRoot);

                try
                {
                    // Written as UTF-8, indented with two spaces per level.
                    write = new XmlTextWriter(saveProjDialog.FileName, System.Text.Encoding.UTF8);
                    write.Formatting = Formatting.Indented;
                    write.Indentation = 2;
                    write.IndentChar = ' ';

                    doc.Save(write);

                    // The title and flag change only after doc.Save returns without an exception.
                    _SetProjectName(saveProjDialog.FileName);
                    _ProjectChanged = false;
                    _SetProjectName();
                }
                catch
                {
                    if (write != null)
                        write.Close();

                    return DialogResult.Cancel;
                }

                // The writer is closed on success, and Yes reports that the file was written.
                write.Close();
                return DialogResult.Yes;
            }
            // No means the user dismissed the save dialog and nothing was written.
            return DialogResult.No;            
        }

        /// <summary>
        /// A failed save shows an error. A dismissed dialog or a declined prompt (No) is silent.
        /// </summary>
        private void buttonSaveProj_Click(object sender, EventArgs e)
        {
            if (_SaveProject() == DialogResult.Cancel)
            {
                MessageBox.Show("Can't save current project.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// The close is cancelled when the user picks Cancel, dismisses the save dialog, or the
        /// save fails. The assignator is closed only when closing goes ahead.
        /// </summary>
        private void FormGeneral_FormClosing(object sender, FormClosingEventArgs e)
        {
            DialogResult DlgRes;

            if (_ProjectChanged)
            {
                DlgRes = MessageBox.Show("Project has changed. Do you want to save changes?", "ElroMex", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                switch (DlgRes)
                {
                    case DialogResult.No:
                        //Yeah, do not save data
                        break;
                    case DialogResult.Cancel:
                        //Cancel Closing form
                        e.Cancel = true;
                        return;
                    case DialogResult.Yes:
                        //Try to save data
                        DlgRes = _SaveProject();
                        switch (DlgRes)
                        {
                            case DialogResult.Yes:
                                //It's OK. Continue the closing
                                break;
                            case DialogResult.No:
                                //Someone pressed cancel in the save dialog

                                //Cancel Closing form
                                e.Cancel = true;
                                return;

                            case DialogResult.Cancel:
                                //Cancel Closing form
                                e.Cancel = true;
                                return;
                        }
                        break;
                }
            }

            // Every path that cancels the close returns before this line, so the assignator is
            // closed only when the main form really closes.
            _EffectsAssignator.CanClosed = true;
            _EffectsAssignator.Close();
        }

        /// <summary>
        /// Empties the content bar and tape, drops the preview and resets the title. Unlike open
        /// and close, no save prompt is shown here.
        /// </summary>
        private void buttonNewProj_Click(object sender, EventArgs e)
        {
            ClearPhotos();
            projectTape.Clear();
            // The preview bitmap is disposed, as in the selection handlers.
            if (slideBig.Slide != null) slideBig.Slide.Dispose();
            slideBig.Slide = null;
            _ProjectChanged = false;
            _SetProjectName("Untitled");
        }

        /// <summary>
        /// Any deletion from the tape marks the project changed. The title is rebuilt only on the
        /// first change, and index is not used.
        /// </summary>
        private void projectTape_OnDelete(object sender, int index)
        {
            if (!_ProjectChanged)
            {
                _ProjectChanged = true;
                _SetProjectName();
            }
        }

        /// <summary>
        /// Public, so code outside this form can mark the project as changed. Like the tape
        /// handlers, it rebuilds the title only when the flag goes from false to true.
        /// </summary>
        public void ProjectChanged()
        {
            if (!_ProjectChanged)
            {
                _ProjectChanged = true;
                _SetProjectName();
            }
        }

        /// <summary>
        /// Inserting a tape slot marks the project changed in the same way as deleting one.
        /// </summary>
        private void projectTape_OnInsert(object sender, int index)
        {
            if (!_ProjectChanged)
            {
                _ProjectChanged = true;
                _SetProjectName();
            }
        }
    }
}
