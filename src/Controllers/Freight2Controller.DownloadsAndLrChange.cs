/*
 * Builds downloadable CSV reports for a date range, and lets users renumber an LR across the sales
 * and invoice tables. dwnrep picks a report by its code and writes a quoted header row into a
 * StringWriter. It then writes one quoted row per record, asks getrepname for a title, and has
 * createRptFile save the text under the folder held in the DOWNLOADFILE setting. It returns that
 * path or a message. The change-register actions search SALES by part of an LR number, and
 * savelrno moves every row of one LR to a new, unused number. All database work goes through the
 * db field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Mvc;
using FreightApp.Models;
using System.Data;
using System.Data.Entity;
using System.IO;
namespace FreightApp.Controllers
{
    public partial class Freight2Controller : FreightController
    {
        /// <summary>
        /// Context used by every query and save in this part of the class. Entities loaded through
        /// it are tracked, which is what lets savelrno change them and save.
        /// </summary>
        private FreightEntities db = new FreightEntities();

        /// <summary>
        /// Returns either a user message or the full path of the written CSV file, so callers must
        /// tell these apart. stdt and endt go unchanged to the report getters. trans only matters
        /// for transviewrep, where a non-empty value limits the rows to that vendor.
        /// </summary>
        public string dwnrep(DateTime stdt, DateTime endt, string rep = null,string trans=null)
        {
            var sw = new StringWriter();
            // Stays empty only while a known report returns rows. Any text put here skips the
            // file-writing step at the end.
            string retval = "";
            if (rep == "costrep")
            {
                var rp = Get_Cost_rep(stdt, endt);
                // Each report writes its header first, and the header's column order matches the
                // positional placeholders of the row format below.
                sw.WriteLine(@"""Transporter"",""STP Code"",""STP Name"",""STP Location"",""Billing Doc"",""Bill no"",""Billing Date"",""Reference"",""LR.No."",""Vehicle.No."",""Freight"",""Detention"",""Penalty"",""Other Cost"",""Total Freight"",""Unbilled"",""Box Qty"",""Delay""");
                // An empty report returns only this message and no file is created, even though
                // the header is already in the writer.
                if (rp.Count == 0) { retval = "No data available to download."; }
                else
                {
                    foreach (COSTSTATEREP item in rp)
                    {
                        // Every value is wrapped in double quotes and formatted by string.Format
                        // with the current culture, so dates and numbers follow the server's
                        // locale settings.
                        sw.WriteLine(string.Format(@"""{0}"",""{1}"",""{2}"",""{3}"",""{4}"",""{5}"",""{6}"",""{7}"",""{8}"",""{9}"",""{10}"",""{11}"",""{12}"",""{13}"",""{14}"",""{15}"",""{16}"",""{17}""",
                                                    item.VENDOR, item.STP_CODE, item.STP_NAME, item.STP_LCN, item.BILL_DOC, item.BILL_NO, item.BILL_DT, item.REFERENCE, item.LR_NO, item.VEH_NO,item.FREIGHT,item.DETENTION,item.PENALTY,item.OTHERCOSTS,item.FREIGHT_T,item.UNBILLED,item.BOX_QTY,item.PEN_DAYS));
                    }
                }
            }
            else if (rep == "detrep")
            {
                var rp = Get_Det_rep(stdt, endt);
                sw.WriteLine(@"""Lrno."",""Billno"",""CustomerCode"",""Customer"",""Location"",""Billling Doc"",""Reporting Date & Time"",""Releasing Date & Time"",""Billing Date"",""Reference no"",""Detention"",""Detention Note""");

                if (rp.Count == 0) { retval = "No data available to download."; }
                else
                {
                    foreach (DETENTIONREP item in rp)
                    {
                        sw.WriteLine(string.Format(@"""{0}"",""{1}"",""{2}"",""{3}"",""{4}"",""{5}"",""{6}"",""{7}"",""{8}"",""{9}"",""{10}"",""{11}""",
                                                    item.LR_NO, item.BILL_NO, item.CUSTOMERCODE, item.CUSTOMER, item.LOCATION, item.BILL_DOC, item.REPORTING_DT, item.RELEASING_DT, item.BILL_DT, item.REF_NO, item.DETENTION,item.DETENTION_Note));
                    }
                }
            }
            else if (rep == "transrep")
            {
                var rp = Get_Trans_rep(stdt, endt);
                sw.WriteLine(@"""Transporter"",""Code"",""No. Vehicles placed"",""Delay in delivery"",""Billing Amount"",""UnBilling Amount"",""%""");

                if (rp.Count == 0) { retval = "No data available to download."; }
                else
                {
                    foreach (TRANSREP item in rp)
                    {
                        sw.WriteLine(string.Format(@"""{0}"",""{1}"",""{2}"",""{3}"",""{4}"",""{5}"",""{6}""",
                                                    item.VENDOR, item.VENDOR_ID, item.NO_VEH, item.DEL_DELAY, item.BILL_AMOUNT, item.UNBILL, item.PERCNT));
                    }
                }
            }
            else if (rep == "cusrep")
            {
                var rp = Get_Cus_rep(stdt, endt);
                sw.WriteLine(@""" Customer Code"",""Customer Name"",""Vehicle No"",""Delay in Delivery"",""Delay%"",""Detention Vehicle count"",""Detention %""");

                if (rp.Count == 0) { retval = "No data available to download."; }
                else
                {
                    foreach (CUSREP item in rp)
                    {
                        sw.WriteLine(string.Format(@"""{0}"",""{1}"",""{2}"",""{3}"",""{4}"",""{5}"",""{6}""",
                                                    item.CUST_CODE, item.CUST_NAME, item.NO_VEH, item.DEL_DELAY, item.PERCNT,item.DETNNOVEH,item.DETPERC));
                    }
                }
            }
            else if (rep == "vutilrep")
            {
                var rp = Get_Vutil_rep(stdt, endt);
                sw.WriteLine(@"""Vendor ID"",""Vendor"",""STP Code"",""STP Name"",""STP Location"",""Billing Doc"",""Billing Date"",""Reference"",""LR.No."",""Loadability"",""Actual loaded"",""Empty space cost in INR"",""Empty loss reason""");

                if (rp.Count == 0) { retval = "No data available to download."; }
                else
                {
                    foreach (VEHUTILREP item in rp)
                    {
                        sw.WriteLine(string.Format(@"""{0}"",""{1}"",""{2}"",""{3}"",""{4}"",""{5}"",""{6}"",""{7}"",""{8}"",""{9}"",""{10}"",""{11}"",""{12}""",
                                                     item.VENDOR_ID, item.VENDOR, item.STP_CODE, item.STP_NAME, item.STP_LCN, item.BILL_DOC, item.BILL_DT, item.REFERENCE, item.LR_NO, item.LOADABILITY, item.ACT_LOADED, item.EMP_LS, item.EMP_LS_RSN));
                    }
                }
            }
            else if (rep == "dierep")
            {
                var rp = Get_Dieco_rep(stdt, endt);
                sw.WriteLine(@"""Transporter ID"",""Transporter"",""STP Code"",""STP Name"",""STP Location"",""Billing Doc"",""Billing Date"",""LR.No."",""MnsTransty"",""Dist. Km"",""Contract Rate"",""Fuel Average"",""Diesel Cost"",""% Cost""");

                if (rp.Count == 0) { retval = "No data available to download."; }
                else
                {
                    foreach (DIESELCOSTREP item in rp)
                    {
                        sw.WriteLine(string.Format(@"""{0}"",""{1}"",""{2}"",""{3}"",""{4}"",""{5}"",""{6}"",""{7}"",""{8}"",""{9}"",""{10}"",""{11}"",""{12}"",""{13}""",
                                                     item.VENDOR_ID, item.VENDOR, item.STP_CODE, item.STP_NAME, item.STP_LCN, item.BILL_DOC, item.BILL_DT, item.LR_NO,item.VEH_NAME,item.DIST_KM,item.CNTR_AMT,item.FUEL_AVG,item.COST_DIE,item.COST_PER));
                    }
                }
            }
            else if (rep == "dierepfrt")
            {
                var rp = Get_DiecoFrt_rep(stdt, endt);
                // Same columns as the dierep report, plus freight total, bill quantity and box
                // quantity at the end.
                sw.WriteLine(@"""Transporter ID"",""Transporter"",""STP Code"",""STP Name"",""STP Location"",""Billing Doc"",""Billing Date"",""LR.No."",""MnsTransty"",""Dist. Km"",""Contract Rate"",""Fuel Average"",""Diesel Cost"",""% Cost"",""Freight Toal"",""Toal bill Qty"",""Box Qty""");

                if (rp.Count == 0) { retval = "No data available to download."; }
                else
                {
                    foreach (DIESELCOSTFRTREP item in rp)
                    {
                        sw.WriteLine(string.Format(@"""{0}"",""{1}"",""{2}"",""{3}"",""{4}"",""{5}"",""{6}"",""{7}"",""{8}"",""{9}"",""{10}"",""{11}"",""{12}"",""{13}"",""{14}"",""{15}"",""{16}""",
                                                     item.VENDOR_ID, item.VENDOR, item.STP_CODE, item.STP_NAME, item.STP_LCN, item.BILL_DOC, item.BILL_DT, item.LR_NO, item.VEH_NAME, item.DIST_KM, item.CNTR_AMT, item.FUEL_AVG, item.COST_DIE, item.COST_PER,item.FRT_TOTAL,item.BILL_QTY_T,item.NO_BOX_QTY_T));
                    }
                }
            }
            else if (rep == "buacrep")
            {
                var rp = Get_Bua_rep(stdt, endt);
                sw.WriteLine(@"""Sold to Party"",""Sold to Party Name"",""Location of sold to party"",""Hierarchy No."",""Hierarchy Desc."",""Budget Qty"",""Actual QTY"",""Budget Freight"",""Actual Freight"",""Qty difference "",""Freight difference""");

                if (rp.Count == 0) { retval = "No data available to download."; }
                else
                {
                    foreach (BUDVsACTREP item in rp)
                    {
                        sw.WriteLine(string.Format(@"""{0}"",""{1}"",""{2}"",""{3}"",""{4}"",""{5}"",""{6}"",""{7}"",""{8}"",""{9}"",""{10}""",
                                                     item.STP_CODE, item.STP_NAME, item.STP_LCN, item.HIE,item.HIE_DESC,item.BUD_QTY,item.ACT_QTY,item.BUD_FRT,item.ACT_FRT,item.QTY_DIFF,item.FRT_DIFF));
                    }
                }
            }
            else if (rep == "corerep")
            {
                var rp = Get_Cosac_rep(stdt, endt);
                sw.WriteLine(@"""STP Code"",""STP Name"",""STP Location"",""Billing Doc"", ""Billing Date"",""Reference"",""Freight Paid"",""Freight Recovered"",""Short Recovery"",""Excess Recovery""");

                if (rp.Count == 0) { retval = "No data available to download."; }
                else
                {
                    foreach (COSTVsRECOVREP item in rp)
                    {
                        sw.WriteLine(string.Format(@"""{0}"",""{1}"",""{2}"",""{3}"",""{4}"",""{5}"",""{6}"",""{7}"",""{8}"",""{9}""",
                                                      item.STP_CODE, item.STP_NAME, item.STP_LCN, item.BILL_DOC, item.BILL_DT, item.REF, item.FRT_PAID, item.FRT_RECOV, item.SHORT_RECOV, item.EXCESS_RECOV));
                    }
                }
            }
            else if (rep == "scrfrtrep")
            {
                // The month label below is computed once from the end date and shared by every row
                // of this report.
                var rp = Get_Scfrt_rep(stdt, endt);
                var year2 = endt.Year;
                // Substring(2, 2) keeps the last two digits of a four-digit year.
                var year3 = year2.ToString().Substring(2, 2);
                var month2 = endt.Month;
                // Index 0 is filler so that Month, which runs 1 to 12, can index directly; month 3
                // gives Mar.
                string[] mon = new string[] { "mon", "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
                // The label is the month name, a dash and the two-digit year. It fills the first
                // column of every row, whatever each row's own billing date is.
                var year = mon[month2] + "-" + year3;
                sw.WriteLine(@"""Date"",""Cust Name"",""Code"",""Billing Doc"",""Billing Date"",""Material No"",""Hierarchy No."",""Incoterms"",""Bill Qty"",""Freight Total"",""Lr No"",""Freight""");

                if (rp.Count == 0) { retval = "No data available to download."; }
                else
                {
                    foreach (SCRCARDFRTREP item in rp)
                    {
                        sw.WriteLine(string.Format(@"""{0}"",""{1}"",""{2}"",""{3}"",""{4}"",""{5}"",""{6}"",""{7}"",""{8}"",""{9}"",""{10}"",""{11}""",
                                                      year, item.CUSTNAME, item.CUSTCODE, item.BILL_DOC, item.BILL_DT, item.MAT_NO, item.HIE_NO, item.INCOTERMS, item.BILL_QTY_T, item.FREIGHT_T, item.LR_NO, item.FREIGHT));
                    }
                }
            }
            else if (rep == "transviewrep")
            {
                List<TRANSINVOICE> lr = new List<TRANSINVOICE>();
                // Queries TRANSINVOICE directly rather than through a report getter. The vendor
                // filter applies only when trans has text, and both BILL_DT bounds are inclusive.
                if (!string.IsNullOrEmpty(trans)) { lr = (from c in db.TRANSINVOICE where c.VENDOR == trans && c.BILL_DT >= stdt && c.BILL_DT <= endt orderby c.BILL_DT select c).ToList(); }
                else { lr = (from c in db.TRANSINVOICE where c.BILL_DT >= stdt && c.BILL_DT <= endt orderby c.BILL_DT select c).ToList(); }

                sw.WriteLine(@"""Transporter Code"","" Name"",""Reporting Date & Time"",""Releasing Date & Time"","" Status"",""Updated By "",""Updated Date"",""Note"", ""Lr No"",""Bill Date""");

                if (lr.Count == 0) { retval = "No data available to download."; }
                else
                {
                    foreach (TRANSINVOICE item in lr)
                    {
                        sw.WriteLine(string.Format(@"""{0}"",""{1}"",""{2}"",""{3}"",""{4}"",""{5}"",""{6}"",""{7}"",""{8}"",""{9}""",
                                                      item.VENDOR, item.TRANS_NAME, item.REP_DT, item.UNL_DT, item.STATUS, item.UPDATED_BY, item.UPDATED_DT, item.NOTE,item.LR_NO,item.BILL_DT));
                    }
                }
            }

            else
            {
                // Unknown or null report codes end here and no file is written.
                retval = "Fail";
            }

            if (retval == "")
            {
                string qq = sw.ToString();
                // Time of day with colons and dots removed, e.g. 14:05:09.1234567 becomes
                // 1405091234567. This keeps names apart when the same range is downloaded more
                // than once.
                var temp = DateTime.Now.TimeOfDay.ToString().Replace(":", string.Empty).Replace(".", string.Empty);
           
                var rname = getrepname(rep);
                if (rname == "") { retval = "Please check with technical team!"; }
                // Example: costrep gives COST STATEMENT_ + start date + To + end date + _ + time +
                // .csv, with slashes stripped from the culture's short date text. Codes that
                // getrepname doesn't list, such as dierepfrt and scrfrtrep, get FREIGHT REPORT.
                var filename = rname.ToUpper() + "_" + stdt.ToShortDateString().Replace("/", string.Empty) + "To" + endt.ToShortDateString().Replace("/", string.Empty) + "_" + temp + ".csv";
                if (rep == "scrfrtrep")
                {
                    // The scorecard freight report is written without any double quotes, so its
                    // fields are plain comma-separated values.
                    qq = qq.Replace("\"", "");
                }
                // On success the returned path replaces the empty value, so the caller learns
                // where the file was saved.
                retval = createRptFile(qq, filename);
            }
            return retval;

        }

        /// <summary>
        /// Maps a report code to the title used in download file names. Any code not listed,
        /// including null, falls to Freight Report.
        /// </summary>
        public string getrepname(string rep = null)
        {
            string reps = "";
            switch (rep)
            {
                case "costrep":
                    reps = "Cost Statement";
                    break;
                case "detrep":
                    reps = "Detention Report";
                    break;
                case "transrep":
                    reps = "Transporter ScoreCard";
                    break;
                case "cusrep":
                    reps = "Customer ScoreCard";
                    break;
                case "vutilrep":
                    reps = "Vehicle Utilization";
                    break;
                case "dierep":
                    reps = "Diesel Cost";
                    break;
                case "buacrep":
                    reps = "Budget Vs Actual";
                    break;
                case "corerep":
                    reps = "Cost Vs Recovery";
                    break;
                case "transviewrep":
                    reps = "Transporter Invoices";
                    break;
                default:
                    reps = "Freight Report";
                    break;

            }
            return reps;
        }

        /// <summary>
        /// Writes pp as a file named filename inside the folder from the DOWNLOADFILE setting and
        /// returns the joined path. Folder and name are joined by plain concatenation, so the
        /// setting value must end with a directory separator.
        /// </summary>
        public string createRptFile(string pp = null,string filename=null)
        {
            string retval = "";
            string dd = "";
            string fi = "";
            // Needs exactly one SETTINGS row named DOWNLOADFILE; SingleOrDefault throws when there
            // are several.
            string savePath = db.SETTINGS.Where(c => c.NAME == "DOWNLOADFILE").SingleOrDefault().VALUE;
            fi = Path.Combine(savePath);
            // Creates the folder on first use so File.Create below has a directory to write into.
            if (!Directory.Exists(fi))
            {
                Directory.CreateDirectory(fi);
            }

            dd = savePath + filename;
            if (System.IO.File.Exists(fi))
                System.IO.File.Delete(fi);
            // File.Create overwrites an existing file of the same name. The using block closes the
            // stream before the path is returned.
            using (FileStream fs = System.IO.File.Create(dd))
            {
                // Every # in the text, including one inside report data, becomes a line break in
                // the saved file.
                pp = pp.Replace("#", Environment.NewLine);
                Byte[] title = new UTF8Encoding(true).GetBytes(pp);


                fs.Write(title, 0, title.Length);
            }
            retval =  savePath+filename;
            return retval;
        }

        public ActionResult ChangeRegister()
        {

            return View();
        }
        /// <summary>
        /// Posts to the ChangeRegister route land here. lr is matched with Contains, so a fragment
        /// of an LR number lists every SALES row whose LR_NO includes it.
        /// </summary>
        [HttpPost, ActionName("ChangeRegister")]
        public PartialViewResult search_lrno(string lr = null)
        {
            var sales = db.SALES.Where(c=>c.LR_NO.Contains(lr)).ToList();
            return PartialView("_search_lrno", sales);
        }

        /// <summary>
        /// Moves one LR number to a new one in both SALES and TRANSINVOICE. It goes ahead only when
        /// the old number has exactly one invoice and at least one sales row, and the new number
        /// appears in neither table. Otherwise it returns a message naming the problem.
        /// </summary>
        public string savelrno(string oldlrno = null,string newlrno = null)
        {
            var retval = "Failed";
            var exist_sales = db.SALES.Where(c => c.LR_NO == oldlrno).ToList();
            var exist_invoice = db.TRANSINVOICE.Where(c => c.LR_NO == oldlrno).ToList();
            // A number missing from either table counts as not present. Several invoices for the
            // same old LR fall through to the final else.
            if (exist_sales.Count == 0 || exist_invoice.Count == 0) { retval = "Old Lr Number Is not presnt,Please check again"; }
            else if(exist_invoice.Count==1 && exist_sales.Count >= 1)
            {
                var new_sales = db.SALES.Where(c => c.LR_NO == newlrno).ToList();
                var new_invoice = db.TRANSINVOICE.Where(c => c.LR_NO == newlrno).ToList();
                // A new number already used in either table blocks the change, so two LRs never
                // merge.
                if(new_sales.Count>0 || new_invoice.Count>0) { retval = "New Lr Number Already presnt"; }
                else
                {
                    int count = 0;
                    int count2 = 0;
                    // Each row is saved on its own, so SaveChanges reports one affected row per
                    // entity. The running totals let the method confirm that every row was
                    // written.
                    foreach (var cr in exist_sales)
                    {
                        cr.LR_NO = newlrno;
                        db.Entry(cr).State = EntityState.Modified;
                        var xx = db.SaveChanges();
                        count = count + xx;
                    }
                    foreach (var cr in exist_invoice)
                    {
                        cr.LR_NO = newlrno;
                        db.Entry(cr).State = EntityState.Modified;
                        var xx = db.SaveChanges();
                        count2 = count2 + xx;
                    }
                    // Example: three sales rows and one invoice give Success only when count is 3
                    // and count2 is 1.
                    if (exist_invoice.Count == count2 && exist_sales.Count == count) { retval = "Success"; }
                    else { retval = "Not all records successfully updated , please check with technical team!"; }
                }
            }
            else { retval = "Please check with technical team..."; }
            return retval;
        }
    }

}
