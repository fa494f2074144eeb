/*
 * Turns the sales rows that share an LR number into transporter invoices, spreads freight back
 * onto those sales rows, and reads uploaded CSV files into a DataTable. create_trans builds one
 * TRANSINVOICE per LR from its SALES rows and the contract, distance and vehicle masters.
 * frt_sales later divides that invoice's FREIGHT and FREIGHT_T over the same SALES rows by box
 * share. correction_Frt redoes the division straight from the contract amount and writes the
 * amount to the invoice too. All of them work through the shared db context and save after each
 * change, and ProcessCSV leaves its last error in Session["err"] for the caller.
 */
using FreightApp.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
using System.Data;
using System.Data.SqlClient;

namespace FreightApp.Controllers
{
    public partial class FreightController : Controller
    {
        //For Creating Transporter Invoice
        public String create_trans(string lr = null)
        {
            string Result = "";
            // lr is a comma-separated list of LR numbers, and a null lr throws here. Entries are
            // not trimmed, so a space after a comma keeps that entry from matching any LR_NO.
            Array list = lr.Split(',');
            foreach (string ls in list)
            {
                // Every SALES row of the LR is loaded so the box and bill quantities can be
                // summed, and the first row supplies the header fields. Nothing checks for an
                // existing TRANSINVOICE, so running this again for the same LR adds a second
                // invoice, which frt_sales then treats like no invoice.
                List<SALES> Data1 = db.SALES.Where(c => c.LR_NO == ls).ToList();
                if (Data1.Count != 0)
                {
                    SALES sale = Data1.FirstOrDefault();
                    TRANSINVOICE tran = new TRANSINVOICE();
                    tran.LR_NO = sale.LR_NO;
                    tran.BILL_DT = DateTime.ParseExact(sale.BILL_DT, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                    tran.STATUS = sale.STATUS;
                    tran.VENDOR = sale.VENDOR;
                    tran.BOX_QTY_T = Data1.Select(c => c.BOX_QTY).Sum();
                    tran.BILL_QTY_T = Data1.Select(c => c.BILL_QTY).Sum();
                    tran.SALES_ID = sale.ID;
                    // BILL_DT is read as dd/MM/yyyy text: characters 3-4 are the month and 8-9 the
                    // last two digits of the year. January to March bills belong to the contract
                    // year that began the April before, e.g. 15/02/2024 gives m=2, y=24-1=23 and
                    // Apr-23, while 10/07/2024 gives Apr-24.
                    int m = Convert.ToInt16(sale.BILL_DT.Substring(3, 2));
                    int y = Convert.ToInt16(sale.BILL_DT.Substring(8, 2));
                    if (m < 4)
                    {
                        y--;
                    }
                    string mony = "Apr-" + y;

                    // Contract rows match on the ship-to location, the vehicle type held in
                    // MNS_TRANSTY and that April label; getContract receives them with the bill
                    // date, and its AMOUNT becomes the contract amount.
                    var CNT = db.CONTRACT_M.Where(c => c.DESTINATION == sale.LCN_SHIP_PARTY && c.VEH_NAME == sale.MNS_TRANSTY && c.MONTYR == mony).ToList();
                    tran.CNTR_AMT = getContract(CNT, sale.BILL_DT).AMOUNT;
                    // A missing distance or vehicle row gives the type's default through
                    // FirstOrDefault rather than an error.
                    tran.DIST_KM = db.KM_M.Where(c => c.DESTINATION == sale.LCN_SHIP_PARTY).Select(c => c.KM).FirstOrDefault();
                    tran.LOADABILITY = db.VEHICLE_M.Where(c => c.VEH_NAME == sale.MNS_TRANSTY).Select(c => c.LOADABILITY).FirstOrDefault();
                    // A zero or missing loadability would divide by zero below, so EMP_LS is set
                    // to 0 instead.
                    if (tran.LOADABILITY == 0 || tran.LOADABILITY == null)
                    {
                        tran.EMP_LS = 0;
                    }
                    else
                    {
                        // Contract amount less the share earned by the boxes carried, at
                        // amount/loadability per box: amount 10000, loadability 400 and 300 boxes
                        // give 10000 - 25*300 = 2500. More boxes than loadability make it
                        // negative, and Math.Round to 0 places rounds halves to even.
                        tran.EMP_LS = Math.Round(Convert.ToDouble(tran.CNTR_AMT - ((tran.CNTR_AMT / Convert.ToDouble(tran.LOADABILITY)) * Convert.ToDouble(tran.BOX_QTY_T))), 0);
                    }
                    tran.VENDOR = sale.VENDOR;
                    // Whatever status the sale had, a new invoice starts as K.
                    tran.STATUS = "K";
                    string fpe = "";
                    // LCL is tested first, so an LCL shipment gets P even when its country key is
                    // not IN; other shipments get E outside IN and F inside it.
                    if (sale.MNS_TRANSTY == "LCL") { fpe = "P"; } else if (sale.COUNTRY_KEY != "IN") { fpe = "E"; } else { fpe = "F"; }
                    tran.FPECODE = fpe;
                    tran.DETENTION = 0;
                    tran.PENALTY = 0;
                    tran.DETN_NOTE = "By System";
                    tran.PENALTY_NOTE = "By System";
                    tran.EMP_LS_RSN = "By System";
                    db.TRANSINVOICE.Add(tran);
                    // Saved per LR, so an exception on a later LR leaves the earlier invoices in
                    // place.
                    db.SaveChanges();
                    Result = "Success";
                }
            }
            // Result stays empty when no LR in the list had sales rows.
            return Result;
        }

        //For Rating In Sales Table
        public String frt_sales(string lr = null)
        {
            Array list = lr.Split(',');
            foreach (string ls in list)
            {
                // Freight is spread only when the LR has exactly one invoice; with none or
                // several, the LR's sales freight is set to 0.
                List<TRANSINVOICE> Data = db.TRANSINVOICE.Where(c => c.LR_NO == ls).ToList();
                List<SALES> Data1 = db.SALES.Where(c => c.LR_NO == ls).ToList();
                if (Data.Count == 1)
                {
                    TRANSINVOICE TD = Data.FirstOrDefault();
                    foreach (SALES s in Data1)
                    {
                        if (TD.BOX_QTY_T == 0)
                        {
                            s.FREIGHT = 0;
                            s.FREIGHT_T = 0;
                        }
                        else
                        {
                            // Each row gets the invoice freight in proportion to its boxes out of
                            // the invoice's BOX_QTY_T, rounded to 2 places: FREIGHT 900 over 30
                            // boxes gives a 10-box row 300. BOX_QTY_T was summed when the invoice
                            // was made, so sales rows changed since then no longer add up to the
                            // invoice total, and rounding can also leave the sum a few hundredths
                            // off.
                            s.FREIGHT = Math.Round(Convert.ToDouble((s.BOX_QTY * TD.FREIGHT) / TD.BOX_QTY_T), 2);
                            s.FREIGHT_T = Math.Round(Convert.ToDouble((s.BOX_QTY * TD.FREIGHT_T) / TD.BOX_QTY_T), 2);
                        }
                        db.Entry(s).State = System.Data.Entity.EntityState.Modified;
                        db.SaveChanges();
                    }
                }
                else
                {
                    foreach (SALES s in Data1)
                    {
                        s.FREIGHT = 0;
                        s.FREIGHT_T = 0;
                        db.Entry(s).State = System.Data.Entity.EntityState.Modified;
                        db.SaveChanges();
                    }
                }
            }
            // Returns Success whatever was found, even for LRs with no rows.
            return "Success";
        }
        
        private DataTable ProcessCSV(string fileName)
        {
            DataTable dt = new DataTable();
            // Cleared first, so a caller reading Session["err"] sees only this file's problems.
            Session["err"] = "";
            try
            {
                string fulltext;
                string[] rows;
                // Splits on a comma only when an even number of double quotes follows it to the
                // end of the line, that is when the comma lies outside quotes: a,"b,c",d gives a,
                // "b,c" and d. The quote marks stay in the field text.
                Regex CSVParser = new Regex(",(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))");
                using (StreamReader sr = new StreamReader(fileName))
                {
                    // The first line is the header. An empty file gives null, which Split rejects,
                    // and the catch records that.
                    fulltext = sr.ReadLine();
                    rows = CSVParser.Split(fulltext);
                    // Only files whose first header cell is one of these three names are read; any
                    // other file gives a table with no columns and no error.
                    if (rows[0].ToString().Trim() == "Billing Document" || rows[0].ToString().Trim() == "Segment" || rows[0].ToString().Trim() == "Vehicle Name")
                    {
                        foreach (string r in rows)
                        {
                            DataColumn dc = new DataColumn();
                            // Header cells become column names as written, so two equal headers
                            // make Columns.Add throw, and the catch records it before any row is
                            // read.
                            dc.ColumnName = r;
                            dt.Columns.Add(dc);
                        }
                        while ((fulltext = sr.ReadLine()) != null)
                        {
                            // Backslashes are dropped from data lines only, not from the header.
                            fulltext = Regex.Replace(fulltext, @"\\", "");
                            DataRow drow = dt.NewRow();
                            // A line with more fields than the header has columns makes the
                            // ItemArray setter throw, which ends the reading; rows added before it
                            // stay in the returned table.
                            drow.ItemArray = CSVParser.Split(fulltext);
                            // Rows with any of the first three fields empty are left out and
                            // reading goes on; the message is set again for each such row. A
                            // header with fewer than three columns makes this index fail into the
                            // catch.
                            if ((drow.ItemArray[0].ToString() != "") && (drow.ItemArray[1].ToString() != "") && (drow.ItemArray[2].ToString() != ""))
                                dt.Rows.Add(drow);
                            else
                                Session["err"] = "Column 1/ 2/ 3 can not be blank...Please check the file again.";
                        }
                    }
                }
            }
            catch (Exception e)
            { Session["err"] = e.Message.ToString();  }
            return dt;
        }

        public void correction_Frt(string lr = null)
        {
            // An LR with no sales rows throws at the first FirstOrDefault below.
            List<SALES> Data1 = db.SALES.Where(c => c.LR_NO == lr).ToList();
            string mns = Data1.FirstOrDefault().MNS_TRANSTY;
            string des = Data1.FirstOrDefault().LCN_SHIP_PARTY;
            // Same April-year label as create_trans, e.g. 20/03/2025 gives m=3, y=24 and Apr-24.
            int m = Convert.ToInt16(Data1.FirstOrDefault().BILL_DT.Substring(3, 2));
            int y = Convert.ToInt16(Data1.FirstOrDefault().BILL_DT.Substring(8, 2));
            if (m < 4)
            {
                y--;
            }
            string mony = "Apr-" + y;
            List<CONTRACT_M> CNT = db.CONTRACT_M.Where(c => c.DESTINATION == des && c.VEH_NAME == mns && c.MONTYR == mony).ToList();
            double Bxs = Convert.ToDouble(Data1.Sum(c => c.BOX_QTY));
            double Mny = 0;
            string bildt = Data1.FirstOrDefault().BILL_DT;
            // With no matching contract Mny stays 0, so every row's freight and the invoice's
            // freight become 0.
            if (CNT.Count >= 1)
            {
                CONTRACT_M Cnt = getContract(CNT, bildt);
                Mny = Convert.ToDouble(Cnt.AMOUNT);
            }
            TRANSINVOICE TD = db.TRANSINVOICE.Where(c => c.LR_NO == lr).FirstOrDefault();
            foreach (SALES S in Data1)
            {
                if (Bxs != 0)
                {
                    // Box share of the contract amount, e.g. Mny 1200 over Bxs 40 gives a 10-box
                    // row 300. The box total comes from the current rows, unlike frt_sales, which
                    // divides by the invoice's stored BOX_QTY_T.
                    S.FREIGHT = Math.Round(Convert.ToDouble((S.BOX_QTY * Mny) / Bxs), 2);
                    S.FREIGHT_T = S.FREIGHT;
                }
                else
                {
                    S.FREIGHT = 0;
                    S.FREIGHT_T = 0;
                }
                db.Entry(S).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();
            }
            // An LR without an invoice still gets its sales rows updated.
            if (TD != null)
            {
                TD.FREIGHT = Mny;
                TD.FREIGHT_T = Mny;
                db.Entry(TD).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();
            }
        }
    }
}
