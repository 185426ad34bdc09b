/*
 * Checks snoozing of cartridge-low warnings: a snooze chosen in the popup is stored once for each
 * colour and hidden until its time. A popup closed without a snooze stores nothing. After a
 * restart, the stored entry decides whether the alert is shown. Each test drives a StateDevice
 * through BeginAlertsSequence and inspects the open popups and a fresh StateManager reading the
 * same data folder.
 */
using System;
using System.IO;
using System.Linq;
using Com.HP.HPXML.Mapper;
using Xunit;

namespace Com.HP.App.Alerts.Tests
{
    public class SnoozeTests
    {
        /// <summary>
        /// Builds the same kind of cartridge-low warning a popup would snooze, with the colour as
        /// its marker detail, so it can be stored directly without a popup.
        /// </summary>
        private static AlertTableData LowAlert(UiElementMapper.UiConsumableLabelCodes color)
        {
            AlertTableData.UiAlertsDetails detail = new AlertTableData.UiAlertsDetails();
            detail._alertDetailsCategory = UiElementMapper.UiAlertDetailsCategory.MarkerColor;
            detail._alertDetailsData = color;
            return new AlertTableData(UiElementMapper.UiProductStatusAlertID.CartridgeLow, UiElementMapper.UiAlertSeverity.Warning, detail, 1);
        }

        [Fact]
        public void ASnoozedWarningIsStoredPerColourAndStaysHiddenUntilItsTime()
        {
            using (Printer printer = new Printer())
            {
                // Both low colours end up in one combined popup, which is why Single succeeds.
                printer.Write(Printer.Low("Cyan") + Printer.Low("Magenta"));
                StateDevice device = printer.Device();
                device.BeginAlertsSequence(AlertTriggerMode.EventInitiated, false);
                LEDMPopupAlertCL20 popup = (LEDMPopupAlertCL20)Printer.Popups().Single();

                // The combo box inside the popup's FlowLayoutPanel picks the snooze length. Index
                // 2 gives the four-hour snooze checked below.
                popup.Controls.Cast<System.Windows.Forms.Control>().Single(c => c is System.Windows.Forms.FlowLayoutPanel)
                    .Controls.OfType<System.Windows.Forms.ComboBox>().Single().SelectedIndex = 2;
                Printer.Click(popup);
                // A second sequence right after the snooze must not open the popup again.
                device.BeginAlertsSequence(AlertTriggerMode.EventInitiated, false);

                Assert.Empty(Printer.Popups());
                StateManager reloaded = new StateManager(printer.DataFolder);
                // The one combined popup yields two stored entries, Cyan then Magenta.
                Assert.Equal(new[] { "CartridgeLow(MarkerColor=Cyan;)", "CartridgeLow(MarkerColor=Magenta;)" },
                    reloaded.SnoozedAlerts.Cast<StateManager.SnoozedAlert>().Select(s => s.Alert.ToString()));
                // Now is read after the snooze, so TimeToShow = snooze time + 4h is at most Now +
                // 4h. The 3.9-hour floor allows up to six minutes between the click and this
                // check.
                Assert.All(reloaded.SnoozedAlerts.Cast<StateManager.SnoozedAlert>(), s => Assert.InRange(s.TimeToShow, DateTime.Now.AddHours(3.9), DateTime.Now.AddHours(4)));

                // The hidden alert is still tracked as a single token. Moving its show time one
                // second into the past and invoking the timer handler simulates the snooze running
                // out without waiting.
                AlertToken token = Printer.Displayed(device).Cast<AlertToken>().Single();
                token.AlertInfo.SpecificTimeToShow = DateTime.Now.AddSeconds(-1);
                Printer.Call(device, "OnSnoozeTimerTick", null, EventArgs.Empty);
                Assert.Contains("Cyan and magenta cartridges are low", Printer.Texts(Printer.Popups().Single()));
                // Once the alert is shown again, both snoozes are cleared from storage too.
                Assert.Empty(new StateManager(printer.DataFolder).SnoozedAlerts);
            }
        }

        [Fact]
        public void APopupClosedWithoutSnoozeStoresNothing()
        {
            using (Printer printer = new Printer())
            {
                printer.Write(Printer.Low("Cyan"));
                StateDevice device = printer.Device();
                device.BeginAlertsSequence(AlertTriggerMode.EventInitiated, false);

                Printer.Click(Printer.Popups().Single());

                // No snooze file is created unless a snooze was chosen.
                Assert.False(File.Exists(Path.Combine(printer.DataFolder, "SnoozedAlerts.soap")));
            }
        }

        [Theory]
        [InlineData("still snoozed", false)]
        [InlineData("expired", true)]
        [InlineData("other port", true)]
        public void AfterARestartTheStoredSnoozeDecides(string snooze, bool shown)
        {
            using (Printer printer = new Printer())
            {
                printer.Write(Printer.Low("Cyan"));
                StateManager before = new StateManager(printer.DataFolder);
                before.AddSnoozedLEDMAlert(snooze == "other port" ? "another printer" : printer.File,
                    DateTime.Now.AddHours(snooze == "expired" ? -1 : 1), new TimeSpan(1, 0, 0), LowAlert(UiElementMapper.UiConsumableLabelCodes.Cyan));
                // The entry is written out before a new manager reads it, as a restart would.
                before.StoreSnoozedAlerts();

                StateManager after = new StateManager(printer.DataFolder);
                StateDevice device = printer.Device(after);
                device.BeginAlertsSequence(AlertTriggerMode.EventInitiated, false);

                Assert.Equal(shown ? 1 : 0, Printer.Popups().Length);
                // In every case the device tracks the alert, even when its popup is held back.
                Assert.Single(Printer.Displayed(device));
                Assert.Equal(snooze == "expired" ? 0 : 1, new StateManager(printer.DataFolder).SnoozedAlerts.Count);
            }
        }
    }
}
