/*
 * Drives the admin and login pages for users, apps, views and view access end to end through
 * Browser sessions, checking page text, redirect URLs and short Y/N or Success/Failed replies.
 * Each test starts from Browser.Admin() and makes a fresh user with a unique ID, so no test
 * depends on another's users. CreateUser, IdOf, FirstSignIn and ResetPass are the shared steps.
 * FirstSignIn must follow CreateUser or a reset, since it signs in with PASSWORD. Most admin forms
 * are posted with the antiforgery token read from the page that holds the form.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace FreightApp.Tests
{
    public class AdminTests
    {
        /// <summary>The admin creates a user (first password PASSWORD) and gets its user ID.</summary>
        internal static string CreateUser(Browser admin)
        {
            // The user ID is unique per call, and the registration ID is the same with an r in
            // front, which later tests check for.
            string uid = "u" + Browser.Unique();
            admin.Post("/Admin/Create", "__RequestVerificationToken", Browser.Token(admin.Get("/Admin/Create")), "USERID", uid, "REGID", "r" + uid);
            return uid;
        }

        internal static string IdOf(Browser admin, string uid) =>
            Regex.Match(admin.Get("/Admin/Index"), uid + "</td>.*?/Admin/Edit/(\\d+)", RegexOptions.Singleline).Groups[1].Value;

        /// <summary>A new user signs in with PASSWORD and sets its own password.</summary>
        internal static Browser FirstSignIn(string uid, string np)
        {
            var b = new Browser();
            string page = b.SignIn(uid, "PASSWORD");
            // The page reached with PASSWORD carries the user's row ID in a hidden idd field,
            // which Change_Pass needs along with the old and new passwords.
            b.Post("/Login/Change_Pass", "idd", Regex.Match(page, "name=\"idd\" value=\"(\\d+)\"").Groups[1].Value, "op", "PASSWORD", "np", np);
            return b;
        }

        /// <summary>The admin resets a user's password with the Reset password form of the users page.</summary>
        internal static void ResetPass(Browser admin, string uid)
        {
            string page = admin.Get("/Admin/Index");
            // Goes through the index page's ResetPass form for this uid with its token, unlike the
            // plain GET that the reset test shows does nothing.
            admin.Submit(page, "ResetPass/" + uid, "__RequestVerificationToken", Browser.Token(page));
        }

        [Fact]
        public void GrantedViewIsLinkedOnWelcomeUntilRevoked()
        {
            var admin = Browser.Admin();
            string uid = CreateUser(admin);
            admin.Post("/Admin/createApp", "__RequestVerificationToken", Browser.Token(admin.Get("/Admin/appIndex")), "APPNAME", "Freight");
            // chkUniqueApp answers Y once the app name exists, as chkUniqueUser does for user IDs.
            Assert.Equal("Y", admin.Submit(admin.Get("/Admin/appIndex"), "chkUniqueApp", "app", "Freight"));
            string appId = Regex.Match(admin.Get("/Admin/appIndex"), "Freight</td><td><a href=\"/Admin/createAppV\\?idd=(\\d+)").Groups[1].Value;
            Assert.Contains("name=\"app_n\" value=\"Freight\"", admin.Get("/Admin/createAppV?idd=" + appId));
            // An idd of 0 names no app, and the page answers 404.
            admin.Get("/Admin/createAppV?idd=0");
            Assert.Equal(System.Net.HttpStatusCode.NotFound, admin.Status);
            admin.Post("/Admin/createAppV_save", "app_n", "Freight", "app_v", "cust_index");
            // A view saved after an empty one takes the empty one's place, not the first view's.
            admin.Post("/Admin/createAppV_save", "app_n", "Freight", "app_v", "");
            admin.Post("/Admin/createAppV_save", "app_n", "Freight", "app_v", "trans_index");
            string views = admin.Get("/Admin/createAppV?idd=" + appId);
            Assert.Contains("<li>cust_index</li>", views);
            Assert.Contains("<li>trans_index</li>", views);

            Assert.Contains(uid, admin.Get("/Admin/mapUser"));
            // Mapping the user to Freight is what makes the dashboard offer it one checkbox per
            // view, valued uid,view,c.
            Assert.Equal("Success", admin.Post("/Admin/mapUser_save", "app", "Freight", "usr", uid));
            Assert.Contains("href=\"/Admin/dashboard?app=Freight\"", admin.Get("/Admin/application_v"));
            Assert.Contains("value=\"" + uid + ",cust_index,c\"", admin.Get("/Admin/dashboard?app=Freight"));
            // A trailing c grants the view; the same value ending in u revokes it further down.
            Assert.Equal("Success", admin.Post("/Admin/save_access", "p", uid + ",cust_index,c"));
            Assert.Contains("<td>" + uid + "</td><td>cust_index</td></tr>", admin.Get("/Admin/dashboard?app=Freight"));

            // The user replaces its first password and then signs in with the new one, landing on
            // an app chooser that lists Freight.
            var user = FirstSignIn(uid, "pw1");
            string apps = user.SignIn(uid, "pw1");
            Assert.Equal("/Login/Index/" + uid, user.Url);
            Assert.Contains("<option>Freight</option>", apps);
            string welcome = user.Post("/Login/Index", "USERID", uid, "app", "Freight");
            Assert.Equal("/Freight/Welcome", user.Url);
            Assert.Contains("href=\"/Freight/cust_index\"", welcome);
            // Only granted views are linked: trans_index belongs to the app but was never granted.
            Assert.DoesNotContain("trans_index", welcome);
            // get_viewlist1 answers Success or Failed for whether the signed-in user may open that
            // view.
            Assert.Equal("Success", user.Get("/Admin/get_viewlist1?liid=cust_index"));

            admin.Post("/Admin/save_access", "p", uid + ",cust_index,u");
            // Revoking takes effect for a session that is already signed in, with no new sign-in.
            Assert.DoesNotContain("cust_index", user.Get("/Freight/Welcome"));
            Assert.Equal("Failed", user.Get("/Admin/get_viewlist1?liid=cust_index"));
        }

        [Fact]
        public void UsersAreCreatedEditedAndDeleted()
        {
            var admin = Browser.Admin();
            string uid = CreateUser(admin);
            // Asks whether a user ID or registration ID is taken: Y when it is, N when it is free.
            string Taken(string flag, string userid) => admin.Submit(admin.Get("/Admin/Create"), "chkUniqueUser", "userid", userid, "flag", flag);
            Assert.Equal("Y", Taken("userid", uid));
            Assert.Equal("Y", Taken("regid", "r" + uid));
            string id = IdOf(admin, uid);
            string edit = admin.Get("/Admin/Edit/" + id);
            // The first password is kept hashed, not as the text a user types.
            Assert.DoesNotContain("value=\"PASSWORD\"", edit);
            // Edit takes the whole user posted back, and only REGID changes here, to x plus the
            // uid.
            admin.Post("/Admin/Edit/" + id, "__RequestVerificationToken", Browser.Token(edit), "ID", id, "USERID", uid,
                "PASSWORD", "PASSWORD", "FIRSTPASSWORD", "PASSWORD", "REGID", "x" + uid, "ACTIVESTATUS", "A");
            Assert.Contains("<td>" + uid + "</td><td>x" + uid + "</td>", admin.Get("/Admin/Index"));

            // The token comes from the delete confirmation page; the POST deletes the user and
            // redirects to the index.
            admin.Post("/Admin/Delete/" + id, "__RequestVerificationToken", Browser.Token(admin.Get("/Admin/Delete/" + id)));
            Assert.Equal("/Admin/Index", admin.Url);
            Assert.DoesNotContain(uid, admin.Get("/Admin/Index"));
            // Once deleted, the user ID is free again.
            Assert.Equal("N", Taken("userid", uid));
        }

        [Fact]
        public void ResetPassAndLoginEditBringBackTheFirstPassword()
        {
            var admin = Browser.Admin();
            string uid = CreateUser(admin), id = IdOf(admin, uid);
            // b is a separate session used only to test sign-ins; FirstSignIn works in a session
            // of its own.
            var b = new Browser();
            FirstSignIn(uid, "pw1");
            // A plain GET, such as a link from another site, resets nothing.
            admin.Get("/Admin/ResetPass/" + uid);
            // pw1 still works after the GET, so nothing was reset.
            b.SignIn(uid, "pw1");
            Assert.Equal("/Login/Index/" + uid, b.Url);
            ResetPass(admin, uid);
            Assert.Equal("/Admin/Index", admin.Url);
            // After a reset PASSWORD works again and leads to the password change page for the row
            // ID, as for a new user.
            b.SignIn(uid, "PASSWORD");
            Assert.Equal("/Login/Change_Pass/" + id, b.Url);

            FirstSignIn(uid, "pw2");
            // The user list link is read from the admin index rather than written out, and that
            // list must link each user to /Login/Edit.
            string list = Regex.Match(admin.Get("/Admin/Index"), "href=\"([^\"]*/User_List)\"").Groups[1].Value;
            Assert.Contains("href=\"/Login/Edit/" + id + "\"", admin.Get(list));
            // Nobody but the admin sees the user list or resets through it.
            var visitor = new Browser();
            Assert.DoesNotContain(uid, visitor.Get(list));
            // The visitor is not signed in and posts no token; pw2 still working below shows the
            // post changed nothing.
            visitor.Post("/Login/Edit", "ID", id, "USERID", uid, "REGID", "r" + uid, "ACTIVESTATUS", "A");
            b.SignIn(uid, "pw2");
            Assert.Equal("/Login/Index/" + uid, b.Url);
            string loginEdit = admin.Get("/Login/Edit/" + id);
            Assert.Contains("value=\"r" + uid + "\"", loginEdit);
            // The admin's Login/Edit post with its token redirects to the user list and puts the
            // password back to PASSWORD.
            admin.Post("/Login/Edit", "__RequestVerificationToken", Browser.Token(loginEdit), "ID", id, "USERID", uid, "REGID", "r" + uid, "ACTIVESTATUS", "A");
            Assert.Equal("/Login/User_List", admin.Url);
            b.SignIn(uid, "PASSWORD");
            Assert.Equal("/Login/Change_Pass/" + id, b.Url);
        }

        [Fact]
        public void UsersAreMappedToAppsAndRemoved()
        {
            var admin = Browser.Admin();
            string uid = CreateUser(admin);
            admin.Post("/Admin/createApp", "__RequestVerificationToken", Browser.Token(admin.Get("/Admin/appIndex")), "APPNAME", "Freight");
            // addAppUser lists, each after a comma, the admin's apps that the user does not hold
            // yet.
            string Lacks() => admin.Submit(admin.Get("/Admin/mapUser"), "addAppUser", "a", uid);
            Assert.Contains(",Freight", Lacks());
            // Matches the user's Freight mapping row and captures its delete ID.
            string row = "<td>Freight</td><td>" + uid + "</td><td><a href=\"/Admin/mapUser_Delete/(\\d+)\"";
            Assert.Contains("name=\"APPNAME\"", admin.Get("/Admin/mapUser_Create"));
            admin.Post("/Admin/mapUser_Create", "USERID", uid, "APPNAME", "Freight");
            Assert.Equal("/Admin/mapUser", admin.Url);
            Assert.Matches(row, admin.Get("/Admin/mapUser"));
            // Listing the mappings for one uid leaves out the admin's own rows.
            Assert.DoesNotContain("<td>admin</td>", admin.Submit(admin.Get("/Admin/mapUser"), "mapUser", "uid", uid));
            // Holding all the admin's apps (Freight alone here), the user lacks none.
            Assert.Equal("", Lacks());
            // delAppUser removes the mapping by app name and user and answers Success.
            Assert.Equal("Success", admin.Submit(admin.Get("/Admin/mapUser"), "delAppUser", "appname", "Freight", "username", uid));
            Assert.DoesNotMatch(row, admin.Get("/Admin/mapUser"));

            // Mapped again, this time through mapUser_save, so that the mapUser_Delete
            // confirmation path can be tested.
            admin.Post("/Admin/mapUser_save", "app", "Freight", "usr", uid);
            string id = Regex.Match(admin.Get("/Admin/mapUser"), row).Groups[1].Value;
            admin.Post("/Admin/mapUser_Delete/" + id, "__RequestVerificationToken", Browser.Token(admin.Get("/Admin/mapUser_Delete/" + id)));
            Assert.Equal("/Admin/mapUser", admin.Url);
            Assert.DoesNotMatch(row, admin.Get("/Admin/mapUser"));
        }
    }
}
