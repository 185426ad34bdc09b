using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Com.HP.App.HPToolkit.HPDevice;

namespace Com.HP.App.Alerts
{
    /// <summary>
    /// The alert state of one printer: its alert settings, the alerts it shows, its timers and
    /// its snoozed alerts. A new device starts with every alert setting on.
    /// </summary>
    [Serializable]
    public abstract class StateDevice : ISerializable
    {
        protected bool _alertSystemOn = true;
        protected bool _isShowAlertsAnytime = true;
        protected bool _isPrintingAlerts = true;
        protected bool _isSuppliesAlertsWarnings = true;
        protected bool _isSuppliesAlertsErrors = true;
        protected bool _isPopup = true;
        protected bool _isSystray = true;

        protected ArrayList _listOfDisplayedAlerts = new ArrayList();
        protected StateManager _parent;

        protected Timer _ocvAlertTimer;
        protected bool _ocvAlertTimerActive;
        protected int _ocvAlertTimerCount;

        protected int _snoozeTimerInterval = 60000;
        protected int _numberOfSnoozedAlerts;
        private Timer _snoozeTimer;

        protected StateDevice(string Address, string Name, string Port, StateManager Parent)
        {
            DevPort = Port;
            _parent = Parent;
        }

        /// <summary>
        /// Reads nothing itself: the derived class reads what its GetObjectData writes, and whoever
        /// loads the device joins it again to its manager and printer.
        /// </summary>
        protected StateDevice(SerializationInfo info, StreamingContext context)
        {
        }

        public abstract Version Version { get; set; }

        public abstract void GetObjectData(SerializationInfo info, StreamingContext context);

        public abstract void BeginAlertsSequence(AlertTriggerMode triggerMode, bool calledByInstaller);

        public abstract Form CreateAlertInfoAndExecute(AlertToken token);

        /// <summary>Closes the popup of the displayed alert at that index.</summary>
        protected abstract void RetractAlert(int alertIndex);

        public abstract void OnAlertTimerTick(object sender, EventArgs e);

        public bool AlertSystemOn { get { return _alertSystemOn; } set { _alertSystemOn = value; } }
        public bool ShowAlertsAnytime { get { return _isShowAlertsAnytime; } set { _isShowAlertsAnytime = value; } }
        public bool PrintingAlerts { get { return _isPrintingAlerts; } set { _isPrintingAlerts = value; } }
        public bool SuppliesAlertsWarnings { get { return _isSuppliesAlertsWarnings; } set { _isSuppliesAlertsWarnings = value; } }
        public bool SuppliesAlertsErrors { get { return _isSuppliesAlertsErrors; } set { _isSuppliesAlertsErrors = value; } }
        public bool Popup { get { return _isPopup; } set { _isPopup = value; } }
        public bool Systray { get { return _isSystray; } set { _isSystray = value; } }

        public string DevPort { get; set; }
        public Device ClientDevice { get; set; }
        public StateManager Parent { get { return _parent; } set { _parent = value; } }

        /// <summary>The timer that polls the printer until it is done printing.</summary>
        public Timer AlertTimer { get; set; }
        public bool AlertTimerActive { get; set; }
        public int AlertTimerInterval { get; set; }

        /// <summary>The timer that waits for valid supplies data.</summary>
        public Timer AlertWaitTimer { get; set; }
        public int AlertWaitTimerCount { get; set; }

        public void RetractAllAlerts()
        {
            for (int i = 0; i < _listOfDisplayedAlerts.Count; i++)
            {
                RetractAlert(i);
            }
        }

        /// <summary>Drops the alerts of that kind: "PrinterError" is every alert but the supply alerts.</summary>
        protected void ModifyAlertTokenList(AlertProcessingTools alerts, string kind)
        {
            ArrayList alertsToRemove = new ArrayList();
            foreach (AlertToken token in alerts.ActualAlerts)
            {
                if (kind == "PrinterError" && !token.IsSupplyAlert)
                {
                    alertsToRemove.Add(token);
                }
            }
            foreach (AlertToken token in alertsToRemove)
            {
                alerts.ActualAlerts.Remove(token);
            }
        }

