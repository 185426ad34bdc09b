// Stand-in for the LEDM access library: the printer is a small XML file (see XmlObjectManager).
namespace Com.HP.HPXML.Mapper
{
    /// <summary>
    /// Base of the pages read from the printer, and the names the printer uses in them.
    /// </summary>
    public abstract class UiElementMapper
    {
        public enum UiProductStatusAlertID { CartridgeLow, CartridgeVeryLow, CartridgeMissing, DoorOpen, PaperJam, OutOfPaper, OCV, OCV_MISSING, OCV_WALLED }
        public enum UiAlertSeverity { Info, Alert, Warning, MildFail, Error }
        public enum UiAlertDetailsCategory { MarkerColor, Location, Picture }
        public enum UiConsumableLabelCodes { Black, Cyan, Magenta, Yellow }
        public enum UiStatusCategory { Printing, Processing, Cleaning, StandingBy }

        protected readonly XmlObjectManager _printer;

        protected UiElementMapper(XmlObjectManager printer)
        {
            _printer = printer;
        }
    }
}
