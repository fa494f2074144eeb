/*
 * Builds freight-invoice reports: a reports page with a transporter drop-down, and cost and
 * detention reports over an inclusive bill-date range. The cost and detention actions call a Get_
 * method that reads TRANSINVOICE rows with BILL_DT between stdt and endt, looks up SALES rows
 * whose LR_NO matches each invoice, and returns one report row per invoice to a partial view. The
 * Get_ methods also put totals on ViewBag, so the partial view can show them only because they run
 * earlier in the same request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using FreightApp.Models;


namespace FreightApp.Controllers
{
    public partial class Freight2Controller : FreightController    
    {
        //
        // Reports
        public ActionResult Reports()
        {
            // The drop-down stores VEN_CODE as each item's value and shows VEN_NAME; the view
            // reads it from ViewBag.trns.
            List<TRANSPORTER_M> l = db.TRANSPORTER_M.ToList(); ViewBag.trns = new SelectList(l, "VEN_CODE", "VEN_NAME");
            return View();
        }



        //
        // Cost Report
        public PartialViewResult Cost_rep(DateTime stdt, DateTime endt)
        {
            List<COSTSTATEREP> model = Get_Cost_rep(stdt, endt);
            return PartialView("_Cost_rep", model);
        }
        
        public List<COSTSTATEREP> Get_Cost_rep(DateTime stdt, DateTime endt)
        {
            // Both bounds are inclusive, so a bill timed later on the end day than endt's time of
            // day is left out; sorting by bill date keeps the report rows in date order.
            List<TRANSINVOICE> plist = db.TRANSINVOICE.Where(c => c.BILL_DT >= stdt && c.BILL_DT <= endt).OrderBy(c => c.BILL_DT).ToList();
            List<COSTSTATEREP> LSTREP = new List<COSTSTATEREP>();


            foreach (var t in plist)
            {
                COSTSTATEREP t1 = new COSTSTATEREP();
                t1.VENDOR = t.VENDOR;
                // Keeps the first ten characters of the culture-formatted value, dropping the time
                // when the date part is ten characters long.
                t1.BILL_DT = (t.BILL_DT + "").Substring(0, 10);
                t1.BILL_QTY_T = Convert.ToInt32(t.BILL_QTY_T);
                // Convert.ToInt16 throws OverflowException for a box quantity above 32767.
                t1.NO_BOX_QTY_T = Convert.ToInt16(t.BOX_QTY_T);
                t1.DETENTION = Convert.ToDouble(t.DETENTION);
                // Math.Round with no mode rounds halves to even, so 2.5 becomes 2 and 3.5 becomes
                // 4.
                t1.FREIGHT = Math.Round(Convert.ToDouble(t.FREIGHT), 0);
                t1.FREIGHT_T = Math.Round(Convert.ToDouble(t.FREIGHT_T), 0);
                t1.LR_NO = t.LR_NO;
                t1.BILL_NO = t.BILL_NO;
                t1.PEN_DAYS = Convert.ToInt32(t.PEN_DAYS);
                t1.PENALTY = Convert.ToDouble(t.PENALTY);
                t1.DNOTE = t.DETN_NOTE;
                // Any FPECODE other than F, P or E, null included, gives an empty vehicle type.
                if (t.FPECODE == "F")
                {
                    t1.VEH_TYPE = "Full";
                }
                else if (t.FPECODE == "P")
                {
                    t1.VEH_TYPE = "Part";
                }
                else if (t.FPECODE == "E")
                {
                    t1.VEH_TYPE = "Exp";
                }
                else
                {
                    t1.VEH_TYPE = "";
                }
                t1.OTHERCOSTS = Convert.ToDouble(t.OTHCHRGS);
                // Any STATUS other than "K", null included, counts the whole rounded freight total
                // as unbilled.
                if (t.STATUS == "K")
                {
                    t1.UNBILLED = 0;
                }
                else
                {
                    t1.UNBILLED = t1.FREIGHT_T;
                }



                // Only the first SALES row for this LR_NO supplies the ship-to, billing and
                // vehicle fields; an invoice with no SALES row leaves them empty.
                SALES ss = db.SALES.Where(c => (t.LR_NO) == (c.LR_NO)).FirstOrDefault();
                // The reference numbers are joined without repeats, so refs A, B, A build ",A,B",
                // and the leading comma is then cut to give "A,B".
                var sslist = db.SALES.Where(c => (t1.LR_NO) == (c.LR_NO)).Select(c => c.REF_NO).ToArray();
                string str = "";
                foreach (var s in sslist)
                {
                    // The check is against whole entries, so "12" after "312" is still added.
                    if (!str.Split(',').Contains(s) )
                    {
                    str += "," + s;
                    }
                }
                if (str.Length > 1) { str = str.Substring(1, str.Length - 1); }

                t1.STP_CODE = ss?.SHIP_TO_PARTY;
                
                t1.STP_NAME = ss?.NAME_SHIP_PARTY;
                t1.STP_LCN = ss?.LCN_SHIP_PARTY;
                t1.BILL_DOC = ss?.BILLING_DOC;
                t1.VEH_NO = ss?.VEH_NO;
                // With no SALES row, ss?.BOX_QTY is null and Convert.ToInt32 turns it into 0.
                t1.BOX_QTY = Convert.ToInt32(ss?.BOX_QTY);
                t1.REFERENCE = str;
                LSTREP.Add(t1);
            }

            // The totals add values that were already rounded per row, then round the sum again.
            ViewBag.frt = Math.Round((from c in LSTREP select c.FREIGHT).Sum(), 0);
            ViewBag.frt_t = Math.Round((from c in LSTREP select c.FREIGHT_T).Sum(), 0);
            ViewBag.other = Math.Round((from c in LSTREP select c.OTHERCOSTS).Sum(), 0);
            ViewBag.det = Math.Round((from c in LSTREP select c.DETENTION).Sum(), 0);

            return LSTREP;
        }


        //
        // Detention Report
        public PartialViewResult Det_rep(DateTime stdt, DateTime endt)
        {
            List<DETENTIONREP> model = Get_Det_rep(stdt, endt);
            return PartialView("_Det_rep", model);
        }
        
        public List<DETENTIONREP> Get_Det_rep(DateTime stdt, DateTime endt)
        {
            // Running total of unrounded detention, published as ViewBag.det after the loop.
            double det = 0;
            // No ordering is applied here, so rows come in the order the database returns them.
            List<TRANSINVOICE> plist = db.TRANSINVOICE.Where(c => c.BILL_DT >= stdt && c.BILL_DT <= endt).ToList();
            List<DETENTIONREP> LSTREP = new List<DETENTIONREP>();


            foreach (var t in plist)
            {
                DETENTIONREP t1 = new DETENTIONREP();
                // All SALES rows for the LR_NO are loaded once and reused for both joined lists
                // and for customer and location.
                List<SALES> ss = db.SALES.Where(c => (t.LR_NO) == (c.LR_NO)).ToList();
                string[] refno = ss.Select(c => c.REF_NO).ToArray();
                string[] billdoc = ss.Select(c => c.BILLING_DOC).ToArray();

                string str = ""; 
                foreach (var s in refno)
                {
                    if (!str.Split(',').Contains(s))
                    {
                        str += "," + s;
                    }
                }
                // A result of one character or less becomes empty, so a lone "," does not reach
                // the report.
                if (str.Length > 1) { str = str.Substring(1, str.Length - 1); } else { str = ""; }
                string str1 = "";
                foreach (var s in billdoc)
                {
                    if (!str1.Split(',').Contains(s))
                    {
                        str1 += "," + s;
                    }
                }
                if (str1.Length > 1) { str1 = str1.Substring(1, str1.Length - 1); } else { str1 = ""; }

                // Customer and location come from the first matching SALES row; with no match,
                // they stay empty.
                t1.CUSTOMER = ss.FirstOrDefault()?.NAME_SHIP_PARTY ;
                t1.BILL_DOC = str1;
                t1.REF_NO = str;

                t1.BILL_DT = (t.BILL_DT + "").Substring(0, 10);
                // Both dates keep their full string form, time included, and become empty strings
                // when null.
                t1.REPORTING_DT = t.REP_DT + "";
                t1.RELEASING_DT = t.UNL_DT + "";
                t1.CUSTOMERCODE = t.VENDOR;
                t1.LOCATION = ss.FirstOrDefault()?.LCN_SHIP_PARTY;
                t1.DETENTION = Convert.ToDouble(t.DETENTION);
                t1.LR_NO = t.LR_NO;
                t1.BILL_NO = t.BILL_NO;
                // A zero detention replaces whatever note is stored with "No Detention".
                if (t1.DETENTION == 0 )
                {
                    t1.DETENTION_Note = "No Detention";
                }
                else
                {
                    t1.DETENTION_Note = t.DETN_NOTE;
                }  

                det = det + t1.DETENTION;

                LSTREP.Add(t1);
            }

            ViewBag.det = det;

            return LSTREP;
        }


        //
        // Transporter Report
        public PartialViewResult Trans_rep(DateTime stdt, DateTime endt)
        {
            // Renders the transporter report for the same date range into the _Trans_rep partial
            // view.
            List<TRANSREP> model = Get_Trans_rep(stdt, endt);
            return PartialView("_Trans_rep", model);
        }

    }
}
