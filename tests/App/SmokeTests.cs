using System.Threading.Tasks;
using Breeze2.Controller.ECAPI;
using CyviVex.ECAPI.Enums;
using Xunit;

namespace CyviVex.Tests.App
{
    public class SmokeTests
    {
        [Fact]
        public async Task EmailMovesSignInToTheCodePage()
        {
            var f = new EngineFixture();
            await new EcapiEndpointInterface(f.Client).PastaEmail("someone@example.com");
            Assert.Equal(ProvisioningPastaPage.ActivationCode, (await f.State()).Provisioning.Pasta.Page);
        }
    }
}
