/*
 * Builds the rows and column totals for two freight reports over an inclusive billing-date range,
 * and reads one month's figures from a budget row. The cost-versus-recovery report makes one row
 * per transport invoice and compares the freight paid with the freight recovered on the sales rows
 * that share its LR_NO. The scorecard report makes one row per sales line whose LR_NO appears on a
 * transport invoice in the range, and Scfrt_rep renders those rows as a partial view. Both report
 * builders return their rows and also write rounded totals into ViewBag, so a view must read those
 * totals after the builder has run. getBudQty returns a month's budget amount together with the
 * freight for that month's budget quantity.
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
    public partial class Freight2Controller : FreightController
    {
        /// <summary>
        /// Builds one cost-versus-recovery row per transport invoice billed between stdt and endt
        /// inclusive, and puts the rounded column totals in ViewBag. An invoice with no SALES row
        /// with the same LR_NO leaves the ship-to fields empty.
        /// </summary>
        public List<COSTVsRECOVREP> Get_Cosac_rep(DateTime stdt, DateTime endt)
        {
            List<TRANSINVOICE> obj = db.TRANSINVOICE.Where(c => c.BILL_DT >= stdt && c.BILL_DT <= endt).OrderBy(c => c.BILL_DT).ToList();
            List<string> lrnos = obj.Select(c => c.LR_NO).ToList();
            List<COSTVsRECOVREP> new_obj = new List<COSTVsRECOVREP>();
            int month_no = stdt.Month;
            var budget = db.BUDGET.Where(c => c.YEAR == stdt.Year.ToString()).ToList();
            
            foreach (var o in obj)
            { 
                COSTVsRECOVREP vr = new COSTVsRECOVREP();
                // Each invoice runs its own SALES query. Every matching row feeds the reference
                // list and the recovered freight, but the ship-to fields come only from the first
                // row.
                var sales = db.SALES.Where(c => c.LR_NO == o.LR_NO).ToList();
                vr.STP_CODE = sales.FirstOrDefault()?.SHIP_TO_PARTY;
                vr.STP_NAME = sales.FirstOrDefault()?.NAME_SHIP_PARTY;
                vr.STP_LCN = sales.FirstOrDefault()?.LCN_SHIP_PARTY;
                vr.BILL_DOC = sales.FirstOrDefault()?.LR_NO;
                vr.BILL_DT = sales.FirstOrDefault()?.BILL_DT;
                var refs = sales.Select(c => c.REF_NO).ToArray();
                // The list is built with a leading comma and trimmed afterwards. For example, refs
                // A, B, A give ",A,B", which becomes "A,B".
                string refss = "";
                foreach (var r in refs)
                {
                    // The check is against whole entries, so only an exact duplicate is skipped.
                    if (!refss.Split(',').Contains(r))
                        refss = refss + ',' + r;
                }
                // The trim removes the comma added by the first append. When there are no sales
                // rows, the string stays empty.
                if (refss.Length > 1)
                {
                    refss = refss.Substring(1, refss.Length - 1);
                }
                vr.REF = refss;
                // A null freight value converts to 0.
                vr.FRT_PAID = Convert.ToDouble(o.FREIGHT_T);
                // The recovered freight is FRT_AFT_ST summed over all matching sales rows and
                // rounded to whole units. An invoice with no matching rows gives 0.
                vr.FRT_RECOV = Math.Round(Convert.ToDouble(sales.Select(c => c.FRT_AFT_ST).Sum()),0);
                // Short and excess are the same difference with opposite signs, and the negative one
                // shows 0. With paid 1200 and recovered 1000, short is 200 and excess is 0.
                vr.SHORT_RECOV = Math.Max(0, Math.Round(vr.FRT_PAID - vr.FRT_RECOV,0));
                vr.EXCESS_RECOV = Math.Max(0, Math.Round( vr.FRT_RECOV - vr.FRT_PAID,0));
                new_obj.Add(vr);
            }
            // FRT_PAID is not rounded per row, so this total is rounded once after summing. The
            // other three totals add values that were already rounded on each row.
            ViewBag.frtp = Math.Round(new_obj.Select(c => c.FRT_PAID).Sum(), 0);
            ViewBag.frt_recv = Math.Round(new_obj.Select(c => c.FRT_RECOV).Sum(), 0);
            ViewBag.shrcv = Math.Round(new_obj.Select(c => c.SHORT_RECOV).Sum(), 0);
            ViewBag.exrcv = Math.Round(new_obj.Select(c => c.EXCESS_RECOV).Sum(), 0);
            return new_obj;

        }

        /// <summary>
        /// Get_Scfrt_rep sets the ViewBag totals on this same controller, so the partial view can
        /// read them.
        /// </summary>
        public PartialViewResult Scfrt_rep(DateTime stdt, DateTime endt)
        {
            var li = Get_Scfrt_rep(stdt, endt);
            return PartialView("_Scrfrt_rep", li);
        }

        public List<SCRCARDFRTREP> Get_Scfrt_rep(DateTime stdt, DateTime endt)
        {
            // Distinct stops an LR_NO that appears on several invoices in the range from pulling
            // its sales lines more than once. The Contains call becomes a set-membership filter in
            // the SALES query.
            List<string> tras = db.TRANSINVOICE.Where(c => c.BILL_DT >= stdt && c.BILL_DT <= endt).Select(c => c.LR_NO).Distinct().ToList();
            // No ordering is applied, so the row order follows whatever the query returns.
            List<SALES> obj = db.SALES.Where(c => tras.Contains(c.LR_NO)).ToList();
            List<SCRCARDFRTREP> new_obj = new List<SCRCARDFRTREP>();
            foreach (SALES o in obj)
            {
                SCRCARDFRTREP frt = new SCRCARDFRTREP();
                frt.BILL_DOC = o.BILLING_DOC;
                frt.CUSTCODE = o.SHIP_TO_PARTY;
                frt.CUSTNAME = o.NAME_SHIP_PARTY;
                frt.HIE_NO = o.HIE_NO;
                frt.INCOTERMS = o.INCOTERMS;
                frt.MAT_NO = o.MAT_NO;
                // Keeps the first ten characters of the current culture's text for the date. For
                // example, "dd/MM/yyyy HH:mm:ss" keeps only "dd/MM/yyyy".
                frt.BILL_DT = Convert.ToString(o.BILL_DT).Substring(0, 10);
                // Convert.ToInt32 rounds a fractional quantity to the nearest integer, with halves
                // going to even. The Int16 conversion below throws for box counts above 32767.
                frt.BILL_QTY_T = Convert.ToInt32(o.BILL_QTY);
                frt.NO_BOX_QTY_T = Convert.ToInt16(o.BOX_QTY);
                frt.FREIGHT = Math.Round(Convert.ToDouble(o.FREIGHT), 0);
                frt.FREIGHT_T = Math.Round(Convert.ToDouble(o.FREIGHT_T), 0);
                frt.STATUS = o.STATUS;
                frt.LR_NO = o.LR_NO;
                new_obj.Add(frt);
            }
            // Both totals add values that were rounded on each row.
            ViewBag.frt = Math.Round(new_obj.Select(c => c.FREIGHT).Sum(),0);
            ViewBag.frt_t = Math.Round(new_obj.Select(c => c.FREIGHT_T).Sum(),0);
            return new_obj;
        }

        /// <summary>
        /// Returns [0] as the budget amount for month mmm, taken from JAN to DEC, and [1] as the
        /// freight for that month's budget quantity. Both are 0 when bud is null or mmm is 0. A
        /// month outside 1–12 also gives 0 for both, because bq_qty stays 0.
        /// </summary>
        public double[] getBudQty(int mmm = 0, BUDGET bud = null)
        {
            double[] qty = new double[2];
            qty[0] = qty[1] = 0;
            double bq_qty = 0;
            if (bud != null && mmm != 0)
            {
                switch (mmm)
                {
                    case 1:
                        qty[0] = Convert.ToDouble(bud.JAN);
                        bq_qty = Convert.ToDouble(bud.JAN_QTY);
                        break;
                    case 2:
                        qty[0] = Convert.ToDouble(bud.FEB);
                        bq_qty = Convert.ToDouble(bud.FEB_QTY);
                        break;
                    case 3:
                        qty[0] = Convert.ToDouble(bud.MAR);
                        bq_qty = Convert.ToDouble(bud.MAR_QTY);
                        break;
                    case 4:
                        qty[0] = Convert.ToDouble(bud.APR);
                        bq_qty = Convert.ToDouble(bud.APR_QTY);
                        break;
                    case 5:
                        qty[0] = Convert.ToDouble(bud.MAY);
                        bq_qty = Convert.ToDouble(bud.MAY_QTY);
                        break;
                    case 6:
                        qty[0] = Convert.ToDouble(bud.JUN);
                        bq_qty = Convert.ToDouble(bud.JUN_QTY);
                        break;
                    case 7:
                        qty[0] = Convert.ToDouble(bud.JUL);
                        bq_qty = Convert.ToDouble(bud.JUL_QTY);
                        break;
                    case 8:
                        qty[0] = Convert.ToDouble(bud.AUG);
                        bq_qty = Convert.ToDouble(bud.AUG_QTY);
                        break;
                    case 9:
                        qty[0] = Convert.ToDouble(bud.SEP);
                        bq_qty = Convert.ToDouble(bud.SEP_QTY);
                        break;
                    case 10:
                        qty[0] = Convert.ToDouble(bud.OCT);
                        bq_qty = Convert.ToDouble(bud.OCT_QTY);
                        break;
                    case 11:
                        qty[0] = Convert.ToDouble(bud.NOV);
                        bq_qty = Convert.ToDouble(bud.NOV_QTY);
                        break;
                    case 12:
                        qty[0] = Convert.ToDouble(bud.DEC);
                        bq_qty = Convert.ToDouble(bud.DEC_QTY);
                        break;
                    default: qty[0] = 0; break;

                }
                // A zero or null CONS_SIZE gives 0 instead of dividing by it.
                if(bud.CONS_SIZE == 0 || bud.CONS_SIZE == null)
                {
                    qty[1] = 0;
                }
                else
                {
                    // The rate per unit is FRT_PER_C_T divided by CONS_SIZE, then multiplied by
                    // the month's quantity. For example, 500 / 10 × 30 = 1500.
                    qty[1] = Math.Round(Convert.ToDouble((bud.FRT_PER_C_T / bud.CONS_SIZE) * bq_qty), 0);
                }
            }
            return qty;
        }

    }
}
