using System;

namespace Com.HP.App.Alerts
{
    /// <summary>Raised by a popup when it reports back; the sender is the popup.</summary>
    public delegate void PopupCallBackHandler(object sender, EventArgs args);
}
