/*
 * Checks the ten Freight2 report actions and their CSV download, dwnrep, against one LR with known
 * figures. The Lazy Lr builds that LR once per run as the admin and sets the static day field as
 * it does so. Every test must therefore read Lr.Value before it uses day. Each report is posted
 * with a start and end date; a helper picks out the LR's row, and the test compares the cells it
 * needs. A 1990 range, which holds no data, checks that every report returns an empty table with a
 * zero totals row.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace FreightApp.Tests
{
    /// <summary>Freight2: Reports, the ten report partials and dwnrep (jobs 27, 28).</summary>
    public class ReportTests
    {
        static readonly Random Rnd = new Random();
        /// <summary>
        /// Set only inside the Lr factory. It stays null until Lr.Value has been read.
        /// </summary>
        static string day;

        /// <summary>
        /// Once per run: an LR of two items (30 and 60 boxes, contract 9000, 500 km, vehicle average 5,
        /// loadability 100) billed on a May day of 2040-2089 that no other test uses, with a detention
        /// of 500 ("No space"), diesel prices 80 on 1 May and 120 on 28 May, and that year's budget
        /// for its sold-to party and hierarchy.
        /// </summary>
        static readonly Lazy<Uploads.Shipment> Lr = new Lazy<Uploads.Shipment>(() =>
        {
            var b = Browser.Admin();
            // Days 2 to 27 leave room for the 1 May and 28 May diesel prices around the bill date.
            var d = new DateTime(2040 + Rnd.Next(50), 5, 2 + Rnd.Next(26));
            string y = d.Year.ToString();
            day = d.ToString("yyyy-MM-dd");
            var lr = Uploads.Sale(b, d, 30, 60);
            b.Post("/Freight2/savevals", "idd", lr.LrNo, "validd", "dtn", "val", "500");
            b.Post("/Freight2/savevals", "idd", lr.LrNo, "validd", "dnote", "val", "No space");
            b.Post("/Freight/datepick_Create_save", "MONTYRDD", "01/05/" + y, "PRICE_D", "80", "DT", y + "-05-01");
            b.Post("/Freight/datepick_Create_save", "MONTYRDD", "28/05/" + y, "PRICE_D", "120", "DT", y + "-05-28");
            // A locked budget for this year would refuse the upload below, so if the year's row
            // shows Yes, its lock is removed first.
            var locked = Regex.Match(b.Get("/Freight/Budget_Up"), "<td>BUDGET" + y + "</td><td>Yes</td>.*?unlkbud\\?i=(\\d+)", RegexOptions.Singleline);
            if (locked.Success) b.Get("/Freight/unlkbud?i=" + locked.Groups[1].Value);
            Assert.Contains("All records uploaded Successfully", Uploads.UploadBudget(b, d.Year, Uploads.BudgetRow(y, lr.Hier, lr.SoldTo)));
            return lr;
        });

        static string Report(Browser b, string action, string stdt, string endt) => b.Post("/Freight2/" + action, "stdt", stdt, "endt", endt);

        [Fact]
        public void EachReportAnswersTheUploadedLrsFiguresAndNoRowsOnAnEmptyRange()
        {
            var lr = Lr.Value;
            var b = new Browser();
            // A local helper that runs one report over the LR's single day and returns the row
            // holding key.
            string[] Row(string action, string key) => Uploads.Row(Report(b, action, day, day), key);

            Assert.Equal(new[] { lr.Vendor, lr.ShipTo, "Ship " + lr.ShipTo, lr.Destination, "BD" + lr.Lr, "", lr.BillDate, lr.Ref, lr.LrNo, "KA01" + lr.Lr,
                "9000", "500", "0", "0", "9500", "9500", "30", "0" }, Row("Cost_rep", lr.LrNo));
            Assert.Equal(new[] { "500", "No space" }, Row("Det_rep", lr.LrNo).Skip(10));
            // Freight 9500 is the 9000 contract plus the 500 detention.
            Assert.Equal(new[] { "Transporter " + lr.Vendor, lr.Vendor, "1", "0", "9500", "9500", "100" }, Row("Trans_rep", lr.Vendor));
            Assert.Equal(new[] { lr.ShipTo, "Ship " + lr.ShipTo, "1", "0", "0", "1", "100" }, Row("Cus_rep", lr.ShipTo));
            Assert.Equal(new[] { "100", "90", "900", "Enter Reason!!" }, Row("Vutil_rep", lr.LrNo).Skip(9));
            // 500 km / average 5 x the 1 May price 80 (the 28 May price is later than the bill date).
            Assert.Equal(new[] { "500", "9000", "5", "8000" }, Row("Dieco_rep", lr.LrNo).Skip(9).Take(4));
            // Cells 12 and 14 are the diesel cost, 8000, and the freight, 9500.
            Assert.Equal(new[] { "8000", "9500" }, Row("DiecoFrt_rep", lr.LrNo).Where((c, i) => i == 12 || i == 14));
            // Budget for May: quantity 1000, freight 1020 / 5 x 100; actual: 900 billed, freight 9500.
            Assert.Equal(new[] { "1000", "900", "20400", "9500", "100", "10900" }, Row("Bua_rep", lr.Hier).Skip(5));
            // Paid 9500 against two items' 100.5 recovered.
            Assert.Equal(new[] { "9500", "201", "9299", "0" }, Row("Cosac_rep", lr.LrNo).Skip(6));
            // The 9500 freight split by boxes gives 30/90 x 9500 = 3166.67, shown as 3167, and
            // 60/90 x 9500 = 6333.33, shown as 6333. The last cell is the item's 3000 contract
            // share.
            Assert.Equal(new[] { "3167", lr.LrNo, "3000" }, Row("Scfrt_rep", lr.Mats[0]).Skip(8));
            Assert.Equal(new[] { "6333", lr.LrNo, "6000" }, Row("Scfrt_rep", lr.Mats[1]).Skip(8));

            // An empty range: no rows, and the totals row of nothing.
            foreach (var a in new[] { "Cost_rep", "Det_rep", "Trans_rep", "Cus_rep", "Vutil_rep", "Dieco_rep", "DiecoFrt_rep", "Bua_rep", "Cosac_rep", "Scfrt_rep" })
            {
                string page = Report(b, a, "1990-01-01", "1990-01-02");
                // Each report must answer normally even when it has no rows.
                Assert.Equal(System.Net.HttpStatusCode.OK, b.Status);
                Assert.DoesNotContain("<td>", page);
                // The totals row is the one whose label cell spans columns, so it is found by the
                // colspan attribute.
                var total = Uploads.Row(page, "colspan");
                Assert.Equal("Total", total[0]);
                Assert.All(total.Skip(1), c => Assert.Contains(c, new[] { "0", "" }));
            }
        }

        [Fact]
        public void DieselReportsCostNothingForAVehicleWithNoFuelAverage()
        {
            var b = new Browser();
            var d = new DateTime(2040 + Rnd.Next(50), 7, 1 + Rnd.Next(31));
            // Average "0.0" goes into the master set up for this LR. The July date keeps it apart
            // from the May LR.
            var lr = Uploads.Sale(b, Uploads.SetUp(b, billDate: d.ToString("dd/MM/yyyy"), average: "0.0"), 10);
            Assert.Contains("All records uploaded Successfully", lr.Feedback);
            string day = d.ToString("yyyy-MM-dd");
            // With an average of 0 the diesel cost is 0, while distance and contract freight are
            // shown as usual.
            Assert.Equal(new[] { "500", "9000", "0", "0" }, Uploads.Row(Report(b, "Dieco_rep", day, day), lr.LrNo).Skip(9).Take(4));
            Assert.Equal(new[] { "0", "9000" }, Uploads.Row(Report(b, "DiecoFrt_rep", day, day), lr.LrNo).Where((c, i) => i == 12 || i == 14));
        }

        [Fact]
        public void DwnrepWritesEachReportsCsv()
        {
            var lr = Lr.Value;
            var b = new Browser();
            // This reads the option's value, whatever its format, for the vendor shown as
            // "Transporter <vendor>".
            string trans = Regex.Match(b.Get("/Freight2/Reports"), "<option value=\"([^\"]*)\">Transporter " + lr.Vendor + "</option>").Groups[1].Value;
            // dwnrep answers with a file path, and the test reads the CSV from that path.
            string Csv(string rep) => File.ReadAllText(b.Post("/Freight2/dwnrep", "stdt", day, "endt", day, "rep", rep, "trans", trans));

            foreach (var rep in new[] { "costrep", "detrep", "vutilrep", "dierep", "dierepfrt", "corerep" })
                Assert.Contains("\"" + lr.LrNo + "\"", Csv(rep));
            // The transporter view lists the vendor code and name before the LR number on the same
            // line.
            Assert.Matches("\"" + lr.Vendor + "\",\"Transporter " + lr.Vendor + "\",.*\"" + lr.LrNo + "\"", Csv("transviewrep"));
            Assert.Contains("\"9500\",\"9500\",\"100\"", Csv("transrep"));
            Assert.Contains("\"" + lr.ShipTo + "\",\"Ship " + lr.ShipTo + "\",\"1\",\"0\",\"0\",\"1\",\"100\"", Csv("cusrep"));
            Assert.Contains("\"" + lr.Hier + "\"", Csv("buacrep"));
            // Unlike the other reports, this CSV line has unquoted fields.
            Assert.Contains("," + lr.Mats[0] + "," + lr.Hier + ",FOB,300,3167," + lr.LrNo + ",3000", Csv("scrfrtrep"));

            Assert.Equal("No data available to download.", b.Post("/Freight2/dwnrep", "stdt", "1990-01-01", "endt", "1990-01-02", "rep", "costrep"));
            // An unknown report name gets "Fail", while an empty range gets the no-data message.
            Assert.Equal("Fail", b.Post("/Freight2/dwnrep", "stdt", day, "endt", day, "rep", "nosuchrep"));
        }
    }
}
