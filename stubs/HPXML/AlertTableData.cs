// Stand-in for the LEDM access library: one alert of the printer file's alert table.
using System;
using System.Text;

namespace Com.HP.HPXML.Mapper
{
    [Serializable]
    public class AlertTableData
    {
        [Serializable]
        public class UiAlertsDetails
        {
            public UiElementMapper.UiAlertDetailsCategory _alertDetailsCategory;
            public object _alertDetailsData;
        }

        public UiElementMapper.UiProductStatusAlertID productStatusAlertID;
        public UiElementMapper.UiAlertSeverity alertSeverity;
        public UiAlertsDetails[] alertDetails;
        public int Priority;

        public AlertTableData(UiElementMapper.UiProductStatusAlertID id, UiElementMapper.UiAlertSeverity severity, UiAlertsDetails detail, int priority)
            : this(id, severity, priority, detail)
        {
        }

        public AlertTableData(UiElementMapper.UiProductStatusAlertID id, UiElementMapper.UiAlertSeverity severity, int priority, params UiAlertsDetails[] details)
        {
            productStatusAlertID = id;
            alertSeverity = severity;
            Priority = priority;
            alertDetails = details;
        }

        /// <summary>Names the alert by its ID and details, e.g. "CartridgeLow(MarkerColor=Cyan)".</summary>
        public override string ToString()
        {
            StringBuilder text = new StringBuilder(productStatusAlertID.ToString()).Append('(');
            foreach (UiAlertsDetails detail in alertDetails)
            {
                text.Append(detail._alertDetailsCategory).Append('=').Append(detail._alertDetailsData).Append(';');
            }
            return text.Append(')').ToString();
        }
    }
}
