using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace Com.HP.App.HPTools
{
    /// <summary>
    /// The program's settings from its manifest, AlertsManifest.xml beside the program. A value
    /// that is a whole number comes back as an int, any other as a string.
    /// </summary>
    public static class Preferences
    {
        private static Hashtable _values;

        public static object GetValue(string name)
        {
            if (_values == null)
            {
                Hashtable values = new Hashtable();
                XmlDocument doc = new XmlDocument();
                doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AlertsManifest.xml"));
                foreach (XmlElement value in doc.DocumentElement.SelectNodes("value"))
                {
                    int number;
                    values[value.GetAttribute("name")] = Int32.TryParse(value.InnerText, out number) ? (object)number : value.InnerText;
                }
                _values = values;
            }
            return _values[name];
        }
    }
}
