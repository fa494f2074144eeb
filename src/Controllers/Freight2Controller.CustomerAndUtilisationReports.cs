/*
 * Builds two date-range reports for the freight controller: a per-customer summary of delivery
 * delay and detention, and a per-invoice list of vehicle utilisation. Each report starts from
 * TRANSINVOICE rows whose BILL_DT lies between the two dates, inclusive, and looks up the matching
 * SALES rows for customer and shipment details. Besides returning its rows, each builder sets
 * report totals on ViewBag, so a view rendered in the same request reads totals that match the
 * returned list. The partial-view actions only pass the builder's list to a named partial view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using FreightApp.Models;
using System.Web.UI;
using System.Linq.Expressions;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data;
using System.Data.OleDb;
using System.Data.Sql;
using System.Data.Entity;


namespace FreightApp.Controllers
{
    public partial class Freight2Controller : FreightController
    {
        /// <summary>
        /// Groups the range's invoices by ship-to customer code, giving vehicle count, summed delay
        /// days and detained-vehicle count per customer, each with a percentage of the vehicle
        /// count.
        /// </summary>
        public List<CUSREP> Get_Cus_rep(DateTime stdt, DateTime endt)
        {
            List<CUSREP> rows = new List<CUSREP>();

            List<TRANSINVOICE> oinvoice = db.TRANSINVOICE.Where(c => c.BILL_DT >= stdt && c.BILL_DT <= endt).ToList();
            foreach (var itm in oinvoice)
            {
                CUSREP row = new CUSREP();
                // One lookup per invoice by its SALES_ID. An invoice with no sale is still added
                // with default fields, so such invoices share one group with no customer code and
                // still raise its vehicle count.
                SALES os = db.SALES.Find(itm.SALES_ID);
                if(os != null)
                { 
                row.CUST_CODE = os.SHIP_TO_PARTY;
                row.CUST_NAME = os.NAME_SHIP_PARTY;
                    row.DEL_DELAY =Convert.ToInt32(itm.PEN_DAYS);
                    row.NO_VEH = 1;
                row.PERCNT = 0;
                    // An invoice counts as detained only when DETENTION is positive; null or zero
                    // gives 0.
                    if (itm.DETENTION > 0 && itm.DETENTION != null)
                    {
                        row.DETNNOVEH = 1;
                    }
                    else
                    {
                        row.DETNNOVEH = 0;
                    }

                }
                

                rows.Add(row);
            }

            // The name comes from the group's first row, and the vehicle count is the number of
            // invoices in the group.
            var byCustomer = (from c in rows
                           group new { c.CUST_NAME, c.DEL_DELAY, c.DETNNOVEH } by new { custcode = c.CUST_CODE } into g
                           select new
                           {
                               custcode = g.Key.custcode,
                               custname = g.Select(c => c.CUST_NAME).FirstOrDefault(),
                               Vehcount = g.Count(),
                               DelDelay = g.Sum(c => c.DEL_DELAY),
                               detveh = 0,
                               detveh1 = g.Sum(c => c.DETNNOVEH)
                           });
            List<CUSREP> group = new List<CUSREP>();
            foreach (var item in byCustomer)
            {
                int dvel = item.Vehcount;
                CUSREP customer = new CUSREP();
                customer.CUST_CODE = item.custcode;
                customer.CUST_NAME = item.custname;
                customer.DEL_DELAY = item.DelDelay;
                customer.NO_VEH = item.Vehcount;
                customer.DETNNOVEH = item.detveh1;
                customer.DETPERC = item.Vehcount;
                if (dvel != 0)
                {
                    // Percentage is (value / vehicles) * 100, rounded to 2 places. For example, 8
                    // delay days over 4 vehicles give 200, and 4 detained vehicles out of 4 give
                    // 100.
                    customer.PERCNT = Math.Round(customer.DEL_DELAY / dvel * 100, 2);
                    customer.DETPERC = Math.Round(customer.DETNNOVEH / dvel * 100, 2);
                }
                else
                {
                    customer.PERCNT = 0;
                    customer.DETPERC = 0;
                }
                group.Add(customer);
            }
            // Grand totals go on ViewBag. The overall percentages below divide summed totals
            // rather than averaging the per-customer percentages, so customers with more vehicles
            // weigh more.
            ViewBag.totveh = Math.Round(Convert.ToDouble(group.Select(c => c.NO_VEH).Sum()), 0);
            ViewBag.totdel = Math.Round(group.Select(c => c.DEL_DELAY).Sum(), 0);
            ViewBag.totdet = Math.Round(group.Select(c => c.DETNNOVEH).Sum(), 0);
            // An empty range has no vehicles, so its percentages are 0, as a row's are.
            ViewBag.peredel = group.Count == 0 ? 0 : Math.Round((group.Select(c => c.DEL_DELAY).Sum()) / (group.Select(c => c.NO_VEH).Sum()) * 100, 2);
            ViewBag.peredet = group.Count == 0 ? 0 : Math.Round((group.Select(c => c.DETNNOVEH).Sum()) / (group.Select(c => c.NO_VEH).Sum()) * 100, 2);

            return group;
        }


        public PartialViewResult Vutil_rep(DateTime stdt, DateTime endt)
        {
            List<VEHUTILREP> group = Get_Vutil_rep(stdt, endt);
            return PartialView("_Vutil_rep", group);

        }
        /// <summary>
        /// Lists invoices in the range with FPECODE "F" and a nonzero EMP_LS, in bill-date order,
        /// one row each, with sale details and every reference number for the LR.
        /// </summary>
        public List<VEHUTILREP> Get_Vutil_rep(DateTime stdt, DateTime endt)
        {
            var tcust = db.TRANSPORTER_M.ToList();
            List<TRANSINVOICE> ot = db.TRANSINVOICE
                .Where(c => c.BILL_DT >= stdt && c.BILL_DT <= endt && c.FPECODE == "F" && c.EMP_LS != 0).OrderBy(c => c.BILL_DT).ToList();
            List<VEHUTILREP> rows = new List<VEHUTILREP>();
   
     
            foreach (var t in ot)
            {
                // The first SALES row for the LR number supplies the vendor and ship-to details
                // for the row; with none they stay empty.
                SALES oi = db.SALES.Where(c => c.LR_NO == t.LR_NO).FirstOrDefault();
                VEHUTILREP row = new VEHUTILREP();
                row.ID = t.ID;
                row.VENDOR = oi?.TRANS_NAME;
                row.VENDOR_ID = oi?.VENDOR;
                row.BILL_DT = Convert.ToString(t.BILL_DT).Substring(0, 10);
            row.ACT_LOADED = Convert.ToInt32(t.BOX_QTY_T);
                row.STP_CODE = oi?.SHIP_TO_PARTY;
                row.STP_NAME = oi?.NAME_SHIP_PARTY;
                row.STP_LCN = oi?.LCN_SHIP_PARTY;
                row.BILL_DOC = oi?.BILLING_DOC;
                row.BILL_DT = oi?.BILL_DT;
                row.LOADABILITY = Convert.ToInt32(t.LOADABILITY);
                // EMP_LS is rounded to a whole number before it is stored and totalled.
                row.EMP_LS = Math.Round(Convert.ToDouble(t.EMP_LS), 0);
                row.EMP_LS_RSN = t.EMP_LS_RSN;
                row.LR_NO = oi?.LR_NO;
                // References are the distinct REF_NO values of all SALES rows with this LR number.
                var Reference1 = db.SALES.Where(c => c.LR_NO == row.LR_NO).Select(c => c.REF_NO).Distinct().ToArray();
                String Reference = "";
                foreach (string RF in Reference1)
                {
                    // Every value gets a leading comma, and the first comma is cut off afterwards:
                    // "R1" and "R2" give ",R1,R2", then "R1,R2". With no references the result
                    // stays empty.
                    Reference = Reference + ',' + RF;
                }
                if (Reference.Length > 1)
                {
                    Reference = Reference.Substring(1, Reference.Length - 1);
                }
                
                row.REFERENCE = Reference;
                rows.Add(row);
                // Recomputed after each row, so it ends as the whole list's rounded EMP_LS total.
                // With no matching invoice it is never set.
                ViewBag.empls = Math.Round(rows.Select(c => c.EMP_LS).Sum(), 0);

            }
            return rows;
        }

        /// <summary>
        /// Renders the _Dieco_rep partial view with the list that Get_Dieco_rep returns for the
        /// same two dates.
        /// </summary>
        public PartialViewResult Dieco_rep(DateTime stdt, DateTime endt)
        {
            List<DIESELCOSTREP> group = Get_Dieco_rep(stdt, endt);
            return PartialView("_Dieco_rep", group);

        }

    }

    }
