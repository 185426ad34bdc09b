namespace Com.HP.App.Alerts
{
    /// <summary>What started an alert pass: the printer's status event, or a print job.</summary>
    public enum AlertTriggerMode
    {
        EventInitiated,
        PrintJobInitiated
    }
}
