namespace Com.HP.App.Alerts
{
    /// <summary>
    /// The state a popup reports back in. An open popup is Open (an OCV popup starts in ocvInit),
    /// and reports Close once when it is closed. The OCV popup's one button asks for
    /// ocvAuthenticate, then in ocvAcknowledge for the acknowledgement.
    /// </summary>
    public enum AlertState
    {
        Open,
        Close,
        ocvInit,
        ocvAuthenticate,
        ocvAcknowledge
    }
}
