/*
 * Test fixture: each instance owns a fresh temporary folder holding the printer file the stub
 * XmlObjectManager reads and the StateManager data folder, and on Dispose closes open popups and
 * deletes the folder. Static helpers build alert XML, make devices, reach private members by
 * reflection and read popups from Application.OpenForms. Parallel tests are disabled for the
 * assembly because OpenForms and Trace listeners are process-wide, so tests running together would
 * see each other's popups and output.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Com.HP.App.Alerts.Tests
{
    /// <summary>A printer file the test writes, a data folder, and ways to look at the popups.</summary>
    public sealed class Printer : IDisposable
    {
        /// <summary>
        /// The two sets differ only in black's acknowledge flag; the stub reports an OCV alert only
        /// when some supply has acknowledge='true'.
        /// </summary>
        public const string NoneWaiting =
            "<supply color='Black' supported='true' life='4B' acknowledge='false'/>" +
            "<supply color='Cyan' supported='true' life='0A' acknowledge='false'/>";
        public const string BlackWaiting =
            "<supply color='Black' supported='true' life='4B' acknowledge='true'/>" +
            "<supply color='Cyan' supported='true' life='0A' acknowledge='false'/>";

        /// <summary>Mono's local-machine registry for this run; set before anything reads it.</summary>
        public static readonly string Registry = Path.Combine(Path.GetTempPath(), "alerts-registry-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// A new Guid per instance, so each test gets its own printer file and data folder.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "alerts-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Runs once before the class is first used, after the Registry field initializer, so the
        /// variable already names this run's path; only reads of it made after this point see it.
        /// </summary>
        static Printer()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Registry);
        }

        public Printer()
        {
            // Only the outer folder; the StateManager constructor creates DataFolder.
            Directory.CreateDirectory(Folder);
        }

        public string File { get { return Path.Combine(Folder, "printer.xml"); } }

        public string DataFolder { get { return Path.Combine(Folder, "data"); } }

        public void Write(string alerts, string status = "StandingBy", string supplies = NoneWaiting, string password = "", bool connected = true)
        {
            // Values are inserted without escaping, so XML in an argument becomes part of the
            // file, as the tests use for a second status element.
            System.IO.File.WriteAllText(File, String.Format(
                "<printer connected='{0}' model='Test Model' icon='/images/printer.png' password='{1}'><alerts>{2}</alerts><status>{3}</status>{4}</printer>",
                connected ? "true" : "false", password, alerts, status, supplies));
        }

        public static string Alert(string id, string severity, string category, string data)
        {
            // Every alert has priority 1 and exactly one detail.
            return String.Format("<alert id='{0}' severity='{1}' priority='1'><detail category='{2}'>{3}</detail></alert>", id, severity, category, data);
        }

        public static string Low(string color)
        {
            return Alert("CartridgeLow", "Warning", "MarkerColor", color);
        }

        public static readonly string Door = Alert("DoorOpen", "Error", "Location", "front door");
        public static readonly string Ocv = Alert("OCV", "Warning", "MarkerColor", "Black");

        public StateDevice Device(StateManager manager = null)
        {
            // Without a manager each call makes a new StateManager on the same data folder, so a
            // second call loads the settings file the first one saved.
            return (manager ?? new StateManager(DataFolder)).AddDevice(File);
        }

        public static ArrayList Displayed(StateDevice device)
        {
            return (ArrayList)Field(device, "_listOfDisplayedAlerts");
        }

        public static object Field(object target, string name)
        {
            return FieldInfo(target, name).GetValue(target);
        }

        public static object Call(object target, string name, params object[] args)
        {
            // Walks from the runtime type up through its bases, one level at a time, so private
            // methods of base classes are found; a level with overloads of that name makes
            // GetMethod throw AmbiguousMatchException, and no match at all throws
            // MissingMethodException.
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (method != null)
                {
                    return method.Invoke(target, args);
                }
            }
            throw new MissingMethodException(name);
        }

        private static FieldInfo FieldInfo(object target, string name)
        {
            // Only non-public instance fields are searched; when no class in the chain declares
            // the name, type becomes null past object and the GetField call throws
            // NullReferenceException.
            for (Type type = target.GetType(); ; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    return field;
                }
            }
        }

        /// <summary>The popups on the screen.</summary>
        public static LEDMPopupAlert[] Popups()
        {
            // Forms that are open but hidden are not counted, so a popup closed by hiding it drops
            // out.
            return Application.OpenForms.OfType<LEDMPopupAlert>().Where(f => f.Visible).ToArray();
        }

        /// <summary>All the texts a control shows, its children's included.</summary>
        public static string Texts(Control control)
        {
            // Depth first with the parent first, each text on its own line; a form titled "A" with
            // one button "OK" gives "A\nOK\n".
            return control.Text + "\n" + String.Join("\n", control.Controls.Cast<Control>().Select(Texts));
        }

        public static void Click(Form popup)
        {
            // Throws unless the form has exactly one button among its direct children.
            popup.Controls.OfType<Button>().Single().PerformClick();
        }

        /// <summary>What the debug output says while the action runs.</summary>
        public static string DebugOutputOf(Action action)
        {
            StringWriter text = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(text);
            Trace.Listeners.Add(listener);
            try
            {
                action();
            }
            finally
            {
                // Removed even when the action throws; the exception then propagates and nothing
                // is returned.
                Trace.Listeners.Remove(listener);
            }
            return text.ToString();
        }

        public void Dispose()
        {
            // Copied first because closing a form removes it from OpenForms while the loop runs.
            foreach (Form popup in Application.OpenForms.OfType<LEDMPopupAlert>().ToArray())
            {
                popup.Close();
            }
            // Recursive, so the printer file and the data folder with its settings and
            // snoozed-alerts files go too.
            Directory.Delete(Folder, true);
        }
    }
}
