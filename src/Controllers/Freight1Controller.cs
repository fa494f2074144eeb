/*
 * MVC controller for transporter invoices (TRANSINVOICE) and the sales rows (SALES) tied to them
 * by LR number. It lists and filters invoices, shows sales rows, and deletes every record of an
 * LR. The main write path is updateDtInvoice. It saves reporting and unloading dates, then calls
 * getPenDet to turn those dates into penalty and detention charges. It then writes the charges
 * back and spreads the invoice's total freight over the LR's sales rows by box quantity. Every
 * action shares the one FreightEntities context in db.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using FreightApp.Models;
using System.Data.OleDb;

using System.Data;
using System.Data.SqlClient;    



namespace FreightApp.Controllers
{
    public class Freight1Controller : FreightController
    {
        /// <summary>
        /// One context per controller instance, so an entity loaded earlier in a request stays
        /// tracked and is saved by any later SaveChanges on it.
        /// </summary>
        private FreightEntities db = new FreightEntities();

        public ActionResult TransView()
        {
            // The GET view shows only the 100 most recent invoices by BILL_DT.
            List<TRANSINVOICE> sale = db.TRANSINVOICE.OrderByDescending(c => c.BILL_DT).Take(100).ToList();


            return View(sale);
        }

        [HttpPost]
        public ActionResult TransView(string trans=null,DateTime? stdt=null, DateTime? endt =null)
        {
            // The whole table is loaded and then filtered in memory; with no filter inputs, every
            // invoice is returned ordered by STATUS.
            List<TRANSINVOICE> sale = db.TRANSINVOICE.OrderByDescending(c => c.STATUS).ToList();
            ViewBag.sdt = stdt.ToString();
            ViewBag.edt = endt.ToString();
            ViewBag.trans = trans;

            if (stdt != null || endt != null || !string.IsNullOrEmpty(trans))
            {
                // A vendor alone filters by VENDOR, and both dates without a vendor filter by
                // range; any other mix, including a single date, goes to the three-condition
                // filter below.
                if (stdt == null && endt == null && !string.IsNullOrEmpty(trans))
                {
                    sale = sale.Where(c => c.VENDOR == trans).OrderByDescending(c=>c.STATUS).ToList();

                }
                else if (stdt != null && endt != null && string.IsNullOrEmpty(trans))
                {
                    sale = sale.Where(c => c.BILL_DT >= stdt && c.BILL_DT <= endt).OrderByDescending(c => c.STATUS).ToList();
                }
                else
                {
                    sale = sale.Where(c => c.BILL_DT >=stdt && c.BILL_DT <= endt && c.VENDOR == trans).OrderByDescending(c => c.STATUS).ToList();
                }
            }

            return View(sale);
        }

        /// <summary>
        /// sid is a SALES key; the partial lists every sales row sharing that row's REF_NO, or an
        /// empty list when sid is zero or unknown.
        /// </summary>
        public PartialViewResult SalesView(long sid = 0) 
        {
            List<SALES> sale = new List<SALES>();
            if (sid != 0)
            {
                var inv = db.SALES.Find(sid)?.REF_NO;
                if (inv != null)
                {
                    sale = db.SALES.Where(c => c.REF_NO == inv).ToList();
                }
                
            }

            return PartialView("_SalesView", sale);
        }

        /// <summary>
        /// Returns [penalty amount, detention amount, penalty days, detention days], all zero when
        /// the LR has no invoice, no sales row, or no KM_M entry for the sales row's ship location.
        /// </summary>
        public double[] getPenDet(string lrno = null)
        {

            List<SALES> sl = db.SALES.Where(c => c.LR_NO == lrno).OrderBy(c => c.REF_NO).ToList();
            double[] penDet = new double[4];

            decimal dd = new decimal(0);
            var lrrcp = db.TRANSINVOICE.Where(c => c.LR_NO == lrno).ToList();
            double peno=0, determ = 0;

            
                TRANSINVOICE trn = lrrcp.FirstOrDefault();

                var slc = sl.Where(c => c.LR_NO == trn?.LR_NO).FirstOrDefault();
                string lcn = slc?.LCN_SHIP_PARTY;

                // SingleOrDefault throws if more than one KM_M row has this destination.
                var trm = db.KM_M.Where(c => c.DESTINATION == lcn).SingleOrDefault();
                if (trn == null || slc == null || trm == null)
                    return penDet;
                int trn_cd = Convert.ToInt32(trm.TRANSIT_TM);
                // BILL_DT is a dd/MM/yyyy string; any other format makes ParseExact throw.
                DateTime blldt = DateTime.ParseExact(slc.BILL_DT,@"dd/MM/yyyy",System.Globalization.CultureInfo.InvariantCulture);

                DateTime blldat = blldt.AddDays(1);

                DateTime repdat = Convert.ToDateTime(trn.REP_DT);
                DateTime unlddat = Convert.ToDateTime(trn.UNL_DT);

                // Delivery time counts from the day after billing: billed 01/03, reported 06/03,
                // transit 3 gives del 4 days, so 1 day times PENCHARGES.
                TimeSpan del = repdat.Subtract(blldat);
                TimeSpan det = unlddat.Subtract(repdat);


                if (del.Days <= trn_cd)
                {
                    peno = 0;
                }
                else
                {
                    int cal = del.Days - trn_cd;
                    peno = cal * Convert.ToInt32(db.SETTINGS.Where(c => c.NAME == "PENCHARGES").First().VALUE);
                }

                // Detention applies only beyond 24 hours and counts whole days using Math.Round's
                // default round-half-to-even: 36 hours gives 1.5, so 2 days; 60 hours gives 2.5,
                // so 2 days.
                if (det.TotalHours > 24)
                {
                    dd = Math.Round(Convert.ToDecimal(det.TotalHours / 24), 0);
                    int caln = Convert.ToInt32(dd);
                    determ = caln * Convert.ToInt32(db.SETTINGS.Where(c => c.NAME == "DETCHARGES").First().VALUE);
                }
                else
                {
                    determ = 0;
                }

                penDet[0] = peno;
                penDet[1] = determ;

                // Penalty days never go below zero and use the same transit threshold as the
                // amount.
                if (del.Days < trn_cd)
                {
                    penDet[2] = 0;
                }
                else
                {
                    penDet[2] = del.Days - trn_cd;
                }

                // dd stays zero when unloading was within 24 hours.
                penDet[3] = Convert.ToDouble(dd);
            

            return penDet;

        }
        /// <summary>
        /// Returns "Success" or "Fail"; it needs a session user, an id and both dates, and it marks
        /// the invoice STATUS "Y".
        /// </summary>
        public string updateDtInvoice(string id, string repdt, string unldt , string note)
        {
            string fs = "Fail";
            string ses = Session["userid"]?.ToString();
            if (ses != null && ses != "" && id != null && id != "" && repdt != null && repdt != "" && unldt != null && unldt != "")
            {
                // The id must fit an int, or Convert.ToInt32 throws.
                long idd = Convert.ToInt32(id);
                
                var tnivs = db.TRANSINVOICE.Find(idd);
                List<SALES> sales = tnivs == null ? new List<SALES>() : db.SALES.Where(c => c.LR_NO == tnivs.LR_NO).ToList();
                if (tnivs != null)
                {
                    tnivs.UPDATED_BY = ses;
                    tnivs.UNL_DT = Convert.ToDateTime(unldt);
                    tnivs.REP_DT = Convert.ToDateTime(repdt);
                    tnivs.UPDATED_DT = DateTime.Today.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                    tnivs.STATUS = "Y";
                    tnivs.NOTE = note;
                    db.Entry(tnivs).State = System.Data.Entity.EntityState.Modified;
                    // Charges are computed only after this save succeeds, because getPenDet reads
                    // the new REP_DT and UNL_DT through the same context.
                    int r = db.SaveChanges();
                    if (r == 1)
                    {
                        double[] dds = getPenDet(tnivs.LR_NO);
                        // Find returns the instance already tracked as tnivs, so marking tnivs
                        // modified below also covers these edits.
                        TRANSINVOICE trns = db.TRANSINVOICE.Find(tnivs.ID);

                        trns.PENALTY = dds[0];
                        trns.DETENTION = dds[1];
                        trns.PEN_DAYS = Convert.ToInt32(dds[2]);
                        trns.DTN_DAYS = Convert.ToInt32(dds[3]);

                        trns.PENALTY_NOTE = "Updated By:" + ses;
                        trns.DETN_NOTE = "Updated By:" + ses;

                        // The total is freight plus other charges plus detention; the penalty is
                        // stored but not added.
                        trns.FREIGHT_T = trns.FREIGHT + trns.OTHCHRGS + trns.DETENTION;
                        db.Entry(tnivs).State = System.Data.Entity.EntityState.Modified;
                        int s = db.SaveChanges();
                        if (s == 1)
                        {
                            // The result depends only on the second save; the sales rows below are
                            // updated either way.
                            fs = "Success";
                        }

                        foreach (SALES sss in sales)
                        {
                            sss.STATUS = "Y";
                            // sm is the LR's total box count and has the same value on every pass.
                            int sm = Convert.ToInt32(sales.Select(c => c.BOX_QTY).Sum());
                            if (sm == 0)
                            {
                                sss.FREIGHT_T = 0;
                            }
                            else
                            {
                                // Each row gets a share of the total in proportion to its boxes: a
                                // total of 1000 with 30 and 70 boxes gives 300 and 700.
                                sss.FREIGHT_T = Math.Round(Convert.ToDouble((sss.BOX_QTY * trns.FREIGHT_T) / sm), 0);
                            }

                            
                            db.Entry(sss).State = System.Data.Entity.EntityState.Modified;
                            // Each sales row is saved on its own.
                            db.SaveChanges();
                        }

                        
                    }

                }
            }
            return fs;
        }

        public ActionResult DeleteLRpage()
        {
            return View();
        }

        /// <summary>
        /// Delegates to dwnrep on a Freight2Controller built directly, not through MVC routing.
        /// </summary>
        public string dwnrep1(DateTime stdt, DateTime endt, string rep = null, string trans = null)
        {
            Freight2Controller fr2 = new Freight2Controller();
            return fr2.dwnrep(stdt, endt, rep, trans);
        }



        public PartialViewResult getLR_s(string LrNo = null)
        {
            List<SALES> s = db.SALES.Where(c => c.LR_NO == LrNo).ToList();

            return PartialView("_getLR_s", s);
        }


        /// <summary>
        /// Sales rows and invoices are deleted in separate saves; the success message appears only
        /// when invoices were found, and a missing side adds its own notice.
        /// </summary>
        public string deletelr(string lrno)
        {
            string msg = "Failed !!";
            var l = db.SALES.Where(c => c.LR_NO == lrno).ToList();
            var r = db.TRANSINVOICE.Where(c => c.LR_NO == lrno).ToList();
            if (l.Count == 0)
            {
                msg = "No Records found in sales register table. Please check LR Number!";
            }
            else
            {
                db.SALES.RemoveRange(l);
                db.SaveChanges();
            }

            if (r.Count == 0)
            {
                msg = msg + "      No Records found in Transinvoice table.Please check if Lr No. is correct else check with technical team! ";
            }
            else
            {
                db.TRANSINVOICE.RemoveRange(r);
                db.SaveChanges();
                msg = lrno + " has been deleted successfully!";
            }
            return msg;
        }

    }
}
