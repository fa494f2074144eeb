/*
 * Builds a per-invoice diesel-cost and freight report for a billing date range and renders a
 * related partial view. Get_DiecoFrt_rep loads every transport invoice in the range and joins each
 * one to its first SALES row by LR number. Rows whose FPECODE is P or E get zero distance, mileage
 * and diesel cost. All other rows get a diesel cost from distance, vehicle mileage and a diesel
 * price for the end date's month, and that cost as a percentage of the contract amount. The method
 * also leaves report totals in ViewBag, so the view must be rendered in the same request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Web;
using FreightApp.Models;
using System.Globalization;
using System.Web.Mvc;

namespace FreightApp.Controllers
{
    public partial class Freight2Controller : FreightController
    {
        public List<DIESELCOSTFRTREP> Get_DiecoFrt_rep(DateTime stdt, DateTime endt)
        {
            // All transporters are loaded once so that the vendor-name lookup for each invoice
            // runs in memory rather than as a query.
            var transporter_ms = db.TRANSPORTER_M.ToList();
            // Both ends of the range are inclusive, and ordering by bill date gives the report's
            // row order.
            var transInv_ms = db.TRANSINVOICE.Where(c => c.BILL_DT >= stdt && c.BILL_DT <= endt).OrderBy(c => c.BILL_DT).ToList();

            // Turns the end date into the form MM/yyyy, which the Contains filter matches against
            // the dd/MM/yyyy strings stored in DIESEL_M.
            var my = endt.ToString("MM-yyyy").Replace('-', '/');
            var diecocostList = new List<DIESELCOSTFRTREP>();
            var diesel = db.DIESEL_M.Where(c => c.MONTYRDD.Contains(my)).OrderBy(c => c.ID).ToList();
            try
            {
                foreach (var t in transInv_ms)
                {
                    if (t.FPECODE == "P" || t.FPECODE == "E")
                    {
                        // When no SALES row matches the LR number, s is null and every ship-to,
                        // billing and vehicle field below stays null.
                        SALES s = db.SALES.Where(c => c.LR_NO == t.LR_NO).FirstOrDefault();
                        var DIECOSTFRT = new DIESELCOSTFRTREP();
                        DIECOSTFRT.VENDOR_ID = t.VENDOR;
                        DIECOSTFRT.VENDOR = transporter_ms.Where(c => c.VEN_CODE == t.VENDOR).Select(c => c.VEN_NAME).FirstOrDefault();
                        DIECOSTFRT.BILL_DT = (Convert.ToString(t.BILL_DT)).Substring(0, 10);
                        DIECOSTFRT.STP_CODE = s?.SHIP_TO_PARTY; //STPCode
                        DIECOSTFRT.STP_NAME = s?.NAME_SHIP_PARTY;//STPName
                        DIECOSTFRT.STP_LCN = s?.LCN_SHIP_PARTY;//STPLCN
                        DIECOSTFRT.BILL_DOC = s?.BILLING_DOC;
                        DIECOSTFRT.BILL_DT = s?.BILL_DT;
                        DIECOSTFRT.CNTR_AMT = Convert.ToDouble(t.CNTR_AMT);
                        DIECOSTFRT.VEH_NAME = s?.MNS_TRANSTY;
                        DIECOSTFRT.LR_NO = s?.LR_NO;
                        DIECOSTFRT.DIST_KM = 0;
                        DIECOSTFRT.FUEL_AVG = 0;
                        // Sums FREIGHT_T over every SALES row for this LR number, not just the
                        // first row used above.
                        DIECOSTFRT.FRT_TOTAL = Convert.ToInt32(db.SALES.Where(c => c.LR_NO == t.LR_NO).Select(c => c.FREIGHT_T).Sum());
                        DIECOSTFRT.COST_DIE = 0;
                        DIECOSTFRT.COST_PER = 0;
                        DIECOSTFRT.NO_BOX_QTY_T = Convert.ToInt32(t.BOX_QTY_T);
                        DIECOSTFRT.BILL_QTY_T = Convert.ToInt32(t.BILL_QTY_T);
                        diecocostList.Add(DIECOSTFRT);
                    }
                    else
                    {
                        SALES s = db.SALES.Where(c => c.LR_NO == t.LR_NO).FirstOrDefault();
                        var DIECOSTFRT = new DIESELCOSTFRTREP();
                        DIECOSTFRT.VENDOR_ID = t.VENDOR;
                        DIECOSTFRT.VENDOR = transporter_ms.Where(c => c.VEN_CODE == t.VENDOR).Select(c => c.VEN_NAME).FirstOrDefault();
                        DIECOSTFRT.BILL_DT = (Convert.ToString(t.BILL_DT)).Substring(0, 10);
                        DIECOSTFRT.STP_CODE = s?.SHIP_TO_PARTY; //STPCode
                        DIECOSTFRT.STP_NAME = s?.NAME_SHIP_PARTY;//STPName
                        DIECOSTFRT.STP_LCN = s?.LCN_SHIP_PARTY;//STPLCN
                        DIECOSTFRT.BILL_DOC = s?.BILLING_DOC;
                        DIECOSTFRT.BILL_DT = s?.BILL_DT;
                        DIECOSTFRT.CNTR_AMT = Convert.ToDouble(t.CNTR_AMT);
                        DIECOSTFRT.VEH_NAME = s?.MNS_TRANSTY;
                        DIECOSTFRT.LR_NO = s?.LR_NO;
                        // Distance comes from the first KM_M row whose destination equals the
                        // ship-to location, or the default value when none matches.
                        DIECOSTFRT.DIST_KM = Convert.ToInt32(db.KM_M.Where(c => c.DESTINATION == DIECOSTFRT.STP_LCN).Select(c => c.KM).FirstOrDefault());
                        DIECOSTFRT.FUEL_AVG = (float)Convert.ToDouble(db.VEHICLE_M.Where(c => c.VEH_NAME == DIECOSTFRT.VEH_NAME).Select(c => c.VEH_AVG).FirstOrDefault());
                        double priceD = 0.0;
                        // With no diesel price rows for the month, priceD stays 0 and the diesel
                        // cost comes out as 0.
                        if (diesel.Count != 0)
                        {
                            // A single price row for the month is used whatever its day, even one
                            // after the end date.
                            if (diesel.Count == 1)
                            {
                                priceD = Convert.ToDouble(diesel.FirstOrDefault().PRICE_D);
                            }
                            else
                            {
                                var secondList = new List<DIESEL>();
                                foreach (var d in diesel)
                                {
                                    var first = new DIESEL();
                                    // Each stored date string must parse as dd/MM/yyyy; if one
                                    // doesn't, the FormatException passes through the catch block
                                    // and is rethrown.
                                    first.MONTYRDD = DateTime.ParseExact(d.MONTYRDD, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                                    first.PRICE_D = d.PRICE_D;
                                    secondList.Add(first);
                                }
                                // Keeps only prices dated on or before the end date, so the last
                                // row after sorting is the latest price in force. If every row is
                                // later, the price stays 0.
                                secondList = secondList.Where(c => c.MONTYRDD <= endt).OrderBy(c => c.MONTYRDD).ToList();
                                if (secondList.Count != 0)
                                {
                                    priceD = Convert.ToDouble(secondList.LastOrDefault().PRICE_D);
                                }
                            }
                        }
                        // Diesel cost is distance divided by the vehicle's mileage, times the
                        // price, rounded to a whole amount, e.g. 300 / 4 * 90 = 6750. With no
                        // mileage it is 0.
                        DIECOSTFRT.COST_DIE = DIECOSTFRT.FUEL_AVG == 0 ? 0 : Math.Round(Convert.ToDouble((t.DIST_KM / DIECOSTFRT.FUEL_AVG) * priceD), 0);
                        DIECOSTFRT.COST_PER = 0;
                        if (t.FREIGHT_T > 0 && t.FREIGHT_T != null && DIECOSTFRT.CNTR_AMT > 0)
                        {
                            // Gives the diesel cost as a percentage of the contract amount, e.g.
                            // 100 * 6750 / 45000 = 15.
                            DIECOSTFRT.COST_PER = Convert.ToDecimal(100 * DIECOSTFRT.COST_DIE / DIECOSTFRT.CNTR_AMT);
                        }
                        DIECOSTFRT.FRT_TOTAL = Convert.ToInt32(db.SALES.Where(c => c.LR_NO == t.LR_NO).Select(c => c.FREIGHT_T).Sum());
                        DIECOSTFRT.NO_BOX_QTY_T = Convert.ToInt32(t.BOX_QTY_T);
                        DIECOSTFRT.BILL_QTY_T = Convert.ToInt32(t.BILL_QTY_T);
                        diecocostList.Add(DIECOSTFRT);
                    }
                }
                // These totals cover every row, including P and E rows, whose diesel cost is 0.
                ViewBag.dslcost = Math.Round(diecocostList.Select(c => c.COST_DIE).Sum(), 0);
                ViewBag.cntramt = Math.Round(diecocostList.Select(c => c.CNTR_AMT).Sum(), 0);
                // Without this check, a zero contract total would divide by zero.
                if (diecocostList.Select(c => c.CNTR_AMT).Sum() > 0)
                {
                    // A weighted average of the total diesel cost over the total contract amount,
                    // not a mean of the row percentages, rounded to 2 places.
                    ViewBag.avgper = Math.Round(Convert.ToDecimal(100 * diecocostList.Select(c => c.COST_DIE).Sum() / diecocostList.Select(c => c.CNTR_AMT).Sum()), 2);
                }
                else
                {
                    ViewBag.avgper = 0m;
                }
                ViewBag.frt_t = Math.Round(Convert.ToDouble(diecocostList.Select(c => c.FRT_TOTAL).Sum()), 0);
            }
            catch (Exception ex)
            {
                var e = ex.Message;
                // The bare throw keeps the original stack trace.
                throw;
            }
            return diecocostList;
        }

        /// <summary>
        /// Passes the date range through and renders the _Bua_rep partial with the returned list.
        /// </summary>
        public PartialViewResult Bua_rep(DateTime stdt, DateTime endt)
        {
            var buaList = Get_Bua_rep(stdt, endt);
            return PartialView("_Bua_rep", buaList);
        }

    }
}
