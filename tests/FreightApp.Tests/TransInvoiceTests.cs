using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace FreightApp.Tests
{
    /// <summary>Freight1: TransView, updateDtInvoice, deleting an LR, dwnrep1 (jobs 22-25).</summary>
    public class TransInvoiceTests
    {
        static readonly Random Rnd = new Random();

        /// <summary>A bill date (dd/MM/yyyy) no other test uses: late enough to be in TransView's latest 100, with few invoices on it.</summary>
        static DateTime Day() => new DateTime(2090, 1, 1).AddDays(Rnd.Next(3650));

        static string Iso(DateTime d) => d.ToString("yyyy-MM-ddTHH:mm", CultureInfo.InvariantCulture);

        static string Filter(Browser b, string trans, string stdt = "", string endt = "")
        {
            var page = b.Post("/Freight1/TransView", "trans", trans, "stdt", stdt, "endt", endt);
            Assert.Contains("<th>Freight total</th>", page);
            return page;
        }

        /// <summary>getLR_s's item rows; cell 13 is the item's FREIGHT_T.</summary>
        static string Items(Browser b, string lrNo)
        {
            var page = b.Post("/Freight1/getLR_s", "LrNo", lrNo);
            Assert.Contains("<th>Billing doc</th>", page);
            return page;
        }

        /// <summary>The invoice row's cells: 0 LR, 1 bill date, 2 vendor, ... 8 detention, 9 penalty, 10 freight total.</summary>
        static string[] Row(Browser b, Uploads.Shipment lr) => Uploads.Row(Filter(b, lr.Vendor), lr.LrNo);

        [Fact]
        public void TransView_lists_invoices_and_filters_by_vendor_and_dates()
        {
            var b = Browser.Admin();
            var bill = Day();
            var lr = Uploads.Sale(b, bill, 3, 1);
            string day = bill.ToString("yyyy-MM-dd"), next = bill.AddDays(1).ToString("yyyy-MM-dd");

            var all = b.Get("/Freight1/TransView");
            Assert.Equal(lr.LrNo + "|" + bill.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + "|" + lr.Vendor + "|Transporter " + lr.Vendor,
                string.Join("|", Uploads.Row(all, lr.LrNo), 0, 4));

            // The invoice's link shows its items.
            string sid = Regex.Match(all, "SalesView\\?sid=(\\d+)\">" + lr.LrNo + "<").Groups[1].Value;
            var items = b.Get("/Freight1/SalesView?sid=" + sid);
            Assert.NotEmpty(Uploads.Row(items, lr.Mats[0]));
            Assert.NotEmpty(Uploads.Row(items, lr.Mats[1]));

            // By vendor: only that vendor's invoice.
            var byVendor = Filter(b, lr.Vendor);
            Assert.Single(Regex.Matches(byVendor, "name=\"id\""));
            Assert.NotEmpty(Uploads.Row(byVendor, lr.LrNo));
            // By dates, with and without the vendor.
            Assert.NotEmpty(Uploads.Row(Filter(b, "", day, day), lr.LrNo));
            Assert.Empty(Uploads.Row(Filter(b, "", next, next), lr.LrNo));
            Assert.NotEmpty(Uploads.Row(b.Submit(b.Get("/Freight1/TransView"), "TransView", "stdt", day, "endt", day), lr.LrNo));
            Assert.NotEmpty(Uploads.Row(Filter(b, lr.Vendor, day, next), lr.LrNo));
            Assert.DoesNotContain("name=\"id\"", Filter(b, lr.Vendor, next, next));
        }

        [Fact]
        public void UpdateDtInvoice_charges_penalty_and_detention_and_spreads_the_total()
        {
            var b = Browser.Admin();
            var bill = Day();
            var lr = Uploads.Sale(b, bill, 3, 1);
            string id = Regex.Match(Filter(b, lr.Vendor), "name=\"id\" value=\"(\\d+)\"").Groups[1].Value;

            // Reported 2 days after bill date + 1 + 3 transit days, unloaded 49 hours later (2 days held).
            var rep = bill.AddDays(1 + 3 + 2).AddHours(10);
            Assert.Equal("Success", b.Post("/Freight1/updateDtInvoice", "id", id, "repdt", Iso(rep), "unldt", Iso(rep.AddHours(49)), "note", "late"));
            var row = Row(b, lr);
            Assert.Equal("Y", row[4]);
            // Seeded SETTINGS: PENCHARGES 500, DETCHARGES 1000; OTHCHRGS is 0 after the upload.
            Assert.Equal("9000|2000|1000|11000", string.Join("|", row, 7, 4));
            // An empty reporting date is refused and changes nothing.
            Assert.Equal("Fail", b.Post("/Freight1/updateDtInvoice", "id", id, "repdt", "", "unldt", Iso(rep), "note", "none"));
            Assert.Equal(row, Row(b, lr));
            var items = Items(b, lr.LrNo);
            Assert.Equal("8250", Uploads.Row(items, lr.Mats[0])[13]);
            Assert.Equal("2750", Uploads.Row(items, lr.Mats[1])[13]);

            // Reported on the last transit day and unloaded within 24 hours: no charges.
            rep = bill.AddDays(1 + 3).AddHours(10);
            Assert.Equal("Success", b.Post("/Freight1/updateDtInvoice", "id", id, "repdt", Iso(rep), "unldt", Iso(rep.AddHours(24)), "note", "on time"));
            Assert.Equal("9000|0|0|9000", string.Join("|", Row(b, lr), 7, 4));
            items = Items(b, lr.LrNo);
            Assert.Equal("6750", Uploads.Row(items, lr.Mats[0])[13]);
        }

        [Fact]
        public void Deletelr_removes_items_and_invoice()
        {
            var b = Browser.Admin();
            var lr = Uploads.Sale(b, Day(), 2);
            Assert.Contains("name=\"lrno\"", b.Get("/Freight1/DeleteLRpage"));
            Assert.NotEmpty(Uploads.Row(Items(b, lr.LrNo), lr.Mats[0]));

            Assert.Equal(lr.LrNo + " has been deleted successfully!", b.Post("/Freight1/deletelr", "lrno", lr.LrNo));
            Assert.Empty(Uploads.Row(Items(b, lr.LrNo), lr.Mats[0]));
            Assert.Empty(Row(b, lr));

            var unknown = b.Post("/Freight1/deletelr", "lrno", lr.LrNo);
            Assert.Contains("No Records found in sales register table", unknown);
            Assert.Contains("No Records found in Transinvoice table", unknown);
        }

        [Fact]
        public void Dwnrep1_writes_the_cost_report_csv()
        {
            var b = Browser.Admin();
            var bill = Day();
            var lr = Uploads.Sale(b, bill, 2);
            string day = bill.ToString("yyyy-MM-dd");

            // The DOWNLOADFILE folder seeded in schema.sql.
            string path = b.Submit(b.Get("/Freight1/TransView"), "dwnrep1", "stdt", day, "endt", day, "rep", "costrep", "trans", "");
            Assert.StartsWith("/tmp/freight-reports/COST STATEMENT_", path);
            var lines = File.ReadAllLines(path);
            Assert.StartsWith("\"Transporter\",\"STP Code\"", lines[0]);
            Assert.Contains(lines, l => l.StartsWith("\"" + lr.Vendor + "\",\"" + lr.ShipTo + "\"") && l.Contains("\"" + lr.LrNo + "\""));
            // With no vendor given, the invoice list holds every vendor's invoices of the range.
            path = b.Submit(b.Get("/Freight1/TransView"), "dwnrep1", "stdt", day, "endt", day, "rep", "transviewrep");
            Assert.Contains(File.ReadAllLines(path), l => l.StartsWith("\"" + lr.Vendor + "\",") && l.Contains("\"" + lr.LrNo + "\""));
        }
    }
}
