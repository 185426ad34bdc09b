// Stand-in for the LEDM access library: the printer's supplies status per colour, as its file
// gives it when this is made.
using System.Xml;

namespace Com.HP.HPXML
{
    public class SuppliesStatusArrayProcessor
    {
        private readonly XmlElement _printer;

        public SuppliesStatusArrayProcessor(XmlObjectManager printer)
        {
            _printer = printer.Read();
        }

        public bool BlackSupported { get { return Supply("Black", "supported") == "true"; } }
        public bool CyanSupported { get { return Supply("Cyan", "supported") == "true"; } }
        public bool MagentaSupported { get { return Supply("Magenta", "supported") == "true"; } }
        public bool YellowSupported { get { return Supply("Yellow", "supported") == "true"; } }

        /// <summary>The cartridge's life as a hex string, or null when the printer gives none.</summary>
        public string BlackCartridgeLife { get { return Supply("Black", "life"); } }
        public string CyanCartridgeLife { get { return Supply("Cyan", "life"); } }
        public string MagentaCartridgeLife { get { return Supply("Magenta", "life"); } }
        public string YellowCartridgeLife { get { return Supply("Yellow", "life"); } }

        public bool BlackAlertAcknowlegementForGenuineHP { get { return Supply("Black", "acknowledge") == "true"; } }
        public bool CyanAlertAcknowlegementForGenuineHP { get { return Supply("Cyan", "acknowledge") == "true"; } }
        public bool MagentaAlertAcknowlegementForGenuineHP { get { return Supply("Magenta", "acknowledge") == "true"; } }
        public bool YellowAlertAcknowlegementForGenuineHP { get { return Supply("Yellow", "acknowledge") == "true"; } }

        private string Supply(string color, string attribute)
        {
            XmlElement supply = (XmlElement)_printer.SelectSingleNode("supply[@color='" + color + "']");
            return supply != null && supply.HasAttribute(attribute) ? supply.GetAttribute(attribute) : null;
        }
    }
}
