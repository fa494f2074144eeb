/*
 * Imports a sales register from a DataTable into the SALES table, then builds one TRANSINVOICE per
 * LR number for the imported rows. ConvertTo_SR reads each row by column position. It rejects the
 * batch on a database duplicate or on a non-empty result from checkVehiContract_M, prices each
 * row's share of the contract freight, and saves. It then reloads every SALES row carrying the
 * imported LR numbers and writes invoice totals, contract freight, empty loss and distance for
 * each LR. The db context and Session["count"] are shared state, and the returned string is empty
 * when no error was hit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.Mvc;
using FreightApp.Models;
using System.Data.Entity;



namespace FreightApp.Controllers
{
    public partial class FreightController : Controller
    {
        /// <summary>
        /// Columns are read by position, 0 to 27, so the sheet's column order must match; the bill
        /// date in column 1 is sliced at fixed offsets and later parsed as dd/MM/yyyy.
        /// Session["count"] is cleared first, so a failed import leaves no count from an earlier
        /// run.
        /// </summary>
        public string ConvertTo_SR(DataTable dt)
        {
            Session["count"] = "";
            int ni = 1;

            string msg = "";

            List<SALES> objSal = new List<SALES>();

            foreach (DataRow row in dt.Rows)
            {
                SALES s = new SALES();

                // Characters 6-9 of the bill date are the four-digit year, e.g. "15/02/2024" gives
                // "2024", which is prefixed to the LR number from column 21.
                string yy = row.ItemArray[1].ToString().Substring(6, 4);

                s.BILLING_DOC = row.ItemArray[0].ToString();
                s.BILL_DT = row.ItemArray[1].ToString();
                s.REF_NO = row.ItemArray[2].ToString();
                s.SHIP_TO_PARTY = row.ItemArray[3].ToString();
                s.NAME_SHIP_PARTY = row.ItemArray[4].ToString();
                s.LCN_SHIP_PARTY = row.ItemArray[5].ToString();
                s.SOLD_TO_PARTY = row.ItemArray[6].ToString();
                s.NAME_SOLD_PARTY = row.ItemArray[7].ToString();
                s.LCN_SOLD_PARTY = row.ItemArray[8].ToString();
                s.MAT_NO = row.ItemArray[9].ToString();
                s.MAT_DESC = row.ItemArray[10].ToString();
                s.HIE_NO = row.ItemArray[11].ToString();
                s.HIE_DESC = row.ItemArray[12].ToString();
                // These conversions throw on blank or non-numeric cells, and ToInt16 throws on box
                // counts above 32767, ending the whole import with an exception.
                s.BILL_QTY = Convert.ToInt64(row.ItemArray[13].ToString());
                s.BOX_QTY = Convert.ToInt16(row.ItemArray[14].ToString());
                s.FRT_AFT_ST = Convert.ToDouble(row.ItemArray[15].ToString());
                s.CITY = row.ItemArray[16].ToString();
                s.COUNTRY_KEY = row.ItemArray[17].ToString();
                s.INCOTERMS = row.ItemArray[18].ToString();
                s.VENDOR = row.ItemArray[19].ToString();
                s.TRANS_NAME = row.ItemArray[20].ToString();
                s.LR_NO = yy + row.ItemArray[21].ToString();
                s.STATE_NM_SHIP = row.ItemArray[22].ToString();
                s.STATE_NM_SOLD = row.ItemArray[23].ToString();
                s.GST_NO_SHIP = row.ItemArray[24].ToString();
                s.GST_NO_SOLD = row.ItemArray[25].ToString();
                s.MNS_TRANSTY = row.ItemArray[26].ToString();
                s.VEH_NO = row.ItemArray[27].ToString();

                s.STATUS = "N";

                // A row counts as already imported when the database holds the same invoice,
                // ship-to party and material; one match stops the loop and nothing is saved.
                List<SALES> duplicates = db.SALES.Where(c => c.REF_NO == s.REF_NO && c.SHIP_TO_PARTY == s.SHIP_TO_PARTY && c.MAT_NO == s.MAT_NO).ToList();

                if (duplicates.Count >= 1)
                {
                    msg = "Duplicate record found for invoice no. " + s.REF_NO;
                    break;
                }

                // Years start in April: month and two-digit year come from fixed positions, and
                // January to March belong to the previous year, e.g. "15/02/2024" gives a1 = 2, b1
                // = 24 - 1 = 23, so mony = "Apr-23", while "10/07/2024" gives "Apr-24". The label
                // is matched against CONTRACT_M.MONTYR.
                int a1 = Convert.ToInt16(s.BILL_DT.Substring(3, 2)); //MM
                int b1 = Convert.ToInt16(s.BILL_DT.Substring(8, 2)); //yy

                if (a1 < 4)
                {
                    b1 = b1 - 1;
                }
                string mony = "Apr-" + b1;

                //check VehNo && contract_m
                msg = checkVehiContract_M(s.MNS_TRANSTY, s.LCN_SHIP_PARTY, s.VENDOR, mony, s.BILL_DT);

                // A non-empty result aborts the loop; rows already gathered in objSal still go
                // through the pricing below, but are only passed to delsal, not saved.
                if (msg != "")
                    break;


                if (msg == "")
                {
                    objSal.Add(s);
                    ni++;
                }
            }

            List<SALES> sales = new List<SALES>(objSal.Count);
            // The whole contract master is loaded once and filtered in memory for every row and,
            // later, for every invoice.
            List<CONTRACT_M> cl = db.CONTRACT_M.ToList();
            foreach (SALES s in objSal)
            {
                // Only rows whose FREIGHT is still null are priced and copied into sales; any
                // other row is left out of the save.
                if (s.FREIGHT == null)
                {
                    double cont_amt = 0;

                    int a1 = Convert.ToInt16(s.BILL_DT.Substring(3, 2)); //MM
                    int b1 = Convert.ToInt16(s.BILL_DT.Substring(8, 2)); //yy

                    if (a1 < 4)
                    {
                        b1 = b1 - 1;
                    }
                    string mony = "Apr-" + b1;

                    //FORMAT FOR FREIGHT NULL CALCULATION = RATE ON INVOICE /(TOTAL BOX QTY AND CONTR SERV/TOTAL CONTR MASTER AMT)

                    List<SALES> ss = objSal.Where(c => c.LR_NO == s.LR_NO && c.MNS_TRANSTY == s.MNS_TRANSTY && c.VENDOR == s.VENDOR && c.REF_NO == s.REF_NO).ToList();
                    // Total boxes of all rows in this batch that share LR, vehicle type, vendor
                    // and invoice number; each row's freight is its share of one contract amount.
                    double tt = Convert.ToDouble(ss.Sum((c) => c.BOX_QTY));

                    List<CONTRACT_M> contm = cl.Where(c => c.DESTINATION == s.LCN_SHIP_PARTY && c.VEH_NAME == s.MNS_TRANSTY && c.MONTYR == mony).ToList();
                    // With no matching contract, cont_amt stays 0, so freight becomes 0 instead of
                    // failing.
                    if (contm.Count >= 1)
                    {
                        CONTRACT_M cm = getContract(contm, s.BILL_DT);

                        cont_amt = Convert.ToDouble(cm.AMOUNT);
                    }
                    if (tt != 0)
                    {
                        // E.g. 10 boxes of a 40-box group on a 20000 contract give 10 * 20000 / 40
                        // = 5000; Math.Round uses banker's rounding, so 2.5 becomes 2.
                        s.FREIGHT = Math.Round(Convert.ToDouble((s.BOX_QTY * cont_amt) / tt), 0);
                        s.FREIGHT_T = s.FREIGHT;
                    }
                    else
                    {
                        s.FREIGHT = 0;
                        s.FREIGHT_T = 0;
                    }
                    sales.Add(s);
                }
            }


            // LR numbers of the priced rows, used to reload rows after the save and as the
            // argument to delsal on failure.
            List<string> lr_no = sales.Select(c => c.LR_NO).Distinct().ToList();


            if (msg == "")
            {
                db.SALES.AddRange(sales);
                // SaveChanges returns the number of rows written; that count, not the row count of
                // dt, is what Session["count"] reports.
                int save = db.SaveChanges();

                Session["count"] = save.ToString();


                // Reloads by LR number instead of reusing sales, so rows saved earlier with the
                // same LR join these totals, and every row now has its database ID.
                List<SALES> attSales = db.SALES.Where(c => lr_no.Contains(c.LR_NO)).ToList();

                List<string> SAVED = new List<string>();

                List<KM_M> lr = db.KM_M.ToList();
                foreach (SALES ss in attSales)
                {
                    int a1 = Convert.ToInt16(ss.BILL_DT.Substring(3, 2)); //MM
                    int b1 = Convert.ToInt16(ss.BILL_DT.Substring(8, 2)); //yy

                    if (a1 < 4)
                    {
                        b1 = b1 - 1;
                    }
                    string mony = "Apr-" + b1;

                    // One TRANSINVOICE is made per LR number, tied to the first row seen, unless
                    // the LR already has one. The LR is marked done only when the save wrote
                    // exactly one row.
                    if (!SAVED.Contains(ss.LR_NO) && db.TRANSINVOICE.Where(c => c.LR_NO == ss.LR_NO).Count() == 0)
                    {
                        TRANSINVOICE tran = new TRANSINVOICE();
                        // Ties the invoice to whichever row of the LR the loop meets first.
                        tran.SALES_ID = ss.ID;

                        tran.BILL_QTY_T = Convert.ToInt32(attSales.Where(c => c.LR_NO == ss.LR_NO).Select(c => c.BILL_QTY).Sum());
                        tran.BOX_QTY_T = Convert.ToInt32(attSales.Where(c => c.LR_NO == ss.LR_NO).Select(c => c.BOX_QTY).Sum());

                        // LCL shipments and invoices whose number starts with "EX" carry no
                        // invoice freight; others take the contract amount matched by vehicle and
                        // month only, without destination.
                        if (ss.MNS_TRANSTY == "LCL" || ss.REF_NO.StartsWith("EX"))
                        {
                            tran.FREIGHT = 0;
                            tran.FREIGHT_T = 0;
                        }
                        else
                        {
                            List<CONTRACT_M> contm = cl.Where(c => c.VEH_NAME == ss.MNS_TRANSTY && c.MONTYR == mony).ToList();
                            CONTRACT_M cm = getContract(contm, ss.BILL_DT);

                            double cont_amtcm = Convert.ToDouble(cm.AMOUNT);

                            tran.FREIGHT = cont_amtcm;
                            tran.FREIGHT_T = cont_amtcm;
                        }


                        tran.DETENTION = 0;
                        tran.OTHCHRGS = 0;
                        tran.PENALTY = 0;


                        tran.DTN_DAYS = 0;
                        tran.PEN_DAYS = 0;

                        tran.LR_NO = attSales.Where(c => c.LR_NO == ss.LR_NO).Select(c => c.LR_NO).FirstOrDefault();

                        string dtt = attSales.Where(c => c.LR_NO == ss.LR_NO).Select(c => c.BILL_DT).FirstOrDefault();

                        // The first row's bill date is parsed strictly; any other format throws
                        // FormatException.
                        tran.BILL_DT = DateTime.ParseExact(dtt, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);

                        // Order matters: LCL is checked first, so an LCL row with a foreign
                        // country key gets P, not E.
                        string fpecode = "";
                        if (ss.MNS_TRANSTY == "LCL")
                        {
                            fpecode = "P";
                        }
                        else if (ss.COUNTRY_KEY != "IN")
                        {
                            fpecode = "E";
                        }
                        else
                        {
                            fpecode = "F";
                        }

                        tran.FPECODE = fpecode;

                        // No VEHICLE_M match gives 0 loadability, which skips the empty-loss
                        // calculation below.
                        int loadab = Convert.ToInt32(db.VEHICLE_M.Where(c => c.VEH_NAME == ss.MNS_TRANSTY).Select(c => c.LOADABILITY).FirstOrDefault());
                        tran.LOADABILITY = loadab;

                        double cont_amt = 0;


                        List<CONTRACT_M> contmm = cl.Where(c => c.DESTINATION == ss.LCN_SHIP_PARTY && c.VEH_NAME == ss.MNS_TRANSTY && c.MONTYR == mony).ToList();
                        // Unlike the invoice freight, CNTR_AMT uses the contract for this
                        // destination, looked up with the first row's bill date.
                        cont_amt = Convert.ToDouble(getContract(contmm, dtt).AMOUNT);


                        // A missing or null destination contract amount stops invoice creation:
                        // the message is set, delsal receives all imported LR numbers and the loop
                        // exits, while invoices already saved for earlier LRs are not touched
                        // here.
                        if (cl.Where(c => c.DESTINATION == ss.LCN_SHIP_PARTY && c.VEH_NAME == ss.MNS_TRANSTY && c.MONTYR == mony).Select(c => c.AMOUNT).FirstOrDefault() == null)
                        {
                            msg = "No data Uploaded...Please check Contract Master for " + tran.LR_NO;
                            delsal(lr_no);
                            break;
                        }



                        if (loadab == 0)
                        {
                            tran.EMP_LS = 0;
                            tran.EMP_LS_RSN = "No EmptyLoss";
                        }
                        else
                        {
                            // Empty loss is the contract amount for unused capacity: with 12000,
                            // loadability 400 and 300 boxes, 12000 - 12000 / 400 * 300 = 3000.
                            tran.EMP_LS = Math.Round(cont_amt - (cont_amt / Convert.ToDouble(loadab) * Convert.ToDouble(tran.BOX_QTY_T)), 0);
                            tran.EMP_LS_RSN = "Enter Reason!!";
                        }


                        // Takes the first KM_M distance for the ship-to location, or the default
                        // value when none matches.
                        tran.DIST_KM = lr.Where(c => c.DESTINATION == ss.LCN_SHIP_PARTY).Select(c => c.KM).FirstOrDefault();


                        tran.CNTR_AMT = cont_amt;
                        tran.VENDOR = ss.VENDOR;
                        tran.TRANS_NAME = ss.TRANS_NAME;
                        tran.STATUS = "N";

                        db.TRANSINVOICE.Add(tran);
                        // Each invoice is saved on its own, so a later break does not undo
                        // invoices written before it.
                        int svTran = db.SaveChanges();
                        if (svTran == 1)
                            SAVED.Add(ss.LR_NO);
                    }
                }

                // Checked after the invoice loop, so it replaces the contract-master message when
                // the sales save wrote nothing.
                if (save <= 0)
                {
                    msg = "No rows saved...Please try again.";
                }
            }
            else
            {
                // A row failed in the first loop, so nothing was added to the context; the LR
                // numbers are passed to delsal.
                delsal(lr_no);
            }


            return msg;
        }


    }
}
