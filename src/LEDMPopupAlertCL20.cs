/*
 * The popup for a supply or printer alert. On top of the base layout it adds up to six links and,
 * for MildFail and Warning severities, a snooze drop-down. Its button only closes the window, so
 * the base class then reports Close. SnoozeDelayTime turns the drop-down's choice into hours.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Com.HP.App.HPAppTools;
using Com.HP.App.HPToolkit.HPDevice;
using Com.HP.App.HPTools.HPDebug;
using Com.HP.HPXML;
using Com.HP.HPXML.Mapper;

namespace Com.HP.App.Alerts
{
    /// <summary>
    /// The popup of a supply or printer alert: its links, and for MildFail and Warning alerts a
    /// snooze choice. Its button closes it.
    /// </summary>
    public class LEDMPopupAlertCL20 : LEDMPopupAlert
    {
        /// <summary>
        /// Item 0 of the drop-down is "none", so drop-down index i maps to SnoozeHours[i - 1].
        /// </summary>
        private static readonly int[] SnoozeHours = { 1, 4, 24 };
        private readonly ComboBox _snooze = new ComboBox();

        public LEDMPopupAlertCL20(AlertInfo info, Image picture, bool dynamic, Image icon, Device device, SuppliesStatusArrayProcessor ssap)
            : base(info, picture, icon, device, ssap)
        {
            AddLink(info.HelpURLText, info.HelpURL);
            AddLink(info.AlertURLText, info.AlertURL);
            AddLink(info.FraudInfoURLText, info.FraudInfoURL);
            AddLink(info.OrderSuppliesURLText, info.OrderSuppliesURL);
            AddLink(info.SuppliesStatusURLText, info.SuppliesStatusURL);
            AddLink(info.ReturnAndRecyclingURLText, info.ReturnAndRecyclingURL);
            if (info.LedmSeverity == UiElementMapper.UiAlertSeverity.MildFail || info.LedmSeverity == UiElementMapper.UiAlertSeverity.Warning)
            {
                _snooze.DropDownStyle = ComboBoxStyle.DropDownList;
                _snooze.Width = 250;
                _snooze.Items.Add(_strings.GetString("res_snooze_none"));
                foreach (int hours in SnoozeHours)
                {
                    _snooze.Items.Add(String.Format(_strings.GetString("res_snooze_hours"), hours));
                }
                // The drop-down starts at "none", so a popup closed without a choice gives -1.
                _snooze.SelectedIndex = 0;
                _content.Controls.Add(_snooze);
            }
            _button.Text = _strings.GetString("res_button_ok");
            _button.Click += delegate { Close(); };
        }

        public override int SnoozeDelayTime()
        {
            // Index 2 gives SnoozeHours[1], which is 4 hours, and index 0 gives -1. For other
            // severities the list is never filled, SelectedIndex stays -1, and the result is also
            // -1.
            return _snooze.SelectedIndex > 0 ? SnoozeHours[_snooze.SelectedIndex - 1] : -1;
        }

        /// <summary>A link that opens its address, when both its text and address are set.</summary>
        private void AddLink(string text, string address)
        {
            if (!String.IsNullOrEmpty(text) && !String.IsNullOrEmpty(address))
            {
                LinkLabel link = new LinkLabel();
                link.Text = text;
                link.AutoSize = true;
                link.LinkClicked += delegate
                {
                    try
                    {
                        // Process.Start opens the address with the shell's default handler. A
                        // failure goes to the debug trace at the UI level and does not escape the
                        // click handler.
                        Process.Start(address);
                    }
                    catch (Exception ex)
                    {
                        DebugOutput.WriteLine("LEDMPopupAlertCL20: {0} not opened: {1}", AppConstants.UI_ELEMENT_DEBUG_LEVEL, address, ex.Message);
                    }
                };
                _content.Controls.Add(link);
            }
        }
    }
}
