/*
 * Keeps one device per printer address and stores state with SoapFormatter in one data folder: a
 * settings file per address and a single file for the snoozed-alerts list. The constructor creates
 * the folder and loads that list if its file exists. AddDevice either loads a device's saved
 * settings or makes and saves a new device, then attaches it to this manager and to a fresh client
 * device and keeps it. StartStatusEvents starts a Windows Forms timer whose ticks run the alert
 * sequence of every kept device. Snoozed alerts added here stay in memory until StoreSnoozedAlerts
 * writes them.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Windows.Forms;
using Com.HP.App.HPAppTools;
using Com.HP.App.HPToolkit;
using Com.HP.App.HPToolkit.HPDevice;
using Com.HP.App.HPTools;
using Com.HP.App.HPTools.HPDebug;
using Com.HP.HPXML;
using Com.HP.HPXML.Mapper;

namespace Com.HP.App.Alerts
{
    /// <summary>
    /// Makes the devices for the printers, keeps their settings and their snoozed alerts in the
    /// data folder, and raises the printers' status event.
    /// </summary>
    public class StateManager
    {
        /// <summary>
        /// An alert of a device's port that shows again at TimeToShow. The times are saved as
        /// text: Mono's SoapFormatter does not read a DateTime back.
        /// </summary>
        [Serializable]
        public class SnoozedAlert : ISerializable
        {
            public string Port;
            public DateTime TimeToShow;
            public TimeSpan TimeSpanTillShow;
            public AlertTableData Alert;

            public SnoozedAlert()
            {
            }

            /// <summary>
            /// Deserialization constructor for the formatter; it reads back the strings
            /// GetObjectData wrote, under the same names. A parse failure here propagates out of
            /// the formatter, and for the snoozed-alerts file out of the StateManager constructor,
            /// whose Read is not caught.
            /// </summary>
            protected SnoozedAlert(SerializationInfo info, StreamingContext context)
            {
                Port = info.GetString("Port");
                // RoundtripKind keeps the DateTimeKind of the "o" text, so a Utc time comes back
                // as Utc and is not shifted to local time.
                TimeToShow = DateTime.Parse(info.GetString("TimeToShow"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                TimeSpanTillShow = TimeSpan.Parse(info.GetString("TimeSpanTillShow"), CultureInfo.InvariantCulture);
                Alert = (AlertTableData)info.GetValue("Alert", typeof(AlertTableData));
            }

            /// <summary>
            /// Every value is written under a name the deserialization constructor reads; a new
            /// field must be added to both.
            /// </summary>
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                info.AddValue("Port", Port);
                info.AddValue("TimeToShow", TimeToShow.ToString("o", CultureInfo.InvariantCulture));
                // "c" writes the invariant form, e.g. one day, two hours and three minutes as
                // "1.02:03:00", which TimeSpan.Parse with the invariant culture reads back.
                info.AddValue("TimeSpanTillShow", TimeSpanTillShow.ToString("c", CultureInfo.InvariantCulture));
                info.AddValue("Alert", Alert);
            }
        }

        private readonly string _dataFolder;
        /// <summary>
        /// Every device AddDevice returned, in order; the status timer walks this list, and nothing
        /// in this class removes from it.
        /// </summary>
        private readonly ArrayList _devices = new ArrayList();
        private Timer _statusEventTimer;

        public StateManager(string dataFolder)
        {
            _dataFolder = dataFolder;
            Directory.CreateDirectory(dataFolder);
            // Without the file the list starts empty; with it, the cast expects the ArrayList that
            // StoreSnoozedAlerts wrote.
            SnoozedAlerts = File.Exists(SnoozedAlertsFile) ? (ArrayList)Read(SnoozedAlertsFile) : new ArrayList();
        }

        public ArrayList SnoozedAlerts { get; private set; }

        private string SnoozedAlertsFile
        {
            // One file for all devices of this manager; entries are told apart by their Port.
            get { return Path.Combine(_dataFolder, "SnoozedAlerts.soap"); }
        }

        /// <summary>
        /// The device of the printer at that address: loaded with its saved settings, or made
        /// new with its settings saved; either way joined to this manager and to the printer.
        /// </summary>
        public StateDevice AddDevice(string address)
        {
            string settings = SettingsFile(address);
            StateDevice device = null;
            if (File.Exists(settings))
            {
                // A settings file that cannot be read or is not a StateDevice is logged and the
                // defaults are used, but because the file still exists the save below is skipped,
                // so it stays on disk and fails the same way next time.
                try
                {
                    device = (StateDevice)Read(settings);
                }
                catch (Exception ex)
                {
                    DebugOutput.WriteLine("StateManager: the settings in {0} are not loaded, the defaults are used: {1}",
                        AppConstants.DEFAULT_DEBUG_LEVEL, settings, ex.GetBaseException().Message);
                }
            }
            if (device == null)
            {
                device = new LEDMXMLStateDevice(address, address, address, this);
                if (!File.Exists(settings))
                {
                    SaveSettings(device);
                }
            }
            // Assigned on both paths, so whatever a loaded settings file held for these members is
            // replaced by this manager, the current address, a new client device and the current
            // preference.
            device.Parent = this;
            device.DevPort = address;
            device.ClientDevice = CreateClientDevice(address);
            device.AlertTimerInterval = (int)Preferences.GetValue("AlertTimerInterval");
            // Nothing checks for duplicates: adding the same address twice keeps two devices, and
            // both get status ticks.
            _devices.Add(device);
            return device;
        }

        public void SaveSettings(StateDevice device)
        {
            Write(SettingsFile(device.DevPort), device);
        }

        public void AddSnoozedLEDMAlert(string port, DateTime timeToShow, TimeSpan span, AlertTableData alert)
        {
            SnoozedAlert snoozed = new SnoozedAlert();
            snoozed.Port = port;
            snoozed.TimeToShow = timeToShow;
            snoozed.TimeSpanTillShow = span;
            snoozed.Alert = alert;
            // Kept only in memory; StoreSnoozedAlerts persists the list.
            SnoozedAlerts.Add(snoozed);
        }

        public void StoreSnoozedAlerts()
        {
            // File.Create truncates, so the file always holds exactly the current list.
            Write(SnoozedAlertsFile, SnoozedAlerts);
        }

        /// <summary>Raises the printers' status event at the manifest's interval.</summary>
        public void StartStatusEvents()
        {
            // Interval is in milliseconds, and a Windows Forms timer ticks only while the creating
            // thread runs a message loop.
            _statusEventTimer = new Timer();
            _statusEventTimer.Interval = (int)Preferences.GetValue("AlertTimerInterval");
            _statusEventTimer.Tick += new EventHandler(OnStatusEvent);
            _statusEventTimer.Start();
        }

        private void OnStatusEvent(object sender, EventArgs e)
        {
            foreach (StateDevice device in _devices)
            {
                // Each tick first starts an event-initiated alert sequence for the device, then
                // passes the same tick on to it.
                device.BeginAlertsSequence(AlertTriggerMode.EventInitiated, false);
                device.OnAlertTimerTick(sender, e);
            }
        }

        private static Device CreateClientDevice(string address)
        {
            // Each client device gets its own printer manager and its own StringFactory, which
            // reloads Strings.xml when constructed.
            XmlObjectManager printer = new XmlObjectManager(address);
            bool connected = printer.IsDeviceConnected;
            // The model name and icon are read only when the printer reports itself connected;
            // otherwise both are null.
            Device device = new Device(address, connected ? printer.ModelName : null);
            device["XmlObjectManager"] = printer;
            device["ViewProcessor"] = new ViewProcessor(new StringFactory());
            device["iconURL"] = connected ? printer.IconURL : null;
            foreach (string name in new string[] { "DefaultAlertPicture", "suppliesFraudInfoURL", "directIESOLink", "suppliesReturnAndRecyclingURL" })
            {
                device[name] = Preferences.GetValue(name);
            }
            return device;
        }

        /// <summary>
        /// Each character the platform forbids in a file name becomes '_', so where '/' is
        /// forbidden "/tmp/p.xml" gives "_tmp_p.xml.soap"; addresses differing only in such
        /// characters, like "a/b" and "a_b", share one file.
        /// </summary>
        private string SettingsFile(string address)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                address = address.Replace(c, '_');
            }
            return Path.Combine(_dataFolder, address + ".soap");
        }

        private static object Read(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return new SoapFormatter().Deserialize(stream);
            }
        }

        private static void Write(string path, object graph)
        {
            using (FileStream stream = File.Create(path))
            {
                new SoapFormatter().Serialize(stream, graph);
            }
        }
    }
}
