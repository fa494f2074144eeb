/*
 * Drives sign-in, app selection, password change, user editing and logout through one
 * AdminEntities context. A POST to Login finds the LOGIN row by USERID and stores it in
 * Session["userid"]. If the row is active and the password verifies, it redirects to Change_Pass
 * when PASSWORD still equals FIRSTPASSWORD, or otherwise to the GET Index, which lists that user's
 * distinct APPMATRIX app names. The POST Index saves the chosen app in Session["appname"] and
 * redirects to that app's Welcome action. Logout clears the session keys set along this path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using FreightApp.Models;

namespace FreightApp.Controllers
{
    public class LoginController : Controller
    {
        /// <summary>
        /// Every action reads and writes through this one context, created per controller instance
        /// and released in Dispose.
        /// </summary>
        private AdminEntities db = new AdminEntities();

        [HttpGet]
        public ActionResult Index(string id = null)
        {
            // Session["dt"] is reset to an empty string on every visit here, and Logout sets it to
            // null.
            Session["dt"] = "";
            if (id == null)
            {
                string msg = "Userid is null, Please login with correct Userid..!";
                return RedirectToAction("Login", "Login", new { msg = msg });
            }
            else
            {
                // The literal id "admin" skips the APPMATRIX lookup and goes to the Index action
                // of the Admin controller.
                if (id == "admin")
                {
                    return RedirectToAction("Index", "Admin");
                }
                else {
                    // Distinct collapses repeated rows, so two APPMATRIX rows with USERID u1 and
                    // APPNAME X give one X. An id with no rows gives an empty list, and the view
                    // still renders.
                    List<string> applist = db.APPMATRIX.Where(c => c.USERID == id).Select(c=>c.APPNAME).Distinct().ToList();
                    ViewBag.applist = applist;
                    return View();
                }
            }
        }

        [HttpPost]
        public ActionResult Index(LOGIN login, string app = null)
        {
            Session["appname"] = app;
            // The app name is used as the controller name, so app "X" redirects to X/Welcome with
            // the USERID as msg. A null app leaves the current controller in place.
            return RedirectToAction("Welcome",app, new { msg = login.USERID });
        }

        [HttpGet]
        public ActionResult Login(string msg)
        {
            ViewBag.msg = msg;
            return View();
        }

        [HttpPost]
        public ActionResult Login(string userid, string pass)
        {
            // Listing the rows and requiring Count == 1 sends both zero matches and duplicate
            // USERID rows to the "does not exist" branch.
            List<LOGIN> l_obj = db.LOGIN.Where(c => c.USERID == userid).ToList();
            if (l_obj.Count == 1)
            {
                LOGIN user = l_obj.First();
                // The user id goes into the session before the status and password checks, and
                // both failure branches below set it back to null.
                Session["userid"] = user.USERID;
                if (user.ACTIVESTATUS == "A")
                {
                    if (Passwords.Verify(pass, user.PASSWORD))
                    {
                        // Edit sets PASSWORD and FIRSTPASSWORD to the same hash. Change_Pass then
                        // overwrites FIRSTPASSWORD, so only an unchanged reset password matches
                        // here.
                        if (user.PASSWORD == user.FIRSTPASSWORD)
                        {
                            return RedirectToAction("Change_Pass", new { ID = user.ID });
                        }
                        else
                        {
                            return RedirectToAction("Index", "Login", new { id = user.USERID });
                        }
                    }
                    else
                    {
                        Session["userid"] = null;
                        ViewBag.msg = "Incorrect UserID or Password , Please Re-enter!";
                        return View("Login");
                    }
                }
                else
                {
                    Session["userid"] = null;
                    ViewBag.msg = "User is not Active.Please Check with your Administrator..!";
                    return View("Login");
                }
            }
            else
            {

                ViewBag.msg = "User does not exist. Please Check with your Administrator..!";
                return View("Login");
            }
        }

        [HttpGet]
        public ActionResult Change_Pass(long ID)
        {
            ViewBag.id = ID;
            return View();
        }

        [HttpPost]
        public ActionResult Change_Pass(string op, string np, long idd)
        {

            // An unknown idd makes Find return null. That case, a missing op and a wrong op all
            // redisplay the same message, with the id kept in ViewBag for the form.
            LOGIN temp = db.LOGIN.Find(idd);

            if (temp == null || op == null || !Passwords.Verify(op, temp.PASSWORD))
            {
                ViewBag.id = idd;
                ViewBag.msg = "Incorrect Old Password , Please Re-enter!";
                return View();
            }

            temp.PASSWORD = Passwords.Hash(np);
            // Overwriting FIRSTPASSWORD makes it differ from the new PASSWORD, so Login stops
            // redirecting this user to Change_Pass.
            temp.FIRSTPASSWORD = "";
            // Marking the entry Modified makes SaveChanges update every column of the row.
            db.Entry(temp).State = System.Data.Entity.EntityState.Modified;
            db.SaveChanges();

            string msg = "You have changed the password successfully";
            return RedirectToAction("Login", new { msg = msg });
        }

        [AdminOnly]
        public ActionResult User_List()
        {

            return View(db.LOGIN.ToList());
        }

        [AdminOnly]
        public ActionResult Edit(long id = 0)
        {
            LOGIN login = db.LOGIN.Find(id);
            if (login == null)
            {
                return HttpNotFound();
            }
            return View(login);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [AdminOnly]
        public ActionResult Edit(LOGIN login)
        {
            if (ModelState.IsValid)
            {
                // The posted PASSWORD is replaced by the hash of Passwords.First, and
                // FIRSTPASSWORD gets the same hash. This makes the user's next Login go to
                // Change_Pass.
                login.PASSWORD = Passwords.Hash(Passwords.First);
                login.FIRSTPASSWORD = login.PASSWORD;
                // The posted LOGIN is attached as Modified, so SaveChanges updates the row with
                // that ID using every posted property.
                db.Entry(login).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();
                return RedirectToAction("User_List");
            }
            return View(login);
        }

        public ActionResult Logout()
        {
            System.Web.Security.FormsAuthentication.SignOut();
            Session.Abandon();
            Session.Clear();
            Response.Cookies.Clear();
            Session.RemoveAll();
            // These are the keys set by Login, Index and the POST Index.
            Session["userid"] = null;
            Session["appname"] = null;
            Session["dt"] = null;
            string msg = "You have successfully logout";
            return RedirectToAction("Login", new { msg = msg });
        }

        protected override void Dispose(bool disposing)
        {
            db.Dispose();
            base.Dispose(disposing);
        }

    }
}
