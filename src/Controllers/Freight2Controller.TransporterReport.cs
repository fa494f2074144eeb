/*
 * Builds a per-vendor transporter summary for invoices billed between two dates and puts grand
 * totals in ViewBag for the view that renders it. Get_Trans_rep groups the invoices by vendor,
 * looks up each vendor's name and works out each vendor's share of the total freight. Cus_rep
 * passes a customer report list to a partial view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using FreightApp.Models;

namespace FreightApp.Controllers
{
    public partial class Freight2Controller : FreightController
    {
        public List<TRANSREP> Get_Trans_rep(DateTime stdt, DateTime endt)
        {
            // Both date bounds are inclusive. The rows are loaded into memory, so the grouping and
            // the per-vendor filtering below run on this list.
            List<TRANSINVOICE> inv = db.TRANSINVOICE.Where(c => c.BILL_DT >= stdt && c.BILL_DT <= endt).ToList();
            var grp = from c in inv
                group c by new { c.VENDOR }
                into g
                select new { Vendor = g.Key.VENDOR, Vehcount = g.Count(), DelDelay = g.Sum(c => c.PEN_DAYS), BillingAmount = g.Sum(c => c.FREIGHT_T), NotDelivered = 0 };

            double biltot = Convert.ToDouble(inv.Select(c => c.FREIGHT_T).Sum());

            List<TRANSREP> Blist = new List<TRANSREP>();
            List<TRANSPORTER_M> vn = db.TRANSPORTER_M.ToList();
            foreach (var g in grp)
            {
                TRANSREP t1 = new TRANSREP();
                t1.VENDOR_ID = g.Vendor;
                // The name is null when no transporter code matches.
                t1.VENDOR = vn.Where(c => c.VEN_CODE == g.Vendor).Select(c => c.VEN_NAME).FirstOrDefault();
                t1.BILL_AMOUNT = Math.Round(Convert.ToDouble(g.BillingAmount), 0);
                // Sums the freight of this vendor's invoices whose status is not "K".
                t1.UNBILL = Convert.ToDouble(inv.Where(c => c.VENDOR == g.Vendor && c.STATUS != "K").Select(c => c.FREIGHT_T).Sum());
                t1.DEL_DELAY = Convert.ToInt32(g.DelDelay);
                t1.NO_VEH = g.Vehcount;
                // The share uses the rounded bill amount, so 2500 out of a 10000 total gives
                // 25.00. A zero total sets 0 instead of dividing by zero.
                if(biltot!=0)
                    t1.PERCNT = Math.Round(100 * t1.BILL_AMOUNT / biltot, 2);
                else
                    t1.PERCNT = 0;
                Blist.Add(t1);
            }

            ViewBag.biltot = Math.Round(Blist.Select(c => c.BILL_AMOUNT).Sum(), 0);
            ViewBag.unbil = Math.Round(Blist.Select(c => c.UNBILL).Sum(), 0);
            ViewBag.bil = Math.Round(Blist.Select(c => c.BILL_AMOUNT).Sum() - Blist.Select(c => c.UNBILL).Sum(), 0);
            ViewBag.totveh = Math.Round(Convert.ToDouble(Blist.Select(c => c.NO_VEH).Sum()), 0);
            ViewBag.totdel = Math.Round(Convert.ToDouble(Blist.Select(c => c.DEL_DELAY).Sum()), 0);
            // Total delay days as a percentage of the vehicle count, so 30 days over 60 vehicles
            // gives 50.
            ViewBag.peredel = Math.Round(ViewBag.totdel / ViewBag.totveh * 100, 2);
            return Blist;
        }

        public PartialViewResult Cus_rep(DateTime stdt, DateTime endt)
        {
            List<CUSREP> cr = Get_Cus_rep(stdt, endt);
            return PartialView("Cus_rep", cr);
        }
    }
}
