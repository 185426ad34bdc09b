using System.Windows.Forms;

namespace Com.HP.App.HPToolkit
{
    /// <summary>The program's message box, over the Windows Forms one.</summary>
    public static class OOVMessageBox
    {
        public static DialogResult Show(string title, string text, OOVMessageBoxButtons buttons, OOVMessageBoxImageType image)
        {
            return MessageBox.Show(text, title, (MessageBoxButtons)buttons, (MessageBoxIcon)image);
        }
    }
}
