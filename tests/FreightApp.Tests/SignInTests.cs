/*
 * Checks sign-in, password change and logout through the Login pages. Browser.Admin gives a
 * browser signed in as admin, and AdminTests.CreateUser adds a user whose first password is
 * PASSWORD. The hidden idd on the page reached after sign-in identifies the user for Change_Pass.
 * One test changes the admin's own password and restores it in a finally block, because the other
 * tests sign in with PASSWORD.
 */
using System.Text.RegularExpressions;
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
            // The msg query value is shown in a paragraph, with + decoded to spaces.
            Assert.Contains("<p>see you again</p>", b.Get("/Login/Login?msg=see+you+again"));
        }

        [Fact]
        public void SignInAnswersEachCase()
        {
            var b = new Browser();
            Assert.Contains("User does not exist. Please Check with your Administrator..!", b.SignIn("nobody" + Browser.Unique(), "x"));
            Assert.Contains("Incorrect UserID or Password , Please Re-enter!", b.SignIn("admin", "wrong"));
            // After failed sign-ins the session has no user, so the admin page does not show its
            // user list.
            Assert.DoesNotContain("<h2>Users</h2>", b.Get("/Admin/Index"));
            b.SignIn("admin", "PASSWORD");
            // Signing in with the password PASSWORD leads to the password change page instead of
            // the user's home page.
            Assert.StartsWith("/Login/Change_Pass/", b.Url);

            var admin = Browser.Admin();
            string uid = AdminTests.CreateUser(admin);
            string id = AdminTests.IdOf(admin, uid);
            admin.Post("/Admin/Edit/" + id, "__RequestVerificationToken", Browser.Token(admin.Get("/Admin/Edit/" + id)), "ID", id, "USERID", uid,
                "PASSWORD", "PASSWORD", "FIRSTPASSWORD", "PASSWORD", "REGID", "r" + uid, "ACTIVESTATUS", "I");
            Assert.Contains("User is not Active.Please Check with your Administrator..!", b.SignIn(uid, "PASSWORD"));
        }

        [Fact]
        public void ChangePassRefusesAWrongOldPassword()
        {
            string uid = AdminTests.CreateUser(Browser.Admin());
            var b = new Browser();
            // The new user signs in with PASSWORD, which leads to the change page, and idd is read
            // from its hidden field.
            string idd = Regex.Match(b.SignIn(uid, "PASSWORD"), "name=\"idd\" value=\"(\\d+)\"").Groups[1].Value;
            Assert.Contains("Incorrect Old Password , Please Re-enter!", b.Post("/Login/Change_Pass", "idd", idd, "op", "wrong", "np", "pw1"));
            Assert.Contains("You have changed the password successfully", b.Post("/Login/Change_Pass", "idd", idd, "op", "PASSWORD", "np", "pw1"));
            b.SignIn(uid, "pw1");
            // After changing the password, an ordinary user lands on Login/Index followed by the
            // user id.
            Assert.Equal("/Login/Index/" + uid, b.Url);
        }

        [Fact]
        public void AdminWithItsOwnPasswordReachesAdminIndex()
        {
            // The only test that changes the admin's password; it puts PASSWORD back at once.
            var b = Browser.Admin();
            // Browser.Admin leaves b on the change page, so reloading b.Url gives the admin's idd.
            string idd = Regex.Match(b.Get(b.Url), "name=\"idd\" value=\"(\\d+)\"").Groups[1].Value;
            string landed;
            try
            {
                b.Post("/Login/Change_Pass", "idd", idd, "op", "PASSWORD", "np", "adminpw");
                b.SignIn("admin", "adminpw");
                landed = b.Url;
            }
            finally
            {
                // Runs even if the steps above fail, so the admin's password is always put back.
                AdminTests.ResetPass(b, "admin");
            }
            // The landing page is asserted only after the reset, so a failed assert cannot leave
            // the admin's password changed.
            Assert.Equal("/Admin/Index", landed);
        }

        [Fact]
        public void LogoutEndsTheSession()
        {
            var b = Browser.Admin();
            Assert.Contains("Signed in: admin", b.Get("/Login/Login"));
            Assert.Contains("You have successfully logout", b.Get("/Login/Logout"));
            Assert.DoesNotContain("Signed in", b.Get("/Login/Login"));
            // After logout the admin pages no longer render for this browser.
            Assert.DoesNotContain("<h2>Apps</h2>", b.Get("/Admin/appIndex"));
        }
    }
}
