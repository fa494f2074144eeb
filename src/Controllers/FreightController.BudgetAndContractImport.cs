/*
 * Imports spreadsheet rows, already loaded into a DataTable, as budget records tied to hierarchy
 * master rows, or as freight contract records. ConvertTo_BD finds or creates the hierarchy row for
 * each budget line. It saves the budget batch and marks a per-year setting only when no error
 * message arose. ConvertTo_CT checks every contract row against the vehicle and km masters, stored
 * contracts and earlier rows of the file, and saves the batch only if nothing was reported. Both
 * use the controller's shared db context and session, and return "" on success or the error text.
 */
using FreightApp.Models;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data.Entity;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Globalization;

namespace FreightApp.Controllers
{
    public partial class FreightController : Controller
    {
        /// <summary>
        /// Columns are read by position: 0–6 hierarchy fields, 7 year, 8–19 monthly values, 21–26
        /// incoterm, sizes, freight and hike figures, and 27–38 monthly quantities. Column 20 is
        /// not read.
        /// </summary>
        public string ConvertTo_BD(DataTable dt)
        {
            Session["count"] = "";
            // cnt is the 1-based number of the current row and appears in the duplicate message.
            // It advances only after a row is accepted.
            int cnt = 1;
            string errmsg = "";
            // flag is 1 when SaveChanges wrote the new hierarchy row (it returns the number of
            // written entries), 2 when exactly one match already existed, and 0 when several
            // matched.
            int flag = 0;
            List<BUDGET> lbi = new List<BUDGET>();
            List<HIE_M> hir = new List<HIE_M>();

            foreach (DataRow dr in dt.Rows)
            {

                var result1 = new HIE_M();

                result1.SEG = dr.ItemArray[0].ToString();
                result1.HIE_NO = dr.ItemArray[1].ToString();
                // Quotes are removed and commas become spaces, so "North, East" is stored as North
                // East with two spaces.
                result1.HIE_DESC = dr.ItemArray[2].ToString().Replace("\"", "").Replace(",", " ");
                result1.SOLD_TO_PARTY_CD = dr.ItemArray[3].ToString();
                result1.SOLD_TO_PARTY_NM = dr.ItemArray[4].ToString().Replace("\"", "").Replace(",", " ");
                result1.SHIP_TO_PARTY_LCN = dr.ItemArray[5].ToString().Replace("\"", "").Replace(",", " ");
                result1.TERRETORY = dr.ItemArray[6].ToString();


                // A hierarchy row matches on segment, hierarchy number and sold-to party code
                // only; the other columns take no part.
                hir = db.HIE_M.Where(c => (c.SEG == result1.SEG) && (c.HIE_NO == result1.HIE_NO) && (c.SOLD_TO_PARTY_CD == result1.SOLD_TO_PARTY_CD)).ToList();
                if (hir.Count == 0)
                {
                    db.HIE_M.Add(result1);
                    // Each new hierarchy row is saved at once so its database ID can be read back.
                    // It stays saved even if a later row ends the loop and no budget is written.
                    flag = db.SaveChanges();
                }
                else if (hir.Count == 1)
                {
                    flag = 2;
                }
                else
                {
                    flag = 0;
                }



                var result = new BUDGET();
                var hi_m = new HIE_M();
                if (flag == 1)
                {
                    // The row is queried again after saving to get the stored entity with its
                    // assigned ID.
                    hi_m = db.HIE_M.Where(c => (c.SEG == result1.SEG) && (c.HIE_NO == result1.HIE_NO) && (c.SOLD_TO_PARTY_CD == result1.SOLD_TO_PARTY_CD)).First();
                }
                else if (flag == 2)
                {
                    hi_m = hir.First();
                }
                else
                {
                    // Only the message is set here and the loop goes on, so a later duplicate
                    // message can replace this text.
                    errmsg = "More than one rows found in hierarchy master.. ";
                }


                result.HIE_M_ID = hi_m.ID;
                result.YEAR = dr.ItemArray[7].ToString();
                // Surrounding quotes are stripped before parsing. Parsing uses the current thread
                // culture, and a blank or non-numeric cell throws FormatException out of the
                // method.
                result.JAN = Convert.ToDouble(dr.ItemArray[8].ToString().Replace("\"", ""));
                result.FEB = Convert.ToDouble(dr.ItemArray[9].ToString().Replace("\"", ""));
                result.MAR = Convert.ToDouble(dr.ItemArray[10].ToString().Replace("\"", ""));
                result.APR = Convert.ToDouble(dr.ItemArray[11].ToString().Replace("\"", ""));
                result.MAY = Convert.ToDouble(dr.ItemArray[12].ToString().Replace("\"", ""));
                result.JUN = Convert.ToDouble(dr.ItemArray[13].ToString().Replace("\"", ""));
                result.JUL = Convert.ToDouble(dr.ItemArray[14].ToString().Replace("\"", ""));
                result.AUG = Convert.ToDouble(dr.ItemArray[15].ToString().Replace("\"", ""));
                result.SEP = Convert.ToDouble(dr.ItemArray[16].ToString().Replace("\"", ""));
                result.OCT = Convert.ToDouble(dr.ItemArray[17].ToString().Replace("\"", ""));
                result.NOV = Convert.ToDouble(dr.ItemArray[18].ToString().Replace("\"", ""));
                result.DEC = Convert.ToDouble(dr.ItemArray[19].ToString().Replace("\"", ""));
                result.INCOT = dr.ItemArray[21].ToString();
                // Quotes are not stripped for the two size columns. CONS_SIZE is parsed as Int16,
                // so a value above 32767 throws OverflowException.
                result.PACK_SIZE = Convert.ToInt32(dr.ItemArray[22].ToString());
                result.CONS_SIZE = Convert.ToInt16(dr.ItemArray[23].ToString());
                result.FRT_PER_C = Convert.ToDouble(dr.ItemArray[24].ToString().Replace("\"", ""));
                result.HIKE = Convert.ToDouble(dr.ItemArray[25].ToString().Replace("\"", ""));
                result.FRT_PER_C_T = Convert.ToDouble(dr.ItemArray[26].ToString().Replace("\"", ""));
                result.JAN_QTY = Convert.ToDouble(dr.ItemArray[27].ToString().Replace("\"", ""));
                result.FEB_QTY = Convert.ToDouble(dr.ItemArray[28].ToString().Replace("\"", ""));
                result.MAR_QTY = Convert.ToDouble(dr.ItemArray[29].ToString().Replace("\"", ""));
                result.APR_QTY = Convert.ToDouble(dr.ItemArray[30].ToString().Replace("\"", ""));
                result.MAY_QTY = Convert.ToDouble(dr.ItemArray[31].ToString().Replace("\"", ""));
                result.JUN_QTY = Convert.ToDouble(dr.ItemArray[32].ToString().Replace("\"", ""));
                result.JUL_QTY = Convert.ToDouble(dr.ItemArray[33].ToString().Replace("\"", ""));
                result.AUG_QTY = Convert.ToDouble(dr.ItemArray[34].ToString().Replace("\"", ""));
                result.SEP_QTY = Convert.ToDouble(dr.ItemArray[35].ToString().Replace("\"", ""));
                result.OCT_QTY = Convert.ToDouble(dr.ItemArray[36].ToString().Replace("\"", ""));
                result.NOV_QTY = Convert.ToDouble(dr.ItemArray[37].ToString().Replace("\"", ""));
                result.DEC_QTY = Convert.ToDouble(dr.ItemArray[38].ToString().Replace("\"", ""));     
                result.LOCK = "Y";
                result.LAST_UPD_DT = DateTime.Now;
                // The session must hold userid; if it is missing, ToString on null throws.
                result.LAST_UPD_BY = Session["userid"].ToString();
               
                // Only existing stored budgets are checked, not earlier rows of the same file; a
                // row is rejected when a stored budget has the same year and hierarchy ID.
                int count = db.BUDGET.Where(c => c.YEAR == result.YEAR && c.HIE_M_ID == result.HIE_M_ID).ToList().Count();

               // The loop stops at the first duplicate, and because errmsg is then set, none of
               // the collected budgets is saved.
               if (count >= 1)
                    {
                        errmsg = "Duplicate records found in file...Please check for row no."+cnt;
                        break;
                    }

                    lbi.Add(result);
                    cnt++;
            }


            if (errmsg == "")
            {

                // All accepted budgets are written in a single SaveChanges call.
                db.BUDGET.AddRange(lbi);
                flag = db.SaveChanges();
                // The setting name comes from the first row's year only; for example, year 2021
                // gives "BUDGET2021".
                var yyr = "BUDGET" + lbi.First().YEAR;
                var setting = db.SETTINGS.Where(c => c.NAME == yyr).ToList();
                // One existing setting is set to "Y", none causes one to be created, and more than
                // one is left untouched.
                if (setting.Count == 1)
                {
                    setting.First().VALUE = "Y";
                    db.Entry(setting.First()).State = System.Data.Entity.EntityState.Modified;
                    db.SaveChanges();
                }
                else if (setting.Count == 0)
                {
                    SETTINGS B = new SETTINGS();
                    B.VALUE = "Y"; B.NAME = yyr;
                    db.SETTINGS.Add(B);
                    db.SaveChanges();
                }


            }


            return errmsg;
        }
        /// <summary>
        /// Returns the April label of the April-to-March year that contains the date. For example,
        /// 15 Feb 2021 has month 2, below 4, and gives "Apr-20", while 10 Apr 2021 gives "Apr-21".
        /// Substring(2, 2) keeps the last two digits of a four-digit year.
        /// </summary>
        public string getmontyr(DateTime dt)
        {
            var retval = "Apr-20";
            var mn = dt.Month;
            var yy = dt.Year;

            if (mn >= 4)
            {
                retval = "Apr-" + yy.ToString().Substring(2, 2);
            }
            else
            {
                retval = "Apr-" + (yy - 1).ToString().Substring(2, 2);
            }
            return retval;
        }
        /// <summary>
        /// Columns are 0 vehicle name, 1 amount, 2 destination and 3 date as dd/MM/yyyy. Every row
        /// is checked, and each problem is appended with a leading ';'.
        /// </summary>
        public string ConvertTo_CT(DataTable dt)
        {
            Session["count"] = "";
            int cnt = 1;
            string errmsg = "";


            List<CONTRACT_M> lhm = new List<CONTRACT_M>();
            // Both masters are loaded once and then searched in memory for each row.
            List<VEHICLE_M> vm = db.VEHICLE_M.ToList();
            List<KM_M> km = db.KM_M.ToList();

            foreach (DataRow dr in dt.Rows)
            {

                DateTime DatesVF = new DateTime();
                var result1 = new CONTRACT_M();
                result1.VEH_NAME = dr.ItemArray[0].ToString();
                // Quotes and commas are removed, so "1,250.50" is parsed as 1250.50 under the
                // current culture.
                result1.AMOUNT = Convert.ToDouble(dr.ItemArray[1].ToString().Replace("\"", "").Replace(",", ""));
                result1.DESTINATION = dr.ItemArray[2].ToString().Replace("\"", "").Trim();
                // The date must match dd/MM/yyyy exactly or FormatException is thrown. For
                // example, 05/04/2021 is 5 April 2021, which gives MONTYR "Apr-21".
                result1.DTUPDATED = DateTime.ParseExact(dr.ItemArray[3].ToString().Replace("\"", "").Replace(",", " "), "dd/MM/yyyy", CultureInfo.InvariantCulture);
                DatesVF = DateTime.ParseExact(dr.ItemArray[3].ToString().Replace("\"", "").Replace(",", " "), "dd/MM/yyyy", CultureInfo.InvariantCulture);
                result1.MONTYR = getmontyr(DatesVF);

                var vehmast = vm.Where(rr => (rr.VEH_NAME == result1.VEH_NAME)).Count();
                var kmm = km.Where(rr => (rr.DESTINATION == result1.DESTINATION)).Count();
                var DtUpdated = 0;
                var DtExixts = 0;
                // Stored contracts are narrowed by destination, vehicle and year label, and the
                // loop below then compares update dates. A stored duplicate therefore has the same
                // vehicle, destination and date.
                var fndcntr = db.CONTRACT_M.Where(c => (c.DESTINATION == result1.DESTINATION) && (c.VEH_NAME == result1.VEH_NAME) && (c.MONTYR == result1.MONTYR)).ToList();
                // Rows already read from this file are matched on vehicle, destination and update
                // date.
                var fndrindc = lhm.Where(rr => rr.DTUPDATED == result1.DTUPDATED && rr.VEH_NAME == result1.VEH_NAME && rr.DESTINATION == result1.DESTINATION).ToList();
                if (fndcntr.Count > 0)
                {
                    foreach (var v in fndcntr)
                    {
                        // Dates are compared as strings in the current culture. ParseExact leaves
                        // the time at midnight, so equal days give equal text.
                        if (v.DTUPDATED.ToString() == result1.DTUPDATED.ToString())
                        {
                            DtUpdated = DtUpdated + 1;
                        }
                    }
                }
                if (fndrindc.Count > 0)
                {
                    foreach (var v in fndrindc)
                    {
                        if (v.DTUPDATED.ToString() == result1.DTUPDATED.ToString())
                        {
                            DtExixts = DtExixts + 1;
                        }
                    }
                }
                if (vehmast == 0)
                {
                    errmsg = errmsg + ";" + result1.VEH_NAME + " does not found in vehicle master!";

                }
                if (kmm == 0)
                {
                    errmsg = errmsg + ";" + result1.DESTINATION + " does not found in km master!";
                }
                if (DtUpdated > 0)
                {
                    errmsg = errmsg + ";Contracts are already present in contract table , please check !";
                }
                // The lhm.Count check does not change the result, because with an empty list
                // fndrindc is also empty.
                if (DtExixts > 0  && lhm.Count != 0)
                {
                    errmsg = errmsg + ";Contracts are duplicate in the file , please check !";
                }

                // Rows are collected even after an error, so later rows are still checked and
                // reported.
                lhm.Add(result1);
                cnt++;
            }
            // Only the leading ';' is removed, so "A;B" keeps its separators between messages.
            errmsg = errmsg.TrimStart(';');
            if (errmsg == "")
            {

                db.CONTRACT_M.AddRange(lhm);
                db.SaveChanges();
            }


            return errmsg;
        }

    }
}
