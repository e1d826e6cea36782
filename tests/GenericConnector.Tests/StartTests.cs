using System.Threading.Tasks;
using Android.Runtime;
using GenericConnector.TargetList.View;
using Xunit;

namespace GenericConnector.Tests
{
    public class StartTests : PhoneTest
    {
        [Fact]
        public async Task LauncherIntentOpensTheTargetListWithTheStoredConnections()
        {
            await StoreAsync(Anna("Office"));

            var screen = Start();

            Assert.IsType<TargetListPage>(Phone.CurrentPage);
            Assert.Contains("Office | anna@" + Address, screen);
        }
    }
}
