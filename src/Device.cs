using System.Collections;

namespace Com.HP.App.HPToolkit.HPDevice
{
    /// <summary>A printer as the program knows it: its names, and named objects and values.</summary>
    public class Device
    {
        private readonly Hashtable _values = new Hashtable();

        public Device(string friendlyName, string modelName)
        {
            FriendlyName = friendlyName;
            ModelName = modelName;
        }

        public string FriendlyName { get; private set; }

        public string ModelName { get; private set; }

        /// <summary>The object or value of that name, or null when there is none.</summary>
        public object this[string name]
        {
            get { return _values[name]; }
            set { _values[name] = value; }
        }
    }
}
