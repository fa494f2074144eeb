/*
 * Serves a cost statement page. The main view gets a transporter dropdown, and a partial view
 * lists sales chosen by an optional bill-date range on transporter invoices and an optional
 * transporter. Rows are sorted, then duplicate LR numbers are dropped so each one keeps its first
 * row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data.SqlClient;
using System.Data;
using FreightApp.Models;

namespace FreightApp.Controllers
{
    public partial class Freight2Controller : FreightController
    {
      public ActionResult CostStatement()
        {
            List<TRANSPORTER_M> trMs = db.TRANSPORTER_M.ToList();
            // Option values are transporter IDs, which get_invs receives as trans, with vendor
            // names as the shown text.
            ViewBag.trans = new SelectList(trMs, "ID", "VEN_NAME");
            return View();
        }

        public PartialViewResult get_invs(DateTime? stdt, DateTime? endt, long trans=0)
        {
            // Collects the LR numbers of invoices billed in the range; the dates filter invoice
            // bill dates, not sales dates.
            var inv_trns = db.TRANSINVOICE.Where(c => c.BILL_DT >= stdt && c.BILL_DT <= endt).Select(c=>c.LR_NO).Distinct().ToList();
            List<SALES> lsts = db.SALES.Where(c => inv_trns.Contains(c.LR_NO)).ToList();
            TRANSPORTER_M tr = new TRANSPORTER_M();
            if (trans == 0 && stdt==null && endt==null)
            {
                lsts = db.SALES.OrderBy(c => c.BILL_DT).ThenBy(c => c.REF_NO).ToList();
            }
            else if (trans == 0 && stdt != null && endt != null)
            {
                lsts = lsts.OrderBy(c => c.BILL_DT).ThenBy(c => c.REF_NO).ToList();
            }
            else if ((trans != 0 && stdt == null && endt == null))
            {
                tr = db.TRANSPORTER_M.Find(trans);
                // Sales are tied to a transporter by matching name text, not by ID.
                lsts = db.SALES.Where(c => c.TRANS_NAME == tr.VEN_NAME).OrderBy(c => c.BILL_DT).ThenBy(c => c.REF_NO).ToList();
            }
            else
            {
                tr = db.TRANSPORTER_M.Find(trans);
                lsts = lsts.Where(c => c.TRANS_NAME == tr.VEN_NAME).OrderBy(c => c.BILL_DT).ThenBy(c => c.REF_NO).ToList();
                if(stdt!=null && stdt!=null)
                lsts = lsts.OrderBy(c => c.REF_NO).ToList();
            }

            var p_no = new List<string>();
            var o_list = new List<SALES>();
            foreach (var s in lsts)
            {
                // The first row seen wins: rows A (LR 5), B (LR 5) and C (LR 7) give A and C.
                if (!p_no.Contains(s.LR_NO))
                {
                    o_list.Add(s);
                    p_no.Add(s.LR_NO);
                }
            }
            return PartialView("_get_invs",o_list);
        }
    }
}
