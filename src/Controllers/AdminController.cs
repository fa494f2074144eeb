/*
 * An ASP.NET MVC controller that manages login accounts, applications and their views, and two
 * mapping tables, all through one AdminEntities context. LOGIN rows get create, edit, delete and
 * password-reset screens. APPLICATION rows pair an app name with a view name, APPMATRIX links
 * users to apps, and ACCESSMATRIX links users to single views. Several actions return plain
 * strings such as "Y"/"N", "Success"/"Failed" or delimited lists instead of views. Many actions
 * read Session["userid"], and get_viewlist also reads Session["appname"], so those keys must
 * already be set in the session.
 */
using FreightApp.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace FreightApp.Controllers
{
    public class AdminController : Controller
    {
        /// <summary>
        /// Created with each controller instance, shared by every action, and released in Dispose.
        /// </summary>
        private AdminEntities db = new AdminEntities();

        //
        // GET: /Admin/

        [AdminOnly]
        public ActionResult Index()
        {
            // Lists every LOGIN row without any filter.
            return View(db.LOGIN.ToList());
        }

        [AdminOnly]
        public ActionResult Create()
        {
            return View();
        }

        //
        // POST: /Admin/Create
       [HttpPost]
        [ValidateAntiForgeryToken]
        [AdminOnly]
        public ActionResult Create(LOGIN login)
        {
            if (ModelState.IsValid)
            {
                // A new account's password is always the hash of Passwords.First, and
                // FIRSTPASSWORD gets the same hash; ACTIVESTATUS is forced to "A" whatever the
                // form posted.
                login.PASSWORD = Passwords.Hash(Passwords.First);
                login.FIRSTPASSWORD = login.PASSWORD;
                login.ACTIVESTATUS = "A";
                db.LOGIN.Add(login);
                db.SaveChanges();
                return RedirectToAction("Index");
            }

            return View(login);
        }

        /// <summary>
        /// Returns the apps mapped to the session user in APPMATRIX that user a lacks, each
        /// prefixed by a comma: session apps {X,Y,Z} and a's apps {Y} give ",X,Z". A null or empty
        /// a returns "Failed", and if a already has every app the result is the empty string.
        /// </summary>
        public string addAppUser(string a = null)
        {
            string op = "Failed";
            // ToString on a missing session key throws, so this needs Session["userid"] even when
            // a is empty.
            string user = Session["userid"].ToString();
            if (a != null && a != "")
            {
               List<string> appname_list =  db.APPMATRIX.Where(c => c.USERID == user).Select(c => c.APPNAME).ToList();
               List<string> appname_list1 = db.APPMATRIX.Where(c => c.USERID == a).Select(c => c.APPNAME).ToList();
                foreach(string ap in appname_list1)
                {
                    if (appname_list.Exists(e => e.Equals(ap)))
                    {
                        appname_list.Remove(ap);
                    }                       
                }
                
                op = "";
                foreach(string i in appname_list)
                {
                    op += ',' + i;
                }
                
            }
            
            return op;    
        }

        /// <summary>
        /// Removes the APPMATRIX row for username and appname only when exactly one such row exists
        /// and username is not the session user, so users cannot unmap themselves here. It returns
        /// "Success" only when SaveChanges reports one affected row, otherwise "Failed".
        /// </summary>
        public string delAppUser(string appname = null, string username = null)
        {
            string op = "Failed";
            string user = Session["userid"].ToString();
            if (username != user)
            {

                List<APPMATRIX> appname_list = db.APPMATRIX.Where(c => c.USERID == username && c.APPNAME==appname).ToList();
                if (appname_list.Count == 1)
                { 
                db.APPMATRIX.Remove(appname_list.First());
                int x = db.SaveChanges();
                if (x == 1)
                    op = "Success";
                }
            }
            return op;
        }


        /// <summary>
        /// "Y" means the value is already taken: it is looked up as USERID when flag is "userid"
        /// and as REGID when flag is "regid". An unmatched value gives "N", and any other flag
        /// returns "Y" without querying.
        /// </summary>
        public string chkUniqueUser(string userid=null, string flag=null)
        {
            string s = "Y";
            if (flag == "userid")
            {
                List<string> username_list = db.LOGIN.Where(c => c.USERID == userid).Select(c => c.USERID).ToList();
                if (username_list.Count == 0)
                    s = "N";
                return s;
            }
            else if (flag == "regid")
            {
                List<string> username_list = db.LOGIN.Where(c => c.REGID == userid).Select(c => c.REGID).ToList();
                if (username_list.Count == 0)
                    s = "N";
                return s;
            }

            return s;
        }

        /// <summary>
        /// Find uses the primary key, and a missing id binds to 0, which returns 404 unless a row
        /// has key 0.
        /// </summary>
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

        //
        // POST: /Admin/Edit/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        [AdminOnly]
        public ActionResult Edit(LOGIN login)
        {
            if (ModelState.IsValid)
            {
                // Marking the whole entity Modified overwrites every mapped column with the bound
                // values, so the form has to carry all of them, PASSWORD included.
                db.Entry(login).State = EntityState.Modified;
                db.SaveChanges();
                return RedirectToAction("Index");
            }
            return View(login);
        }

        //
        // GET: /Admin/Delete/5

        [AdminOnly]
        public ActionResult Delete(long id = 0)
        {
            LOGIN login = db.LOGIN.Find(id);
            if (login == null)
            {
                return HttpNotFound();
            }
            return View(login);
        }

        //
        // POST: /Admin/Delete/5

        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        [AdminOnly]
        public ActionResult DeleteConfirmed(long id)
        {
            LOGIN login = db.LOGIN.Find(id);
            if (login == null)
            {
                return HttpNotFound();
            }
            db.LOGIN.Remove(login);
            db.SaveChanges();
            return RedirectToAction("Index");
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        [AdminOnly]
        public ActionResult ResetPass(string id = null)
        {
           
            // Looks the account up by USERID rather than by key. SingleOrDefault throws if two
            // rows share that USERID. Both password fields are then reset the same way Create sets
            // them.
            LOGIN login = db.LOGIN.SingleOrDefault(c => c.USERID == id);
            if (login == null)
            {
                return HttpNotFound();
            }
            login.PASSWORD = Passwords.Hash(Passwords.First);
            login.FIRSTPASSWORD = login.PASSWORD;
            db.Entry(login).State = EntityState.Modified;
            db.SaveChanges();
            return RedirectToAction("Index");

             
        }
        public PartialViewResult createApp()
        {
            APPMATRIX app = new APPMATRIX();
            return PartialView("_createApp", app);
          

        }

        /// <summary>
        /// Ensures APPLICATION has a row for the name, initially with an empty APP_VIEW, and maps
        /// the app to the session user only when no APPMATRIX row has that name yet. Posting an
        /// existing name therefore adds nothing. The action redirects to appIndex even when
        /// validation fails.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
            public ActionResult createApp(APPMATRIX app)
            {
                if (ModelState.IsValid)
                {
                    var appl = new APPLICATION();
                    appl.APP = app.APPNAME;
                    if (db.APPLICATION.Where(c => c.APP == app.APPNAME).Count() == 0)
                    {
                        db.APPLICATION.Add(appl);
                        db.SaveChanges();
                    }
                    if (db.APPMATRIX.Where(c => c.APPNAME == app.APPNAME).Count() == 0)
                    {
                        app.USERID = Session["userid"].ToString();
                        db.APPMATRIX.Add(app);
                        db.SaveChanges();

                    }
                }
               

                return RedirectToAction("appIndex");
            }

        /// <summary>
        /// Convert.ToInt64 turns a null idd into 0 and throws FormatException on non-numeric text.
        /// </summary>
        public ActionResult createAppV(string idd)
        {
            
            long id = Convert.ToInt64(idd);
            APPMATRIX appnm = db.APPMATRIX.Find(id);
            if (appnm == null)
            {
                return HttpNotFound();
            }
            List<APPLICATION> LAPP = db.APPLICATION.Where(c => c.APP == appnm.APPNAME).ToList();
            // With no APPLICATION rows for the app, an unsaved placeholder is added so the partial
            // always gets one item and ViewBag.appname is always set.
            if (LAPP.Count <= 0)
            {
                var app = new APPLICATION();
                app.APP = appnm.APPNAME;
                LAPP.Add(app);
            }
            ViewBag.appname = LAPP.First().APP;
            
            return PartialView("_createAppV", LAPP);
        }
        /// <summary>
        /// Records view app_v under app app_n. With no rows for the app, one row is inserted. If a
        /// row already has app_v, nothing changes. Otherwise the first row with an empty APP_VIEW,
        /// such as the one createApp makes, is filled, or else a new row is inserted. For example,
        /// rows (X,null) then saving X,v1 gives (X,v1), and saving X,v2 adds (X,v2). Always returns
        /// an empty string.
        /// </summary>
        public string createAppV_save(string app_n = null, string app_v = null)
        {
            string s = "";
            var app = new APPLICATION();
            List<APPLICATION> LAPP = db.APPLICATION.Where(c => c.APP == app_n).ToList();
            if (LAPP.Count == 0)
            {
                app.APP = app_n;
                app.APP_VIEW = app_v; 
                db.APPLICATION.Add(app);
                db.SaveChanges();
            }
            else
            {
               
                // f becomes true once the view is already present or has been stored in an empty
                // slot; only a false f leads to an insert.
                bool f = false;
                if (LAPP.Where(c => c.APP_VIEW == app_v).Count() == 0)
                {
                    foreach (APPLICATION x in LAPP)
                    {
                        if (x.APP_VIEW == null || x.APP_VIEW == "")
                        {
                            app = x;
                            app.APP_VIEW = app_v;
                            db.Entry(app).State = EntityState.Modified;
                            db.SaveChanges();
                            f = true;
                            break;
                        }
                    }

                }
                else
                    f = true;
                if (!f)
                {
                    app.APP = app_n;
                    app.APP_VIEW = app_v;
                    db.APPLICATION.Add(app);
                    db.SaveChanges();
                }
                
            }
            return s;
        }

    
        /// <summary>
        /// Shows only the APPMATRIX rows of the session user.
        /// </summary>
        public ActionResult appIndex()
        {
            string uid = Session["userid"].ToString();
            return View(db.APPMATRIX.Where(c => c.USERID == uid).ToList());
        }

        /// <summary>
        /// "Y" means the name already exists in APPMATRIX and "N" that it is unused.
        /// </summary>
        public string chkUniqueApp(string app = null)
        {
            string s = "Y";
            
            List<string> AppName = db.APPMATRIX.Where(c => c.APPNAME == app).Select(c => c.APPNAME).ToList();
            if (AppName.Count == 0)
                s = "N";
           
            return s;
        }

        //
       // GET: /Admin/mapUser_Create

       [HttpGet]
        public ActionResult mapUser_Create(string app = null)
        {
            // Both dropdowns draw on the rows already mapped to app, so Userlist offers only users
            // who already have it.
            List<APPMATRIX> applist = db.APPMATRIX.Where(c => c.APPNAME == app).ToList();
            
            ViewBag.Userlist = new SelectList(applist, "USERID", "USERID");
            ViewBag.Applist = new SelectList(applist, "APPNAME", "APPNAME");
            return View();
        }

        //
        // POST: /Admin/mapUser_Create

        [HttpPost]
        public ActionResult mapUser_Create(APPMATRIX appmax)
        {
            // Adds the posted mapping without checking whether the same user and app pair already
            // exists.
            if (ModelState.IsValid)
            {
                db.APPMATRIX.Add(appmax);
                db.SaveChanges();
                return Redirect("mapUser");
            }
            return View();
        }

        //
        // GET: /Admin/mapUser_Delete/5

        public ActionResult mapUser_Delete(long id = 0)
        {
            // Find uses the APPMATRIX primary key; an absent id becomes 0.
            APPMATRIX appmax = db.APPMATRIX.Find(id);
            if (appmax == null)
            {
                return HttpNotFound();
            }
            return View(appmax);
        }

        // POST: /Admin/mapUser_Delete/5

       [HttpPost, ActionName("mapUser_Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult mapUser_DeleteConfirmed(long id)
        {
            APPMATRIX appmax = db.APPMATRIX.Find(id);
            if (appmax == null)
            {
                return HttpNotFound();
            }
            db.APPMATRIX.Remove(appmax);
            db.SaveChanges();
            return RedirectToAction("mapUser");
        }

        [HttpGet]
        public ActionResult mapUser(string uid = null)
        {
            List<APPMATRIX> tb_appmatrix = new List<APPMATRIX>();
            // All mappings are loaded once, ordered by APPNAME, and both the per-user model and
            // the app list are then filtered in memory.
            var tb_a = db.APPMATRIX.OrderBy(ac => ac.APPNAME).ToList();
            if (uid != null)
            {
                tb_appmatrix = tb_a.Where(c => c.USERID == uid).OrderBy(ac => ac.APPNAME).ToList();
            }
            // The "Admin" exclusion runs in memory and is case-sensitive, while the "admin"
            // exclusion on the next line runs in the database and follows its collation.
            var applist = tb_a.Where(c => c.APPNAME  != "Admin").Select(c => c.APPNAME).Distinct().ToList();
            var usrlist = db.LOGIN.Where(c => c.USERID != "admin").Select(c => c.USERID).Distinct().ToList();
            ViewBag.applist = applist;
            ViewBag.usrlist = usrlist;
            // With a uid the view gets only that user's rows; otherwise it gets every mapping.
            return View(uid != null ? tb_appmatrix : tb_a);
        }

        /// <summary>
        /// usr is a comma-separated list of user ids. Each user not mapped exactly once to app gets
        /// a new row, saved one at a time. The snapshot lam is taken before the loop, so a repeated
        /// id such as "u1,u1" is inserted twice. The result is "Success" if at least one row was
        /// added, otherwise the failure text, and a null usr throws.
        /// </summary>
        public string mapUser_save(string usr, string app = null)
        {
            string s = " Failed to map userlist...!";
           List <APPMATRIX> lam = db.APPMATRIX.ToList();
            string[] userid = usr.Split(',');
             foreach(string c in userid)
            {
                if(lam.Where(m => m.APPNAME == app && m.USERID == c).ToList().Count != 1)
                {

                   var  am = new APPMATRIX();
                    am.APPNAME = app;
                    am.USERID = c;
                    db.APPMATRIX.Add(am);
                    db.SaveChanges();
                    s = "Success";
                }
            }
            return s;
        }
        /// <summary>
        /// p holds ';'-separated entries of "user,view,flag", e.g. "u1,v1,c;u2,v1,u". Flag "c"
        /// grants access by adding an ACCESSMATRIX row when the user has none for that view. Flag
        /// "u" revokes it by removing the row when exactly one exists. An entry with fewer than
        /// three fields throws IndexOutOfRangeException; otherwise the method always returns
        /// "Success".
        /// </summary>
        public string save_access(string p = null)
        {
            List<string> strlist = p.Split(';').ToList();
            foreach (string v in strlist)
            {
                string[] splt = v.Split(',');
                string user = splt[0];
                string vew = splt[1];
                string flag = splt[2];
                List<ACCESSMATRIX> strlist1 = new List<ACCESSMATRIX>();
                ACCESSMATRIX rt = new ACCESSMATRIX();
                // The whole APPLICATION table is reloaded for every entry.
                List<APPLICATION> applications = db.APPLICATION.ToList();
                    strlist1 = db.ACCESSMATRIX.Where(c => c.USERID == user && c.APP_VIEW == vew).ToList();                   

                    if (strlist1.Count == 0)
                    {
                       
                        if (flag == "c")
                        {
                            // APP comes from the first APPLICATION row carrying this view, and is
                            // null when no row has it.
                            rt.APP = applications.Where(c => c.APP_VIEW == vew).Select(c => c.APP).FirstOrDefault();
                            rt.APP_VIEW = vew;
                            rt.USERID = user;
                            db.ACCESSMATRIX.Add(rt);
                            db.SaveChanges();
                        }

                    }
                    else if (strlist1.Count == 1 && flag == "u")
                    {
                        rt = strlist1.First();
                        db.ACCESSMATRIX.Remove(rt);
                        db.SaveChanges();
                    }
                
            }
            p = "Success";
            return p;
        }

        public ActionResult application_v()
        {
            // Gives the view a list of distinct app names taken from APPLICATION.
            List<string> appname_list = db.APPLICATION.Select(c => c.APP).Distinct().ToList();
            ViewBag.app = appname_list;
            return View();
        }
        /// <summary>
        /// The partial gets the app's views and mapped users in ViewBag, with the app's
        /// ACCESSMATRIX rows ordered by view as its model, so it can place each grant in a
        /// user-by-view grid.
        /// </summary>
        public PartialViewResult dashboard(string app)
        {
            List<string> appv = db.APPLICATION.Where(c => c.APP == app).Select(c => c.APP_VIEW).ToList();
            List<string> appuser = db.APPMATRIX.Where(c => c.APPNAME == app).Select(c => c.USERID).ToList();
            ViewBag.appv = appv;
            ViewBag.user = appuser;
            List<ACCESSMATRIX> L_AM = db.ACCESSMATRIX.Where(c => c.APP == app).OrderBy(c => c.APP_VIEW).ToList();
            return PartialView("_dashboard",L_AM);
        }

        /// <summary>
        /// Returns "Success" if the session user has an ACCESSMATRIX row for view liid in any app,
        /// otherwise "Failed".
        /// </summary>
        public string get_viewlist1(string liid = null)
        {
            string s = "";
            string usr = Session["userid"].ToString();
            
            List<string> appname_list = db.ACCESSMATRIX.Where(c => c.USERID == usr).Select(c => c.APP_VIEW).ToList();
            if (appname_list.Contains(liid))
            {
                s = "Success";
            }
            else
            {
                s = "Failed";
            }
            return s;
        }



        /// <summary>
        /// Builds "app;view1,view2" from the session app and the session user's views in it. App
        /// "X" with views a and b gives "X;a,b", and with no views just "X;". The counter i only
        /// keeps a comma from being placed before the first view.
        /// </summary>
        public string get_viewlist() 
        {
            string s = "";
            string usr = Session["userid"].ToString();
            string app = Session["appname"].ToString();
            List<string> appname_list = db.ACCESSMATRIX.Where(c => c.USERID == usr && c.APP == app).Select(c => c.APP_VIEW).ToList();
            s = app + ";";
            int i = 0;
            foreach (string k in appname_list)
            {
                if (i == 0)
                    s += k;
                else
                    s += "," + k;
                i++;
            }
            return s;
        }
        protected override void Dispose(bool disposing)
        {
            // Releases the shared context before the base controller disposes.
            db.Dispose();
            base.Dispose(disposing);
        }


    }
}
