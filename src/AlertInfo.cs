/*
 * A plain holder of public fields that a popup reads for one alert: the printer's names, the
 * alert's texts and severity, and address and text pairs for links. The CL20 popup shows a link
 * only when both halves of its pair are set. The last three fields carry a snooze, and the snooze
 * timer compares only SpecificTimeToShow with the clock.
 */
using System;
using Com.HP.HPXML.Mapper;

namespace Com.HP.App.Alerts
{
    /// <summary>What a popup shows of one alert, and when a snoozed alert shows again.</summary>
    public class AlertInfo
    {
        public int Id;
        public string FriendlyName;
        public string DevAddress;
        public string DevModel;
        public string ShortDescription;
        public string LongDescription;
        public string DetailConditionBody;
        public bool ConsumableEstimatedPagesSupported;
        public UiElementMapper.UiAlertSeverity LedmSeverity;
        public bool IsSupplyAlert;
        public string AlertURL;
        public string AlertURLText;
        public string HelpURL;
        public string HelpURLText;
        public string HelpLocation;
        public string FraudInfoURL;
        public string FraudInfoURLText;
        public string OrderSuppliesURL;
        public string OrderSuppliesURLText;
        public string SuppliesStatusURL;
        public string SuppliesStatusURLText;
        public string ReturnAndRecyclingURL;
        public string ReturnAndRecyclingURLText;
        public bool ShowSuppliesOffersLink;

        /// <summary>A snoozed alert: tracked, but not shown until SpecificTimeToShow.</summary>
        public bool Repopup;
        /// <summary>
        /// The snooze length as it was stored. It is copied in when a stored snooze is picked up
        /// again, but nothing here uses it to decide when to show.
        /// </summary>
        public TimeSpan TimeSpanTillShow;
        public DateTime SpecificTimeToShow;
    }
}
