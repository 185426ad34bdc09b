/*
 * Checks that when a cartridge-authentication key exists under HKLM and the localization test key
 * sets UITestHarness to "1", a low-cyan status opens exactly one popup of the LEDMPopupAlertCL20
 * type. That popup must also block inside BeginAlertsSequence until a timer closes it. Settings
 * are saved through one StateManager and read back by a fresh device, so the registry state is
 * seen on load.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Com.HP.App.Alerts.Tests
{
    public class RegistryTests
    {
        private const string CartridgeAuthentication = @"System\CurrentControlSet\Control\HP Toner Cartridge Authentication";
        private const string LocalizationTest = @"SOFTWARE\MellaDor\StatusAlerts\LocalizationTest";

        [Fact]
        public void WithTheCartridgeAuthenticationKeyNoOcvPopupIsBuiltAndInTheTestHarnessPopupsAreModal()
        {
            using (Printer printer = new Printer())
            {
                // The finally block removes both keys and the Printer.Registry folder even when an
                // assertion fails, so later tests start without them.
                try
                {
                    // Only the key's presence matters, so the handle is closed at once.
                    Registry.LocalMachine.CreateSubKey(CartridgeAuthentication).Close();
                    using (RegistryKey key = Registry.LocalMachine.CreateSubKey(LocalizationTest))
                    {
                        key.SetValue("UITestHarness", "1");
                    }
                    printer.Write(Printer.Ocv + Printer.Low("Cyan"), supplies: Printer.BlackWaiting);
                    StateManager first = new StateManager(printer.DataFolder);
                    first.SaveSettings(printer.Device(first));
                    StateDevice loaded = printer.Device();
                    List<LEDMPopupAlert> shown = new List<LEDMPopupAlert>();
                    // A WinForms timer ticks only while a message loop runs, and it is disposed
                    // right after the call. A non-empty list therefore proves the popup pumped
                    // messages during BeginAlertsSequence, as a modal dialog does.
                    using (Timer closer = new Timer { Interval = 200 })
                    {
                        closer.Tick += (sender, e) =>
                        {
                            foreach (LEDMPopupAlert popup in Printer.Popups())
                            {
                                shown.Add(popup);
                                popup.Close();
                            }
                        };
                        closer.Start();

                        loaded.BeginAlertsSequence(AlertTriggerMode.EventInitiated, false);
                    }

                    // Assert.Single yields the one recorded popup. IsType then demands that exact
                    // class, not a subclass.
                    Assert.IsType<LEDMPopupAlertCL20>(Assert.Single(shown));
                    Assert.Contains("The cyan cartridge is low", Printer.Texts(shown[0]));
                    // Every popup the timer found was closed, so none may remain open.
                    Assert.Empty(Printer.Popups());
                }
                finally
                {
                    // Passing false means a key that was never created does not throw during
                    // cleanup.
                    Registry.LocalMachine.DeleteSubKeyTree(CartridgeAuthentication, false);
                    Registry.LocalMachine.DeleteSubKeyTree(LocalizationTest, false);
                    if (Directory.Exists(Printer.Registry))
                    {
                        Directory.Delete(Printer.Registry, true);
                    }
                }
            }
        }
    }
}
