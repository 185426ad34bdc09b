/*
 * Drives desktop alert popups for one networked device whose status comes from an XML alerts
 * mapper. BeginAlertsSequence reads the device's alert table, filters it through the user's alert
 * settings, and then shows, keeps or retracts popups, holding the shown tokens in
 * _listOfDisplayedAlerts. Alerts whose product status ID is OCV follow their own path:
 * _ocvAlertTimer can defer them until an installer delay ends or printing stops, and their popup
 * drives an exchange with the device through SendInvalidLEDMTicket, a password prompt and
 * AcknowledgeCartridgeInsertion. Windows Forms timers call BeginAlertsSequence again: one waits
 * for valid supplies data, one waits out the OCV delay, and AlertTimer polls status until printing
 * ends and clears _isPrintingNow. Popup callbacks handle snoozing, which records the alert with
 * the parent manager, and drop dismissed alerts from the displayed list; a version and the alert
 * setting flags are persisted through serialization.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.Serialization;
using System.Text;
using Com.HP.HPXML;
using Com.HP.HPXML.Mapper;
using Microsoft.Win32;
using Com.HP.App.HPAppTools;
using Com.HP.App.HPToolkit;
using Com.HP.App.HPToolkit.HPDevice;
using Com.HP.App.HPTools;
using Com.HP.App.HPTools.HPDebug;
using Form = System.Windows.Forms.Form;
using DialogResult = System.Windows.Forms.DialogResult;


namespace Com.HP.App.Alerts
{
    /// <summary>
    /// GetObjectData here writes only the version and seven setting flags, so this class's own
    /// fields _isPrintingNow and _firstRunOcv begin false after deserialization.
    /// </summary>
    [Serializable]
    public class LEDMXMLStateDevice : StateDevice, IObjectPersistence
    {
        /// <summary>
        /// Set true when a print job starts a pass, and cleared only by CheckForNotPrinting once
        /// the device reports Cleaning or StandingBy. While it is true, event passes process
        /// alerts, OCV alerts are deferred and status polling is started.
        /// </summary>
        protected bool _isPrintingNow = false;
        /// <summary>
        /// When true, popups are shown modally with ShowDialog and no callback is registered, so
        /// snooze and OCV handling never run for them; only the serialization constructor sets it.
        /// </summary>
        private bool _uiTestHarness = false;
        /// <summary>
        /// Set true whenever an OCV alert is deferred from an installer or printing pass. While it
        /// is true, a "401" reply still creates the OCV popup and lets its callback ask for a
        /// password; several callback outcomes clear it, including the ocvInit state.
        /// </summary>
        private bool _firstRunOcv;

        /// <summary>
        /// The version written with the persisted settings; the serialization constructor accepts
        /// only data whose first two parts are 1.0.
        /// </summary>
        protected Version _version = new Version("1.0.0.0");
        public override Version Version
        {
            get { return _version; }
            set { _version = value; }
        }

        //CTOR
        public LEDMXMLStateDevice(String Address, String Name, String Port, StateManager Parent)
            : base(Address, Name, Port, Parent)
        {
        }

        //CTOR required for serialization
        protected LEDMXMLStateDevice(SerializationInfo info, StreamingContext context) : base(info, context) 
        {
            // Version.GetType() here reads the property, whose field initializer has already run,
            // so the requested type is System.Version.
            Version version = (Version)info.GetValue("Version", (Version.GetType()));

            // Only this constructor reads the registry flag, so instances built with the public
            // constructor always keep _uiTestHarness false.
            _uiTestHarness = GetUITestHarness();
            switch (version.ToString(2))
            {
                case "1.0":
                    _isPopup = (bool)info.GetValue("IsPopup", _isPopup.GetType());
                    _isSystray = (bool)info.GetValue("IsSystray", _isSystray.GetType());
                    _isSuppliesAlertsWarnings = (bool)info.GetValue("IsSuppliesAlertsWarnings", _isSuppliesAlertsWarnings.GetType());
                    _isSuppliesAlertsErrors = (bool)info.GetValue("IsSuppliesAlertsErrors", _isSuppliesAlertsErrors.GetType());
                    _isPrintingAlerts = (bool)info.GetValue("IsPrintingAlerts", _isPrintingAlerts.GetType());
                    _alertSystemOn = (bool)info.GetValue("IsAlertSystemOn", _alertSystemOn.GetType());
                    _isShowAlertsAnytime = (bool)info.GetValue("IsShowAlertsAnytime", _isShowAlertsAnytime.GetType());
                    // The snooze interval and snoozed-alert count are not persisted; every load
                    // resets them to 60000 and 0.
                    _snoozeTimerInterval = 60000;
                    _numberOfSnoozedAlerts = 0;
                    break;

                default:
                    string message = String.Format("StateDevice: Version {0} is not supported.", version.ToString(2));
                    throw new SerializationException(message);
            }
        }

        //required for serialization
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These key names must match those read by the serialization constructor; reading a
            // key that older data lacks makes info.GetValue throw SerializationException there.
            info.AddValue("Version", Version);
            info.AddValue("IsPopup", _isPopup);
            info.AddValue("IsSystray", _isSystray);
            info.AddValue("IsSuppliesAlertsWarnings", _isSuppliesAlertsWarnings);
            info.AddValue("IsSuppliesAlertsErrors", _isSuppliesAlertsErrors);
            info.AddValue("IsPrintingAlerts", _isPrintingAlerts);
            info.AddValue("IsAlertSystemOn", _alertSystemOn);
            info.AddValue("IsShowAlertsAnytime", _isShowAlertsAnytime);
        }

        /// <summary>
        /// Returns true only when the LocalMachine key exists and its UITestHarness value prints as
        /// exactly "1". A DWORD 1 or the string "1" qualifies, while "01", "true" or a missing
        /// value gives false.
        /// </summary>
        private bool GetUITestHarness()
        {
            //Open the proper key
            string value = null;
            DebugOutput.WriteLine("GetUITestHarnessMode():LocalMachine key=SOFTWARE\\MellaDor\\StatusAlerts\\LocalizationTest", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\MellaDor\StatusAlerts\LocalizationTest");
            if (key != null)
            {
                DebugOutput.WriteLine("GetUITestHarnessMode(): reg is not null", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
                Object obj = key.GetValue("UITestHarness");
                // The key is closed right after the value is read, before any string check runs.
                key.Close();
                if (obj != null)
                {
                    value = obj.ToString();
                    DebugOutput.WriteLine("GetUITestHarnessMode(): obj is not null - UITestHarness =" + value, AppConstants.UI_ELEMENT_DEBUG_LEVEL);
                }
                if (value != null)
                {
                    if (value == "1")
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Main entry for one alert pass, and nothing runs if the device is disconnected or has no
        /// alert mapper. A displayed door-open alert that has gone is retracted first; if an OCV
        /// alert is then present, the pass stops and waits for valid supplies data. Otherwise the
        /// alerts are filtered and displayed, or all are retracted when the table is null, and
        /// status polling starts while printing. The timer handlers below call this again with
        /// EventInitiated and calledByInstaller false.
        /// </summary>
        public override void BeginAlertsSequence(AlertTriggerMode triggerMode, bool calledByInstaller)
        {
            DebugOutput.WriteLine("LEDMXMLStateDevice({0}) BeginAlertsSequence >>", AppConstants.UI_ELEMENT_DEBUG_LEVEL, DevPort);
            DebugOutput.WriteLine("TriggerMode = {0}", AppConstants.UI_ELEMENT_DEBUG_LEVEL, triggerMode.ToString());
            DebugOutput.WriteLine("     IsAlertSystemOn = " + AlertSystemOn, AppConstants.UI_ELEMENT_DEBUG_LEVEL);
            DebugOutput.WriteLine("     IsShowAlertsAnytime = " + ShowAlertsAnytime, AppConstants.UI_ELEMENT_DEBUG_LEVEL);
            DebugOutput.WriteLine("     IsPrintingAlerts = " + PrintingAlerts, AppConstants.UI_ELEMENT_DEBUG_LEVEL);
            DebugOutput.WriteLine("     _isPrintingNow = " + _isPrintingNow, AppConstants.UI_ELEMENT_DEBUG_LEVEL);


            // Remeber the printing state
            if (triggerMode==AlertTriggerMode.PrintJobInitiated)
            {
                // Nothing in this method clears the flag; CheckForNotPrinting does so once the
                // device is idle, so later EventInitiated passes still see the printing state.
                _isPrintingNow=true;
            }
            // When the device is not connected nothing else runs, not even the polling start at
            // the end.
            XmlObjectManager objXmlObjectMgr = (XmlObjectManager)ClientDevice["XmlObjectManager"];
            if(objXmlObjectMgr.IsDeviceConnected)
            {
                // A null mapper also skips everything, including status polling.
                LedmAlertsUiElementMapper alertMapper = (LedmAlertsUiElementMapper)objXmlObjectMgr.GetUiElementMapper("AlertsPageMapper");
                if (alertMapper != null)
                {
                    // Retract door open alert if need to and wait until we get valid supplies data to evalate
                    if (ContainsHPGenuineAndRetractingDoorOpenAlert(alertMapper))
                    {
                        // The door-open alert was already retracted by the check above. The rest
                        // of this pass is skipped, and the supplies-data wait timer reruns the
                        // sequence only once some cartridge life value is non-zero, or gives up
                        // after its tick limit.
                        DebugOutput.WriteLine("Need to Wait for valid supplies data ", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
                        StartWaitForValidSuppliesData(AlertTimerInterval);
                        DebugOutput.WriteLine("BeginAlertsSequence  - getout ", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
                        return;
                    }

                    // A null table means the device reports no alerts and leads to the retract-all
                    // branch; a non-null table, even an empty one, goes on to filtering.
                    AlertTableData[] alertTable = alertMapper.AlertTable;
                    if (alertTable != null)
                    {
                        DebugOutput.WriteLine("LEDMXMLStateDevice({0}) BeginAlertsSequence :: Device is in an alert state. Process further.",
                            AppConstants.UI_ELEMENT_DEBUG_LEVEL, DevPort);
                        //if there's an alert, process it
                        if (AlertSystemOn)
                        {
                            // The tokens come from the mapper, not from alertTable. Full
                            // processing runs in three cases: PrintingAlerts is on while printing,
                            // ShowAlertsAnytime is on and an event fired, or an event fired while
                            // printing. A PrintJobInitiated pass with PrintingAlerts off matches
                            // none of them, so only the OCV-only branch can act on it.
                            AlertProcessingTools NewAlertList = new AlertProcessingTools(alertMapper, ClientDevice);

                            //we got a device manager alert, so go ahead and process it like normal (Retraction included)
                            if (PrintingAlerts && _isPrintingNow || //If we're only looking for printer alerts while printing, and we're printing, process
                                (ShowAlertsAnytime && (triggerMode == AlertTriggerMode.EventInitiated)) || //if we're always supposed to show alerts, and the timer fired
                                ((triggerMode == AlertTriggerMode.EventInitiated) && _isPrintingNow))
                            {//If it's the timer, but we're printing, at least retract alerts as necessary.
                                // From here the token list is edited in place before display:
                                // printer-error tokens are adjusted when PrintingAlerts is off,
                                // then OCV tokens may be stripped and deferred.
                                DebugOutput.WriteLine("LEDMXMLStateDevice({0}) BeginAlertsSequence :: Processing the Alert.", AppConstants.UI_ELEMENT_DEBUG_LEVEL, DevPort);

                                //post process alert data
                                if (!PrintingAlerts)
                                {
                                    ModifyAlertTokenList(NewAlertList, "PrinterError");
                                }

                                // Determine do we need to check for the OCV case
                                if (ContainsHPGenuineAlerts(NewAlertList))
                                {
                                    // An OCV wait is already pending, so OCV tokens are removed
                                    // from this pass and left for the timer's rerun, while the
                                    // other alerts still go on to display.
                                    if (_ocvAlertTimerActive)
                                    {
                                        DebugOutput.WriteLine("Normal flow : ocv timer is  active", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
                                        RemoveAlerts(NewAlertList, true);
                                    }
                                    else
                                    {
                                        // Only installer or printing passes defer OCV; in any
                                        // other pass the OCV tokens stay in the list and the
                                        // display step handles them now.
                                        if (calledByInstaller || _isPrintingNow)
                                        {
                                            // Set before the popup check, so a later "401" reply
                                            // still allows the OCV popup and password prompt even
                                            // when deferral is skipped.
                                            _firstRunOcv = true;
                                            DebugOutput.WriteLine("Normal flow : called by installer is {0} - _isPrinting is {1}", AppConstants.UI_ELEMENT_DEBUG_LEVEL, calledByInstaller, _isPrintingNow);

                                            // Do not need to handle OCV alert again if there already is ocv alert pop up
                                            bool isOcvPopUp = false;
                                            // Deferral is skipped while an OCV popup is on screen,
                                            // so the OCV token is not stripped and re-armed while
                                            // the user is answering it; the token stays in the
                                            // list and matches the one already shown.
                                            if (_listOfDisplayedAlerts != null)
                                            {
                                                if (_listOfDisplayedAlerts.Count > 0)
                                                {
                                                    foreach(AlertToken token in _listOfDisplayedAlerts)
                                                    {
                                                        if (token.ProductStatusAlertID == UiElementMapper.UiProductStatusAlertID.OCV)
                                                        {
                                                            if (token.IsShowing)
                                                            {
                                                                isOcvPopUp = true;
                                                                DebugOutput.WriteLine("OCV already pop up", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            if (!isOcvPopUp)
                                            {
                                                // Strips the OCV tokens and arms the OCV timer with
                                                // either the installer delay or the print wait.
                                                ProcessOcvLater(NewAlertList, calledByInstaller);
                                            }
                                        }
                                    }
                                }

                                // Now process the supplies & other alerts
                                if (NewAlertList.ActualAlerts.Count > 0)
                                {
                                    // Runs only if something survived the removals; with an empty
                                    // list no display pass runs, so alerts already on screen are
                                    // neither kept nor retracted here.
                                    DebugOutput.WriteLine("Normal flow : process alerts", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
                                    SimplifiedProcessCurrentAlertsTreeInfo(NewAlertList);
                                }
                                NewAlertList = null;
                            }
                            else if (ContainsHPGenuineAlerts(NewAlertList) && !ContainsDoorOpenAlert(NewAlertList ))
                            {
                                // OCV flow only
                                DebugOutput.WriteLine("OCV flow only", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
                                // Reached when the full-processing conditions fail but an OCV
                                // alert is present and no door is open. A pending OCV wait ends
                                // the pass here, before the status-polling start at the end of the
                                // method.
                                if (_ocvAlertTimerActive)
                                {
                                    // Ocv timerr active in the OCV flow only
                                    DebugOutput.WriteLine("OCV flow only : ocv timer is  active - getout", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
                                    NewAlertList=null;
                                    return;
                                }

                                if (calledByInstaller || _isPrintingNow)
                                {
                                    // Same deferral as the full path, but without checking for an
                                    // OCV popup already on screen.
                                    _firstRunOcv = true;
                                    DebugOutput.WriteLine("OCV flow only : device is printing", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
                                    ProcessOcvLater(NewAlertList, calledByInstaller);
                                }
                                else
                                {
                                    DebugOutput.WriteLine("OCV flow only : process only ocv alerts", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
                                    // Removes every non-OCV token, so the display pass keeps only
                                    // OCV alerts and retracts any other alert now on screen,
                                    // because those are missing from its new list.
                                    RemoveAlerts(NewAlertList, false);
                                    SimplifiedProcessCurrentAlertsTreeInfo(NewAlertList);
                                }
                            }
                        }
                    }
                    else
                    {
                        // There is not alert - remove any potential HP Genuine and secure OCV alert that was active
                        DebugOutput.WriteLine("LEDMXMLStateDevice({0}) BeginAlertsSequence - No Alerts present.", AppConstants.UI_ELEMENT_DEBUG_LEVEL, DevPort);
                        // The displayed list is cleared after RetractAllAlerts, so the next pass
                        // treats every reported alert as new.
                        RetractAllAlerts();
                        if (_listOfDisplayedAlerts!=null)
                        {
                            _listOfDisplayedAlerts.Clear();
                        }
                    }

                    // Polling starts on every connected pass that reaches here while printing,
                    // whichever branch ran; StartPollingDeviceForReady ignores the call when
                    // AlertTimerActive is already set.
                    if (_isPrintingNow)
                    {
                        StartPollingDeviceForReady();
                    }
                }
            }
            DebugOutput.WriteLine("LEDMXMLStateDevice({0}) BeginAlertsSequence <<", AppConstants.UI_ELEMENT_DEBUG_LEVEL, DevPort);
        }

        /// <summary>
        /// Display pass for a filtered token list. Supply alerts of one kind are merged first, then
        /// each token is matched against the displayed list. A match keeps the existing token with
        /// its popup and state, and an unmatched token gets a new popup if settings allow.
        /// Displayed tokens not carried over are retracted, and the kept or new tokens replace
        /// _listOfDisplayedAlerts.
        /// </summary>
        protected void SimplifiedProcessCurrentAlertsTreeInfo(AlertProcessingTools NewAlertList)
        {
            DebugOutput.WriteLine("LEDMXMLStateDevice() SimplifiedProcessCurrentAlertsTreeInfo >>", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
            // Computed once before merging; it only blocks new OCV popups in this pass.
            bool containsDoorOpen = ContainsDoorOpenAlert(NewAlertList);

            //See if we can reactivate any snoozed alerts - timer expired, maybe rebooted??
            RebootReactivationOfSnoozedAlerts(NewAlertList.ActualAlerts);  //LEDM

            //look for collapsable supplies alerts

            System.Collections.ArrayList AlertsForDisplayAfterProcPass = new System.Collections.ArrayList();

            // Merging must run before popups are built, because CreateAlertInfoAndExecute words a
            // merged token from its MarkerColors, and the merged tokens are what later passes
            // match against.
            CollapseSuppliesAlerts(NewAlertList.ActualAlerts);


            //We're all done at this point, just move news alerts into displayedAlerts and update timers
            //We need to find the alert tokens that apply to the reported alert
            AlertToken FoundAlert = null;
            
            foreach (AlertToken token in NewAlertList.ActualAlerts)
            {
                FoundAlert = null;

                // On a match the displayed token, not the new one, is kept, so its popup,
                // IsShowing state and snooze data carry over to the next list.
                if ((FoundAlert = IsAlertTokenInList(token, _listOfDisplayedAlerts)) == null)
                {
                    //Not an alert we're currently showing
                    if (this.CanAlertBeShown(token))
                    {
                       // an OCV alert is not shown while the door is open
                       if (token.ProductStatusAlertID != UiElementMapper.UiProductStatusAlertID.OCV || !containsDoorOpen)
                       {
                            // Reached only for a new token that the severity settings allow and
                            // that is not an OCV alert reported together with an open door.
                            DebugOutput.WriteLine("LEDMXMLStateDevice() SimplifiedProcessCurrentAlertsTreeInfo:  New Alert: " + token.LedmErrorCode.ToString(), AppConstants.UI_ELEMENT_DEBUG_LEVEL);

                            // OCV popups depend on the device's reply to the test acknowledgement:
                            // "400" always shows one, "401" shows one only while _firstRunOcv is
                            // set, and null or any other reply shows none, which keeps the token
                            // out of the displayed list.
                            if (token.ProductStatusAlertID == UiElementMapper.UiProductStatusAlertID.OCV)
                            {
                                string sError=SendInvalidLEDMTicket(token.SSAP);
                                if (sError != null)
                                {
                                    if (sError == "400")
                                    {
                                        token.LedmPopupAlert = (LEDMPopupAlert)CreateAlertInfoAndExecute(token);
                                    }
                                    else if (sError == "401")
                                    {
                                        if (_firstRunOcv)
                                        {
                                            token.LedmPopupAlert = (LEDMPopupAlert)CreateAlertInfoAndExecute(token);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Non-OCV alerts always get a popup attempt, which can still
                                // return null, as for the OCV_MISSING and OCV_WALLED IDs or a
                                // failed popup construction.
                                token.LedmPopupAlert = (LEDMPopupAlert)CreateAlertInfoAndExecute(token);
                            }

                            // Only tokens with a popup object join the new displayed list; a null
                            // result means the alert is tried again as new on the next pass.
                            if (token.LedmPopupAlert != null)
                            {
                                AlertsForDisplayAfterProcPass.Add(token);
                            }
                       }
                    }
                }
                else
                {
                    // Alert already exist
                    AlertsForDisplayAfterProcPass.Add(FoundAlert);
                }

            }

            //now retract any currently displayed alerts that were not reported this time
            if (_listOfDisplayedAlerts != null && _listOfDisplayedAlerts.Count > 0)
            {
                // A displayed token not carried into the new list is retracted by its index in the
                // old list; RetractAlert does not change the list, so this enumeration stays
                // valid.
                foreach (AlertToken token in _listOfDisplayedAlerts)
                {
                    if (IsAlertTokenInList(token, AlertsForDisplayAfterProcPass) == null)
                        RetractAlert(_listOfDisplayedAlerts.IndexOf(token));
                }
            }

            // The list is replaced even when nothing survives, so a retracted token is not matched
            // as shown when its alert is reported again.
            if (AlertsForDisplayAfterProcPass != null)
            {
                if (_listOfDisplayedAlerts == null)
                    _listOfDisplayedAlerts = new ArrayList();

                // Clearing empties the old list object before the reference is swapped to the new
                // one.
                _listOfDisplayedAlerts.Clear();
                _listOfDisplayedAlerts = AlertsForDisplayAfterProcPass;   
            }

            DebugOutput.WriteLine("LEDMXMLStateDevice() SimplifiedProcessCurrentAlertsTreeInfo <<", AppConstants.DEBUG_ALERT_STATE_METHOD_PATH);
        }

        /// <summary>
        /// Returns the first item in alertList that matches alert, or null for a null or empty
        /// list. Items with more than one marker color are compared with IsTheSameAlert first, and
        /// any item also matches when its LedmErrorCode prints the same string as the alert's.
        /// </summary>
        private AlertToken IsAlertTokenInList(AlertToken alert, ArrayList alertList)
        {
            AlertToken token = null;
            if (alertList != null && alertList.Count > 0)
            {
                foreach (AlertToken item in alertList)
                {
                    if (item.MarkerColors != null && item.MarkerColors.Count > 1)
                    {
                        if (item.IsTheSameAlert(alert))
                        {
                            token = item;
                            break;
                        }
                    }
                    if (item.LedmErrorCode.ToString().Equals(alert.LedmErrorCode.ToString()))
                    {
                        token = item;
                        break;
                    }
                }
            }

            return token;
        }
        /// <summary>
        /// Returns the data of the first alert detail in the Location category as a string, or null
        /// when the token, its code or its details are missing or none is a Location.
        /// </summary>
        private static string FindLocation(AlertToken token)
        {
            string location=null;
            if (token != null && token.LedmErrorCode != null && token.LedmErrorCode.alertDetails != null && token.LedmErrorCode.alertDetails.Length > 0)
            {
                foreach (AlertTableData.UiAlertsDetails obj in token.LedmErrorCode.alertDetails)
                {
                    if (obj._alertDetailsCategory == UiElementMapper.UiAlertDetailsCategory.Location)
                    {
                        location = obj._alertDetailsData.ToString();
                        break;
                    }
                }
            }
            return location;
        }

        /// <summary>
        /// Fills token.AlertInfo from the device and string resources, picks an icon and a product
        /// image, builds the popup and shows it if the Popup setting allows, then returns the popup
        /// or null. Callers store the result in token.LedmPopupAlert and list the token only when
        /// it is not null.
        /// </summary>
        public override Form CreateAlertInfoAndExecute(AlertToken token)
        {
            DebugOutput.WriteLine("LEDMXMLStateDevice() CreateAlertInfoAndExecute >>", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
            ViewProcessor vp = (ViewProcessor)ClientDevice["ViewProcessor"];
            StringFactory sf = vp.StringFactory;  //sf is already a collection of touple <String, Array<String>> 

            token.AlertInfo.FriendlyName = ClientDevice.FriendlyName;
            token.AlertInfo.Id = 1;

            // Build alert strings
            if (token.LedmErrorCode.productStatusAlertID == UiElementMapper.UiProductStatusAlertID.OCV_MISSING || token.LedmErrorCode.productStatusAlertID == UiElementMapper.UiProductStatusAlertID.OCV_WALLED)
            {
                // These two IDs never get a popup, though FriendlyName and Id are already set; the
                // null result keeps them out of the displayed list.
                return null;
            }
            if (token.LedmErrorCode.productStatusAlertID == UiElementMapper.UiProductStatusAlertID.OCV)
            {
                // OCV popups are given empty short and long descriptions here.
                token.AlertInfo.ShortDescription = "";
                token.AlertInfo.LongDescription = "";
            }
            else if (token.MarkerColors != null && token.MarkerColors.Count > 1)
            {
                // A merged supply alert's resource key joins the alert ID and the color count, so
                // an ID named X with three colors reads res_alertID_X_3. Each color's localized
                // name fills the format string in order, and the first character of the result is
                // upper-cased, so text that starts with a color name still starts with a capital.
                StringBuilder key = new StringBuilder("res_alertID_");
                key.Append(token.ProductStatusAlertID.ToString());
                key.Append("_" + token.MarkerColors.Count);
                String subString = sf.GetString(key.ToString());

                ArrayList colorNames = new ArrayList();

                // Retrieving the language dependent string for the colors involved 
                foreach (UiElementMapper.UiConsumableLabelCodes color in token.MarkerColors)
                {
                    colorNames.Add(sf.GetString("res_color_" + color.ToString()));
                }

                // The string[] is passed as the params object[] of String.Format, so element 0
                // fills {0}, element 1 fills {1}, and so on.
                string description = String.Format(subString, colorNames.ToArray(typeof(string)) as string[]);
                if (!String.IsNullOrEmpty(description))
                {
                    char[] chars = description.ToCharArray();
                    chars[0] = Char.ToUpper(chars[0]);
                    description = new String(chars);
                }

                token.AlertInfo.ShortDescription = description;
            }
            else
            {	//process the string
                // A single alert takes its short and long text from the first two entries of
                // StatusMessages.
                token.AlertInfo.ShortDescription = token.StatusMessages[0];
                token.AlertInfo.LongDescription = token.StatusMessages[1];
            }
            token.AlertInfo.DetailConditionBody = token.DetailConditionBody;
            token.AlertInfo.ConsumableEstimatedPagesSupported = token.ConsumableEstimatedPagesSupported;
            token.AlertInfo.LedmSeverity = token.LedmSeverity;
            token.AlertInfo.IsSupplyAlert = token.IsSupplyAlert;
            token.AlertInfo.DevAddress = DevPort;
            token.AlertInfo.DevModel = ClientDevice.ModelName;
            // The settings link text and the link both come from the same res_Alert_Settings
            // resource.
            token.AlertInfo.AlertURLText = sf.GetString("res_Alert_Settings");
            token.AlertInfo.AlertURL = sf.GetString("res_Alert_Settings"); //This is left intentionally blank in the xml
            token.AlertInfo.HelpURL = token.HelpLinkCode;
            token.AlertInfo.HelpURLText = token.HelpLinkCode;
            // HelpLocation is the Location detail's data, or null when the alert has none.
            token.AlertInfo.HelpLocation = FindLocation(token);

            Bitmap image = null;
            // Only Error, MildFail and Warning get a system icon; any other severity leaves image
            // null for the popup.
            switch (token.AlertInfo.LedmSeverity)
            {
                case UiElementMapper.UiAlertSeverity.Error:
                    image = Bitmap.FromHicon(SystemIcons.Error.Handle);
                    break;

                case UiElementMapper.UiAlertSeverity.MildFail:
                    image = Bitmap.FromHicon(SystemIcons.Exclamation.Handle);
                    break;

                case UiElementMapper.UiAlertSeverity.Warning:
                    image = Bitmap.FromHicon(SystemIcons.Exclamation.Handle);
                    break;
            }
 
            //See if there are other links that need to be added to the alert
            if (token.FraudLinkPresent)
            {
                token.AlertInfo.FraudInfoURLText = sf.GetString("res_Fraud_Information"); //This is left intentionally blank in the xml
                token.AlertInfo.FraudInfoURL = (String)ClientDevice["suppliesFraudInfoURL"];
            }

            // The order-supplies link is set for every alert, unlike the fraud, status and
            // recycling links, which depend on the token's flags.
            token.AlertInfo.OrderSuppliesURL = (String)ClientDevice["directIESOLink"];
            token.AlertInfo.OrderSuppliesURLText = sf.GetString("res_508_supplies_ordering"); //This is left intentionally blank in the xml

            if (token.SuppliesStatusLinkPresent)
            {
                token.AlertInfo.SuppliesStatusURL = "SuppliesStatus";
                token.AlertInfo.SuppliesStatusURLText = sf.GetString("res_Supplies_Status");
            }

            if (token.ReturnAndRecyclingLinkPresent)
            {
                token.AlertInfo.ReturnAndRecyclingURLText = sf.GetString("res_Recycle_Alert_Link_Text"); //This is left intentionally blank in the xml
                token.AlertInfo.ReturnAndRecyclingURL = (String)ClientDevice["suppliesReturnAndRecyclingURL"];
            }

            if (token.SuppliesOffersLinkPresent)
            {
                token.AlertInfo.ShowSuppliesOffersLink = true;
            }
            Image objImageforAlert = null;
            bool fDisplayForDynamicPic = false;
            bool fSetPopup = false, fSetSystray = false;
            // The product picture replaces the dynamic one when the token has none or is an OCV
            // alert; fDisplayForDynamicPic stays false in that case.
            if ((token.DynamicPicture==null) || (token.ProductStatusAlertID==UiElementMapper.UiProductStatusAlertID.OCV))
            {

                // Set the default product image if a dynamig cannot be provided.

                String sDefaultImageURL = (string)ClientDevice["DefaultAlertPicture"];
                if (sDefaultImageURL != null)
                {
                    objImageforAlert = GetDeviceImage(sDefaultImageURL);
                }
                else
                {
                    // Use iconURL
                    String iconLink = (string)ClientDevice["iconURL"];
                    // Only the file name after the last '/' is passed on: "a/b/c.png" gives index
                    // 3, plus 1 is 4, and Substring(4) is "c.png"; a link with no slash gives -1
                    // plus 1, which keeps the whole string.
                    int slashPosition = iconLink.LastIndexOf('/');
                    slashPosition += 1;
                    String imageFileName = iconLink.Substring(slashPosition);
                    objImageforAlert = GetDeviceImage(imageFileName);
                }
            }
            else
            {
                fDisplayForDynamicPic = true;
                objImageforAlert = GetDeviceImage(token.DynamicPicture);
            }


            LEDMPopupAlert ledmPopup = null;

            // Any exception while building the popup is logged and leaves ledmPopup null, so the
            // alert counts as not created.
            try
            {
                if (token.ProductStatusAlertID == UiElementMapper.UiProductStatusAlertID.OCV)
                {
                    // When IsIBAppInstalled finds its key, no OCV popup is made and the method
                    // returns null.
                    if (!IsIBAppInstalled())
                    {
                        ledmPopup = new LEDMPopupAlertOCV(token.AlertInfo, objImageforAlert, fDisplayForDynamicPic,image, ClientDevice, token.SSAP);
                    }
                }
                else 
                {
                    ledmPopup = new LEDMPopupAlertCL20(token.AlertInfo,
                        objImageforAlert,
                        fDisplayForDynamicPic,  //Display the LEDM Dynamic Data
                        image, ClientDevice, token.SSAP);
                }
            }
            catch (Exception ex)
            {
                DebugOutput.WriteLine("Fail create ledmPopup - Error = " + ex.Message, AppConstants.UI_ELEMENT_DEBUG_LEVEL);
            }
            if (ledmPopup != null)
            {
                // Test-harness mode blocks on a modal dialog and registers no callback.
                if (_uiTestHarness)
                {
                    ledmPopup.ShowDialog();
                }
                else
                {
                    // Register for popup call backs
                    ledmPopup.PopupCallBackEvent += new PopupCallBackHandler(NewPopup_PopupCallBackEvent);
                    // A repopup token, which the snooze handling marks, is built but not shown
                    // here, and its popup is still returned and stored.
                    if ((this.Popup) && (!token.AlertInfo.Repopup)) //Only want to hide original, non-repopups
                    {
                        fSetPopup=true;
                        // Setting TopMost around Show brings the new popup in front of other
                        // windows once, then lets it drop back like a normal window.
                        ledmPopup.TopMost = true; //Fix for 14651
                        ledmPopup.Show();
                        ledmPopup.TopMost = false;
                        ledmPopup.Activate();
                    }
                }
            }
            if ((this.Systray) && (!token.AlertInfo.Repopup)) //Only want to hide original, non-repopups
            {
                fSetSystray=true;
            }
            // Both flags become true if the popup was shown or if Systray applies to a
            // non-repopup; a test-harness popup reaches here only after its dialog closes, and
            // leaves both false unless Systray applies.
            token.IsShowing = token.HaveShown = fSetSystray || fSetPopup;       // been displayed for the first time

            DebugOutput.WriteLine("LEDMXMLStateDevice() CreateAlertInfoAndExecute <<", AppConstants.UI_ELEMENT_DEBUG_LEVEL);

            return ledmPopup;
        }

        /// <summary>
        /// Handles state changes that a popup reports. For ocvAuthenticate, the device is probed
        /// with SendInvalidLEDMTicket, and OCV authentication runs on "400", or on "401" after a
        /// password retry. For ocvAcknowledge, the same probe leads to
        /// AcknowledgeCartridgeInsertion and closing the popup. Every state other than
        /// ocvAuthenticate then goes on to the snooze or removal handling of the matching displayed
        /// token, unless the password path returned early.
        /// </summary>
        private void NewPopup_PopupCallBackEvent(object sender, EventArgs args)
        {
            LEDMPopupAlert ledmPopup = (LEDMPopupAlert)(sender);
            DebugOutput.WriteLine("LEDMXMLStateDevice() newPopup_PopupCallBackEvent >>"+ ledmPopup.AlertCallbackState.ToString(), AppConstants.UI_ELEMENT_DEBUG_LEVEL);

            if (ledmPopup.AlertCallbackState == AlertState.ocvAuthenticate)
            {
                // A null reply, for example from a disconnected device, ends this branch with no
                // state change.
                String sError = SendInvalidLEDMTicket(((LEDMPopupAlertOCV)(ledmPopup)).SuppliesStatus);
                if (sError != null)
                {
                    if (sError == "401")
                    {
                        // Without _firstRunOcv a "401" reply does nothing, so the password prompt
                        // only appears while the first-run window is open.
                        if (_firstRunOcv)
                        {
                            XmlObjectManager objXmlObjectMgr = (XmlObjectManager)ClientDevice["XmlObjectManager"];
                            using (PasswordForm pw = new PasswordForm(ClientDevice))
                            {
                                // The dialog starts with the stored password, and only an OK
                                // result writes the entry back and repeats the probe.
                                pw.Password = objXmlObjectMgr.Password;
                                DialogResult result = pw.ShowDialog();
                                if (result == DialogResult.OK)
                                {
                                    objXmlObjectMgr.Password = pw.Password;
                                    sError = SendInvalidLEDMTicket(((LEDMPopupAlertOCV)(ledmPopup)).SuppliesStatus);
                                    // Only a second "400" counts as accepted; any other reply
                                    // shows an error box and sets the popup back to ocvInit.
                                    if (sError == "400")
                                    {
                                        OcvAgent objOcvAgent = new OcvAgent((LEDMPopupAlertOCV)(ledmPopup), ClientDevice);
                                        objOcvAgent.ProcessAuthentication(null, null);
                                        _firstRunOcv = false;
                                    }
                                    else
                                    {
                                        ViewProcessor vp = (ViewProcessor)ClientDevice["ViewProcessor"];
                                        StringFactory sf = vp.StringFactory;
                                        OOVMessageBox.Show(sf.GetString("res_HPToolboxFX"),
                                            sf.GetString("res_invalid_pw_entry"),
                                            OOVMessageBoxButtons.OK,
                                            OOVMessageBoxImageType.Error);
                                        pw.Focus();
                                        ledmPopup.AlertCallbackState = AlertState.ocvInit;
                                    }
                                }
                                else
                                {
                                    // Cancelling also returns the popup to ocvInit, and the using
                                    // block disposes the dialog afterwards.
                                    ledmPopup.AlertCallbackState = AlertState.ocvInit;
                                    pw.Close();
                                }
                            }
                        }
                    }
                    else if (sError == "400")
                    {
                        OcvAgent objOcvAgent = new OcvAgent((LEDMPopupAlertOCV)(ledmPopup), ClientDevice);
                        objOcvAgent.ProcessAuthentication(null, null);
                        // The state moves on to ocvAcknowledge only if ProcessAuthentication left
                        // it unchanged, so a state it set itself is kept.
                        if (ledmPopup.AlertCallbackState == AlertState.ocvAuthenticate)
                        {
                            ledmPopup.AlertCallbackState = AlertState.ocvAcknowledge;
                        }
                        _firstRunOcv = false;
                    }
                }
            }
            else
            {
                if (ledmPopup.AlertCallbackState == AlertState.ocvAcknowledge)
                {
                    // Mirrors the authenticate path, but on acceptance it acknowledges every
                    // flagged cartridge and closes the popup with state Close.
                    String sError = SendInvalidLEDMTicket(((LEDMPopupAlertOCV)(ledmPopup)).SuppliesStatus);
                    if (sError != null)
                    {
                        if (sError == "401")
                        {
                            if (_firstRunOcv)
                            {
                                XmlObjectManager objXmlObjectMgr = (XmlObjectManager)ClientDevice["XmlObjectManager"];
                                using (PasswordForm pw = new PasswordForm(ClientDevice))
                                {
                                    pw.Password = objXmlObjectMgr.Password;
                                    DialogResult result = pw.ShowDialog();
                                    if (result == DialogResult.OK)
                                    {
                                        objXmlObjectMgr.Password = pw.Password;
                                        sError = SendInvalidLEDMTicket(((LEDMPopupAlertOCV)(ledmPopup)).SuppliesStatus);
                                        if (sError == "400")
                                        {
                                            AcknowledgeCartridgeInsertion(((LEDMPopupAlertOCV)(ledmPopup)).SuppliesStatus);
                                            _firstRunOcv = false;
                                            ledmPopup.AlertCallbackState = AlertState.Close;
                                            ledmPopup.Close();
                                        }
                                        else
                                        {
                                            ViewProcessor vp = (ViewProcessor)ClientDevice["ViewProcessor"];
                                            StringFactory sf = vp.StringFactory;
                                            OOVMessageBox.Show(sf.GetString("res_HPToolboxFX"),
                                                sf.GetString("res_invalid_pw_entry"),
                                                OOVMessageBoxButtons.OK,
                                                OOVMessageBoxImageType.Error);
                                            ledmPopup.AlertCallbackState = AlertState.ocvInit;
                                        }
                                    }
                                    else
                                    {
                                        ledmPopup.AlertCallbackState = AlertState.ocvInit;
                                        pw.Close();
                                    }
                                }
                                // After any password attempt the method returns, so the
                                // displayed-list handling below does not run for this callback.
                                return;
                            }
                        }
                        else if (sError == "400")
                        {
                            AcknowledgeCartridgeInsertion(((LEDMPopupAlertOCV)(ledmPopup)).SuppliesStatus);
                            ledmPopup.AlertCallbackState = AlertState.Close;
                            ledmPopup.Close();
                        }
                    }
                }
                else if (ledmPopup.AlertCallbackState == AlertState.ocvInit)
                {
                    // ocvInit ends the first-run window, so later "401" replies no longer create
                    // OCV popups or prompt for a password.
                    _firstRunOcv = false;
                }
                try
                {
                    // Matching tokens are collected and removed after the loop, because removing
                    // from an ArrayList while enumerating it throws InvalidOperationException; any
                    // exception here, including one from a null displayed list, is only logged.
                    ArrayList alertsToRemove = new ArrayList();
                    foreach (AlertToken token in _listOfDisplayedAlerts)
                    {
                        if (token.LedmPopupAlert == ledmPopup)
                        {
                            //What kind of alert is it?  Snoozable?
                            UiElementMapper.UiAlertSeverity sev = token.LedmSeverity;
                            // Only MildFail and Warning alerts can be snoozed. Any other matching
                            // token is dropped from the displayed list, while a snoozable one
                            // stays even when the user declines.
                            if (sev.Equals(UiElementMapper.UiAlertSeverity.MildFail) ||
                                sev.Equals(UiElementMapper.UiAlertSeverity.Warning)) //if snoozable
                            {
                                //Snoozing for some amount of hours, maybe
                                int iTimeToSnooze = ledmPopup.SnoozeDelayTime();

                                // The result is used as hours in TimeSpan(hours, 0, 0), and -1
                                // skips snoozing.
                                if (-1 != iTimeToSnooze) //Retract and snooze
                                {
                                    DebugOutput.WriteLine("Snooze is set", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
                                    //Store alert current time and sleep time to db, manipulate alert current time, setrepopup = true
                                    token.AlertInfo.TimeSpanTillShow = new TimeSpan(iTimeToSnooze, 0, 0);
                                    token.AlertInfo.SpecificTimeToShow = DateTime.Now;

                                    DebugOutput.WriteLine("token.AlertInfo.SpecificTimeToShow Now = {0}", AppConstants.UI_ELEMENT_DEBUG_LEVEL, token.AlertInfo.SpecificTimeToShow.ToString());
                                    DebugOutput.WriteLine("TimeSpanTillShow = {0}", AppConstants.UI_ELEMENT_DEBUG_LEVEL, token.AlertInfo.TimeSpanTillShow.ToString());
                                    // The show time is now plus the snooze span: a 4-hour snooze
                                    // taken at 10:00 gives 14:00.
                                    token.AlertInfo.SpecificTimeToShow = token.AlertInfo.SpecificTimeToShow.Add(token.AlertInfo.TimeSpanTillShow);
                                    DebugOutput.WriteLine("token.AlertInfo.SpecificTimeToShow final = {0}", AppConstants.UI_ELEMENT_DEBUG_LEVEL, token.AlertInfo.SpecificTimeToShow.ToString());

                                    // Marking the token as a repopup keeps
                                    // CreateAlertInfoAndExecute from showing it as an original
                                    // alert, and CollapseSuppliesAlerts only merges tokens with
                                    // equal Repopup values.
                                    token.AlertInfo.Repopup = true;
                                    _numberOfSnoozedAlerts++;

                                    // Store alert for snoozing purposes - astore by supply if multiple supplies
                                    if (token.MarkerColors != null && token.MarkerColors.Count > 1)
                                    {
                                        // A merged alert is stored once per color. Each record
                                        // copies the code's ID, severity and priority and the
                                        // first detail's category, with that color as the detail
                                        // data, so each supply can be restored on its own; a color
                                        // is skipped when the first detail has no data.
                                        foreach (UiElementMapper.UiConsumableLabelCodes color in token.MarkerColors)
                                        {
                                            AlertTableData alertNew = null;
                                            if (token.LedmErrorCode.alertDetails[0]._alertDetailsData != null)
                                            {
                                                AlertTableData.UiAlertsDetails detail = new AlertTableData.UiAlertsDetails();
                                                detail._alertDetailsCategory = token.LedmErrorCode.alertDetails[0]._alertDetailsCategory;
                                                detail._alertDetailsData = color;
                                                alertNew = new AlertTableData(token.LedmErrorCode.productStatusAlertID, token.LedmErrorCode.alertSeverity, detail, token.LedmErrorCode.Priority);
                                                _parent.AddSnoozedLEDMAlert(this.DevPort, token.AlertInfo.SpecificTimeToShow, token.AlertInfo.TimeSpanTillShow, alertNew);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // store snooze for token
                                        _parent.AddSnoozedLEDMAlert(this.DevPort, token.AlertInfo.SpecificTimeToShow, token.AlertInfo.TimeSpanTillShow, token.LedmErrorCode);
                                    }

                                    // The parent manager persists the snoozed list, and a snooze
                                    // timer is created after each snooze.
                                    Parent.StoreSnoozedAlerts();
                                    this.CreateSnoozeTimer();

                                    DebugOutput.WriteLine("LEDMXMLStateDevice() PopupCallBackEvent :: User opted in with the snooze function for {0} hours.", AppConstants.UI_ELEMENT_DEBUG_LEVEL, iTimeToSnooze);
                                }
                                else
                                {
                                    DebugOutput.WriteLine("LEDMXMLStateDevice() PopupCallBackEvent :: User declined snooze function, or something failed.", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
                                }
                            }
                            else
                            {
                                alertsToRemove.Add(token);
                            }
                        }
                    }
                    foreach (AlertToken tokenDelete in alertsToRemove)
                    {
                        _listOfDisplayedAlerts.Remove(tokenDelete);
                    }
                }
                catch (Exception ex)
                {
                    DebugOutput.WriteLine("LEDMXMLStateDevice() newPopup_PopupCallBackEvent - Exception caught: " + ex.Message, AppConstants.UI_ELEMENT_DEBUG_LEVEL);
                }
            }

            DebugOutput.WriteLine("LEDMXMLStateDevice() newPopup_PopupCallBackEvent <<", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
        }
        #region Retract Methods

        /// <summary>
        /// Closes the popup of the token at alertIndex only if it is showing, unhooking the
        /// callback first so no later callback from that popup reaches this device. The token stays
        /// in _listOfDisplayedAlerts, and removing it is up to the caller.
        /// </summary>
        protected override void RetractAlert(int alertIndex)
        {
            DebugOutput.WriteLine("LEDMXMLStateDevice() RetractAlert >>", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
            // A value of -1 or one past the end of _listOfDisplayedAlerts throws.
            AlertToken token = (AlertToken)_listOfDisplayedAlerts[alertIndex];
            if (token.IsShowing && token.LedmPopupAlert != null)
            {
                token.LedmPopupAlert.PopupCallBackEvent -= this.NewPopup_PopupCallBackEvent;
                token.LedmPopupAlert.Close();
                token.IsShowing = false;     //Marked as not being displayed anymore
            }
            DebugOutput.WriteLine("LEDMXMLStateDevice() RetractAlert <<", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
        }

        #endregion

        #region AlertTimer Functions

        //called when the timer for waiting for an alert state
        public override void OnAlertTimerTick(Object sender, EventArgs e)
        {
            // This override only refreshes memory; alert checks run from the other timers in this
            // class.
            DebugOutput.WriteLine("LEDMXMLStateDevice({0}) OnAlertTimerTick >>", AppConstants.UI_ELEMENT_DEBUG_LEVEL, DevPort);
            AppUtilities.RefreshMemory();
            DebugOutput.WriteLine("LEDMXMLStateDevice({0}) OnAlertTimerTick <<", AppConstants.DEFAULT_DEBUG_LEVEL, DevPort);
        }

        /// <summary>
        /// Checks for the current Alert configuration of the device.
        /// </summary>
        /// <returns>The device's alert table, or null if there are no alerts.</returns>
        protected AlertTableData[] CheckPrinterAlertState()
        {
            // Returns the mapper's alert table only when it is non-null and non-empty. A
            // disconnected device, an empty table or any exception, such as one from a missing
            // mapper, gives null.
            DebugOutput.WriteLine("LEDMXMLStateDevice({0}) CheckPrinterAlertState >>", AppConstants.UI_ELEMENT_DEBUG_LEVEL, DevPort );
            AlertTableData[] result = null;
            try
            {
                XmlObjectManager objXmlObjectMgr = (XmlObjectManager)ClientDevice["XmlObjectManager"];
                if (objXmlObjectMgr.IsDeviceConnected)
                {
                    LedmAlertsUiElementMapper alertMapper = (LedmAlertsUiElementMapper)objXmlObjectMgr.GetUiElementMapper("AlertsPageMapper");
                    DebugOutput.WriteLine("LEDMXMLStateDevice({0}) CheckPrinterAlertState :: Getting Alert Table Data for processing from the device.", AppConstants.UI_ELEMENT_DEBUG_LEVEL, DevPort);

                    AlertTableData[] alertTable = alertMapper.AlertTable;
                    if (alertTable != null && alertTable.Length > 0)
                    {                    
                        result = alertTable;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugOutput.WriteLine("LEDMXMLStateDevice({0}) CheckPrinterAlertState exception: {1}",
                    AppConstants.UI_ELEMENT_DEBUG_LEVEL,
                    DevPort,
                    ex.Message);
            }
            DebugOutput.WriteLine("LEDMXMLStateDevice({0}) CheckPrinterAlertState <<", AppConstants.UI_ELEMENT_DEBUG_LEVEL, DevPort);
            return result;
        }

        /// <summary>
        /// Tick handler of AlertWaitTimer that checks the supplies data on each tick until it is
        /// valid, then stops the timer and reruns the alert sequence. StartWaitForValidSuppliesData
        /// resets the count to 0, so ticks 1 to 29 check and tick 30 stops the wait without a
        /// rerun.
        /// </summary>
        protected void BeginAlertSequenceAfterValidSuppliesData(object sender, EventArgs e)
        {
            AlertWaitTimerCount += 1;
            DebugOutput.WriteLine("BeginAlertSequenceAfterValidSuppliesData >>", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
            DebugOutput.WriteLine("AlertWaitTimerCount = {0}", AppConstants.UI_ELEMENT_DEBUG_LEVEL, AlertWaitTimerCount.ToString());
            if (AlertWaitTimerCount < 30)
            {
                DebugOutput.WriteLine("Wait timer is called", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
                if (CheckForValidSuppliesData())
                {
                    DebugOutput.WriteLine("Device is ready - Call Begin Alert sequence again", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
                    StopWaitingForValidSuppliesData();
                    this.BeginAlertsSequence(AlertTriggerMode.EventInitiated,false);
                }
            }
            else
            {
                DebugOutput.WriteLine("Stop Waiting For Valid SuppliesData - time out has reached", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
                StopWaitingForValidSuppliesData();
            }
            DebugOutput.WriteLine("BeginAlertSequenceAfterValidSuppliesData <<", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
        }

        /// <summary>
        /// Tick handler for the OCV print wait. It reruns the sequence once printing has ended or
        /// when the count passes 120, that is on tick 121, and resets the timer state first so
        /// TurnOnOcvWaitTimer can arm again.
        /// </summary>
        protected void BeginAlertSequenceAfterDonePrinting(object sender, EventArgs e)
        {
            DebugOutput.WriteLine("BeginAlertSequenceAfterDonePrinting >>", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
            _ocvAlertTimerCount++;

            if (!_isPrintingNow || _ocvAlertTimerCount > 120)  // 10 seconds * 120 = 20 min time out
            {
                if (_ocvAlertTimer != null)
                {
                    _ocvAlertTimer.Stop();
                    _ocvAlertTimer.Tick -= this.BeginAlertSequenceAfterDonePrinting;
                    _ocvAlertTimer.Dispose();
                    _ocvAlertTimerActive = false;
                    _ocvAlertTimer = null;
                    _ocvAlertTimerCount = 0;
                }
                DebugOutput.WriteLine("Trigger Begin alert sequence after done printing - count = {0}", AppConstants.UI_ELEMENT_DEBUG_LEVEL, _ocvAlertTimerCount);
                this.BeginAlertsSequence(AlertTriggerMode.EventInitiated, false);
            }
            DebugOutput.WriteLine("BeginAlertSequenceAfterDonePrinting <<", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
        }
        /// <summary>
        /// One-shot tick handler for the installer delay: the first tick tears the timer down, then
        /// reruns the sequence or, while printing, arms the print wait instead.
        /// </summary>
        protected void BeginAlertSequenceAfterWait(object sender, EventArgs e)
        {
            DebugOutput.WriteLine("BeginAlertSequenceAfterWait >>", AppConstants.UI_ELEMENT_DEBUG_LEVEL);

            if (_ocvAlertTimer != null)
            {
                _ocvAlertTimer.Stop();
                _ocvAlertTimer.Tick -= this.BeginAlertSequenceAfterWait;
                _ocvAlertTimer.Dispose();
                _ocvAlertTimerActive = false;
                _ocvAlertTimer = null;
            }

            if (!_isPrintingNow)
            {
                this.BeginAlertsSequence(AlertTriggerMode.EventInitiated,false);
            }
            else
            {
                WaitForPrintingCompleted();
            }
            DebugOutput.WriteLine("BeginAlertSequenceAfterWait <<", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
        }

        /// <summary>
        /// Arms _ocvAlertTimer only when no OCV wait is active, so a second deferral during a
        /// pending wait is ignored and the first handler and interval stay. waitForPrinting picks
        /// the repeating print-wait handler over the one-shot installer handler.
        /// </summary>
        protected void TurnOnOcvWaitTimer(int waitInterval,bool waitForPrinting)
        {
            if (!_ocvAlertTimerActive)
            {
                if (_ocvAlertTimer == null)
                {
                    _ocvAlertTimer = new System.Windows.Forms.Timer();
                }
                _ocvAlertTimer.Interval = waitInterval;
                _ocvAlertTimerCount = 0;
                if (!waitForPrinting)
                {
                    _ocvAlertTimer.Tick += new System.EventHandler(BeginAlertSequenceAfterWait);
                }
                else
                {
                    _ocvAlertTimer.Tick += new System.EventHandler(BeginAlertSequenceAfterDonePrinting);
                }
                _ocvAlertTimerActive = true;
                _ocvAlertTimer.Start();
            }
        }


        /// <summary>
        /// Stops and disposes the OCV timer, unhooks the installer-delay handler and clears the
        /// active flag.
        /// </summary>
        protected void TurnOffOcvWaitTimer()
        {
            if (_ocvAlertTimer != null)
            {
                _ocvAlertTimer.Stop();
                _ocvAlertTimer.Tick -= this.BeginAlertSequenceAfterWait;
                _ocvAlertTimer.Dispose();
                _ocvAlertTimerActive = false;
                _ocvAlertTimer = null;
            }
        }

        /// <summary>
        /// Checks whether the device reports valid supplies data for a genuine cartridge alert.
        /// </summary>
        private bool CheckForValidSuppliesData()
        {
            DebugOutput.WriteLine("CheckForValidSuppliesData >>", AppConstants.UI_ELEMENT_DEBUG_LEVEL);

            // True only when some OCV token for which ContainsOneGenuineCartridge holds reports a
            // non-zero life for at least one of the four colors. Life values are parsed as
            // hexadecimal, so "00" is 0 and "1A" is 26; a value that fails to parse throws, is
            // logged and gives false.
            bool fReady = false;
            try
            {
                // CheckForNotPrinting takes the same lock on this object, so the two checks do not
                // interleave.
                lock (this)
                {
                    XmlObjectManager objXmlObjectMgr = (XmlObjectManager)ClientDevice["XmlObjectManager"];
                    if (objXmlObjectMgr.IsDeviceConnected)
                    {
                        LedmAlertsUiElementMapper alertMapper = (LedmAlertsUiElementMapper)objXmlObjectMgr.GetUiElementMapper("AlertsPageMapper");
                        if (alertMapper != null)
                        {
                            //retrieve the alert table
                            AlertTableData[] alertTable = alertMapper.AlertTable;

                            if (alertTable != null)
                            {
                                //Parse through the alert table using the AlertProcessingTools 
                                AlertProcessingTools NewAlertList = new AlertProcessingTools(alertMapper, ClientDevice);
                                if (NewAlertList != null)
                                {
                                    foreach (AlertToken token in NewAlertList.ActualAlerts)
                                    {
                                        if (token.ProductStatusAlertID == UiElementMapper.UiProductStatusAlertID.OCV && token.ContainsOneGenuineCartridge())
                                        {
                                            if (Convert.ToInt32(token.SSAP.BlackCartridgeLife,16) != 0 ||
                                                Convert.ToInt32(token.SSAP.CyanCartridgeLife,16) != 0 ||
                                                Convert.ToInt32(token.SSAP.MagentaCartridgeLife, 16) != 0 ||
                                                Convert.ToInt32(token.SSAP.YellowCartridgeLife, 16) != 0)
                                            {
                                                fReady = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugOutput.WriteLine("LEDMXMLStateDevice:CheckForValidSuppliesData(), Exception: {0}", AppConstants.UI_ELEMENT_DEBUG_LEVEL, ex.Message);
            }
            DebugOutput.WriteLine("LEDMXMLStateDevice:CheckForValidSuppliesData() - return {0}", AppConstants.UI_ELEMENT_DEBUG_LEVEL, fReady);

            return fReady;

        }
        /// <summary>
        /// When we are polling the device to see when it has stopped printing, this is the function to check
        /// </summary>
        protected void CheckForNotPrinting(object sender, EventArgs e)
        {
            // Each tick sets fReady from the status categories, and the last category wins: a list
            // ending in StandingBy is ready, while StandingBy followed by any other category is
            // not. An empty or null list, a null mapper or a disconnected device leaves it false,
            // so polling goes on until the device reports idle.
            try
            {
                lock (this)
                {

                    bool fReady = false;
                    XmlObjectManager objXmlObjectMgr = (XmlObjectManager)ClientDevice["XmlObjectManager"];
                    if (objXmlObjectMgr.IsDeviceConnected)
                    {
                        LedmAlertsUiElementMapper alertMapper = (LedmAlertsUiElementMapper)objXmlObjectMgr.GetUiElementMapper("AlertsPageMapper");
                        if (alertMapper != null)
                        {
                            if (alertMapper.StatusMessages != null)
                            {
                                foreach (UiElementMapper.UiStatusCategory enumStatusCategory in alertMapper.StatusMessages)
                                {
                                    switch (enumStatusCategory)
                                    {
                                        case UiElementMapper.UiStatusCategory.Cleaning:
                                        case UiElementMapper.UiStatusCategory.StandingBy:
                                            fReady = true;
                                            break;
                                        default:
                                            fReady = false;
                                            break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            DebugOutput.WriteLine("LEDMXMLStateDevice({0}) CheckForNotPrinting...  alertMapper object is null, so we'll stop the alerts timer...", AppConstants.UI_ELEMENT_DEBUG_LEVEL, DevPort);
                            fReady = false;
                        }
                    }
                    else
                    {
                        DebugOutput.WriteLine("LEDMXMLStateDevice({0}) CheckForNotPrinting...  Device disconnected, so we'll stop the alerts timer...", AppConstants.UI_ELEMENT_DEBUG_LEVEL, DevPort);
                        fReady = false;
                    }

                    // Being ready stops polling and clears _isPrintingNow, which lets the OCV
                    // print wait rerun the sequence on its next tick.
                    if (fReady)
                    {
                        StopPollingDeviceForReady();
                        DebugOutput.WriteLine("LEDMXMLStateDevice({0}) CheckForNotPrinting...  Device is done printing, Turn off printing flag and stop polling for device ready...", AppConstants.UI_ELEMENT_DEBUG_LEVEL, DevPort);
                        _isPrintingNow = false;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugOutput.WriteLine("LEDMXMLStateDevice({0}) CheckForNotPrinting, Exception: {0}", AppConstants.UI_ELEMENT_DEBUG_LEVEL, ex.Message);
            }
            DebugOutput.WriteLine("LEDMXMLStateDevice({0}) CheckForNotPrinting..Printing flag is {1}", AppConstants.UI_ELEMENT_DEBUG_LEVEL, DevPort,_isPrintingNow);
        }

        /// <summary>
        /// Creates and starts AlertTimer with CheckForNotPrinting at AlertTimerInterval unless
        /// AlertTimerActive is set; the flag, not the timer object, guards against a second start.
        /// </summary>
        protected void StartPollingDeviceForReady()
        {
            DebugOutput.WriteLine("LEDMXMLStateDevice({0}) StartPollingDeviceForReady >>", AppConstants.UI_ELEMENT_DEBUG_LEVEL, DevPort);

            if (AlertTimerActive)
            {
                DebugOutput.WriteLine("LEDMXMLStateDevice({0}) StartPollingDeviceForReady :: Alert Timer is already activated.", AppConstants.UI_ELEMENT_DEBUG_LEVEL, DevPort);
            }
            else
            {
                DebugOutput.WriteLine("LEDMXMLStateDevice({0}) StartPollingDeviceForReady :: Creating Alert Timer ...", AppConstants.UI_ELEMENT_DEBUG_LEVEL, DevPort);
                AlertTimer = new System.Windows.Forms.Timer();
                AlertTimer.Tick += new System.EventHandler(CheckForNotPrinting);
                AlertTimer.Interval = AlertTimerInterval;
                AlertTimer.Start();
                AlertTimerActive = true;
            }
            DebugOutput.WriteLine("LEDMXMLStateDevice({0}) StartPollingDeviceForReady <<", AppConstants.UI_ELEMENT_DEBUG_LEVEL, DevPort);
        }

        /// <summary>
        /// Arms _ocvAlertTimer with the print-wait handler at waitInterval, stopping and unhooking
        /// it first if it is running; it does not touch _ocvAlertTimerActive or the tick count.
        /// </summary>
        private void StartWaitForDonePrinting(int waitInterval)
        {
            DebugOutput.WriteLine("StartWaitForDonePrinting - Wait interval = {0}>>", AppConstants.UI_ELEMENT_DEBUG_LEVEL, waitInterval.ToString());
            if (_ocvAlertTimer == null)
            {
                _ocvAlertTimer = new System.Windows.Forms.Timer();
            }
            if (_ocvAlertTimer.Enabled)
            {
                _ocvAlertTimer.Stop();
                _ocvAlertTimer.Tick -= this.BeginAlertSequenceAfterDonePrinting;
            }
            _ocvAlertTimer.Tick += new System.EventHandler(BeginAlertSequenceAfterDonePrinting);
            _ocvAlertTimer.Interval = waitInterval;
            _ocvAlertTimer.Start();
            DebugOutput.WriteLine("StartWaitForDonePrinting <<", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
        }

        /// <summary>
        /// Starts the supplies-data wait. A running timer is stopped and unhooked first so the
        /// handler is attached once, and the tick count restarts at 0, which gives 29 checks per
        /// start.
        /// </summary>
        private void StartWaitForValidSuppliesData(int waitInterval)
        {
            DebugOutput.WriteLine("StartWaitForValidSuppliesData - Wait interval = {0}>>", AppConstants.UI_ELEMENT_DEBUG_LEVEL, waitInterval.ToString());
            if (AlertWaitTimer == null)
            {
                AlertWaitTimer = new System.Windows.Forms.Timer();
            }
            if (AlertWaitTimer.Enabled)
            {
                AlertWaitTimer.Stop();
                AlertWaitTimer.Tick -= this.BeginAlertSequenceAfterValidSuppliesData;
            }
            AlertWaitTimerCount = 0;
            AlertWaitTimer.Tick += new System.EventHandler(BeginAlertSequenceAfterValidSuppliesData);
            AlertWaitTimer.Interval = waitInterval;
            AlertWaitTimer.Start();
            DebugOutput.WriteLine("StartWaitForValidSuppliesData <<", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
        }

        /// <summary>
        /// Ends the supplies-data wait and drops the timer, so the next start creates a new one.
        /// </summary>
        private void StopWaitingForValidSuppliesData()  
        {
            if (AlertWaitTimer != null)
            {
                AlertWaitTimer.Stop();
                AlertWaitTimer.Tick -= this.BeginAlertSequenceAfterValidSuppliesData;
                AlertWaitTimer.Dispose();
                AlertWaitTimerCount = 0;
                AlertWaitTimer = null;
            }
        }

        /// <summary>
        /// Stops status polling. AlertTimerActive is cleared even when the timer object is already
        /// null, so the next StartPollingDeviceForReady can create a new timer.
        /// </summary>
        protected void StopPollingDeviceForReady()
        {
            DebugOutput.WriteLine("LEDMXMLStateDevice({0}) StopPollingDeviceForReady >>", AppConstants.UI_ELEMENT_DEBUG_LEVEL, DevPort);

            if (!AlertTimerActive)
            {
                DebugOutput.WriteLine("LEDMXMLStateDevice({0}) StopPollingDeviceForReady :: Alert Timer is already deactivated.", AppConstants.UI_ELEMENT_DEBUG_LEVEL, DevPort);
            }
            else if (AlertTimer != null)
            {
                DebugOutput.WriteLine("LEDMXMLStateDevice({0}) StopPollingDeviceForReady :: Deactivating Alert Timer ...", AppConstants.UI_ELEMENT_DEBUG_LEVEL, DevPort);
                AlertTimer.Stop();
                AlertTimer.Tick -= this.CheckForNotPrinting;
                AlertTimer.Dispose();
                AlertTimer = null;
                AlertTimerActive = false;
            }
            else
            {
                DebugOutput.WriteLine("LEDMXMLStateDevice({0}) StopPollingDeviceForReady :: The timer doesn't exist. We just tried to dispose of it again.", AppConstants.UI_ELEMENT_DEBUG_LEVEL, DevPort);
                AlertTimerActive = false;
            }
            DebugOutput.WriteLine("LEDMXMLStateDevice({0}) StopPollingDeviceForReady <<", AppConstants.UI_ELEMENT_DEBUG_LEVEL, DevPort);
        }
        #endregion

        #region Authentication (setACK) code

        /// <summary>
        /// Sends the real acknowledgement, with argument false, for every color that is both
        /// supported and flagged, whereas SendInvalidLEDMTicket probes only the first such color.
        /// Replies are only logged, and nothing is sent when the device is disconnected or the
        /// mapper is null.
        /// </summary>
        protected void AcknowledgeCartridgeInsertion(SuppliesStatusArrayProcessor SSAP)
        {
            DebugOutput.WriteLine("LEDMXMLStateDevice() AcknowledgeCartridgeInsertion >>", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
            XmlObjectManager objXmlObjectMgr = (XmlObjectManager)ClientDevice["XmlObjectManager"];
            if (objXmlObjectMgr.IsDeviceConnected)
            {
                OCVPageElementMapper OCVPageMapper = (OCVPageElementMapper)objXmlObjectMgr.GetNewSettableUiElementMapper("OCVPageElementMapper");
                if (OCVPageMapper != null)
                {
                    if (SSAP.BlackSupported && SSAP.BlackAlertAcknowlegementForGenuineHP)
                    {
                        string result = OCVPageMapper.BlackCartridgeInsertAcknowledge(false);
                        DebugOutput.WriteLine("LEDMXMLStateDevice() AcknowledgeCartridgeInsertion Ack Black - result =" + result, AppConstants.UI_ELEMENT_DEBUG_LEVEL);
                    }
                    if (SSAP.CyanSupported && SSAP.CyanAlertAcknowlegementForGenuineHP)
                    {
                        string result = OCVPageMapper.CyanCartridgeInsertAcknowledge(false);
                        DebugOutput.WriteLine("LEDMXMLStateDevice() AcknowledgeCartridgeInsertion Ack Cyan - result =" + result, AppConstants.UI_ELEMENT_DEBUG_LEVEL);
                    }
                    if (SSAP.MagentaSupported && SSAP.MagentaAlertAcknowlegementForGenuineHP)
                    {
                        string result = OCVPageMapper.MagentaCartridgeInsertAcknowledge(false);
                        DebugOutput.WriteLine("LEDMXMLStateDevice() AcknowledgeCartridgeInsertion Ack Magenta - result =" + result, AppConstants.UI_ELEMENT_DEBUG_LEVEL);
                    }
                    if (SSAP.YellowSupported && SSAP.YellowAlertAcknowlegementForGenuineHP)
                    {
                        string result = OCVPageMapper.YellowCartridgeInsertAcknowledge(false);
                        DebugOutput.WriteLine("LEDMXMLStateDevice() AcknowledgeCartridgeInsertion Ack Yellow - result =" + result, AppConstants.UI_ELEMENT_DEBUG_LEVEL);
                    }
                }
            }
            DebugOutput.WriteLine("LEDMXMLStateDevice() AcknowledgeCartridgeInsertion <<", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
        }
        /// <summary>
        /// True when a specific LocalMachine key exists; the key is only opened and closed, never
        /// read. When true, no OCV popup is built.
        /// </summary>
        protected bool IsIBAppInstalled()
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Control\HP Toner Cartridge Authentication");
            if (key != null)
            {
                key.Close();
                return true;
            }
            return false;
        }
        #endregion



        #region Helper functions
        /// <summary>
        /// True if any token in the list is a DoorOpen alert; the list argument must not be null.
        /// </summary>
        private bool ContainsDoorOpenAlert(AlertProcessingTools NewAlertList)
        {
            bool check = false;
            foreach (AlertToken token in NewAlertList.ActualAlerts)
            {
                if (token.ProductStatusAlertID == UiElementMapper.UiProductStatusAlertID.DoorOpen)
                {
                    check = true;
                    break;
                }
            }
            return check;
        }

        /// <summary>
        /// True if apt holds any OCV token; false for a null apt or no match.
        /// </summary>
        private bool ContainsHPGenuineAlerts(AlertProcessingTools apt)
        {
            bool check = false;
            if (apt != null)
            {
                foreach (AlertToken token in apt.ActualAlerts)
                {
                    if (token.ProductStatusAlertID == UiElementMapper.UiProductStatusAlertID.OCV)
                    {
                        check = true;
                        DebugOutput.WriteLine("contains hp genuine alerts", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
                        break;
                    }
                }
            }
            return check;
        }

        /// <summary>
        /// Strips OCV tokens from apt and arms the OCV timer. An installer pass waits out the
        /// OcvAlertsDelay preference, and a printing pass polls every 10000 ms for the end of
        /// printing. With neither, the tokens are still removed but no timer is armed.
        /// </summary>
        private void ProcessOcvLater(AlertProcessingTools apt, Boolean calledByInstaller)
        {
            DebugOutput.WriteLine("ProcessOcvLater >>", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
            if (apt != null)
            {
                RemoveAlerts(apt, true);
            }
            if (calledByInstaller)
            {
                DebugOutput.WriteLine("calledByInstaller - setup initial delay", AppConstants.UI_ELEMENT_DEBUG_LEVEL);

                Int32 OcvDelay = 1200000;  // 20 min
                try
                {
                    // If reading or casting the preference throws, the default above stays in use.
                    OcvDelay = (int)Preferences.GetValue("OcvAlertsDelay");
                }
                catch (Exception ex)
                {
                    DebugOutput.WriteLine("Fail to obtain OcvAlertsDelay from the manifest file - Error message = {0}", AppConstants.UI_ELEMENT_DEBUG_LEVEL, ex.Message);
                }
                TurnOnOcvWaitTimer(OcvDelay,false);
            }
            else if (_isPrintingNow)
            {
                DebugOutput.WriteLine(" setup print delay delay", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
                TurnOnOcvWaitTimer(10000,true);
            }
            DebugOutput.WriteLine("ProcessOcvLater <<", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
        }

        /// <summary>
        /// Arms the repeating print wait at 10000 ms; the tick limit in
        /// BeginAlertSequenceAfterDonePrinting ends it after 121 ticks at most.
        /// </summary>
        private void WaitForPrintingCompleted()
        {
            TurnOnOcvWaitTimer(10000,true);
        }

        /// <summary>
        /// With ocvOnly true the OCV tokens are removed from apt; with false every token that is
        /// not OCV is removed. Tokens are collected first and removed afterwards so ActualAlerts is
        /// not changed while it is being enumerated.
        /// </summary>
        private void RemoveAlerts(AlertProcessingTools apt, Boolean ocvOnly)
        {
            DebugOutput.WriteLine("RemoveAlerts >>", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
            ArrayList alertsToRemove = new ArrayList();
            if (apt != null)
            {
                if (ocvOnly)
                {
                    DebugOutput.WriteLine("Remove only ocv alerts", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
                    foreach (AlertToken token in apt.ActualAlerts)
                    {
                        if (token.ProductStatusAlertID == UiElementMapper.UiProductStatusAlertID.OCV)
                        {
                            alertsToRemove.Add(token);
                        }
                    }

                }
                else
                {
                    DebugOutput.WriteLine("Remove all but ocv alerts", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
                    foreach (AlertToken token in apt.ActualAlerts)
                    {
                        if (token.ProductStatusAlertID != UiElementMapper.UiProductStatusAlertID.OCV)
                        {
                            alertsToRemove.Add(token);
                        }
                    }
                }

                if (alertsToRemove.Count > 0)
                {
                    foreach (AlertToken token in alertsToRemove)
                    {
                        apt.ActualAlerts.Remove(token);

                    }
                }
            }
            DebugOutput.WriteLine("RemoveAlerts <<", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
        }
        /// <summary>
        /// Looks for a displayed DoorOpen alert that the device no longer reports; such an alert is
        /// retracted and removed from _listOfDisplayedAlerts. The result tells whether the fresh
        /// alerts include an OCV alert. It is false when no door alert is displayed, the door is
        /// still reported or the table is null, and the retraction happens whether an OCV alert is
        /// present or not.
        /// </summary>
        private bool ContainsHPGenuineAndRetractingDoorOpenAlert(LedmAlertsUiElementMapper alertMapper)
        {
            DebugOutput.WriteLine("LEDMXMLStateDevice() containsHPGenuineAndRetractingDoorOpenAlert >>", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
            bool check = false;
            if (_listOfDisplayedAlerts != null)
            {
                if (_listOfDisplayedAlerts.Count > 0)
                {
                    AlertToken alertDoorOpen=null;
                    // Verify there is door alert
                    foreach(AlertToken token in _listOfDisplayedAlerts)
                    {
                       if (token.ProductStatusAlertID == UiElementMapper.UiProductStatusAlertID.DoorOpen)
                        {
                            alertDoorOpen=token;
                            break;
                        }
                    }
                    if (alertDoorOpen != null)
                    {
                        //retrieve the alert table
                        AlertTableData[] alertTable = alertMapper.AlertTable;
                        if (alertTable != null)
                        {
                            //Parse through the alert table using the AlertProcessingTools 
                              AlertProcessingTools apt = new AlertProcessingTools(alertMapper, ClientDevice);
                              if (apt != null)
                              {
                                  // Check that there is no door alert
                                  Boolean noDoorOpen = true;
                                  foreach (AlertToken token in apt.ActualAlerts)
                                  {
                                      if (token.ProductStatusAlertID == UiElementMapper.UiProductStatusAlertID.DoorOpen)
                                      {
                                          noDoorOpen = false;
                                          break;
                                      }
                                  }
                                  // No door open detected and there is HP Genuine Alert - retract door open and return ture
                                  if (noDoorOpen)
                                  {
                                      // Check for HP genuine
                                        foreach (AlertToken token in apt.ActualAlerts)
                                        {
                                            if (token.ProductStatusAlertID == UiElementMapper.UiProductStatusAlertID.OCV)
                                            {
                                                check = true;
                                                DebugOutput.WriteLine("contains hp genuine alerts while retracting the door open alert", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
                                                break;
                                            }
                                        }
                                        // RetractAlert needs the token's index before Remove
                                        // shifts the list, so these two calls must stay in this
                                        // order.
                                        RetractAlert(_listOfDisplayedAlerts.IndexOf(alertDoorOpen));           //Call the retraction for the specified alert
                                       _listOfDisplayedAlerts.Remove(alertDoorOpen);
                                  }
                              }
                        }
                    }                     
                }
            }
            DebugOutput.WriteLine("LEDMXMLStateDevice() containsHPGenuineAndRetractingDoorOpenAlert <<", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
            return check;
        }

        private bool IsOpenDoorAlert(System.Collections.ArrayList alertsList)
        {
            foreach (AlertToken alert in alertsList)
            {
                if (alert.LedmErrorCode.productStatusAlertID.Equals("closeDoorOrCover"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only LEDM tokens can be shown. MildFail, Warning and Alert severities need
        /// SuppliesAlertsWarnings, Error needs SuppliesAlertsErrors, and any other severity is
        /// refused; an Error token with only the warnings setting on gives false.
        /// </summary>
        protected bool CanAlertBeShown(AlertToken token)
        {
            bool check = false;
            DebugOutput.WriteLine("LEDMXMLStateDevice() CanAlertBeShown  " + token.isLedmToken.ToString(), AppConstants.UI_ELEMENT_DEBUG_LEVEL);

            if (token.isLedmToken)
            {
                DebugOutput.WriteLine("LEDMXMLStateDevice() CanAlertBeShown  " + SuppliesAlertsWarnings.ToString() + " " + token.LedmSeverity.ToString(), AppConstants.UI_ELEMENT_DEBUG_LEVEL);

                if ((SuppliesAlertsWarnings) && ((token.LedmSeverity == UiElementMapper.UiAlertSeverity.MildFail) || (token.LedmSeverity == UiElementMapper.UiAlertSeverity.Warning) || (token.LedmSeverity == UiElementMapper.UiAlertSeverity.Alert)) ||
                    ((token.LedmSeverity == UiElementMapper.UiAlertSeverity.Error) && (SuppliesAlertsErrors))) //Fix for 15227
                {
                    check = true;
                }
            }
            return check;
        }

        /// <summary>
        /// True as soon as a supply alert repeats the product status ID of an earlier one;
        /// non-supply alerts are ignored, so two identical non-supply alerts still give false.
        /// </summary>
        protected bool AreThereDuplicatedSuppliesAlerts(System.Collections.ArrayList actualAlerts)
        {
            System.Collections.ArrayList list = new System.Collections.ArrayList();

            foreach (AlertToken token in actualAlerts)
            {
                if (token.IsSupplyAlert)
                {
                    if (!list.Contains(token.ProductStatusAlertID))
                    {
                        list.Add(token.ProductStatusAlertID);
                    }
                    else
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Merges supply alerts that share a product status ID and Repopup value into the first
        /// such token. Each absorbed token's first marker color is appended to its MarkerColors,
        /// and the absorbed tokens are removed. For example, tokens A cyan, B magenta and C yellow
        /// of one ID leave A with cyan, magenta and yellow when A already lists cyan, and B and C
        /// are dropped; lists with fewer than two entries are left alone.
        /// </summary>
        private void CollapseSuppliesAlerts(System.Collections.ArrayList actualAlerts)
        {
            if (actualAlerts != null)
            {
                if (actualAlerts.Count > 1)
                {
                    ArrayList alertsToRemove = new ArrayList();

                    foreach (AlertToken token in actualAlerts)
                    {
                        if (token.IsSupplyAlert)
                        {
                            // A token already absorbed into an earlier one is skipped, so it
                            // cannot gather colors of its own.
                            if (!alertsToRemove.Contains(token))
                            {
                                foreach (AlertToken token2 in actualAlerts)
                                {
                                    if (token2 != token)
                                    {
                                        if ((token2.IsSupplyAlert) &&
                                            (token2.ProductStatusAlertID == token.ProductStatusAlertID) &&
                                            (token2.AlertInfo.Repopup == token.AlertInfo.Repopup) &&
                                            (!alertsToRemove.Contains(token2)))
                                        {
                                            if (token.MarkerColors == null)
                                            {
                                                token.MarkerColors = new ArrayList();
                                            }

                                            token.MarkerColors.Add(token2.MarkerColors[0]);
                                            alertsToRemove.Add(token2);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Removal waits until both loops finish, because changing actualAlerts during
                    // the enumeration would throw.
                    foreach (AlertToken token2 in alertsToRemove)
                    {
                        actualAlerts.Remove(token2);
                    }
                }
            }
        }

        /// <summary>
        /// Sends a test acknowledgement, with argument true, for the first color that is both
        /// supported and flagged, checking black, cyan, magenta and yellow in that order, and
        /// returns the device's reply string. Returns null when the device is disconnected, the
        /// mapper is null or no color qualifies. Callers compare the reply with "400" and "401" to
        /// decide whether to show or authenticate an OCV alert.
        /// </summary>
        protected string SendInvalidLEDMTicket(SuppliesStatusArrayProcessor SSAP)
        {
            DebugOutput.WriteLine("LEDMXMLStateDevice - SendInvalidLEDMTicket >>", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
            string errorMessage=null;
            
            XmlObjectManager objXmlObjectMgr = (XmlObjectManager)ClientDevice["XmlObjectManager"];
            if (objXmlObjectMgr.IsDeviceConnected)
            {
                OCVPageElementMapper OCVPageMapper = (OCVPageElementMapper)objXmlObjectMgr.GetNewSettableUiElementMapper("OCVPageElementMapper");
                if (OCVPageMapper != null)
                {
                    if (SSAP.BlackSupported && SSAP.BlackAlertAcknowlegementForGenuineHP)
                    {
                        errorMessage = OCVPageMapper.BlackCartridgeInsertAcknowledge(true);
                        DebugOutput.WriteLine("LEDMXMLStateDevice() Black Cartridge Acknowledge Test - result =" + errorMessage, AppConstants.UI_ELEMENT_DEBUG_LEVEL);
                    }
                    else if (SSAP.CyanSupported && SSAP.CyanAlertAcknowlegementForGenuineHP)
                    {
                        errorMessage = OCVPageMapper.CyanCartridgeInsertAcknowledge(true);
                        DebugOutput.WriteLine("LEDMXMLStateDevice() Cyan Cartridge Acknowledge Test - result =" + errorMessage, AppConstants.UI_ELEMENT_DEBUG_LEVEL);
                    }
                    else if (SSAP.MagentaSupported && SSAP.MagentaAlertAcknowlegementForGenuineHP)
                    {
                        errorMessage = OCVPageMapper.MagentaCartridgeInsertAcknowledge(true);
                        DebugOutput.WriteLine("LEDMXMLStateDevice() Magenta Cartridge Acknowledge Test - result =" + errorMessage, AppConstants.UI_ELEMENT_DEBUG_LEVEL);
                    }
                    else if (SSAP.YellowSupported && SSAP.YellowAlertAcknowlegementForGenuineHP)
                    {
                        errorMessage = OCVPageMapper.YellowCartridgeInsertAcknowledge(true);
                        DebugOutput.WriteLine("LEDMXMLStateDevice() Yellow Cartridge Acknowledge Test - result =" + errorMessage, AppConstants.UI_ELEMENT_DEBUG_LEVEL);
                    }
                }
            }

            DebugOutput.WriteLine("LEDMXMLStateDevice - SendInvalidLEDMTicket <<", AppConstants.UI_ELEMENT_DEBUG_LEVEL);
            return errorMessage;
        }
            #endregion
    }
}
