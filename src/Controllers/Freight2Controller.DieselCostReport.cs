/*
 * Builds a per-invoice diesel cost report for a bill-date range and sets report totals in ViewBag.
 * Each invoice is matched to its sales row by LR number, a distance by the ship-to location and a
 * mileage by the vehicle name. A diesel price is then picked from the price rows for the end
 * date's month. The totals exist only as a side effect of Get_Dieco_rep, so a view that reads them
 * needs that method to run first in the same request. DiecoFrt_rep renders the "_DiecoFrt_rep"
 * partial from the list that Get_DiecoFrt_rep returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data.Entity;

using FreightApp.Models;
using System.Globalization;
using System.Dynamic;

namespace FreightApp.Controllers
{
    public partial class Freight2Controller : FreightController
    {
        #region -- Diesel Cost Rep
        public List<DIESELCOSTREP> Get_Dieco_rep(DateTime stdt, DateTime endt)
        {

            List<TRANSPORTER_M> vendor = db.TRANSPORTER_M.ToList();
            List<TRANSINVOICE> tran = db.TRANSINVOICE.Where(c => c.BILL_DT >= stdt && c.BILL_DT <= endt).OrderBy(c => c.BILL_DT).ToList();
            // Month and year of endt as MM/yyyy, used as a substring match on the price rows' date
            // text, so only prices from the end month count, whatever stdt is.
            var my = endt.ToString("MM-yyyy").Replace('-', '/');
            List<DIESELCOSTREP> lsttv = new List<DIESELCOSTREP>();

            var ds = db.DIESEL_M.Where(c => c.MONTYRDD.Contains(my)).OrderBy(c => c.ID).ToList();

            foreach (TRANSINVOICE t in tran)
            {
                // Invoices with FPECODE "E" or "P" are left out of the rows and the totals.
                if (t.FPECODE != "E" &&  t.FPECODE !="P")
                {
                    // A missing sale leaves the sale-derived fields null rather than failing.
                    var s = db.SALES.Where(c => c.LR_NO == t.LR_NO).FirstOrDefault();

                    DIESELCOSTREP t1 = new DIESELCOSTREP();
                    t1.VENDOR_ID = t.VENDOR;
                    t1.VENDOR = vendor.Where(c => c.VEN_CODE == t.VENDOR).Select(c => c.VEN_NAME).FirstOrDefault();
                    t1.BILL_DT = Convert.ToString(t.BILL_DT).Substring(0, 10);
                    t1.STP_CODE = s?.SHIP_TO_PARTY;
                    t1.STP_NAME = s?.NAME_SHIP_PARTY;
                    t1.STP_LCN = s?.LCN_SHIP_PARTY;
                    t1.BILL_DOC = s?.BILLING_DOC;
                    t1.BILL_DT = s?.BILL_DT;
                    t1.CNTR_AMT = Convert.ToDouble(t.CNTR_AMT);
                    t1.VEH_NAME = s?.MNS_TRANSTY;
                    t1.LR_NO = s?.LR_NO;
                    // When no row matches, both lookups fall back to 0, and a zero mileage makes
                    // the diesel cost 0 below.
                    t1.DIST_KM = Convert.ToInt32(db.KM_M.Where(c => c.DESTINATION == t1.STP_LCN).Select(c => c.KM).FirstOrDefault());
                    t1.FUEL_AVG = (float)Convert.ToDouble(db.VEHICLE_M.Where(c => c.VEH_NAME == t1.VEH_NAME).Select(c => c.VEH_AVG).FirstOrDefault());
                    // The range filter excludes null bill dates, so Value is present here.
                    DateTime Bdt = t.BILL_DT.Value.Date;

                    double price_d = 0;
                    if (ds.Count != 0)
                    {
                        // A single price row is used whatever its date. With several rows, the
                        // latest one dated on or before the bill date wins; if none qualifies, the
                        // price stays 0.
                        if (ds.Count == 1)
                        {
                            price_d = Convert.ToDouble(ds.FirstOrDefault().PRICE_D);
                        }
                        else
                        {
                            List<DIESEL> lstdies = new List<DIESEL>();
                            foreach (DIESEL_M dm in ds)
                            {
                                DIESEL d = new DIESEL();
                                // Throws if a price row's date text is not exactly dd/MM/yyyy.
                                d.MONTYRDD = DateTime.ParseExact(dm.MONTYRDD, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                                d.PRICE_D = dm.PRICE_D;
                                lstdies.Add(d);
                            }
                            lstdies = lstdies.Where(c => c.MONTYRDD <= Bdt).OrderBy(c => c.MONTYRDD).ToList();
                            if (lstdies.Count != 0)
                            { price_d = Convert.ToDouble(lstdies.LastOrDefault().PRICE_D); }
                        }
                    }
                    // Cost is distance over mileage times price, rounded to whole units; e.g. 300
                    // km / 4 km per litre * 90 = 6750. With no mileage it is 0.
                    t1.COST_DIE = t1.FUEL_AVG == 0 ? 0 : Math.Round(Convert.ToDouble((t.DIST_KM / t1.FUEL_AVG) * price_d), 0);
                    t1.COST_PER = 0;
                    // The percentage is cost as a share of the contract amount, e.g. 6750 / 45000
                    // * 100 = 15. It stays 0 unless both FREIGHT_T and the contract amount are
                    // positive.
                    if (t.FREIGHT_T > 0 && t1.CNTR_AMT > 0)
                    {
                        t1.COST_PER = Convert.ToDecimal(100 * t1.COST_DIE / t1.CNTR_AMT);
                    }
                    lsttv.Add(t1);
                }
            }

            //-- Formula
            // = kms/avgKM *cost of fuel



            ViewBag.dslcost = Math.Round(lsttv.Select(c => c.COST_DIE).Sum(), 0);
            ViewBag.cntramt = Math.Round(lsttv.Select(c => c.CNTR_AMT).Sum(), 0);
            ViewBag.avgper = 0m;
            if (lsttv.Select(c => c.CNTR_AMT).Sum() > 0)
            {
                // The average is a ratio of the sums, not a mean of the row percentages. For
                // example, costs 100 and 300 on amounts of 1000 each give 20. The guard above
                // keeps it at 0 when the total amount is 0.
                ViewBag.avgper = Math.Round(Convert.ToDecimal(100 * lsttv.Select(c => c.COST_DIE).Sum() / lsttv.Select(c => c.CNTR_AMT).Sum()), 2);
            }
            return lsttv;
        }

        public PartialViewResult DiecoFrt_rep(DateTime stdt, DateTime endt)
        {
            List<DIESELCOSTFRTREP> lsttv = Get_DiecoFrt_rep(stdt, endt);
            return PartialView("_DiecoFrt_rep", lsttv);


        }
        #endregion

    }

}
