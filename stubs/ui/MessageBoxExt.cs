// Stand-in for the WinformControlLibraryExtension message box, which no registry serves: the one
// call the pages make, shown with the framework's MessageBox.
using System.Windows.Forms;

namespace WinformControlLibraryExtension
{
    public enum MessageBoxExtButtons { OK }

    public static class MessageBoxExt
    {
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxExtButtons buttons)
        {
            return MessageBox.Show(owner, text, caption, MessageBoxButtons.OK);
        }
    }
}
