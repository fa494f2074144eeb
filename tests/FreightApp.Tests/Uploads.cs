using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace FreightApp.Tests
{
    /// <summary>
    /// Sales register and budget CSVs (columns as FreightController.getCol names them and
    /// ConvertTo_SR / ConvertTo_BD read them), their uploads, and reading table rows of a page.
    /// </summary>
    public static class Uploads
    {
        /// <summary>One LR: its masters, its items and, once uploaded, the upload's answer.</summary>
        public class Shipment
        {
            public string Vendor, Vehicle, State, Destination, BillDate, Montyr, Lr, Ref, ShipTo, SoldTo, Hier, Incoterm = "FOB", Country = "IN";
            public int QtyPerBox = 10;
            public string[] Mats;
            public int[] Boxes;
            /// <summary>The LR number as stored: the bill date's year + Lr.</summary>
            public string LrNo => BillDate.Substring(6, 4) + Lr;
            /// <summary>The sales register page's message after the upload.</summary>
            public string Feedback;
        }

        /// <summary>
        /// Creates a new transporter (with its login), vehicle, zone, distance and a contract of
        /// amount for the destination, vehicle (of this fuel average) and the April-to-March year of
        /// billDate (dd/MM/yyyy), updated on 1 April of that year. Nothing is uploaded yet.
        /// </summary>
        public static Shipment SetUp(Browser b, double amount = 9000, int loadability = 100, string billDate = "15/06/2024", string average = "5")
        {
            string u = Browser.Unique();
            var bill = DateTime.ParseExact(billDate, "dd/MM/yyyy", CultureInfo.InvariantCulture);
            int fy = bill.Month < 4 ? bill.Year - 1 : bill.Year;
            var lr = new Shipment
            {
                Vendor = "T" + u, Vehicle = "V" + u, State = "S" + u, Destination = "D" + u, BillDate = billDate, Montyr = "Apr-" + (fy % 100),
                Lr = u, Ref = "INV" + u, ShipTo = "C" + u, SoldTo = "C" + u, Hier = "H" + u
            };
            Masters.Transporter(b, lr.Vendor);
            Masters.Vehicle(b, lr.Vehicle, loadability, average);
            Masters.Zone(b, lr.State, "Z" + u);
            Masters.Distance(b, lr.State, lr.Destination);
            Masters.Contract(b, lr.Vehicle, lr.Destination, lr.Montyr, amount, new DateTime(fy, 4, 1));
            return lr;
        }

        /// <summary>Sets up new masters (contract 9000) and uploads one LR billed on bill whose items have these box counts.</summary>
        public static Shipment Sale(Browser b, DateTime bill, params int[] boxes)
        {
            var lr = Sale(b, SetUp(b, 9000, billDate: bill.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)), boxes);
            Xunit.Assert.Contains("All records uploaded Successfully", lr.Feedback);
            return lr;
        }

        /// <summary>Uploads one LR of lr's masters whose items have these box counts (materials Ref-1, Ref-2, ...).</summary>
        public static Shipment Sale(Browser b, Shipment lr, params int[] boxes)
        {
            lr.Boxes = boxes;
            lr.Mats = boxes.Select((x, i) => lr.Ref + "-" + (i + 1)).ToArray();
            lr.Feedback = UploadSales(b, "FRT_Sales_Register_" + lr.Lr + ".csv", SalesCsv(lr));
            return lr;
        }

        public static readonly string SalesHeader = "Billing Document,Billing Date,Reference,Ship-to party,Name of the ship-to party,Location of the ship-to party,"
            + "Sold-to party,Sold-to party Name,Location of the sold-to party,Material,Description,Product hierarchy,Product Hierarchy Description,"
            + "Billed Quantity,No of Boxes,Freight Aft .ST,City,Country Key,Incoterms,Vendor,Transporter Name,Lr. Number,State Ship-to party,"
            + "State Sold-to party,GST number Sold to Party,GST number Ship to Party,Vehicle Name,Vehicle NO";

        /// <summary>The register CSV of lr's items (lr.Mats, lr.Boxes).</summary>
        public static string SalesCsv(Shipment lr) => SalesHeader + "\n" + string.Join("\n", lr.Mats.Select((m, i) => string.Join(",",
            "BD" + lr.Lr, lr.BillDate, lr.Ref, lr.ShipTo, "Ship " + lr.ShipTo, lr.Destination, lr.SoldTo, "Sold " + lr.SoldTo, lr.Destination,
            m, "Material " + m, lr.Hier, "Hier " + lr.Hier, lr.Boxes[i] * lr.QtyPerBox, lr.Boxes[i], "100.5", lr.Destination, lr.Country, lr.Incoterm,
            lr.Vendor, "Transporter " + lr.Vendor, lr.Lr, lr.State, lr.State, "GST" + lr.SoldTo, "GST" + lr.ShipTo, lr.Vehicle, "KA01" + lr.Lr)));

        /// <summary>Opens the sales register (it sets the upload's process) and uploads a file; answers the page's message.</summary>
        public static string UploadSales(Browser b, string fileName, string csv)
        {
            b.Get("/Freight/Sales_reg");
            return Feedback(b.PostFile("/Freight/File_Upload", "fileupload", fileName, csv));
        }

        public static readonly string BudgetHeader = "Segment,Product hierarchy,Product Hierarchy Description,Sold-to party,Name,Location of the ship-to party,"
            + "Territory,Year,Jan,Feb,Mar,Apr,May,Jun,Jul,Aug,Sep,Oct,Nov,Dec,Total Qty,Inco Terms,Pack size,Consignment size,freight per c/ment,2% hike,"
            + "Total freight per c/ment,Jan Qty,Feb Qty,Mar Qty,Apr Qty,May Qty,Jun Qty,Jul Qty,Aug Qty,Sep Qty,Oct Qty,Nov Qty,Dec Qty";

        /// <summary>A budget row: freight per month and quantity per month the same all year.</summary>
        public static string BudgetRow(string year, string hier, string soldTo, double freight = 1000, double qty = 100) => string.Join(",",
            new[] { "SEG", hier, "Hier " + hier, soldTo, "Name " + soldTo, "Loc " + soldTo, "T1", year }
            .Concat(Enumerable.Repeat(freight.ToString(CultureInfo.InvariantCulture), 12))
            .Concat(new[] { (12 * qty).ToString(CultureInfo.InvariantCulture), "FOB", "10", "5", "1000", "2", "1020" })
            .Concat(Enumerable.Repeat(qty.ToString(CultureInfo.InvariantCulture), 12)));

        /// <summary>Opens Budget_Up and uploads the rows as FRT_APP_Budget{year}.csv (its lock key is BUDGET{year}); answers the page's message.</summary>
        public static string UploadBudget(Browser b, int year, params string[] rows)
        {
            b.Get("/Freight/Budget_Up");
            return Feedback(b.PostFile("/Freight/File_Upload", "fileupload", "FRT_APP_Budget" + year + ".csv", BudgetHeader + "\n" + string.Join("\n", rows)));
        }

        /// <summary>The message paragraph under an upload page's heading.</summary>
        public static string Feedback(string page) => Regex.Match(page, "</h2>\\s*<p>(.*?)</p>", RegexOptions.Singleline).Groups[1].Value;

        /// <summary>The cell texts of the first table row of page containing key (empty if none).</summary>
        public static string[] Row(string page, string key) =>
            Regex.Matches(page, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline).Cast<Match>().Select(m => m.Groups[1].Value).Where(r => r.Contains(key))
            .Select(r => Regex.Matches(r, "<t[dh][^>]*>(.*?)</t[dh]>", RegexOptions.Singleline).Cast<Match>()
                .Select(c => Regex.Replace(c.Groups[1].Value, "<[^>]*>", "").Trim()).ToArray())
            .FirstOrDefault() ?? new string[0];
    }
}
