/*
 * Validates and imports uploaded CSV files for the freight controller, and checks that the
 * vehicle, contract, kilometer and transporter masters hold what a freight calculation needs.
 * File_Upload relies on Session["proc"], which Sales_reg or Budget_Up set, to pick the file-name
 * and column checks and the ConvertTo_* routine for the parsed table. The helper steps pass
 * results back through Session["err"] and Session["count"]. Errors travel as text: an empty string
 * means success, and any other text is sent to the page through the redirect's err or msg value.
 * calculateFreight and checkVehiContract_M both use getContract to choose the contract row that
 * applies to a bill date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using FreightApp.Models;
using System.Data.SqlClient;
using System.IO;
using System.Data;
using System.Security.Cryptography;

namespace FreightApp.Controllers
{
    public partial class FreightController : Controller
    {
        /// <summary>
        /// Returns a comma-joined list of problems for one vehicle, destination, transporter and
        /// month-year key, or "" when the masters are complete. Only vehi, desti and BLLDT are
        /// required; transcode and mony may be null and are then compared as-is. Each message is
        /// appended with a leading comma, which is stripped at the end.
        /// </summary>
        public string checkVehiContract_M(string vehi = null, string desti = null, string transcode = null, string mony = null, string BLLDT = null)
        {
            string str = "";

            if ((vehi != null) && (desti != null) && (BLLDT != null))
            {

                var vehiletlist = db.VEHICLE_M.Where(c => c.VEH_NAME == vehi).ToList();

                // A vehicle name must match exactly one VEHICLE_M row; zero rows or several rows
                // each add their own message.
                if (vehiletlist.Count == 1)
                {
                    Nullable<int> loadab = vehiletlist.Select(c => c.LOADABILITY).FirstOrDefault();
                    // A loadability that is null or zero is reported as a problem.
                    if ((loadab == 0 && loadab != null) || loadab == null)
                    {

                        str = str + ",Check loadability for Vehicle name"+vehi+" in Vehicle master";
                    }
                    var avg = vehiletlist.Select(c => c.VEH_AVG).FirstOrDefault();
                    // VEH_AVG is compared as text, so only the exact string "0" or null is
                    // flagged.
                    if (avg == "0" || avg == null)
                    {


                        str = str + ",Check average for Vehicle name" + vehi + " in Vehicle master";
                    }
                }
                else if (vehiletlist.Count == 0)
                {

                    str =str+ ", Vehicle name" + vehi + " is not present in vehicle master!";

                }
                else
                {
                    str = str + ", Multiple vehicle with same name in vehicle master!! ";
                }
                
                // Contracts are first filtered by destination and month-year only; the vehicle
                // filter is applied in memory so that a missing vehicle can be reported apart from
                // a missing contract.
                var contlist = db.CONTRACT_M.Where(c => c.DESTINATION == desti && c.MONTYR == mony).ToList();
                    if (contlist.Count >= 1)
                    {

                        var contveh = contlist.Where(c => c.VEH_NAME == vehi).Select(c => c.VEH_NAME).FirstOrDefault();
                        if (contveh == null)
                        {

                            str = str +", Contract  not found for" +vehi + " and" + desti + " in Contract master";
                        }
                        else
                        {

                            var conlist = contlist.Where(c => c.VEH_NAME == vehi).ToList();
                            // conlist is never empty here because contveh was found, so
                            // getContract picks from real rows by bill date.
                            var contract = getContract(conlist, BLLDT);
                            Nullable<Double> conAMt = contract.AMOUNT;
                           
                            if (!conAMt.HasValue)
                            {

                                str = str + ",contract amount not found for" + vehi + " and" + desti + " in Contract master";
                            }

                        }
                    }
                    else if (contlist.Count == 0)
                    {
                        str = str + ", Contract or contract amount not found for" + vehi + " and" + desti + " in Contract master for " + mony;
                    }

                    var km = db.KM_M.Where(c => c.DESTINATION == desti).ToList();
                    // Convert.ToInt32 turns a null value, or the default from an empty KM list,
                    // into 0, so a missing destination row is reported as missing transit time.
                    int transt = Convert.ToInt32(km.Select(c => c.TRANSIT_TM).FirstOrDefault());
                    int kmdir = Convert.ToInt32(km.Select(c => c.KM).FirstOrDefault());
                    // This is an else-if chain, so the kilometer check only runs once transit time
                    // is present.
                    if (transt == 0)
                    {
                        str = str + ", Transite time not available for destination:" + desti + " in Kilometer master";
                    }
                    else if (kmdir == 0)
                    {
                        str = str + ", Kilometer not available for destination:" + desti + " in Kilometer master";
                    }
                    var trans2 = db.TRANSPORTER_M.Where(c => c.VEN_CODE == transcode).ToList();

                    var transex = db.TRANSLOGIN.Where(c => c.USERID == transcode).ToList();
                    if (trans2.Count == 0)
                    {
                        str = str + ",Transporter with code: " + transcode + " is not avialble in Transporter master";
                    }
                    else if (trans2.Count > 1)
                    {
                        str = str + ",Multiple Transporter with code: " + transcode + " are avialble in Transporter  master.";

                    }
                    // The login-table check is skipped only when exactly one transporter row
                    // exists and its VEN_TYPE is "export"; every other case must have exactly one
                    // TRANSLOGIN row.
                    if (trans2.Count != 1 || trans2.First().VEN_TYPE != "export")
                    {
                            if (transex.Count == 0)
                            {
                                str = str + ",Transporter with code: " + transcode + " is not avialble in Transporter Login Table , please check with technical team.";
                            }
                            else if (transex.Count > 1)
                            {
                                str = str + ",Multiple Transporter with code: " + transcode + " are avialble in Transporter Login Table , please check with technical team.";
                            }
                    }
                    if (str != "")
                    {
                        // Drops the first character, which is the comma the first message began
                        // with; messages that start with ", " keep their leading space.
                        str = str.Substring(1, str.Length - 1);
                    }

            }
            else
            {
                str = " vehicle Type/Desination can not be null!!";
            }
            return str;
        }

        /// <summary>
        /// Returns the contract amount for the sale's destination, vehicle type and financial year,
        /// or 0 when no contract matches.
        /// </summary>
        public double calculateFreight(SALES result)
        {
            Double frt = 0;
            // BILL_DT is read by fixed position: characters 3-4 are the month and characters 8-9
            // are the two-digit year, so a date such as "15-02-2024" gives month 2 and year 24.
            var mon = Convert.ToInt16(result.BILL_DT.Substring(3, 2));
            int yyyy1 = Convert.ToInt16(result.BILL_DT.Substring(8, 2));
            // Financial years start in April, so January to March belong to the previous year;
            // "15-02-2024" gives "Apr-23", while "15-06-2024" gives "Apr-24".
            if (mon < 4)
            {
                yyyy1 = yyyy1 - 1;
            }
            var mony = "Apr-" + yyyy1.ToString();

            var conlist = db.CONTRACT_M.Where(c => c.DESTINATION == result.LCN_SHIP_PARTY && c.VEH_NAME == result.MNS_TRANSTY && c.MONTYR == mony).OrderByDescending(D => D.DTUPDATED).ToList();

            if (conlist.Count > 0)
            {
                var contract = getContract(conlist, result.BILL_DT);


                frt = Convert.ToDouble(contract.AMOUNT);
            }
            else
            {
                frt = 0;
            }
            return frt;

        }
        /// <summary>
        /// Chooses the newest contract updated on or before the bill date; if every contract is
        /// dated later, it falls back to the oldest one. An empty list returns a new blank
        /// CONTRACT_M.
        /// </summary>
        public CONTRACT_M getContract(List<CONTRACT_M> contractlist1, string billdt = null)
        {
           DateTime  dtt = new DateTime();
           List<CONTRACT_M> contractlist =new List<CONTRACT_M>() ;

            CONTRACT_M contract = new CONTRACT_M();
            // These Substring calls require billdt to be non-null and at least 10 characters long,
            // otherwise they throw before any contract is chosen.
            var dd1 = Convert.ToInt16(billdt.Substring(0, 2));
            var mon1 = Convert.ToInt16(billdt.Substring(3, 2));
            var yyyy1 = Convert.ToInt16(billdt.Substring(8, 2));
            
            // Convert.ToDateTime parses the bill date with the current culture, and the result is
            // the cutoff compared with DTUPDATED.
            dtt = Convert.ToDateTime(billdt);
            
            if (contractlist1.Count > 0)
            {
                // Example: with contracts updated in January and March and a bill dated February,
                // only the January row passes the filter and is returned.
                contractlist = contractlist1.Where(c => c.DTUPDATED <= dtt).OrderByDescending(D => D.DTUPDATED).ToList();
                if (contractlist.Count == 1)
                {


                    contract = contractlist.FirstOrDefault();

                }
                else if (contractlist.Count > 0)
                {


                    contract = contractlist.FirstOrDefault();
                }
                else
                {

                    // No contract predates the bill, so the earliest-updated row is used instead
                    // of returning nothing.
                    contract = contractlist1.OrderBy(D => D.DTUPDATED).FirstOrDefault();

                }


            }
            return contract;

        }
        /// <summary>
        /// Joins the mandatory-field errors and the data-type errors into one comma-separated
        /// string; the DataTable passed in is disposed before returning.
        /// </summary>
        public string validatedata(DataTable dt) {

            string str = validateMand(dt);

            var ss = validatedt(dt);
            str = str + "," + ss;
            string[] s1 = str.Split(',');
            Boolean check = false;
            foreach (string value in s1)
            {
                if (value != "" || value != null)
                {
                    check = true;
                    break;
                }
            }
            if (!check)
            {
                str = "";
            }
            dt.Dispose();
            // Removes leading commas left when validateMand returned "", e.g. ",bad date" becomes
            // "bad date".
            str = str.TrimStart(',');
            return str;

        }
        /// <summary>
        /// Marks the session as a sales-register upload so that File_Upload picks the sales
        /// conversion; feedback from a previous upload arrives in err.
        /// </summary>
        [HttpGet]
        public ActionResult Sales_reg(Boolean redirect = false, string err = null)
        {

            Session["proc"] = "Sales_Register";
           
            ViewBag.feedback = err;
            // Only a fresh visit resets the option flag; a redirect back from File_Upload sets the
            // flag itself before returning here.
            if (!redirect)
                Session["sroption"] = "sru";
            return View();

        }

        /// <summary>
        /// Budget counterpart of Sales_reg: sets Session["proc"] to "Budget" and resets the budget
        /// option on fresh visits.
        /// </summary>
        public ActionResult Budget_Up(Boolean redirect = false, string err = null)
        {
            ViewBag.feedback = err;
            Session["proc"] = "Budget";
            if (!redirect)
                Session["bdoption"] = "bdu";
            return View();
        }

        /// <summary>
        /// Saves the posted CSV, validates its name, lock state, contents and columns, and imports
        /// it with the routine chosen by Session["proc"]. The resulting message goes back through a
        /// redirect. Session["proc"] must already be set, or ToString throws.
        /// </summary>
        [HttpPost]
        public ActionResult File_Upload(HttpPostedFileBase fileupload)
        {
            string str = "";
            DataTable dt = new DataTable();
            string proc = Session["proc"].ToString();

            if (fileupload != null)
            {
                if (fileupload.ContentLength > 0)
                {
                    var filename = Path.GetFileName(fileupload.FileName);
                    //Code snippet to lock the budget upload for the specified year.

                    if (filename.Contains("Budget"))
                    {
                        // Characters 8 to 17 of the file name, in upper case, form the SETTINGS
                        // key; a budget file name shorter than 18 characters throws here.
                        var part1 = filename.Substring(8, 10).ToUpper();

                        var SETTINGS = db.SETTINGS.Where(c => c.NAME == part1).ToList();

                        if (SETTINGS.Count != 0)
                        {

                            // A budget is locked unless exactly one setting row exists with VALUE
                            // "N"; having no row at all leaves it unlocked.
                            if (SETTINGS.Count != 1 || SETTINGS.First().VALUE != "N")
                            {
                                str = "Budget file is Locked..";
                            }

                        }
                    }
                    if (str == "")
                    {
                        str = validateFN(filename, proc);
                        if (str == "")
                        {

                            var path = Server.MapPath("~/App_Data/uploads");
                            if (!Directory.Exists(path))
                            {
                                Directory.CreateDirectory(path);
                            }

                            path = Path.Combine(Server.MapPath("~/App_Data/uploads"), filename);
                            try
                            {
                                fileupload.SaveAs(path);

                                // ProcessCSV reports parse problems through Session["err"] rather
                                // than its return value, so that value is read right after the
                                // call.
                                dt = ProcessCSV(path);
                                str = Session["err"].ToString();
                                if (str == "")
                                {
                                    // A table with no columns means the header could not be read.
                                    if (dt.Columns.Count > 0)
                                    {
                                        str = validatecolumn(filename, dt);
                                        if (str == "")
                                        {
                                            var rcount = dt.Rows.Count;
                                            string icount = "";
                                            // Each ConvertTo_* routine returns an error string
                                            // and, on success, leaves the inserted-row count in
                                            // Session["count"]; a proc value matching no case
                                            // skips the import and still reports success.
                                            switch (proc)
                                            {
                                                case "Sales_Register":
                                                    str = ConvertTo_SR(dt);
                                                    if (str == "")
                                                    {
                                                        icount = Session["count"].ToString();
                                                    }
                                                    break;
                                                case "Budget":
                                                    str = ConvertTo_BD(dt);
                                                    if (str == "")
                                                    {
                                                        icount = Session["count"].ToString();
                                                    }
                                                    break;
                                                case "Contract":
                                                    str = ConvertTo_CT(dt);
                                                    if (str == "")
                                                    {
                                                        icount = Session["count"].ToString();
                                                    }
                                                    break;
                                            }
                                            if (str == "")
                                            {
                                                // The row count and inserted count are joined into
                                                // the message without spaces.
                                                str = "File contains" + rcount + "Records." + icount + "All records uploaded Successfully.";
                                            }
                                        }
                                    }
                                    else
                                    {
                                        str = "Incorrect Header.Please check the file...";
                                    }
                                }
                                else
                                {
                                    // Clears the parse error so that it does not leak into the
                                    // next upload in this session.
                                    Session["err"] = "";
                                }
                            }
                            catch (System.Data.Entity.Validation.DbEntityValidationException e)
                            {

                                foreach (var eve in e.EntityValidationErrors)
                                {
                                    Console.WriteLine("Entity of type \"{0}\" in state \"{1}\" has the following validation errors:",
                                        eve.Entry.Entity.GetType().Name, eve.Entry.State);
                                    foreach (var ve in eve.ValidationErrors)
                                    {
                                        Console.WriteLine("- Property: \"{0}\", Error: \"{1}\"",
                                            ve.PropertyName, ve.ErrorMessage);
                                        str = str + " & " + ve.ErrorMessage;
                                    }
                                }
                            }
                        }
                    }



                }
                else
                {

                    str = "Please select a file which has data";
                }
            }
            else
            {
                str = "Please select the file before you proceed... ";
            }

            // Caps the message at 500 characters before it is carried in the redirect's route
            // values.
            if (str.Length > 500)
            {
                str = str.Substring(0, 500);
            }
            dt.Dispose();
            var redirect = true;
            // Redirects to the page that started the upload and sets its option flag so that the
            // upload view stays selected; a Contract upload goes to Index with the message as msg.
            if (proc == "Sales_Register")
            {
                Session["sroption"] = "sru";
                return RedirectToAction("Sales_reg", new { redirect,err = str });
            }
            else if (proc == "Budget")
            {
                Session["bdoption"] = "bdu";
                return RedirectToAction("Budget_Up", new { redirect, err = str });
            }
            else if (proc == "Contract")
            {
                string feedback = str;
                Session["master"] = "nm";
                return RedirectToAction("Index", new { msg = feedback });
            }

            // Any other proc value falls back to the sales-register page.
            Session["sroption"] = "sru";
            return RedirectToAction("Sales_reg", new { redirect, err = str });
        }
    }
}
