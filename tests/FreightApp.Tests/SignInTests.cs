using Xunit;

namespace FreightApp.Tests
{
    public class SignInTests
    {
        [Fact]
        public void StartPageIsTheSignInFormAndShowsItsMessage()
        {
            var b = new Browser();
            string page = b.Get("/");
            Assert.Contains("name=\"userid\"", page);
            Assert.Contains("name=\"pass\"", page);
            Assert.Contains("<p>see you again</p>", b.Get("/Login/Login?msg=see+you+again"));
        }
    }
}
