// Stand-in for the LEDM access library: the printer's alerts page, read from its file.
using System;
using System.Collections;
using System.Xml;

namespace Com.HP.HPXML.Mapper
{
    public class LedmAlertsUiElementMapper : UiElementMapper
    {
        internal LedmAlertsUiElementMapper(XmlObjectManager printer) : base(printer)
        {
        }

        /// <summary>
        /// The alerts the printer reports, or null when it reports none. A printer with no colour
        /// waiting for acknowledgement reports no OCV alert.
        /// </summary>
        public AlertTableData[] AlertTable
        {
            get
            {
                XmlElement printer = _printer.Read();
                bool ocvWaiting = printer.SelectSingleNode("supply[@acknowledge='true']") != null;
                ArrayList table = new ArrayList();
                foreach (XmlElement alert in printer.SelectNodes("alerts/alert"))
                {
                    UiProductStatusAlertID id = Parse<UiProductStatusAlertID>(alert.GetAttribute("id"));
                    if (id == UiProductStatusAlertID.OCV && !ocvWaiting)
                    {
                        continue;
                    }
                    ArrayList details = new ArrayList();
                    foreach (XmlElement element in alert.SelectNodes("detail"))
                    {
                        AlertTableData.UiAlertsDetails detail = new AlertTableData.UiAlertsDetails();
                        detail._alertDetailsCategory = Parse<UiAlertDetailsCategory>(element.GetAttribute("category"));
                        detail._alertDetailsData = detail._alertDetailsCategory == UiAlertDetailsCategory.MarkerColor
                            ? (object)Parse<UiConsumableLabelCodes>(element.InnerText)
                            : element.InnerText;
                        details.Add(detail);
                    }
                    table.Add(new AlertTableData(id, Parse<UiAlertSeverity>(alert.GetAttribute("severity")),
                        Int32.Parse(alert.GetAttribute("priority")),
                        (AlertTableData.UiAlertsDetails[])details.ToArray(typeof(AlertTableData.UiAlertsDetails))));
                }
                return table.Count > 0 ? (AlertTableData[])table.ToArray(typeof(AlertTableData)) : null;
            }
        }

        /// <summary>The printer's status categories, in the order it reports them.</summary>
        public UiStatusCategory[] StatusMessages
        {
            get
            {
                ArrayList categories = new ArrayList();
                foreach (XmlElement status in _printer.Read().SelectNodes("status"))
                {
                    categories.Add(Parse<UiStatusCategory>(status.InnerText));
                }
                return (UiStatusCategory[])categories.ToArray(typeof(UiStatusCategory));
            }
        }

        private static T Parse<T>(string name)
        {
            return (T)Enum.Parse(typeof(T), name.Trim());
        }
    }
}
