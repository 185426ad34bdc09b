using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace Com.HP.App.HPToolkit
{
    /// <summary>The program's texts, read from Strings.xml beside the program.</summary>
    public class StringFactory
    {
        private readonly Hashtable _strings = new Hashtable();

        public StringFactory()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Strings.xml"));
            foreach (XmlElement text in doc.DocumentElement.SelectNodes("string"))
            {
                _strings[text.GetAttribute("key")] = text.InnerText;
            }
        }

        /// <summary>The text of that key, or null when the file has none.</summary>
        public string GetString(string key)
        {
            return (string)_strings[key];
        }
    }
}
