/*
 * Centres the next standard dialog box that opens on the owner form's UI thread over that form.
 * The constructor posts findDialog to the owner's message queue. It therefore runs only after the
 * caller goes back to processing messages, for example inside the modal loop of a message box
 * shown right after construction. findDialog reposts itself until a dialog is found or ten
 * attempts have run. Dispose stops any retry that is still queued.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace zeus
{
    class CenterDialog : System.IDisposable
    {
        // P/Invoke declarations
        private delegate bool EnumThreadWndProc(System.IntPtr hWnd, System.IntPtr lp);
        [DllImport("user32.dll")]
        private static extern bool EnumThreadWindows(int tid, EnumThreadWndProc callback, System.IntPtr lp);
        [DllImport("kernel32.dll")]
        private static extern int GetCurrentThreadId();
        [DllImport("user32.dll")]
        private static extern int GetClassName(System.IntPtr hWnd, StringBuilder buffer, int buflen);
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }
        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(System.IntPtr hWnd, out RECT rc);
        [DllImport("user32.dll")]
        private static extern bool MoveWindow(System.IntPtr hWnd, int x, int y, int w, int h, bool repaint);

        // Private data
        private int mTries;
        private Form mOwner;

        public CenterDialog(Form owner)
        {
            mOwner = owner;
            owner.BeginInvoke(new MethodInvoker(findDialog));
        }

        private void findDialog()
        {
            // Enumerate windows to find the message box
            if (mTries < 0) return;
            EnumThreadWndProc callback = new EnumThreadWndProc(checkWindow);
            // EnumThreadWindows returns true only when checkWindow never returned false, meaning
            // no dialog yet. The counter then allows ten attempts in all, reposting after each of
            // the first nine misses.
            if (EnumThreadWindows(GetCurrentThreadId(), callback, System.IntPtr.Zero))
            {
                if (++mTries < 10) mOwner.BeginInvoke(new MethodInvoker(findDialog));
            }
        }

        private bool checkWindow(System.IntPtr hWnd, System.IntPtr lp)
        {
            // Checks if <hWnd> is a dialog
            StringBuilder sb = new StringBuilder(260);
            GetClassName(hWnd, sb, sb.Capacity);
            // #32770 is the window class Windows gives standard dialog boxes such as message
            // boxes. Any other class keeps the enumeration going.
            if (sb.ToString() != "#32770") return true;
            // Got it
            Rectangle frmRect = new Rectangle(mOwner.Location, mOwner.Size);
            RECT dlgRect;
            GetWindowRect(hWnd, out dlgRect);
            // Keeps the dialog's size and centres it. For example, a form at x 100 that is 800
            // wide, with a 400-wide dialog, gives x = 100 + (800 - 400) / 2 = 300.
            MoveWindow(hWnd,
                frmRect.Left + (frmRect.Width - dlgRect.Right + dlgRect.Left) / 2,
                frmRect.Top + (frmRect.Height - dlgRect.Bottom + dlgRect.Top) / 2,
                dlgRect.Right - dlgRect.Left,
                dlgRect.Bottom - dlgRect.Top, true);
            // Returning false ends the enumeration, so only the first dialog found is moved and
            // findDialog does not post again.
            return false;
        }

        public void Dispose()
        {
            // A negative count makes any findDialog call that is already posted return at once.
            mTries = -1;
        }
    }
}