        /// <summary>The picture of that name beside the program, or null when there is none.</summary>
        protected Image GetDeviceImage(string name)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
            return File.Exists(path) ? Image.FromFile(path) : null;
        }

        #region Snooze

        /// <summary>
        /// A reported alert that is snoozed and still in its time is tracked without being shown
        /// until then; one whose time has passed leaves the store and shows as new.
        /// </summary>
        protected void RebootReactivationOfSnoozedAlerts(ArrayList alerts)
        {
            bool storeChanged = false;
            foreach (AlertToken token in alerts)
            {
                foreach (StateManager.SnoozedAlert snoozed in SnoozedAlertsOf(token))
                {
                    if (snoozed.TimeToShow > DateTime.Now)
                    {
                        token.AlertInfo.Repopup = true;
                        token.AlertInfo.SpecificTimeToShow = snoozed.TimeToShow;
                        token.AlertInfo.TimeSpanTillShow = snoozed.TimeSpanTillShow;
                        CreateSnoozeTimer();
                    }
                    else
                    {
                        _parent.SnoozedAlerts.Remove(snoozed);
                        storeChanged = true;
                    }
                }
            }
            if (storeChanged)
            {
                _parent.StoreSnoozedAlerts();
            }
        }

        protected void CreateSnoozeTimer()
        {
            if (_snoozeTimer == null)
            {
                _snoozeTimer = new Timer();
                _snoozeTimer.Interval = _snoozeTimerInterval;
                _snoozeTimer.Tick += new EventHandler(OnSnoozeTimerTick);
                _snoozeTimer.Start();
            }
        }

        /// <summary>
        /// Shows again, as a new popup, each snoozed alert whose time has come, and stops when
        /// nothing is snoozed any more.
        /// </summary>
        private void OnSnoozeTimerTick(object sender, EventArgs e)
        {
            bool stillSnoozed = false;
            foreach (AlertToken token in _listOfDisplayedAlerts)
            {
                if (token.AlertInfo.Repopup)
                {
                    if (token.AlertInfo.SpecificTimeToShow > DateTime.Now)
                    {
                        stillSnoozed = true;
                        continue;
                    }
                    token.AlertInfo.Repopup = false;
                    foreach (StateManager.SnoozedAlert snoozed in SnoozedAlertsOf(token))
                    {
                        _parent.SnoozedAlerts.Remove(snoozed);
                    }
                    _parent.StoreSnoozedAlerts();
                    if (token.LedmPopupAlert != null)
                    {
                        token.LedmPopupAlert.Dispose();
                    }
                    token.LedmPopupAlert = (LEDMPopupAlert)CreateAlertInfoAndExecute(token);
                }
            }
            if (!stillSnoozed)
            {
                _snoozeTimer.Stop();
                _snoozeTimer.Dispose();
                _snoozeTimer = null;
            }
        }

        /// <summary>
        /// This device's stored snoozes of the alert: the same alert, or, for a supply alert, the
        /// same alert ID for one of its colours.
        /// </summary>
        private ArrayList SnoozedAlertsOf(AlertToken token)
        {
            ArrayList found = new ArrayList();
            foreach (StateManager.SnoozedAlert snoozed in _parent.SnoozedAlerts)
            {
                if (snoozed.Port == DevPort &&
                    (snoozed.Alert.ToString() == token.LedmErrorCode.ToString() ||
                    snoozed.Alert.productStatusAlertID == token.ProductStatusAlertID && token.MarkerColors != null &&
                    token.MarkerColors.Contains(snoozed.Alert.alertDetails[0]._alertDetailsData)))
                {
                    found.Add(snoozed);
                }
            }
            return found;
        }

        #endregion
    }
}
