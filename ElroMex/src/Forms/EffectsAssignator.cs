/*
 * Lets the user pick a display effect and a cross effect for the current slide from plugin types,
 * in a tool window that is hidden rather than closed until CanClosed is set. Setting Plugins fills
 * both combo boxes by creating one instance of each plugin type, skipping any that throws, and
 * remembers where the "None" items sit. Setting currentSlide then selects the items whose Name and
 * Version match the slide's effects. While it does so, _CreatingInstanseForbidden stops the
 * selection handlers from replacing those effects. Plugins must be set before currentSlide,
 * because the setter walks _Plugins without a null check.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ElroMex.Core;

namespace ElroMex.Forms
{
    public partial class EffectsAssignator : Form
    {
        FormGeneral.PluginsCollection _Plugins = null;
        FormGeneral._SlideInfo _currentSlide = null;
        /// <summary>
        /// The types behind the combo items, index for index: a type that can't be instantiated
        /// has no item.
        /// </summary>
        List<Type> _DisplayTypes = new List<Type>();
        List<Type> _CrossTypes = new List<Type>();
        /// <summary>
        /// True only inside the currentSlide setter's matching phase. While it is true, the
        /// SelectedIndexChanged handlers only refresh the buttons and labels, and the slide keeps
        /// its own effect instances with their configuration.
        /// </summary>
        bool _CreatingInstanseForbidden = false;
        /// <summary>
        /// Index of the cross item named "None". It stays 0 when no such item exists, and it is not
        /// reset when the lists are rebuilt.
        /// </summary>
        int _DefaultCrossIndex = 0;
        int _DefaultDisplayIndex = 0;
        bool _CanClosed = false;

        /// <summary>
        /// Set true if event FormClosing must been not canceled
        /// </summary>
        public bool CanClosed
        {
            get { return _CanClosed; }
            set { _CanClosed = value; }
        }

        /// <summary>
        /// Return new "None"-Display from DisplayCollection
        /// </summary>
        /// <returns></returns>
        public IPluginDisplay GetNoneDisplay()
        {
            // Creates a fresh instance on every call. The list indexer throws
            // ArgumentOutOfRangeException while _DisplayTypes is empty, for example before Plugins
            // is set or when every display type failed to instantiate.
            Type NoneType = _DisplayTypes[_DefaultDisplayIndex];
            return Activator.CreateInstance(NoneType) as IPluginDisplay;
        }

        /// <summary>
        /// Return new "None"-Cross from CrossCollection
        /// </summary>
        /// <returns></returns>
        public IPluginCrossing GetNoneCross()
        {
            Type NoneType = _CrossTypes[_DefaultCrossIndex];
            return Activator.CreateInstance(NoneType) as IPluginCrossing;
        }

        /// <summary>
        /// Currentslideinfo
        /// </summary>
        public FormGeneral._SlideInfo currentSlide
        {
            get { return _currentSlide; }
            set
            {
                _currentSlide = value;
                // With no slide, every control is disabled and both descriptions are cleared, so
                // nothing can write into a missing slide.
                if (_currentSlide == null)
                {
                    comboBoxCrossEffect.Enabled = false;
                    comboBoxDisplayEffect.Enabled = false;
                    buttonDisplayConfig.Enabled = false;
                    buttonCrossConfig.Enabled = false;
                    labelCrossDesc.Text = "";
                    labelDisplayDesc.Text = "";
                    return;
                }
                if (value.display == null)
                {
                    // Going through -1 first makes SelectedIndexChanged fire even when the combo
                    // already shows the default. The handler ignores -1, then for the default
                    // index it creates a new "None" display, stores it on the slide and calls
                    // ProjectChanged. This leaves value.display non-null for the code below.
                    comboBoxDisplayEffect.SelectedIndex = -1;
                    comboBoxDisplayEffect.SelectedIndex = _DefaultDisplayIndex;
                }
                if (value.cross == null)
                {
                    comboBoxCrossEffect.SelectedIndex = -1;
                    comboBoxCrossEffect.SelectedIndex = _DefaultCrossIndex;
                }
                comboBoxCrossEffect.Enabled = true;
                comboBoxDisplayEffect.Enabled = true;
                // Raised only after the null effects have been filled in. From here on, the
                // selections below only mirror the slide's existing instances.
                _CreatingInstanseForbidden = true;
                IPluginDisplay displ = null;
                // i advances only after a successful instantiation, the same skipping rule
                // _UpdateInterface used, so i stays equal to the combo item index. If no type
                // matches on both Name and Version, the selection is left unchanged.
                int i = 0;
                foreach (Type t in _Plugins.DisplayCollection)
                {
                    try
                    {
                        displ = Activator.CreateInstance(t) as IPluginDisplay;
                    }
                    catch
                    {
                        continue;
                    }
                    if (value.display.Name == displ.Name
                        &&
                        value.display.Version == displ.Version
                        )
                    {
                        comboBoxDisplayEffect.SelectedIndex = i;
                        break;
                    }
                    i++;
                }
                IPluginCrossing cross = null;
                i = 0;
                foreach (Type t in _Plugins.CrossCollection)
                {
                    try
                    {
                        cross = Activator.CreateInstance(t) as IPluginCrossing;
                    }
                    catch
                    {
                        continue;
                    }
                    if (value.cross.Name == cross.Name
                        &&
                        value.cross.Version == cross.Version
                        )
                    {
                        comboBoxCrossEffect.SelectedIndex = i;
                        break;
                    }
                    i++;
                }
                // Reads the slide's own instances, which may carry user configuration, rather than
                // the throwaway ones created in the loops.
                buttonDisplayConfig.Enabled = value.display.CanConfigure;
                buttonCrossConfig.Enabled = value.cross.CanConfigure;
                _UpdateDescriptionLabels();
                _CreatingInstanseForbidden = false;
            }
        }

        public FormGeneral.PluginsCollection Plugins
        {
            get
            {
                return _Plugins;
            }

            set
            {
                _Plugins = value;
                // Rebuilds both lists but does not re-sync an already assigned slide.
                _UpdateInterface();
            }
        }

        public EffectsAssignator()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting SelectedIndex here raises SelectedIndexChanged. If a slide is already assigned
        /// and the flag is false, the slide's effect is replaced with a new "None" instance.
        /// </summary>
        void _UpdateInterface()
        {
            comboBoxCrossEffect.Items.Clear();
            comboBoxDisplayEffect.Items.Clear();
            _CrossTypes.Clear();
            _DisplayTypes.Clear();
            IPluginDisplay disp = null;
            int i = 0;
            foreach (Type t in _Plugins.DisplayCollection)
            {
                try
                {
                    disp = Activator.CreateInstance(t) as IPluginDisplay;
                }
                catch
                {
                    continue;
                }
                comboBoxDisplayEffect.Items.Add(disp.Name);
                _DisplayTypes.Add(t);
                // Matched by exact, case-sensitive Name. If several plugins are called "None", the
                // last one becomes the default.
                if (disp.Name=="None")
                {
                    comboBoxDisplayEffect.SelectedIndex = i;
                    _DefaultDisplayIndex=i;
                }
                i++;
            }
            i = 0;
            IPluginCrossing cross = null;
            foreach (Type t in _Plugins.CrossCollection)
            {
                try
                {
                    cross = Activator.CreateInstance(t) as IPluginCrossing;
                }
                catch
                {
                    continue;
                }
                comboBoxCrossEffect.Items.Add(cross.Name);
                _CrossTypes.Add(t);
                if (cross.Name == "None")
                {
                    comboBoxCrossEffect.SelectedIndex = i;
                    _DefaultCrossIndex = i;
                }
                i++;
            }
        }

        /// <summary>
        /// Each description line ends with "\n", followed by a version line. For example,
        /// Description {"Fade", "Slow"} with Version 1 and Build 3 gives "Fade\nSlow\nVersion 1
        /// Build 3". A missing slide or effect gives an empty label.
        /// </summary>
        void _UpdateDescriptionLabels()
        {
            string desc = "";
            if (_currentSlide != null && _currentSlide.display != null)
            {
                foreach (string s in _currentSlide.display.Description)
                {
                    desc += s + "\n";
                }
                desc += "Version " + _currentSlide.display.Version + " Build " + _currentSlide.display.Build;
            }
            labelDisplayDesc.Text = desc;
            desc = "";
            if (_currentSlide != null && _currentSlide.cross != null)
            {
                foreach (string s in _currentSlide.cross.Description)
                {
                    desc += s + "\n";
                }
                desc += "Version " + _currentSlide.cross.Version + " Build " + _currentSlide.cross.Build;
            }
            labelCrossDesc.Text = desc;
        }

        /// <summary>
        /// Index -1 occurs during the reset in the currentSlide setter and after Items.Clear, and
        /// is ignored. Otherwise, unless the flag is raised, the slide gets a brand-new instance of
        /// the selected type, which drops any previous configuration. The parent FormGeneral is
        /// then told the project changed.
        /// </summary>
        private void comboBoxDisplayEffect_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBoxDisplayEffect.SelectedIndex == -1)
            {
                return;
            }
            if (_currentSlide == null)
            {
                return;
            }
            if (!_CreatingInstanseForbidden)
            {
                _currentSlide.display = Activator.CreateInstance(_DisplayTypes[comboBoxDisplayEffect.SelectedIndex]) as IPluginDisplay;
                (this.ParentForm as FormGeneral).ProjectChanged();
            }
            buttonDisplayConfig.Enabled = _currentSlide.display.CanConfigure;
            _UpdateDescriptionLabels();
        }

        /// <summary>
        /// Mirrors comboBoxDisplayEffect_SelectedIndexChanged for the cross effect, using
        /// _CrossTypes and the cross Configure button.
        /// </summary>
        private void comboBoxCrossEffect_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBoxCrossEffect.SelectedIndex == -1)
            {
                return;
            }
            if (_currentSlide == null)
            {
                return;
            }
            if (!_CreatingInstanseForbidden)
            {
                _currentSlide.cross = Activator.CreateInstance(_CrossTypes[comboBoxCrossEffect.SelectedIndex]) as IPluginCrossing;
                (this.ParentForm as FormGeneral).ProjectChanged();
            }
            buttonCrossConfig.Enabled = _currentSlide.cross.CanConfigure;
            _UpdateDescriptionLabels();
        }

        /// <summary>
        /// ProjectChanged is called after Configure returns, whether or not the user altered any
        /// setting.
        /// </summary>
        private void buttonDisplayConfig_Click(object sender, EventArgs e)
        {
            if (_currentSlide != null)
            {
                _currentSlide.display.Configure();
                (this.ParentForm as FormGeneral).ProjectChanged();
            }
        }

        private void buttonCrossConfig_Click(object sender, EventArgs e)
        {
            if (_currentSlide != null)
            {
                _currentSlide.cross.Configure();
                (this.ParentForm as FormGeneral).ProjectChanged();
            }
        }

        /// <summary>
        /// While CanClosed is false, closing only hides the window, so the same instance with its
        /// lists and slide can be shown again. The owner must set CanClosed to true before a real
        /// close.
        /// </summary>
        private void EffectsAssignator_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!CanClosed)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        private void labelDisplayDesc_Click(object sender, EventArgs e)
        {

        }

        private void EffectsAssignator_Load(object sender, EventArgs e)
        {

        }

        private void label6_Click(object sender, EventArgs e)
        {

        }
    }
}
