/*
 * Checks which popups a StateDevice shows for the alerts in the printer file over successive
 * sequences: supply colours grouped into one popup, popups closed for alerts no longer reported,
 * the same popup reused for the same alert, dismissal, and the device's four settings. The printer
 * stub reads the file on every call, so rewriting it between sequences is the printer changing
 * state.
 */
using System.Linq;
using Xunit;

namespace Com.HP.App.Alerts.Tests
{
    public class PopupTests
    {
        [Fact]
        public void SupplyColoursCollapseIntoOnePopupAndWhatThePrinterStopsReportingCloses()
        {
            using (Printer printer = new Printer())
            {
                printer.Write(Printer.Low("Cyan") + Printer.Low("Magenta") + Printer.Low("Yellow") + Printer.Door);
                StateDevice device = printer.Device();

                device.BeginAlertsSequence(AlertTriggerMode.EventInitiated, false);

                LEDMPopupAlert[] popups = Printer.Popups();
                // Four alerts give two popups: the three low colours share one, the door has its
                // own.
                Assert.Equal(2, popups.Length);
                LEDMPopupAlert supplies = popups.Single(p => Printer.Texts(p).Contains("Cyan, magenta and yellow cartridges are low"));
                LEDMPopupAlert door = popups.Single(p => Printer.Texts(p).Contains("Close the front door"));

                printer.Write(Printer.Low("Cyan") + Printer.Low("Magenta") + Printer.Low("Yellow"));
                device.BeginAlertsSequence(AlertTriggerMode.EventInitiated, false);
                // Assert.Equal on the arrays compares the forms by reference, so the supplies
                // popup must be the same object as before, not a new one.
                Assert.Equal(new[] { supplies }, Printer.Popups());
                Assert.False(door.Visible);

                // An Info paper jam alone gives no popup; the low colours then return in a popup
                // whose identity is not checked.
                printer.Write(Printer.Alert("PaperJam", "Info", "Location", "tray 2"));
                device.BeginAlertsSequence(AlertTriggerMode.EventInitiated, false);
                Assert.Empty(Printer.Popups());
                printer.Write(Printer.Low("Cyan") + Printer.Low("Magenta") + Printer.Low("Yellow"));
                device.BeginAlertsSequence(AlertTriggerMode.EventInitiated, false);
                Assert.Contains("Cyan, magenta and yellow cartridges are low", Printer.Texts(Printer.Popups().Single()));

                // An empty alerts element makes the stub's alert table null, and every popup
                // closes.
                printer.Write("");
                device.BeginAlertsSequence(AlertTriggerMode.EventInitiated, false);
                Assert.Empty(Printer.Popups());
            }
        }

        [Fact]
        public void TheSameAlertIsFoundAgainAndADifferentOneIsNew()
        {
            using (Printer printer = new Printer())
            {
                printer.Write(Printer.Low("Cyan"));
                StateDevice device = printer.Device();
                device.BeginAlertsSequence(AlertTriggerMode.EventInitiated, false);
                LEDMPopupAlert cyan = Printer.Popups().Single();

                // An unchanged printer file keeps the very same popup object.
                device.BeginAlertsSequence(AlertTriggerMode.EventInitiated, false);
                Assert.Equal(new[] { cyan }, Printer.Popups());

                printer.Write(Printer.Low("Yellow"));
                device.BeginAlertsSequence(AlertTriggerMode.EventInitiated, false);
                Assert.Contains("The yellow cartridge is low", Printer.Texts(Printer.Popups().Single()));
                Assert.False(cyan.Visible);
            }
        }

        [Fact]
        public void DismissingAnErrorPopupClosesItAndDropsItFromTheDisplayedAlerts()
        {
            using (Printer printer = new Printer())
            {
                printer.Write(Printer.Door);
                StateDevice device = printer.Device();
                device.BeginAlertsSequence(AlertTriggerMode.EventInitiated, false);

                // The door popup's single button dismisses it, which also empties the device's
                // list of displayed alerts.
                Printer.Click(Printer.Popups().Single());

                Assert.Empty(Printer.Popups());
                Assert.Empty(Printer.Displayed(device));
            }
        }

        [Theory]
        [InlineData("errors off", "The cyan cartridge is low")]
        [InlineData("printing alerts off", "The cyan cartridge is low")]
        [InlineData("warnings off", "Close the front door")]
        [InlineData("alert system off", null)]
        public void TheSettingsGateWhatPopsUp(string setting, string shown)
        {
            using (Printer printer = new Printer())
            {
                printer.Write(Printer.Low("Cyan") + Printer.Door + Printer.Alert("PaperJam", "Info", "Location", "tray 2"));
                StateDevice device = printer.Device();
                device.SuppliesAlertsErrors = setting != "errors off";
                device.PrintingAlerts = setting != "printing alerts off";
                device.SuppliesAlertsWarnings = setting != "warnings off";
                device.AlertSystemOn = setting != "alert system off";

                device.BeginAlertsSequence(AlertTriggerMode.EventInitiated, false);

                // Each visible popup adds the expected text if it shows it, else "other", so the
                // match holds only for exactly that one popup, or for none when shown is null.
                Assert.Equal(shown == null ? "" : shown, string.Concat(Printer.Popups().Select(p => Printer.Texts(p).Contains(shown) ? shown : "other")));
            }
        }
    }
}
