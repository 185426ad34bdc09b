/*
 * Checks that one status event opens a popup for each alert, naming the printer model, and that a
 * disconnected printer opens none.
 */
using Xunit;

namespace Com.HP.App.Alerts.Tests
{
    public class StartTests
    {
        [Fact]
        public void AStatusEventOnTheManagersDeviceOpensAPopupPerAlert()
        {
            using (Printer printer = new Printer())
            {
                printer.Write(Printer.Low("Cyan") + Printer.Door);
                StateDevice device = printer.Device();

                device.BeginAlertsSequence(AlertTriggerMode.EventInitiated, false);

                // Low cyan and an open door give two alerts, so two popups open.
                Assert.Equal(2, Printer.Popups().Length);
                Assert.Contains("Test Model", Printer.Texts(Printer.Popups()[0]));
            }
        }

        [Fact]
        public void ADisconnectedPrinterShowsNothing()
        {
            using (Printer printer = new Printer())
            {
                // The door alert is still written, so only the disconnected state can keep the
                // popup from opening.
                printer.Write(Printer.Door, connected: false);
                StateDevice device = printer.Device();

                device.BeginAlertsSequence(AlertTriggerMode.EventInitiated, false);

                Assert.Empty(Printer.Popups());
            }
        }
    }
}
