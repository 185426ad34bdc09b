/*
 * Drives the OCV alert of a StateDevice against the file-backed printer from Printer. Each test
 * writes a printer file with an OCV alert for black and black waiting for acknowledgement, runs
 * the device's alert sequence and looks at the visible popups. Private timer callbacks are invoked
 * by reflection rather than waiting for timers, so the tests depend on those member names.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Com.HP.App.HPTools;
using Xunit;

namespace Com.HP.App.Alerts.Tests
{
    public class OcvTests
    {
        [Fact]
        public void AWaitingCartridgeIsAcknowledgedThroughThePopup()
        {
            using (Printer printer = new Printer())
            {
                // Black must be waiting: the printer stub drops the OCV alert when no supply has
                // acknowledge='true'.
                printer.Write(Printer.Ocv, supplies: Printer.BlackWaiting);
                StateDevice device = printer.Device();
                device.BeginAlertsSequence(AlertTriggerMode.EventInitiated, false);
                LEDMPopupAlertOCV popup = (LEDMPopupAlertOCV)Printer.Popups().Single();

                // The first click moves the popup to the acknowledge state; the second closes it.
                Printer.Click(popup);
                Assert.Equal(AlertState.ocvAcknowledge, popup.AlertCallbackState);
                Assert.Contains("Genuine cartridges installed: black.", Printer.Texts(popup));

                Printer.Click(popup);
                Assert.False(popup.Visible);
                // The printer file written after a "200" answer has black no longer waiting;
                // quotes are swapped because XmlDocument.Save writes attributes with double
                // quotes.
                Assert.Contains("color='Black' supported='true' life='4B' acknowledge='false'", System.IO.File.ReadAllText(printer.File).Replace('"', '\''));
                // With nothing waiting, the stub no longer reports the OCV alert, so no popup
                // appears.
                device.BeginAlertsSequence(AlertTriggerMode.EventInitiated, false);
                Assert.Empty(Printer.Popups());
            }
        }

        [Theory]
        [InlineData("", "400", 1)]
        [InlineData("secret", "401", 0)]
        public void TheProbeDecidesOnAPlainStart(string password, string probe, int popups)
        {
            using (Printer printer = new Printer())
            {
                printer.Write(Printer.Ocv, supplies: Printer.BlackWaiting, password: password);
                StateDevice device = printer.Device();

                string output = Printer.DebugOutputOf(() => device.BeginAlertsSequence(AlertTriggerMode.EventInitiated, false));

                Assert.Contains("Black Cartridge Acknowledge Test - result =" + probe, output);
                Assert.Equal(popups, Printer.Popups().Length);
            }
        }

        [Fact]
        public void AfterTheInstallerThePopupWaitsForTheManifestsDelayThenShowsOnA401()
        {
            using (Printer printer = new Printer())
            {
                printer.Write(Printer.Ocv, supplies: Printer.BlackWaiting, password: "secret");
                StateDevice device = printer.Device();

                // With the second argument true no popup appears at once; the device's wait timer
                // has the OcvAlertsDelay preference as its interval, and a plain sequence
                // meanwhile still shows none.
                device.BeginAlertsSequence(AlertTriggerMode.EventInitiated, true);
                Assert.Empty(Printer.Popups());
                Timer wait = (Timer)Printer.Field(device, "_ocvAlertTimer");
                Assert.Equal(Preferences.GetValue("OcvAlertsDelay"), wait.Interval);
                device.BeginAlertsSequence(AlertTriggerMode.EventInitiated, false);
                Assert.Empty(Printer.Popups());

                // The timer callback runs with the timer as sender; the popup then shows although
                // "secret" makes the printer answer 401.
                Printer.Call(device, "BeginAlertSequenceAfterWait", wait, EventArgs.Empty);
                Assert.IsType<LEDMPopupAlertOCV>(Printer.Popups().Single());
            }
        }

        [Fact]
        public void AfterAPrintJobThePopupWaitsUntilThePrinterStandsBy()
        {
            using (Printer printer = new Printer())
            {
                printer.Write(Printer.Ocv, "Printing", Printer.BlackWaiting);
                StateDevice device = printer.Device();

                device.BeginAlertsSequence(AlertTriggerMode.PrintJobInitiated, false);
                // With status only Printing, the two print-wait callbacks show nothing.
                Printer.Call(device, "CheckForNotPrinting", null, EventArgs.Empty);
                Printer.Call(device, "BeginAlertSequenceAfterDonePrinting", null, EventArgs.Empty);
                Assert.Empty(Printer.Popups());

                // The status text closes and reopens the element, so the file holds two statuses,
                // Printing then StandingBy, and the callbacks now show the popup.
                printer.Write(Printer.Ocv, "Printing</status><status>StandingBy", Printer.BlackWaiting);
                Printer.Call(device, "CheckForNotPrinting", null, EventArgs.Empty);
                Printer.Call(device, "BeginAlertSequenceAfterDonePrinting", null, EventArgs.Empty);
                Assert.IsType<LEDMPopupAlertOCV>(Printer.Popups().Single());
            }
        }

        [Fact]
        public void WhenTheDoorClosesWhileACartridgeWaitsTheDoorPopupClosesAndTheOcvPopupWaitsForSuppliesData()
        {
            using (Printer printer = new Printer())
            {
                printer.Write(Printer.Door, supplies: Printer.BlackWaiting);
                StateDevice device = printer.Device();
                device.BeginAlertsSequence(AlertTriggerMode.EventInitiated, false);
                LEDMPopupAlert door = Printer.Popups().Single();

                printer.Write(Printer.Ocv, supplies: Printer.BlackWaiting);
                // The door alert is replaced by the OCV alert: the door popup hides, and the OCV
                // popup appears only after the supplies-data callback.
                device.BeginAlertsSequence(AlertTriggerMode.EventInitiated, false);
                Assert.False(door.Visible);
                Assert.Empty(Printer.Popups());

                Printer.Call(device, "BeginAlertSequenceAfterValidSuppliesData", null, EventArgs.Empty);
                Assert.IsType<LEDMPopupAlertOCV>(Printer.Popups().Single());
            }
        }
    }
}
