using Xunit;
[assembly: CollectionBehavior(DisableTestParallelization = true)]
namespace Com.HP.App.Alerts.Tests
{
    public class Smoke
    {
        [Fact]
        public void Runs()
        {
            var f = new System.Windows.Forms.Form();
            f.Show();
            Assert.True(System.Windows.Forms.Application.OpenForms.Count > 0);
            f.Close();
        }
    }
}
