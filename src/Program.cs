using System;
using System.IO;
using System.Windows.Forms;

namespace Com.HP.App.Alerts
{
    public static class Program
    {
        /// <summary>
        /// Alerts.exe PRINTER [print|install]: watches the printer at that address. "print" starts
        /// with a print job, "install" as the installer starting the program.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Alerts.exe PRINTER [print|install]");
                Environment.Exit(2);
            }
            string trigger = args.Length > 1 ? args[1] : "";
            StateManager manager = new StateManager(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Alerts"));
            StateDevice device = manager.AddDevice(args[0]);
            device.BeginAlertsSequence(trigger == "print" ? AlertTriggerMode.PrintJobInitiated : AlertTriggerMode.EventInitiated, trigger == "install");
            manager.StartStatusEvents();
            Application.Run();
        }
    }
}
