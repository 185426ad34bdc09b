// Stand-in for the LEDM access library and the printer behind it. The printer is a small XML
// file that is read again on every call, so editing it while the program runs is the printer
// changing its state. See printer.xml beside this file for its form.
using System;
using System.Xml;
using Com.HP.HPXML.Mapper;

namespace Com.HP.HPXML
{
    public class XmlObjectManager
    {
        private readonly string _address;

        /// <summary>The password this side sends to the printer; null until one is given.</summary>
        public string Password { get; set; }

        /// <param name="address">The printer's address: for this stand-in, the path of its file.</param>
        public XmlObjectManager(string address)
        {
            _address = address;
        }

        /// <summary>The printer answers and reports itself connected.</summary>
        public bool IsDeviceConnected
        {
            get
            {
                try
                {
                    return Read().GetAttribute("connected") == "true";
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public string ModelName
        {
            get { return Read().GetAttribute("model"); }
        }

        public string IconURL
        {
            get { return Read().GetAttribute("icon"); }
        }

        public UiElementMapper GetUiElementMapper(string name)
        {
            return name == "AlertsPageMapper" ? new LedmAlertsUiElementMapper(this) : null;
        }

        public UiElementMapper GetNewSettableUiElementMapper(string name)
        {
            return name == "OCVPageElementMapper" ? new OCVPageElementMapper(this) : null;
        }

        /// <summary>The printer element of the file, read now.</summary>
        internal XmlElement Read()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(_address);
            return doc.DocumentElement;
        }

        internal void Write(XmlElement printer)
        {
            printer.OwnerDocument.Save(_address);
        }
    }
}
