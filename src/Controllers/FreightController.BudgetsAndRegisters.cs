/*
 * Budget, register and lookup actions for the freight controller, plus small parsing helpers.
 * Budget sets are SETTINGS rows whose VALUE is Y when locked. delbud removes a set and its BUDGET
 * rows only when unlocked, unlkbud toggles the lock, and allBudget lists those rows. delsal
 * removes SALES and TRANSINVOICE rows by LR number, and sr_index shows only sales that have an
 * invoice. The isDouble, isLong and isInt helpers serve the upload validators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using FreightApp.Models;
using System.Data;

namespace FreightApp.Controllers
{
    public partial class FreightController : Controller
    {
        /// <summary>
        /// Context shared by the actions of this class; entities they change stay tracked here
        /// until SaveChanges.
        /// </summary>
        FreightEntities db = new FreightEntities();
        /// <summary>
        /// Zero-based month names, unlike the padded array in dwnrep, so month 1 is mon[0].
        /// </summary>
        string[] mon = { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
        /// <summary>
        /// Deletes all SALES and TRANSINVOICE rows whose LR_NO is in the list, in one SaveChanges
        /// call. It returns an empty string whether or not anything matched, and a null list
        /// returns at once.
        /// </summary>
        public string delsal(List<string> ii = null)
        {
            string status = "";
            if (ii == null)
                return status;
            List<TRANSINVOICE> bb = db.TRANSINVOICE.Where(c => ii.Contains(c.LR_NO)).ToList();
            List<SALES> sh = db.SALES.Where(c => ii.Contains(c.LR_NO)).ToList();
            db.SALES.RemoveRange(sh);
            db.TRANSINVOICE.RemoveRange(bb);
            db.SaveChanges();
            return status;
        }

        public string delbud(string i = null)
        {
            string status = "";
            
            // i is the SETTINGS key: null converts to 0, and text outside the Int16 range throws
            // OverflowException.
            int idd = Convert.ToInt16(i);
            SETTINGS setting=db.SETTINGS.Find(idd);
            if (setting != null )
            {
                // Y marks a locked budget, which must be unlocked through unlkbud before it can be
                // deleted.
                if(setting.VALUE=="Y"){
                    status = "Records can not be deleted. You need to Unlock the record to delete the data.";
                }
                else{
                    // Drops the first six characters of NAME and uses the rest as the BUDGET.YEAR
                    // to delete, so NAME must be at least six characters long.
                    string yyyr = setting.NAME.Substring(6, setting.NAME.Length - 6);

                    List<BUDGET> budgets = db.BUDGET.Where(c => c.YEAR == yyyr).ToList();
                    db.BUDGET.RemoveRange(budgets);

                    // The BUDGET rows and their SETTINGS row are removed by the same SaveChanges,
                    // so they go together.
                    db.SETTINGS.Remove(setting);
                    int count2 = db.SaveChanges();
                    if (count2 > 0)
                    {
                        status = "Successfully deleted all the records";
                    }
                }
              
            }
            else
            {
                status = "No record found , please try again or check with technical team!";
            }
            // Set on every path, including the failures.
            Session["bdoption"] = "unl";
            return status;
        }



        /// <summary>
        /// Flips the lock flag on one budget SETTINGS row between Y and N; any value other than Y,
        /// including null, becomes Y. The message reports the new state after a successful save.
        /// </summary>
        public string unlkbud(string i = null)
        {
            string status = "";

            int idd = Convert.ToInt16(i);
            SETTINGS setting = db.SETTINGS.Find(idd);
            if (setting != null) 
            {
                if (setting.VALUE == "Y")
                {
                    setting.VALUE = "N";
                }
                else 
                {
                    setting.VALUE = "Y";
                }
                db.Entry(setting).State = System.Data.Entity.EntityState.Modified;
                int count2 = db.SaveChanges();
                if (count2 > 0)
                {
                    if (setting.VALUE == "Y")
                    {
                        status = "Successfully  Locked the records";
                    }
                    else
                    {
                        status = "Successfully Unlocked the records";
                    }
                }
            }
            else
            {
                status = "No record found , please refresh the page and check again!! ";
            }
            Session["bdoption"] = "unl";
            return status;
        }



        public PartialViewResult allBudget(string mmyyy = null)
        {
            // Budget sets are the SETTINGS rows whose NAME contains Budget, the same rows delbud
            // and unlkbud act on by key.
            List <SETTINGS> budgets = db.SETTINGS.Where(c => c.NAME.Contains("Budget")).ToList();
            return PartialView("_allBudget", budgets);
        }

 
        /// <summary>
        /// Passes every transporter login row to the Transcred view.
        /// </summary>
        public ViewResult Transcred()
        {
            List<TRANSLOGIN> logins = db.TRANSLOGIN.ToList();
               
            return View("Transcred",logins);
              

        }


        public PartialViewResult cost_statement()
        {
            // Lists every sales row ordered by BILL_DT, with no date filter.
            List<SALES> su = db.SALES.OrderBy(c => c.BILL_DT).ToList();
            return PartialView("_cost_statement", su);
        }


        /// <summary>
        /// mmyyy, when given, must equal BILL_DT exactly as stored; without it, all sales are used.
        /// </summary>
        public PartialViewResult sr_index(string mmyyy = null)
        {
            List<SALES> lts = new List<SALES>();
            if(mmyyy==null){
               
                // Loads every SALES row just to count them; an empty table returns the empty list
                // at once.
                if(db.SALES.ToList().Count()==0){
                     return PartialView("_sr_index", lts);

                }
                lts = db.SALES.OrderBy(c=>c.BILL_DT).ToList();
            }
            else{
                lts = db.SALES.Where(c=>c.BILL_DT==mmyyy).OrderBy(c => c.BILL_DT).ToList();
                
            }
            // Keeps only sales whose LR number has an invoice. The result follows the invoices'
            // BILL_DT order, not the sales order.
            List<string> lr = lts.Select(c => c.LR_NO).Distinct().ToList();
            List<TRANSINVOICE> tss = db.TRANSINVOICE.Where(c => lr.Contains(c.LR_NO)).OrderBy(c=>c.BILL_DT).ToList();
            List<string> invoicedLrs = tss.Select(c => c.LR_NO).ToList();
            List<SALES> invoicedSales = new List<SALES>();
            foreach (var l in invoicedLrs)
            {
                List<SALES> ll = lts.Where(c => c.LR_NO == l).ToList();
                invoicedSales.AddRange(ll);
            }

            return PartialView("_sr_index", invoicedSales);
       
        }
       
        
        /// <summary>
        /// The parse helpers use TryParse with the current culture and discard the parsed value, so
        /// they only report whether the text would parse.
        /// </summary>
        public Boolean isDouble(string d)
        {
            double dd;
            var result = double.TryParse(d,out dd);

            return result;
        }

        public Boolean isLong(string d)
        {
            long dd;
            var result = long.TryParse(d, out dd);

            return result;
        }

        public Boolean isInt(string d)
        {
            int dd;
            var result = int.TryParse(d, out dd);

            return result;
        }

    }

}
