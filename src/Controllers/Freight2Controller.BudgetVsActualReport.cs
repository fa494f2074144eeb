/*
 * Builds budget-versus-actual rows for a billing date range and renders a related partial view.
 * Get_Bua_rep finds invoices billed in the range and loads the sales lines with the same LR
 * numbers. It makes one row per sold-to party and hierarchy pair, summing actual quantity and
 * freight, and takes the budget figures from getBudQty for the start date's month. Budgeted
 * hierarchy masters with no sales get rows with zero actuals. Totals go into ViewBag before the
 * rows are returned sorted by party code.
 */
using FreightApp.Models;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;

namespace FreightApp.Controllers
{
    public partial class Freight2Controller : FreightController
    {

        public List<BUDVsACTREP> Get_Bua_rep(DateTime stdt, DateTime endt)
        {

            List<TRANSINVOICE> trninv = db.TRANSINVOICE.Where(c => c.BILL_DT >= stdt && c.BILL_DT <= endt).OrderBy(c=>c.BILL_DT).ToList();
            List<string> lrno =trninv.Select(c => c.LR_NO).ToList();

            // Sales are matched through the invoices' LR numbers, so their own dates are not
            // filtered again.
            List<SALES> sales = db.SALES.Where(c => lrno.Contains(c.LR_NO)).OrderBy(c=>c.SOLD_TO_PARTY).ThenBy(c=>c.HIE_NO).ToList();
            List<BUDVsACTREP> da = new List<BUDVsACTREP>();

            // Only the start date's month and year choose the budget, so a range running into
            // later months or years still uses the first month's budget.
            int month = stdt.Month;

            // YEAR is compared as text, so a start date in 2023 matches rows whose YEAR is "2023".
            List<BUDGET> bud = db.BUDGET.Where(c => c.YEAR == stdt.Year.ToString()).ToList();

            var idlidt = bud.Select(c => Convert.ToInt64(c.HIE_M_ID)).ToList();

            // hie starts as every hierarchy master with a budget row this year; the first loop
            // removes the ones that had sales.
            List<HIE_M> hie = db.HIE_M.Where(c => idlidt.Contains(c.ID)).ToList();
            List<string> custcheck = new List<string>();
            foreach (var s in sales)
            {
                string key = "";
                // custcheck makes sure each party and hierarchy pair produces only one row,
                // however many sales lines it has.
                key = s.SOLD_TO_PARTY + s.HIE_NO;
                if (!custcheck.Contains(key))
                {
                    custcheck.Add(key);
                    BUDVsACTREP hieagg = new BUDVsACTREP();


                    hieagg.HIE = s.HIE_NO.ToString();
                    hieagg.HIE_DESC = s.HIE_DESC.ToString();
                    hieagg.CUST_NAME = s.NAME_SOLD_PARTY;
                    hieagg.STP_LCN = s.LCN_SOLD_PARTY;
                    hieagg.STP_CODE = s.SOLD_TO_PARTY;

                    hieagg.STP_NAME = s.NAME_SOLD_PARTY;
                    hieagg.ACT_QTY = Convert.ToDouble(sales.Where(c => c.SOLD_TO_PARTY == s.SOLD_TO_PARTY && c.HIE_NO == s.HIE_NO).Select(c => c.BILL_QTY).Sum());
                    // Freight is rounded to a whole number per row, so 1234.6 becomes 1235 before
                    // the difference is taken.
                    hieagg.ACT_FRT = Math.Round(Convert.ToDouble(sales.Where(c => c.SOLD_TO_PARTY == s.SOLD_TO_PARTY && c.HIE_NO == s.HIE_NO).Select(c => c.FREIGHT_T).Sum()));

                    var cus = db.HIE_M.Where(c => c.HIE_NO == s.HIE_NO && c.SOLD_TO_PARTY_CD == s.SOLD_TO_PARTY).FirstOrDefault();

                    if (cus == null)
                    {
                        hieagg.BUD_QTY = 0.0;
                        hieagg.BUD_FRT = 0.0;
                        hieagg.QTY_DIFF = hieagg.BUD_QTY - hieagg.ACT_QTY;
                        hieagg.FRT_DIFF = hieagg.BUD_FRT - hieagg.ACT_FRT;
                    }
                    else
                    {
                        var bu = bud.Where(c => c.HIE_M_ID == cus.ID).FirstOrDefault();
                        // getBudQty returns quantity at index 0 and freight at index 1.
                        var budqf = getBudQty(month, bu);
                        hieagg.BUD_QTY = budqf[0];
                        hieagg.BUD_FRT = budqf[1];
                        hieagg.QTY_DIFF = hieagg.BUD_QTY - hieagg.ACT_QTY;
                        hieagg.FRT_DIFF = hieagg.BUD_FRT - hieagg.ACT_FRT;
                    }

                    

                    // Removing the matched master stops the second loop from adding a duplicate
                    // zero-actual row; when cus is null, List.Remove finds nothing.
                    hie.Remove(cus);
                    da.Add(hieagg);
                }


                
            }

        
            // Each remaining master is budgeted but had no sales in the range, so its difference
            // equals its budget.
            foreach(var h in hie)
            {
                BUDVsACTREP hieagg = new BUDVsACTREP();
                hieagg.HIE = h.HIE_NO.ToString();
                hieagg.HIE_DESC = h.HIE_DESC.ToString();
                hieagg.CUST_NAME = h.SOLD_TO_PARTY_NM;
                hieagg.STP_LCN = h.SHIP_TO_PARTY_LCN;
                hieagg.STP_CODE = h.SOLD_TO_PARTY_CD;

                hieagg.STP_NAME = h.SOLD_TO_PARTY_NM;
                hieagg.ACT_QTY = 0.0;
                hieagg.ACT_FRT = 0.0;
                
                var bu = bud.Where(c => c.HIE_M_ID == h.ID).FirstOrDefault();
                var budqf = getBudQty(month, bu);
                hieagg.BUD_QTY = budqf[0];
                hieagg.BUD_FRT = budqf[1];
                hieagg.QTY_DIFF = hieagg.BUD_QTY - hieagg.ACT_QTY;
                hieagg.FRT_DIFF = hieagg.BUD_FRT - hieagg.ACT_FRT;


                da.Add(hieagg);
            }

            

            ViewBag.budtfrt = Math.Round(da.Select(c => c.BUD_FRT).Sum(), 0);
            ViewBag.afrt = Math.Round(da.Select(c => c.ACT_FRT).Sum(), 0);
            ViewBag.aqty = Math.Round(da.Select(c => c.ACT_QTY).Sum(), 0);
            // The differences come from unrounded sums and are rounded only at the end.
            ViewBag.qtydiff = Math.Round(da.Select(c => c.BUD_QTY).Sum() - da.Select(c => c.ACT_QTY).Sum(), 0);
            ViewBag.frtdiff = Math.Round(da.Select(c => c.BUD_FRT).Sum() - da.Select(c => c.ACT_FRT).Sum(), 0);
            ViewBag.budgqty = Math.Round(da.Select(c => c.BUD_QTY).Sum(), 0);

            // OrderBy is stable, so rows sharing a code keep the order they were added in, with
            // sales rows before budget-only rows.
            return da.OrderBy(c => c.STP_CODE).ToList();
           
        }

        /// <summary>
        /// Passes the dates to Get_Cosac_rep and renders its result with the _Cosac_rep partial.
        /// </summary>
        public PartialViewResult Cosac_rep(DateTime stdt, DateTime endt)
        {
            var da = Get_Cosac_rep(stdt, endt);

            return PartialView("_Cosac_rep", da);
        }
    }
}
