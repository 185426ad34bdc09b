// Stand-in for the LEDM access library: the printer's genuine-cartridge acknowledgement page,
// answered from the printer file as a printer answers.
using System.Xml;

namespace Com.HP.HPXML.Mapper
{
    public class OCVPageElementMapper : UiElementMapper
    {
        internal OCVPageElementMapper(XmlObjectManager printer) : base(printer)
        {
        }

        public string BlackCartridgeInsertAcknowledge(bool test) { return Acknowledge(UiConsumableLabelCodes.Black, test); }
        public string CyanCartridgeInsertAcknowledge(bool test) { return Acknowledge(UiConsumableLabelCodes.Cyan, test); }
        public string MagentaCartridgeInsertAcknowledge(bool test) { return Acknowledge(UiConsumableLabelCodes.Magenta, test); }
        public string YellowCartridgeInsertAcknowledge(bool test) { return Acknowledge(UiConsumableLabelCodes.Yellow, test); }

        /// <summary>
        /// "401" while the password sent is not the printer's; else, with the test flag, "400":
        /// the deliberately invalid ticket is refused; else "200", and that colour stops waiting.
        /// </summary>
        private string Acknowledge(UiConsumableLabelCodes color, bool test)
        {
            XmlElement printer = _printer.Read();
            if ((_printer.Password ?? "") != printer.GetAttribute("password"))
            {
                return "401";
            }
            if (test)
            {
                return "400";
            }
            XmlElement supply = (XmlElement)printer.SelectSingleNode("supply[@color='" + color + "']");
            supply.SetAttribute("acknowledge", "false");
            _printer.Write(printer);
            return "200";
        }
    }
}
