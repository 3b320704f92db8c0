using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace QUASALIX.General.FileDialogs {
    /// <summary>
    /// Switches the file list of a file dialog to a chosen view. The owner form passes it every
    /// message; while Enabled, once the Windows shell's file dialog that the form opened is idle,
    /// its file list is switched to ViewType, once per enabling.
    /// Under Mono the file dialog is Mono's own and the Windows shell is not there: the manager
    /// then leaves the dialog as it is.
    /// </summary>
    public class FileDialogManager {
        public enum ViewTypes { SizesForm };

        /// <summary>
        /// Switch the next file dialog's view
        /// </summary>
        public bool Enabled {
            get { return enabled; }
            set { enabled = value; }
        }

        public ViewTypes ViewType {
            get { return viewType; }
            set { viewType = value; }
        }

        public void WndProc(ref Message m) {
            if (!enabled || Environment.OSVersion.Platform != PlatformID.Win32NT) return;

            // The owner gets WM_ENTERIDLE with MSGF_DIALOGBOX while its modal dialog, in lParam,
            // waits for input.
            if (m.Msg != WM_ENTERIDLE || m.WParam != IntPtr.Zero) return;

            IntPtr list = FindWindowEx(m.LParam, IntPtr.Zero, "SHELLDLL_DefView", null);
            if (list == IntPtr.Zero) return;

            // SizesForm: the details view, which lists each file with its size.
            SendMessage(list, WM_COMMAND, new IntPtr(ODM_VIEW_DETAIL), IntPtr.Zero);
            enabled = false;
        }

        private const int WM_ENTERIDLE = 0x0121;
        private const int WM_COMMAND = 0x0111;
        private const int ODM_VIEW_DETAIL = 0x702C;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr FindWindowEx(IntPtr parent, IntPtr childAfter, string className, string windowName);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        private bool enabled;
        private ViewTypes viewType = ViewTypes.SizesForm;
    }
}
