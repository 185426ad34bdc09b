using System;
using System.Drawing;
using Com.HP.App.HPToolkit.HPDevice;
using Com.HP.HPXML;

namespace Com.HP.App.Alerts
{
    /// <summary>
    /// The genuine-cartridge popup. Its one button follows its state: in ocvInit it asks for
    /// ocvAuthenticate; in ocvAcknowledge it asks for the acknowledgement. A state set back to
    /// ocvInit starts it over.
    /// </summary>
    public class LEDMPopupAlertOCV : LEDMPopupAlert
    {
        private readonly System.Windows.Forms.Label _message;

        public LEDMPopupAlertOCV(AlertInfo info, Image picture, bool dynamic, Image icon, Device device, SuppliesStatusArrayProcessor ssap)
            : base(info, picture, icon, device, ssap)
        {
            _message = AddText("");
            StartOver();
            _button.Click += new EventHandler(OnButtonClick);
        }

        /// <summary>The acknowledge step, naming the colours that wait for it.</summary>
        public void ShowAcknowledge(string colors)
        {
            AlertCallbackState = AlertState.ocvAcknowledge;
            _message.Text = String.Format(_strings.GetString("res_ocv_acknowledge"), colors);
            _button.Text = _strings.GetString("res_ocv_acknowledge_button");
        }

        private void StartOver()
        {
            AlertCallbackState = AlertState.ocvInit;
            _message.Text = _strings.GetString("res_ocv_init");
            _button.Text = _strings.GetString("res_ocv_init_button");
        }

        private void OnButtonClick(object sender, EventArgs e)
        {
            if (AlertCallbackState != AlertState.ocvAcknowledge)
            {
                AlertCallbackState = AlertState.ocvAuthenticate;
            }
            RaisePopupCallBack();
            if (AlertCallbackState == AlertState.ocvInit)
            {
                StartOver();
            }
        }
    }
}
