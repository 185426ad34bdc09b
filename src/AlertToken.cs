using System;
using System.Collections;
using Com.HP.App.HPToolkit;
using Com.HP.HPXML;
using Com.HP.HPXML.Mapper;

namespace Com.HP.App.Alerts
{
    /// <summary>
    /// One alert the printer reports, with what the engine reads of it: each value comes from
    /// the alert, the printer's supplies status and the strings.
    /// </summary>
    public class AlertToken
    {
        private readonly StringFactory _strings;

        public AlertToken(AlertTableData alert, SuppliesStatusArrayProcessor ssap, StringFactory strings)
        {
            LedmErrorCode = alert;
            SSAP = ssap;
            _strings = strings;
            AlertInfo = new AlertInfo();
            if (IsSupplyAlert)
            {
                MarkerColors = new ArrayList();
                MarkerColors.Add(Detail(UiElementMapper.UiAlertDetailsCategory.MarkerColor));
            }
        }

        public AlertTableData LedmErrorCode { get; private set; }
        public SuppliesStatusArrayProcessor SSAP { get; private set; }
        public AlertInfo AlertInfo { get; private set; }
        public LEDMPopupAlert LedmPopupAlert { get; set; }
        public bool IsShowing { get; set; }
        public bool HaveShown { get; set; }

        /// <summary>The colours of a supply alert, more than one once alerts are collapsed.</summary>
        public ArrayList MarkerColors { get; set; }

        public bool isLedmToken { get { return LedmErrorCode != null; } }
        public UiElementMapper.UiProductStatusAlertID ProductStatusAlertID { get { return LedmErrorCode.productStatusAlertID; } }
        public UiElementMapper.UiAlertSeverity LedmSeverity { get { return LedmErrorCode.alertSeverity; } }

        /// <summary>A supply alert is one that carries a colour.</summary>
        public bool IsSupplyAlert { get { return Detail(UiElementMapper.UiAlertDetailsCategory.MarkerColor) != null; } }
        public bool FraudLinkPresent { get { return IsSupplyAlert; } }
        public bool SuppliesStatusLinkPresent { get { return IsSupplyAlert; } }
        public bool ReturnAndRecyclingLinkPresent { get { return IsSupplyAlert; } }
        public bool SuppliesOffersLinkPresent { get { return IsSupplyAlert; } }

        /// <summary>
        /// The short text, then the long one: res_alertID_ID and res_alertID_ID_long, with the
        /// alert's colour name (a supply alert) or location filled in.
        /// </summary>
        public string[] StatusMessages
        {
            get
            {
                string key = "res_alertID_" + ProductStatusAlertID;
                object detail = IsSupplyAlert
                    ? _strings.GetString("res_color_" + Detail(UiElementMapper.UiAlertDetailsCategory.MarkerColor))
                    : Detail(UiElementMapper.UiAlertDetailsCategory.Location);
                return new string[] { String.Format(_strings.GetString(key), detail), String.Format(_strings.GetString(key + "_long"), detail) };
            }
        }

        public string DetailConditionBody { get { return StatusMessages[1]; } }

        public string HelpLinkCode { get { return String.Format(_strings.GetString("res_alert_help"), ProductStatusAlertID); } }

        /// <summary>The picture the printer names for this alert, or null.</summary>
        public string DynamicPicture { get { return (string)Detail(UiElementMapper.UiAlertDetailsCategory.Picture); } }

        /// <summary>The printer supports the cartridge of the supply alert's colour.</summary>
        public bool ConsumableEstimatedPagesSupported
        {
            get
            {
                object color = Detail(UiElementMapper.UiAlertDetailsCategory.MarkerColor);
                return Equals(color, UiElementMapper.UiConsumableLabelCodes.Black) && SSAP.BlackSupported ||
                    Equals(color, UiElementMapper.UiConsumableLabelCodes.Cyan) && SSAP.CyanSupported ||
                    Equals(color, UiElementMapper.UiConsumableLabelCodes.Magenta) && SSAP.MagentaSupported ||
                    Equals(color, UiElementMapper.UiConsumableLabelCodes.Yellow) && SSAP.YellowSupported;
            }
        }

        /// <summary>A supported cartridge waits for the genuine-cartridge acknowledgement.</summary>
        public bool ContainsOneGenuineCartridge()
        {
            return SSAP.BlackSupported && SSAP.BlackAlertAcknowlegementForGenuineHP ||
                SSAP.CyanSupported && SSAP.CyanAlertAcknowlegementForGenuineHP ||
                SSAP.MagentaSupported && SSAP.MagentaAlertAcknowlegementForGenuineHP ||
                SSAP.YellowSupported && SSAP.YellowAlertAcknowlegementForGenuineHP;
        }

        /// <summary>The same alert ID for the same set of colours.</summary>
        public bool IsTheSameAlert(AlertToken other)
        {
            if (other.ProductStatusAlertID != ProductStatusAlertID || (other.MarkerColors == null) != (MarkerColors == null))
            {
                return false;
            }
            if (MarkerColors == null)
            {
                return true;
            }
            foreach (object color in other.MarkerColors)
            {
                if (!MarkerColors.Contains(color))
                {
                    return false;
                }
            }
            return other.MarkerColors.Count == MarkerColors.Count;
        }

        /// <summary>The data of the alert's first detail in that category, or null.</summary>
        private object Detail(UiElementMapper.UiAlertDetailsCategory category)
        {
            foreach (AlertTableData.UiAlertsDetails detail in LedmErrorCode.alertDetails)
            {
                if (detail._alertDetailsCategory == category)
                {
                    return detail._alertDetailsData;
                }
            }
            return null;
        }
    }
}
