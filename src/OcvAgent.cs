/*
 * An event handler with the popup-callback signature. It reads the supplies status of its own
 * popup and collects the localized name of each colour that is supported and waits for the genuine
 * acknowledgement. It then hands the joined list to the popup, whose ShowAcknowledge moves it to
 * ocvAcknowledge. The sender and arguments are ignored, so the handler always acts on the popup
 * given to the constructor.
 */
using System;
using System.Collections;
using Com.HP.App.HPToolkit;
using Com.HP.App.HPToolkit.HPDevice;
using Com.HP.HPXML;

namespace Com.HP.App.Alerts
{
    /// <summary>Leads an authenticated genuine-cartridge popup on to its acknowledge step.</summary>
    public class OcvAgent
    {
        private readonly LEDMPopupAlertOCV _popup;
        private readonly Device _device;

        public OcvAgent(LEDMPopupAlertOCV popup, Device device)
        {
            _popup = popup;
            _device = device;
        }

        /// <summary>Shows the colours of the popup's supplies status that wait for acknowledgement.</summary>
        public void ProcessAuthentication(object sender, EventArgs e)
        {
            StringFactory sf = ((ViewProcessor)_device["ViewProcessor"]).StringFactory;
            SuppliesStatusArrayProcessor ssap = _popup.SuppliesStatus;
            ArrayList colors = new ArrayList();
            if (ssap.BlackSupported && ssap.BlackAlertAcknowlegementForGenuineHP) colors.Add(sf.GetString("res_color_Black"));
            if (ssap.CyanSupported && ssap.CyanAlertAcknowlegementForGenuineHP) colors.Add(sf.GetString("res_color_Cyan"));
            if (ssap.MagentaSupported && ssap.MagentaAlertAcknowlegementForGenuineHP) colors.Add(sf.GetString("res_color_Magenta"));
            if (ssap.YellowSupported && ssap.YellowAlertAcknowlegementForGenuineHP) colors.Add(sf.GetString("res_color_Yellow"));
            // Colours are joined in the order black, cyan, magenta, yellow with ", " between them.
            // For example, waiting black and yellow give their two colour strings, and with none
            // waiting an empty list is shown.
            _popup.ShowAcknowledge(String.Join(", ", (string[])colors.ToArray(typeof(string))));
        }
    }
}
