/*
 * Edits freight invoices field by field and checks uploaded CSV data before import. savevals and
 * knkmodal change charges on one TRANSINVOICE, keeping FREIGHT_T as freight plus other charges
 * plus detention. savevals also spreads freight over the LR's SALES rows by box count, and refuses
 * to edit rows closed with status K by itself or knkstatus. For uploads, getCol and getArray give
 * the expected headers and the column indexes for each check, per process held in Session["proc"].
 * validatecolumn checks headers, validateMand mandatory cells and validatedt numbers and dates,
 * each returning an empty string when nothing is wrong.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using FreightApp.Models;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Data;

namespace FreightApp.Controllers
{
    public partial class FreightController : Controller
    {
        /// <summary>
        /// idd is an LR number, validd picks which field val updates, and val carries the new value
        /// as text. Returns Fail when idd is null and Status-K for a closed invoice. It returns the
        /// detention amount for dnote, and Success when the invoice save affects one row.
        /// </summary>
        public string savevals(string idd = null, string validd=null, string val=null)
        {
            string msg = "Fail"; double dn = 0;
            int tot = 0;

            if (idd != null)
            {
                // Expects an invoice to exist for the LR. Its SALES rows are loaded up front for
                // the freight split below.
                TRANSINVOICE tin = db.TRANSINVOICE.Where(c => c.LR_NO == idd).FirstOrDefault();
                List<SALES> slist = db.SALES.Where(c => c.LR_NO == tin.LR_NO).ToList();

                // Status K marks a closed invoice whose values may no longer change here.
                if(tin.STATUS == "K")
                {
                    msg = "Status-K";
                }
                else
                {
                    switch (validd)
                    {
                        case "otherc":
                            dn = Convert.ToDouble(val);
                            tin.OTHCHRGS = dn;
                            // Penalty isn't part of this total; example: freight 1000, other
                            // charges 50 and detention 200 give 1250.
                            tin.FREIGHT_T = tin.FREIGHT + tin.OTHCHRGS + tin.DETENTION;
                            break;

                        case "dtn":
                            dn = Convert.ToDouble(val);
                            tin.DETENTION = dn;
                            tin.FREIGHT_T = tin.FREIGHT + tin.OTHCHRGS + tin.DETENTION;
                            break;

                        case "dnote":
                            tin.DETN_NOTE = val;
                            break;

                        case "pnlty":
                            dn = Convert.ToDouble(val);
                            tin.PENALTY = dn;
                            break;

                        case "pnote":
                            tin.PENALTY_NOTE = val;
                            break;

                        case "bilc":
                            // Closing the bill sets status K and takes the final total straight
                            // from val instead of recomputing it.
                            tin.STATUS = "K";
                            tin.FREIGHT_T = Convert.ToDouble(val);
                            break;

                        case "bilno":
                            tin.BILL_NO = val;
                            break;

                        case "frt2":
                            tin.FREIGHT = Convert.ToDouble(val);
                            tin.FREIGHT_T = tin.FREIGHT + tin.OTHCHRGS + tin.DETENTION;
                            break;

                        case "eloss":
                            tin.EMP_LS_RSN = val;
                            break;

                        default:
                            break;
                    }

                    // Only the codes that change FREIGHT or FREIGHT_T reshare them over the sales
                    // rows; note and number fields skip this step.
                    if(validd == "otherc" || validd == "dtn" || validd == "frt2" || validd == "bilc")
                    {
                        // Total boxes on the LR. When it is zero, every row's freight is set to 0
                        // instead of dividing.
                        tot = Convert.ToInt32(slist.Select(c => c.BOX_QTY).Sum());
                        foreach (SALES sl in slist)
                        {
                            if (validd == "bilc")
                            {
                                sl.STATUS = "K";
                            }

                            if (tot == 0)
                            { sl.FREIGHT = 0; sl.FREIGHT_T = 0; }
                            else
                            {
                                // Each row gets its box share of the invoice amounts, rounded to
                                // whole units with Math.Round's default round-half-to-even rule;
                                // example: 3 of 10 boxes with freight 1000 give 300. Rounding can
                                // make the row sum differ from the invoice; three one-box rows
                                // sharing 100 get 33 each.
                                sl.FREIGHT = Math.Round(Convert.ToDouble((sl.BOX_QTY * tin.FREIGHT) / tot), 0);
                                sl.FREIGHT_T = Math.Round(Convert.ToDouble((sl.BOX_QTY * tin.FREIGHT_T) / tot), 0);
                            }
                            // Each sales row is saved on its own before the invoice itself is
                            // saved.
                            db.Entry(sl).State = System.Data.Entity.EntityState.Modified;
                            int x = db.SaveChanges();
                            
                        }
                    }

                    db.Entry(tin).State = System.Data.Entity.EntityState.Modified;
                    int a = db.SaveChanges();
                    // Marking the entry Modified makes the update run even when no value changed,
                    // so one affected row means the invoice was written.
                    if (a == 1)
                    {
                        if (validd == "dnote")
                            msg = tin.DETENTION.ToString();
                        else
                            msg = "Success";
                    }
                    
                }
            }

            return msg;
        }

        /// <summary>
        /// Sets status K on each SALES row whose ID appears in the comma-separated ids, saving once
        /// per id. An id that isn't an Int32 throws in Convert.ToInt32, and an ID with no sales row
        /// throws when its status is set. Always returns an empty string.
        /// </summary>
        public string knkstatus(string sts, string ids)
        {
            string msg = "";
            string[] it = ids.Split(',');
            
            foreach (string i in it)
            {
                long id = Convert.ToInt32(i.ToString());
                SALES sl = db.SALES.Where(c => c.ID == id).SingleOrDefault();
                TRANSINVOICE tin = db.TRANSINVOICE.Where(c => c.ID == id).SingleOrDefault();

                sl.STATUS = "K";
                db.Entry(sl).State = System.Data.Entity.EntityState.Modified;

                if (tin != null)
                    db.Entry(tin).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();
            }

            return msg;
        }

        /// <summary>
        /// Saves the edit dialog's values to the invoice for lrno. Newlines are removed and the
        /// number is trimmed before an exact match, which must find at most one row. FREIGHT_T is
        /// recomputed with the stored DETENTION; the SALES rows are not reshared here.
        /// </summary>
        public string knkmodal(string lrno, string otherc, string frt, string dnote, string pnote, string pnlty)
        {
            string msg = "";
            string i = lrno.Replace("\n", "").Trim();
            TRANSINVOICE tin = db.TRANSINVOICE.Where(c => c.LR_NO == i).SingleOrDefault();

            tin.OTHCHRGS = Convert.ToDouble(otherc);
            tin.FREIGHT = Convert.ToDouble(frt);
            tin.PENALTY = Convert.ToDouble(pnlty);
            tin.FREIGHT_T = tin.FREIGHT + tin.OTHCHRGS + tin.DETENTION;
            tin.DETN_NOTE = dnote;
            tin.PENALTY_NOTE = pnote;
            
            db.Entry(tin).State = System.Data.Entity.EntityState.Modified;
            db.SaveChanges();
            return msg;
        }

        public ActionResult Error_Display(string err)
        {
            ViewBag.err = err;
            return View();
        }

        /// <summary>
        /// Returns an empty string when fn contains procname, matched case-sensitively, and .csv
        /// anywhere in any case; otherwise it returns a message. Example: procname Budget passes a
        /// file named Budget_Upload.CSV.
        /// </summary>
        public string validateFN(string fn, string procname)
        {
            string val = "";
            if (!fn.Contains(procname) || !fn.ToLower().Contains(".csv"))
            {
                val = "File Name is not Correct.File Name Should contain " + procname + "and extension should be .CSV";
            }
            return val;
        }

        #region Validation of file
        /// <summary>
        /// Expected header text, in order, for each upload process; validatecolumn compares column
        /// j against entry j. An unknown process gets a two-element array of nulls.
        /// </summary>
        public string[] getCol(string proc = null)
        {
            if (proc == "Sales_Register")
            {
                string[] Key = { "Billing Document", "Billing Date", "Reference", "Ship-to party", "Name of the ship-to party", "Location of the ship-to party", "Sold-to party", "Sold-to party Name",
                    "Location of the sold-to party", "Material", "Description","Product hierarchy", "Product Hierarchy Description", "Billed Quantity","No of Boxes","Freight Aft .ST","City", "Country Key", "Incoterms", "Vendor", "Transporter Name",
                "Lr. Number","State Ship-to party","State Sold-to party","GST number Sold to Party","GST number Ship to Party","Vehicle Name","Vehicle NO"};
                // 28 headers, indexes 0 to 27. getArray's Sales_Register indexes refer to these
                // positions, e.g. 13 Billed Quantity, 14 No of Boxes, 15 Freight Aft .ST and 18
                // Incoterms.
                return Key;
            }
            else if (proc == "Budget")
            {
                string[] Key = { "Segment", "Product hierarchy", "Product Hierarchy Description",
                "Sold-to party",	"Name",	"Location of the ship-to party","Territory",	"Year", "Jan",	"Feb", "Mar", "Apr",	"May",	"Jun",	"Jul",	"Aug",	"Sep", "Oct", "Nov", "Dec", "Total Qty","Inco Terms",	"Pack size",	"Consignment size",	"freight per c/ment",	"2% hike",
                "Total freight per c/ment",	"Jan Qty",	"Feb Qty",	"Mar Qty",	"Apr Qty",	"May Qty",	"Jun Qty",	"Jul Qty",	"Aug Qty",	"Sep Qty",	"Oct Qty",	"Nov Qty",	"Dec Qty"};
                // 39 headers: Year is index 7, the Jan to Dec columns are 8 to 19, and the monthly
                // quantity columns run 27 to 38.
                return Key;

            }

            else if (proc == "Contract")
            {
                string[] Key = { "Vehicle Name", "Rate", "Destination", "UpdatedDate" };
                return Key;
            }
            else
            { return new string[2]; }
        }
        public int[] getArray(string proc = null, string method = null)
        {

            if (proc == "Sales_Register")
            {
                if (method == "M")
                {
                    int[] mand = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10,11,12,13,14,15,16,17,18,19,20,21,22,23,24,25,26 };
                    return mand;
                }
                else if (method == "F")
                {
                    int[] dec = { 15 };
                    return dec;
                }
                else if (method == "I")
                {
                    int[] Long = { 14 };
                    return Long;
                }
                else if (method == "L")
                {
                    int[] Long = { 13 };
                    return Long;
                }
                else if (method == "S")
                {
                    // Index 27, Vehicle NO, is cleaned as a string though it isn't in the
                    // mandatory list.
                    int[] Str = { 0, 2, 3, 4, 5, 6, 7,8,9,10,11,12,16,17,18,19,20,21,22,23,24,25,26,27 };
                    return Str;
                }
                else if (method == "D")
                {
                    int[] dt = { 1 };
                    return dt;
                }
                else
                {
                    int[] a = { };
                    return a;
                }
            }
            else if (proc == "Budget")
            {
                if (method == "M")
                {
                    int[] mand = { 1, 2, 3, 4, 5, 6, 10, 12, 18, 19,20 };
                    return mand;
                }
                else if (method == "F")
                {
                    // The twelve month columns plus 25, 26 and 27 (2% hike, Total freight per
                    // c/ment, Jan Qty).
                    int[] dec = { 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 25,26,27 };
                    return dec;
                }
                else if (method == "I")
                {
                    int[] Long = { 22, 23, 24 };
                    return Long;
                }

                else if (method == "S")
                {
                    int[] Str = { 7, 21 };
                    return Str;
                }
                else if (method == "D")
                {
                    // For Budget the D check targets the Year column, which validatedt checks as a
                    // four-digit year rather than a date.
                    int[] dt = { 7 };
                    return dt;
                }
                else
                {
                    int[] a = { };
                    return a;
                }
            }
            else if (proc == "Contract")
            {
                if (method == "M")
                {
                    int[] mand = { 0,1,2,3 };
                    return mand;
                }
                else if (method == "I")
                {
                    int[] Long = { 2 };
                    return Long;
                }
                else if (method == "D")
                {
                    int[] dt = { 3 };
                    return dt;
                }
                else
                {
                    int[] a = { };
                    return a;
                }
            }
            else
            { return new int[2]; }
        }
        /// <summary>
        /// Requires Session["proc"]. Headers are trimmed and compared in order with getCol, and the
        /// first mismatch stops the loop and names its zero-based column index. Only when all
        /// headers match does it go on to validatedata.
        /// </summary>
        public string validatecolumn(string fileName, DataTable dt)
        {
            string val = "";
            string procn = Session["proc"].ToString();
            string[] col = getCol(procn);

            if (dt.Columns.Count > 0)
            {
                for (int i = dt.Columns.Count, j = 0; j <= i - 1; j++)
                {

                    if (dt.Columns[j].ColumnName.ToString().Trim() != col[j])
                    {

                        val = "Column header is incorrect,  " + j + "th Column should be" + col[j];
                        break;
                    }
                }

                if (val == "")
                {
                    val = validatedata(dt);
                }
            }
            else
            {
                // A table with no columns is reported as an empty file.
                val = "File is empty!!Please check again ... ";
            }

            return val;

        }

        /// <summary>
        /// Returns comma-joined messages, with row numbers starting at 1 over data rows. For
        /// Sales_Register the mandatory list isn't consulted; each row is only checked for incoterm
        /// EXW in column 18. Other processes flag each mandatory index whose cell text is empty.
        /// </summary>
        public string validateMand(DataTable dt)
        {
            string val = "", m = "M";
            string procn = Session["proc"].ToString();
            int[] dtype = getArray(procn, m);
            int cnt = 1;

            foreach (DataRow r in dt.Rows)
            {
                if(procn == "Sales_Register")
                {
                    if (r.ItemArray[18].ToString() == "EXW")
                    {
                        val = val + "," + "Row no." + cnt + "and column no.18 has incoterm 'EXW' ";
                    }
                }
                else
                {
                    foreach (int s in dtype)
                    {
                        // DBNull converts to empty text, so blank cells from the file are caught
                        // by the first test.
                        if (r[s].ToString() == "" || r[s] == null)
                        {
                            if (s == 24 || s == 25)
                            {
                                if (r[17] == "IN")
                                {
                                    val = val + "," + "Row no." + cnt + "and column no." + s + "is mandatory";
                                }
                            }
                            else
                            {
                                val = val + "," + "Row no." + cnt + "and column no." + s + "is mandatory";
                            }
                        }

                    }
                }
                
                cnt++;
            }
            
            dt.Dispose();
            // Removes the separator before the first message so the list starts with text.
            val = val.TrimStart(',');
            return val;
        }

        public string validatedt(DataTable dt)
        {
            string val = "", m = "F";
            string procn = Session["proc"].ToString();
            int[] dtype = getArray(procn,m);

            m = "I";
            int[] lon = getArray(procn, m);

            m = "L";
            int[] lon1 = getArray(procn, m);

            m = "S";
            int[] str = getArray(procn, m);
            
            m = "D";
            int[] dt1 = getArray(procn, m);

            int cnt = 1;
            bool b = false;

            foreach (DataRow c in dt.Rows)
            {

                foreach (int j in dtype)
                {

                    if (c[j] != "" || c[j] != null)
                    {
                        // Quotes and comma thousands separators are removed first, so 1,250.50
                        // parses as 1250.5.
                        string a = c.ItemArray[j].ToString().Replace("\"", "").Replace(",", string.Empty);
                        b = false;
                        b = isDouble(a);

                        if (b)
                        {
                            // The parsed double replaces the cell text in the row.
                            c[j] = Convert.ToDouble(a);
                        }
                        else
                        {
                            val = "Price is not numeric.Please check the row";
                            return val;
                        }
                    }
                }


                foreach (int j in lon)
                {
                    if (c[j] != "" || c[j] != null)
                    {
                        string a = c.ItemArray[j].ToString().Replace("\"", "").Replace(",", string.Empty);
                        b = false;
                        b = isLong(a);
                        if (b)
                        {
                            c[j] = Convert.ToInt32(a);
                        }

                    }
                }

                foreach (int j in lon1)
                {
                    if (c[j] != "" || c[j] != null)
                    {
                        string a = c.ItemArray[j].ToString().Replace("\"", "").Replace(",", string.Empty);
                        b = false;
                        b = isLong(a);
                        if (b)
                        {
                            c[j] = Convert.ToInt64(a);
                        }

                    }
                }

                foreach (int j in str)
                {
                    if (c[j] != "" || c[j] != null)
                    {
                        // String columns only lose their double quotes.
                        string x = c.ItemArray[j].ToString().Replace("\"", "");
                        c[j] = x;
                    }
                }


                foreach (int j in dt1)
                {
                    // For Budget the D column holds a year: it must be four characters starting
                    // with 20, so a value starting with 19 is reported.
                    if (procn == "Budget")
                    {
                        if(c[j].ToString().Length == 4)
                        {
                            if (c[j].ToString().Substring(0, 2) != "20")
                            {
                                val = val + "," + "Row no." + cnt + "and column no." + j + "Year should be 20XX";
                            }
                        }
                        else
                        {
                            val = val + "," + "Row no." + cnt + "and column no." + j + "Year format is incorrect";
                        }

                    }
                    else if (c[j].ToString().Length != 10)
                    {
                        val = "date is not correct";
                    }
                    else
                    {

                        // Other processes expect dd/mm/yyyy: ten characters with slashes at
                        // positions 2 and 5, and day, month and year are cut out by position.
                        string fdigit = c[j].ToString().Substring(0, 2);
                        string fslash = c[j].ToString().Substring(2, 1);
                        string smon = c[j].ToString().Substring(3, 2);
                        string sslash = c[j].ToString().Substring(5, 1);

                        string tyear = c[j].ToString().Substring(8, 2);
                        string year = c[j].ToString().Substring(6, 4);
                        if (fslash != "/" || sslash != "/")
                        {
                            val = val + "," +  "Row no." + cnt + "and column no." + j + "Date format is incorrect";
                        }
                        else
                        {
                            // Day or month text that isn't numeric makes Convert.ToInt16 throw
                            // FormatException instead of adding a message.
                            int fdigit1 = Convert.ToInt16(fdigit);
                            int smon1 = Convert.ToInt16(smon);

                            // Only upper bounds are checked: a day over 31 or a month over 12 is
                            // reported, and otherwise the four-digit year must begin with 20.
                            if (fdigit1 > 31 || smon1 > 12)
                            {
                                val = val + "," +  "Row no." + cnt + "and column no." + j + "Date or month  is incorrect";
                            }
                            else if (year.Substring(0, 2) != "20")
                            {
                                val = val + "," +  "Row no." + cnt + "and column no." + j + "Year format is incorrect";
                            }
                        }
                    }
                }
                cnt++;

            }
            dt.Dispose();
            val = val.TrimStart(',');
            return val;
        }
        #endregion
    }
}
