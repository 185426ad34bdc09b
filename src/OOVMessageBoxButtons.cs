/*
 * Button choices with the same values as MessageBoxButtons, so OOVMessageBox passes them on with a
 * plain cast.
 */
using System.Windows.Forms;

namespace Com.HP.App.HPToolkit
{
    public enum OOVMessageBoxButtons
    {
        OK = MessageBoxButtons.OK
    }
}
