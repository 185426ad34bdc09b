namespace Com.HP.App.HPToolkit
{
    /// <summary>What the views of a device are made with: its strings.</summary>
    public class ViewProcessor
    {
        public ViewProcessor(StringFactory stringFactory)
        {
            StringFactory = stringFactory;
        }

        public StringFactory StringFactory { get; private set; }
    }
}
