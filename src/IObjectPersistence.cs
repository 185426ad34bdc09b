using System;
using System.Runtime.Serialization;

namespace Com.HP.App.Alerts
{
    /// <summary>Settings that are saved between runs, in a stream of their own version.</summary>
    public interface IObjectPersistence : ISerializable
    {
        Version Version { get; set; }
    }
}
