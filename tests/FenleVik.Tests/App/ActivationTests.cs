using System.Threading.Tasks;
using FenleVik.Client.Core.ViewModels.User;
using Xunit;

namespace FenleVik.Tests.App
{
    [Collection("HOME")]
    public class ActivationTests
    {
        [Fact]
        public async Task Skip_CreatesTheImplicitAccountAndStartsTheSession()
        {
            await using var app = new AppHost();
            app.Activate();
            Assert.IsType<SignUpAskViewModel>(AppHost.ViewModel);
            var seen = app.Do("tap Skip", "show");
            Assert.Contains("HomeFragment", seen);
        }
    }
}
