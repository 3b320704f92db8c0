using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ElroMex.Forms;

// Windows Forms under Mono: the tests' windows are made one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ElroMex.Tests
{
    /// <summary>
    /// Builds FormGeneral as Program does, from ElroMex's output folder (ElroMex.exe with
    /// plugins/ beside it), and reaches its parts and handlers by name.
    /// </summary>
    static class ProgramDriver
    {
        public static readonly string OutputFolder = Path.GetFullPath(Path.Combine(
            Path.GetDirectoryName(new Uri(typeof(ProgramDriver).Assembly.CodeBase).LocalPath), "..", "..", "..", "ElroMex", "bin", "Debug"));

        public static FormGeneral Start()
        {
            Environment.CurrentDirectory = OutputFolder;
            return new FormGeneral();
        }

        static readonly Queue<KeyValuePair<string, Action<Form>>> answers = new Queue<KeyValuePair<string, Action<Form>>>();
        static Timer answering;
        static Form found;

        /// <summary>
        /// Answers a coming modal window, after those answered before, as a user would: _Fill
        /// fills it in, then the enabled button whose text or result is _Button is pressed.
        /// </summary>
        public static void Answer(string _Button, Action<Form> _Fill = null)
        {
            answers.Enqueue(new KeyValuePair<string, Action<Form>>(_Button, _Fill));
            if (answering != null) return;
            answering = new Timer { Interval = 150 };
            answering.Tick += (s, e) =>
            {
                // No window manager here makes a window active: the newest shown one is the dialog.
                Form dialog = null;
                Button button = null;
                for (int i = Application.OpenForms.Count - 1; i >= 0 && button == null && answers.Count > 0; i--)
                {
                    dialog = Application.OpenForms[i];
                    if (dialog.Visible && !(dialog is FormGeneral)) button = Find(dialog, answers.Peek().Key);
                }
                // A dialog is answered on the tick after it is found, once it has finished opening.
                if (button == null || dialog != found) { found = dialog; return; }
                found = null;
                Action<Form> fill = answers.Dequeue().Value;
                if (fill != null) fill(dialog);
                button.PerformClick();
            };
            answering.Start();
        }

        /// <summary>Types a file name into a file dialog.</summary>
        public static Action<Form> FileName(string _Path)
        {
            return f => Focused(f).Text = _Path;
        }

        /// <summary>The button with this text, else (for buttons that show only a picture) with this result.</summary>
        static Button Find(Control _Parent, string _Text)
        {
            return Find(_Parent, b => b.Text.Replace("&", "") == _Text) ?? Find(_Parent, b => b.DialogResult.ToString() == _Text);
        }

        static Button Find(Control _Parent, Predicate<Button> _Match)
        {
            foreach (Control c in _Parent.Controls)
            {
                Button b = c as Button;
                if (b != null && b.Visible && b.Enabled && _Match(b)) return b;
                b = Find(c, _Match);
                if (b != null) return b;
            }
            return null;
        }

        static Control Focused(Control _Parent)
        {
            foreach (Control c in _Parent.Controls)
            {
                if (c.Focused) return c;
                Control f = Focused(c);
                if (f != null) return f;
            }
            return null;
        }

        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static T Get<T>(object _Object, string _Field)
        {
            return (T)_Object.GetType().GetField(_Field, Any).GetValue(_Object);
        }

        /// <summary>Raises a control's event as its On... method does.</summary>
        public static void Raise(Control _Control, string _Method, object _Args)
        {
            Call(_Control, _Method, _Args);
        }

        public static object Call(object _Object, string _Method, params object[] _Args)
        {
            return _Object.GetType().GetMethod(_Method, Any).Invoke(_Object, _Args);
        }
    }
}
