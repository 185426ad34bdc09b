/*
 * A password dialog for one printer. It takes its title from the printer's friendly name, fills
 * its prompt and button texts from the device's string factory, and masks what is typed. The OK
 * and Cancel buttons set DialogResult, so ShowDialog returns OK or Cancel and the caller reads
 * Password afterwards.
 */
using System.Drawing;
using System.Windows.Forms;
using Com.HP.App.HPToolkit.HPDevice;

namespace Com.HP.App.HPToolkit
{
    /// <summary>Asks for the password of the printer it names.</summary>
    public class PasswordForm : Form
    {
        private readonly TextBox _password = new TextBox();

        public PasswordForm(Device device)
        {
            // The device must hold a ViewProcessor, and the dialog's texts come from its string
            // factory.
            StringFactory sf = ((ViewProcessor)device["ViewProcessor"]).StringFactory;
            Text = device.FriendlyName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(360, 110);
            Label prompt = new Label();
            prompt.Text = string.Format(sf.GetString("res_password_prompt"), device.FriendlyName);
            prompt.SetBounds(10, 10, 340, 30);
            _password.UseSystemPasswordChar = true;
            _password.SetBounds(10, 45, 340, 20);
            Button ok = new Button();
            ok.Text = sf.GetString("res_button_ok");
            ok.DialogResult = DialogResult.OK;
            ok.SetBounds(190, 75, 75, 25);
            Button cancel = new Button();
            cancel.Text = sf.GetString("res_button_cancel");
            cancel.DialogResult = DialogResult.Cancel;
            cancel.SetBounds(275, 75, 75, 25);
            Controls.AddRange(new Control[] { prompt, _password, ok, cancel });
            // Enter presses OK and Escape presses Cancel, so both keys end the dialog with the
            // matching result.
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string Password
        {
            // Returns the raw text of the masked box, which is empty when nothing was typed. The
            // setter can fill it in beforehand.
            get { return _password.Text; }
            set { _password.Text = value; }
        }
    }
}
