/*
 * Checks that device settings written by one StateManager are read by a device created later, and
 * that a file stamped with another version is rejected in favour of defaults.
 */
using System;
using System.Linq;
using Xunit;

namespace Com.HP.App.Alerts.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ADevicesSettingsAreLoadedOnTheNextStart()
        {
            using (Printer printer = new Printer())
            {
                // Two conditions are written, yet Single at the end requires exactly one popup to
                // be open after loading.
                printer.Write(Printer.Low("Cyan") + Printer.Door);
                StateManager first = new StateManager(printer.DataFolder);
                StateDevice saved = printer.Device(first);
                saved.PrintingAlerts = false;
                saved.Systray = false;
                first.SaveSettings(saved);

                // The device is built without the saving manager, so its values can only come from
                // the stored settings.
                StateDevice loaded = printer.Device();
                loaded.BeginAlertsSequence(AlertTriggerMode.EventInitiated, false);

                Assert.False(loaded.PrintingAlerts);
                Assert.False(loaded.Systray);
                // These flags were not changed before saving, so they must keep their true values
                // after loading.
                Assert.True(loaded.Popup && loaded.AlertSystemOn && loaded.ShowAlertsAnytime && loaded.SuppliesAlertsWarnings && loaded.SuppliesAlertsErrors);
                Assert.Contains("The cyan cartridge is low", Printer.Texts(Printer.Popups().Single()));
            }
        }

        [Fact]
        public void SettingsOfAnotherVersionAreRefusedAndTheDefaultsUsed()
        {
            using (Printer printer = new Printer())
            {
                // No alerts are needed; this test is only about settings.
                printer.Write("");
                StateManager first = new StateManager(printer.DataFolder);
                StateDevice saved = printer.Device(first);
                saved.PrintingAlerts = false;
                saved.Version = new Version(2, 0);
                first.SaveSettings(saved);

                StateDevice loaded = null;
                // The load runs inside DebugOutputOf so its debug trace can be checked for the
                // rejection message.
                string output = Printer.DebugOutputOf(() => loaded = printer.Device());

                Assert.Contains("StateDevice: Version 2.0 is not supported.", output);
                Assert.True(loaded.PrintingAlerts);
                // The four-part form is needed because Version(1, 0) has Build and Revision of -1
                // and would not compare equal to 1.0.0.0.
                Assert.Equal(new Version(1, 0, 0, 0), loaded.Version);
            }
        }
    }
}
