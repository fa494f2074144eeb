/*
 * Serves the freight master-data screens: Index renders the main page, the *_index actions return
 * partial lists of customers, transporters, vehicles, contracts, zones, diesel rates and distance
 * entries, and the *_Create actions return blank entry forms. Each POSTed *_Create_save action
 * checks its input and adds a row through db. It then records a marker in Session["master"] and
 * redirects to Index with a status message. Index receives that message through its msg parameter
 * and copies it to ViewBag. Session["master"] is the only state shared across requests, and Index
 * only writes its default value.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using FreightApp.Models;

namespace FreightApp.Controllers
{
    public partial class FreightController : Controller
    {
        public ActionResult Welcome()
        {
            return View();
        }

        /// <summary>
        /// The message arrives as a route value from the save actions' redirects. The default "tm"
        /// is written only when the key is absent, so a marker left by an earlier save survives
        /// later Index loads.
        /// </summary>
        public ActionResult Index(String msg=null)
        {
            ViewBag.msg = msg;
            Object mast = Session["master"];
            if (mast == null) { 
                Session["master"] = "tm";
            }
            return View();
        }
        public PartialViewResult cust_index()
        {
            var cl = db.CUSTOMER_M.OrderBy(c => c.CUST_NAME).ToList();
            return PartialView("_cust_index", cl);
        }
        public PartialViewResult trans_index()
        {
            var cl = db.TRANSPORTER_M.OrderBy(c => c.VEN_NAME).ToList();
            return PartialView("_trans_index", cl);
        }

        public PartialViewResult vehi_index()
        {
            var cl = db.VEHICLE_M.OrderBy(c => c.VEH_NAME).ToList();
            return PartialView("_vehi_index", cl);
        }
        /// <summary>
        /// The veh and dest arguments are ignored and an empty list is always rendered. The actual
        /// search is done by contr_list. Session["proc"] is set here on every call.
        /// </summary>
        public PartialViewResult contr_index(string veh = null, string dest = null)
        {
            List<CONTRACT_M> cl = new List<CONTRACT_M>();
            Session["proc"] = "Contract";
            return PartialView("_contr_index", cl);
        }
        /// <summary>
        /// Exactly one filter branch runs. Both empty gives a prompt and an empty list; one empty
        /// filters only on the other (for example veh = "" and dest = "North" returns contracts
        /// whose DESTINATION contains "North"); otherwise both substrings must match. Results are
        /// ordered by DTUPDATED. Only the two-filter branch sets a message when nothing matches, so
        /// single-filter searches can return an empty list silently.
        /// </summary>
        public PartialViewResult contr_list(string veh = null, string dest = null)
        {   
                var cl = new List<CONTRACT_M>();
            if (veh == "" && dest == "")
            {
                ViewBag.contract = "Please enter correct destination && vehicle name";
            }
            else if (veh == "" && dest != "")
            {
                 cl = db.CONTRACT_M.Where(c => c.DESTINATION.Contains(dest)).OrderBy(c => c.DTUPDATED).ToList();
            }
            else if (veh != "" && dest == "")
            {
                cl = db.CONTRACT_M.Where(c => c.VEH_NAME.Contains(veh)).OrderBy(c => c.DTUPDATED).ToList();
            }
            else 
            {
                cl = db.CONTRACT_M.Where(c => c.VEH_NAME.Contains(veh) && c.DESTINATION.Contains(dest)).OrderBy(c => c.DTUPDATED).ToList();
                if (cl == null || cl.Count == 0)
                {
                    ViewBag.contract = "No contract signed for vehicle " + veh + "and destination " + dest;
                }
            }
            return PartialView("_contr_list", cl);
        }
        public PartialViewResult zone_index()
        {
            // Rows are sorted by ZONE, and states within a zone are sorted alphabetically.
            var cl = db.ZONE_M.OrderBy(c => c.ZONE).ThenBy(c => c.STATE).ToList();
            return PartialView("_zone_index", cl);
        }
        public PartialViewResult dsl_index()
        {
            var cl = db.DIESEL_M.OrderBy(c => c.DT).ToList();
            return PartialView("_dsl_index", cl);
        }

        public PartialViewResult km_index()
        {
            var cl = db.KM_M.OrderBy(c => c.ZONE).ToList();
            return PartialView("_km_index", cl);
        }

        /// <summary>
        /// Renders the same partial as dsl_index but sorts by MONTYRDD instead of DT.
        /// </summary>
        public PartialViewResult datepick()
        {
            var cl = db.DIESEL_M.OrderBy(c => c.MONTYRDD).ToList();
            return PartialView("_dsl_index", cl);
        }

        /// <summary>
        /// Returns the same blank diesel form as dsl_Create.
        /// </summary>
        public PartialViewResult datepick_create()
        {
            DIESEL_M cus = new DIESEL_M();
            return PartialView("_dsl_Create", cus);
        }

        [HttpPost]
        public ActionResult datepick_Create_save(DIESEL_M cus)
        {
            string msg = "";
            if (cus != null)
            {
                db.DIESEL_M.Add(cus);
                // x holds the value SaveChanges returns; zero selects the failure message.
                int x = db.SaveChanges();
                if (x == 0)
                {
                    msg = "No record saved ! Please check with your administrator";
                }
                else
                {
                    msg = " Record saved successfully";
                }
            }
            else
            {
                msg = "Blanks not allowed";
            }
            // The marker written here is the same one cust_Create_save writes.
            Session["master"] = "cm";
            return RedirectToAction("Index", "Freight", new { msg = msg });
        }

        public PartialViewResult cust_Create()
        {
            CUSTOMER_M cus = new CUSTOMER_M();
            
            return PartialView("_cust_Create", cus);
        }
        public PartialViewResult trans_Create()
        {
            TRANSPORTER_M cus = new TRANSPORTER_M();
            
            return PartialView("_trans_Create", cus);
        }

        public PartialViewResult vehi_Create()
        {
            VEHICLE_M cus = new VEHICLE_M();
            // vehi_Create_save rejects a LOADABILITY of 0, so the form must supply a different
            // value before posting.
            cus.LOADABILITY = 0;
            return PartialView("_vehi_Create", cus);
        }
        public PartialViewResult contr_Create()
        {
             CONTRACT_M cus = new CONTRACT_M();
             // The option values are row Ids and the labels are names; contr_Create_save receives
             // these Ids as veh and destn.
             ViewBag.veh = new SelectList(db.VEHICLE_M, "Id", "VEH_NAME");
             ViewBag.destn = new SelectList(db.KM_M, "Id", "DESTINATION");
             return PartialView("_contr_Create",cus);
        }

        public PartialViewResult zone_Create()
        {
             ZONE_M cus = new ZONE_M();
            return PartialView("_zone_Create", cus);
        }
        public PartialViewResult dsl_Create()
        {
            DIESEL_M cus = new DIESEL_M();
            return PartialView("_dsl_Create", cus);
        }
        public PartialViewResult km_Create()
	       {
         KM_M cus = new KM_M();
                  // Both lists come from ZONE_M rows and carry that row's Id as the value, so the
                  // posted state and zone are ZONE_M Ids, possibly of different rows.
                  ViewBag.state = new SelectList(db.ZONE_M, "Id", "STATE");
            ViewBag.zone = new SelectList(db.ZONE_M, "Id", "ZONE");
            return PartialView("_km_Create", cus);
        }

        // into the db
        [HttpPost]
        public ActionResult cust_Create_save(CUSTOMER_M cus)
        {
            string msg = "";
            if (cus != null)
            {
                // The null-conditional operator leaves a null DESTINATION as null instead of
                // calling Trim on it.
                cus.DESTINATION = cus.DESTINATION?.Trim();
                db.CUSTOMER_M.Add(cus);
                int x = db.SaveChanges();
                if (x == 0)
                {
                    msg = "No record saved ! Please check with your administrator";
                }
                else
                {
                    msg = " Record saved successfully";
                }
            }
            else
            {
                msg = "Blanks not allowed";
            }
            Session["master"] = "cm";
            return RedirectToAction("Index", "Freight", new { msg = msg });
        }

        // into the db
        [HttpPost]
        public ActionResult trans_Create_save(TRANSPORTER_M cus)
        {
            string msg = "";
            // A non-null vendor with any of the four required strings null or empty is refused
            // before the database is queried.
            if (cus != null && (string.IsNullOrEmpty(cus.VEN_CODE) || string.IsNullOrEmpty(cus.VEN_NAME) || string.IsNullOrEmpty(cus.CONTACT) || string.IsNullOrEmpty(cus.VEN_ADDR)))
            {
                msg = "Incomplete Data..!!";
            }
            else if (cus != null)
            {
                // VEN_CODE must be unique. Any existing row with the same code blocks the insert
                // and produces the "already added" message.
                var cual = db.TRANSPORTER_M.Where(c => c.VEN_CODE == cus.VEN_CODE).Count();
                if (cual == 0)
                {
                    db.TRANSPORTER_M.Add(cus);
                    int x = db.SaveChanges();
                    // Every vendor type except the exact lowercase string "export" also gets a
                    // TRANSLOGIN row, with USERID set to VEN_CODE, PASSWORD and FIRSTPASSWORD both
                    // set to Passwords.First, and status "A". This row is saved in a second
                    // SaveChanges call.
                    if (cus.VEN_TYPE != "export")
                    {
                        // save username &  password
                        TRANSLOGIN tl = new TRANSLOGIN();
                        tl.USERID = cus.VEN_CODE;
                        tl.PASSWORD = Passwords.First;
                        tl.FIRSTPASSWORD = Passwords.First;
                        tl.ACTIVESTATUS = "A";
                        db.TRANSLOGIN.Add(tl);
                        db.SaveChanges();
                    }
                    // The message reflects only the first save (the vendor row), not the login
                    // row.
                    if (x == 0)
                    {
                        msg = "No record saved ! Please check with your administrator";
                    }
                    else
                    {
                        msg = " Record saved successfully";
                    }
                }
                else
                {
                    msg = "Vendor already added with code " + cus.VEN_CODE;
                }
            }
            else
            {
                msg = "Blanks not allowed";
            }
            Session["master"] = "tm";
            return RedirectToAction("Index", "Freight", new { msg = msg });
        }

        // into the db
        [HttpPost]
        public ActionResult vehi_Create_save(VEHICLE_M cus)
        {
            string msg = "";
            // The checks run in order: name and average first, then a LOADABILITY of zero. Both
            // failures give the same message.
            if (string.IsNullOrEmpty(cus.VEH_NAME) || string.IsNullOrEmpty(cus.VEH_AVG))
            {
                msg = "Incomplete Data..!!";
            }
            else if (cus.LOADABILITY == 0 )
            {
                msg = "Incomplete Data..!!";
            }
            else if (cus != null)
            {
                db.VEHICLE_M.Add(cus);
                int x = db.SaveChanges();
                if (x == 0)
                {
                    msg = "No record saved ! Please check with your administrator";
                }
                else
                {
                    msg = " Record saved successfully";
                }
            }
            else
            {
                msg = "Blanks not allowed";
            }
            Session["master"] = "vm";
            return RedirectToAction("Index", "Freight", new { msg = msg });
        }

        // into the db
        // nm screen
        [HttpPost]
        public ActionResult contr_Create_save(CONTRACT_M cus, string veh = null, string destn = null)
        {
            string msg = "";
            // This assigns a message when VEH_NAME, MONTYR or DESTINATION equals the empty string;
            // the following if/else then assigns msg again in both of its branches.
            if (cus.VEH_NAME == "" || cus.MONTYR == "" || cus.DESTINATION=="")
            {
                msg = "Incomplete Data..!!";
            }
            // veh and destn are Ids posted from the contr_Create select lists. Convert.ToInt64
            // turns null into 0 and throws FormatException on non-numeric text. The contract is
            // stored only when both Ids match existing VEHICLE_M and KM_M rows.
            if (cus != null && db.VEHICLE_M.Find(Convert.ToInt64(veh)) != null && db.KM_M.Find(Convert.ToInt64(destn)) != null)
            {
                long veh1 = Convert.ToInt64(veh);
                long destn1 = Convert.ToInt64(destn);
                 // The contract stores the names copied from the chosen rows, not the Ids, which
                 // is why contr_list filters on name substrings.
                 cus.VEH_NAME = db.VEHICLE_M.Find(veh1).VEH_NAME;
                 cus.DESTINATION = db.KM_M.Find(destn1).DESTINATION;
                 db.CONTRACT_M.Add(cus);
                int x = db.SaveChanges();
                if (x == 0)
                {
                    msg = "No record saved ! Please check with your administrator";
                }
                else
                {
                    msg = " Record saved successfully";
                }
            }
            else
            {
                msg = "Blanks not allowed";
            }
            Session["master"] = "nm";
            return RedirectToAction("Index", "Freight", new { msg = msg });
        }

        [HttpPost]
        public ActionResult zone_Create_save(ZONE_M cus)
        {
            string msg = "";
            // Each STATE may be assigned to only one zone, so an existing row with the same STATE
            // rejects the insert.
            var cual = db.ZONE_M.Where(c => c.STATE == cus.STATE).ToList();
            if (cual.Count >= 1)
                {
                    msg = "State already assigned...!!";
                }
            else if (cus != null)
            {
                db.ZONE_M.Add(cus);
                int x = db.SaveChanges();
                if (x == 0)
                {
                    msg = "No record saved ! Please check with your administrator";
                }
                else
                {
                    msg = " Record saved successfully";
                }
            }
            else
            {
                msg = "Blanks not allowed";
            }
            Session["master"] = "zm";
            return RedirectToAction("Index", "Freight", new { msg = msg });
        }

        [HttpPost]
        public ActionResult km_Create_save(KM_M cus, string state = null, string zone = null)
        {
            string msg = "";
            if (cus != null && state != null && zone != null)
            {
                // Convert.ToInt32 throws FormatException on non-numeric text. Both Ids are then
                // looked up in ZONE_M.
                int state1 = Convert.ToInt32(state);
                int zone1 = Convert.ToInt32(zone);
                // STATE comes from the row picked in the state list and ZONE from the row picked
                // in the zone list. ZONE_ID keeps the zone row's Id, so the entry records the zone
                // both by name and by Id.
                cus.STATE = db.ZONE_M.Find(state1).STATE;
                cus.ZONE = db.ZONE_M.Find(zone1).ZONE;
                cus.ZONE_ID = zone1;
                db.KM_M.Add(cus);
                int x = db.SaveChanges();
                if (x == 0)
                {
                    msg = "No record saved ! Please check with your administrator";
                }
                else
                {
                    msg = " Record saved successfully";
                }
            }
            else
            {
                msg = "Blanks not allowed";
            }
            Session["master"] = "km";
            return RedirectToAction("Index", "Freight", new { msg = msg });
        }
    }
}
