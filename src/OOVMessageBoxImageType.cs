/*
 * Icon choices with the same values as MessageBoxIcon, so a plain cast converts them.
 */
using System.Windows.Forms;

namespace Com.HP.App.HPToolkit
{
    public enum OOVMessageBoxImageType
    {
        Error = MessageBoxIcon.Error
    }
}
