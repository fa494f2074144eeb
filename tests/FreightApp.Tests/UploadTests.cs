/*
 * Checks the /Freight upload and invoice tools: the sales register CSV, the budget lock cycle,
 * transporter logins, the error page, and the actions that rewrite an LR's freight. Uploads.SetUp
 * prepares the masters and contract for one LR, and Uploads.Sale uploads its items. Item reads an
 * item's row in Sales_reg, and Invoice reads the LR's invoice row in TransView by its status. The
 * budget test works on a year no other test uses, and it removes what it uploads.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace FreightApp.Tests
{
    public class UploadTests
    {
        // Budget years only these tests use.
        const int LockYear = 2093;

        static string[] Item(Browser b, string mat) => Uploads.Row(b.Get("/Freight/Sales_reg"), mat);

        static string[] Invoice(Browser b, Uploads.Shipment lr, string status) =>
            Uploads.Row(b.Post("/Freight1/TransView", "trans", lr.Vendor, "stdt", "", "endt", ""), ">" + status + "<");

        [Fact]
        public void SalesRegisterSplitsTheContractOverItemsAndMakesOneInvoice()
        {
            var b = Browser.Admin();
            // Contract 9000 for 10 + 20 boxes, with loadability 100.
            var lr = Uploads.Sale(b, Uploads.SetUp(b, amount: 9000, loadability: 100), 10, 20);
            Assert.Equal("File contains2Records.2All records uploaded Successfully.", lr.Feedback);

            // FREIGHT = boxes x contract / boxes of the LR, and the register lists them under the stored LR number.
            var first = Item(b, lr.Mats[0]);
            Assert.Equal(new[] { lr.BillDate, lr.Ref, lr.LrNo, "Ship " + lr.ShipTo, lr.Mats[0], "10", "3000", "3000", "N" }, first.Skip(1));
            // 20 x 9000 / 30 = 6000.
            Assert.Equal("6000", Item(b, lr.Mats[1])[7]);
            Assert.Contains(lr.Mats[1], b.Get("/Freight/cost_statement"));

            // One invoice: the contract freight, and the empty-load loss 9000 - 9000 / 100 x 30.
            string trans = b.Post("/Freight1/TransView", "trans", lr.Vendor, "stdt", "", "endt", "");
            // The LR number appears once on the page, so its two items made a single invoice.
            Assert.Single(Regex.Matches(trans, lr.LrNo).Cast<Match>());
            var inv = Uploads.Row(trans, lr.LrNo);
            Assert.Contains("9000", inv);
            // 9000 - 9000 / 100 x 30 = 6300.
            Assert.Contains("6300", inv);

            // The same invoice again is refused, and the stored items stay.
            Assert.Equal("Duplicate record found for invoice no. " + lr.Ref, Uploads.UploadSales(b, "Again_Sales_Register.csv", Uploads.SalesCsv(lr)));
            Assert.Equal("3000", Item(b, lr.Mats[0])[7]);

            // More items for the same LR keep its one invoice.
            lr.Ref = "MORE" + lr.Lr;
            Assert.Contains("All records uploaded Successfully", Uploads.Sale(b, lr, 5).Feedback);
            Assert.Single(Regex.Matches(b.Post("/Freight1/TransView", "trans", lr.Vendor, "stdt", "", "endt", ""), lr.LrNo).Cast<Match>());
        }

        [Fact]
        public void SalesRegisterRefusesBadFilesAndRowsMissingFromTheMasters()
        {
            var b = Browser.Admin();
            var lr = Uploads.SetUp(b);
            // A single item of 5 boxes. Each case below changes one field and restores it before
            // the next.
            lr.Mats = new[] { lr.Ref + "-1" };
            lr.Boxes = new[] { 5 };

            // The file name has no Sales_Register in it, so the upload is refused before any row
            // is read.
            Assert.Equal("File Name is not Correct.File Name Should contain Sales_Registerand extension should be .CSV",
                Uploads.UploadSales(b, "Sales_" + lr.Lr + ".csv", Uploads.SalesCsv(lr)));

            lr.Incoterm = "EXW";
            // Column 18 is the incoterm, and EXW is refused. Setting it back to FOB lets the next
            // cases reach their own checks.
            Assert.Contains("Row no.1and column no.18 has incoterm 'EXW'", Uploads.UploadSales(b, "X_Sales_Register.csv", Uploads.SalesCsv(lr)));
            lr.Incoterm = "FOB";

            string vehicle = lr.Vehicle;
            lr.Vehicle = "NO" + lr.Vehicle;
            // An unknown vehicle reports both the missing vehicle and the missing contract in one
            // message.
            Assert.Equal(" Vehicle name" + lr.Vehicle + " is not present in vehicle master!, Contract  not found for" + lr.Vehicle + " and" + lr.Destination + " in Contract master",
                Uploads.UploadSales(b, "X_Sales_Register.csv", Uploads.SalesCsv(lr)));
            lr.Vehicle = vehicle;

            lr.BillDate = "5/6/2024";
            // A day or month without its leading zero does not pass the date check.
            Assert.Equal("date is not correct", Uploads.UploadSales(b, "X_Sales_Register.csv", Uploads.SalesCsv(lr)));

            // A bill in the year before the contract's April-to-March year finds no contract.
            lr.BillDate = "15/03/2024";
            // March 2024 falls in the April-to-March year that starts in April 2023, so the lookup
            // is made for Apr-23.
            Assert.Equal(" Contract or contract amount not found for" + lr.Vehicle + " and" + lr.Destination + " in Contract master for Apr-23",
                Uploads.UploadSales(b, "X_Sales_Register.csv", Uploads.SalesCsv(lr)));

            // None of the refused uploads stored the item.
            Assert.DoesNotContain(lr.Ref, b.Get("/Freight/cost_statement"));
        }

        [Fact]
        public void BudgetUploadLocksItsYearUntilUnlockedAndDeleted()
        {
            var b = Browser.Admin();
            string hier = "H" + Browser.Unique(), row = Uploads.BudgetRow(LockYear.ToString(), hier, "C" + hier);
            string id = BudgetId(b);
            if (id != null) // left over by an earlier run that stopped half way
            {
                // Column 1 of the budget row is the lock flag. A locked budget cannot be deleted,
                // so it is unlocked first.
                if (Uploads.Row(b.Get("/Freight/Budget_Up"), "BUDGET" + LockYear)[1] == "Yes") b.Get("/Freight/unlkbud?i=" + id);
                b.Get("/Freight/delbud?i=" + id);
            }

            // Column 7 holds the year, and 1999 is refused because it is not 20XX.
            Assert.Equal("Row no.1and column no.7Year should be 20XX", Uploads.UploadBudget(b, LockYear, Uploads.BudgetRow("1999", hier, "C" + hier)));
            Assert.Equal("File contains1Records.All records uploaded Successfully.", Uploads.UploadBudget(b, LockYear, row));
            // A successful upload locks its year, so the next upload of the same year is refused.
            Assert.Equal("Yes", Uploads.Row(b.Get("/Freight/Budget_Up"), "BUDGET" + LockYear)[1]);
            Assert.Equal("Budget file is Locked..", Uploads.UploadBudget(b, LockYear, row));

            id = BudgetId(b);
            Assert.Equal("Records can not be deleted. You need to Unlock the record to delete the data.", b.Get("/Freight/delbud?i=" + id));
            Assert.Equal("Successfully Unlocked the records", b.Get("/Freight/unlkbud?i=" + id));
            Assert.Equal("No", Uploads.Row(b.Get("/Freight/Budget_Up"), "BUDGET" + LockYear)[1]);
            // Open again, but the hierarchy already has this year's budget.
            Assert.Equal("Duplicate records found in file...Please check for row no.1", Uploads.UploadBudget(b, LockYear, row));

            Assert.Equal("Successfully deleted all the records", b.Get("/Freight/delbud?i=" + id));
            Assert.Null(BudgetId(b));
            Assert.Equal("File contains1Records.All records uploaded Successfully.", Uploads.UploadBudget(b, LockYear, row));
            // These lines unlock and delete again, so the next run starts with no LockYear budget.
            b.Get("/Freight/unlkbud?i=" + BudgetId(b));
            b.Get("/Freight/delbud?i=" + BudgetId(b));
        }

        static string BudgetId(Browser b)
        {
            // The id is read from the unlock link that follows the BUDGET row. It is null once the
            // year's budget is gone.
            var m = Regex.Match(b.Get("/Freight/Budget_Up"), "<td>BUDGET" + LockYear + "</td>.*?unlkbud\\?i=(\\d+)", RegexOptions.Singleline);
            return m.Success ? m.Groups[1].Value : null;
        }

        [Fact]
        public void TranscredListsTheLoginOfANewTransporterButNotOfAnExporter()
        {
            var b = Browser.Admin();
            string road = "T" + Browser.Unique(), export = "T" + Browser.Unique();
            Masters.Transporter(b, road);
            Masters.Transporter(b, export, "export");
            string page = b.Get("/Freight/Transcred");
            // A road transporter gets a login row with its code, A and Yes. An export transporter
            // gets none.
            Assert.Equal(new[] { road, "A", "Yes" }, Uploads.Row(page, road));
            Assert.DoesNotContain(export, page);
        }

        [Fact]
        public void ErrorDisplayShowsItsMessage()
        {
            Assert.Contains("<p>upload went wrong</p>", new Browser().Get("/Freight/Error_Display?err=upload+went+wrong"));
        }

        [Fact]
        public void InvoiceToolsRewriteTheFreightOfAnUploadedLr()
        {
            var b = Browser.Admin();
            // Contract 10000 over 1 + 2 boxes: 1 x 10000 / 3 = 3333 after the upload.
            var lr = Uploads.Sale(b, Uploads.SetUp(b, amount: 10000, loadability: 100), 1, 2);
            Assert.Equal("3333", Item(b, lr.Mats[0])[7]);
            // Submits the named action from the Sales_reg page's form with this LR's number.
            string OnLr(string action) => b.Submit(b.Get("/Freight/Sales_reg"), action, "lr", lr.LrNo);

            // frt_sales spreads the invoice freight over the boxes, to two decimals.
            Assert.Equal("Success", OnLr("frt_sales"));
            // frt_sales gives 3333.33 and 6666.67, now to two decimals.
            Assert.Equal("3333.33", Item(b, lr.Mats[0])[7]);
            Assert.Equal("6666.67", Item(b, lr.Mats[1])[8]);

            // knkmodal writes the freight, other charges, penalty and notes on the invoice, and its total.
            Assert.Equal("", b.Submit(b.Get("/Freight/cost_statement"), "knkmodal",
                "lrno", lr.LrNo, "otherc", "250", "frt", "9000", "dnote", "No space", "pnote", "Late delivery", "pnlty", "120"));
            string cost = b.Get("/Freight2/get_coststate?lrno=" + lr.LrNo);
            Assert.Equal(new[] { "Freight", "9000", "Other charges", "250" }, Uploads.Row(cost, "Other charges"));
            Assert.Equal("120", Uploads.Row(cost, "Penalty")[3]);
            // 9000 freight + 250 other charges = 9250. The penalty of 120 is shown in its own
            // cell.
            Assert.Equal("9250", Uploads.Row(cost, "Total Freight")[1]);
            Assert.Equal(new[] { "Detention note", "No space", "Penalty note", "Late delivery" }, Uploads.Row(cost, "Detention note"));

            // create_trans adds a billed invoice with the contract and the empty-load loss 10000 - 10000 / 100 x 3;
            // with two invoices frt_sales zeroes the items.
            Assert.Equal("Success", OnLr("create_trans"));
            // 10000 - 10000 / 100 x 3 = 9700, on an invoice already billed (status K).
            Assert.Contains("9700", Invoice(b, lr, "K"));
            Assert.Equal("Success", OnLr("frt_sales"));
            Assert.Equal("0", Item(b, lr.Mats[1])[7]);

            // correction_Frt puts the contract back on the first invoice and on the items.
            Assert.Equal("Success", b.Get("/Freight/savevals?idd=" + lr.LrNo + "&validd=frt2&val=5000"));
            Assert.Contains("5000", Invoice(b, lr, "N"));
            Assert.Equal("", OnLr("correction_Frt"));
            Assert.Contains("10000", Invoice(b, lr, "N"));
            Assert.Equal("6666.67", Item(b, lr.Mats[1])[7]);

            // knkstatus marks the items billed.
            string ids = string.Join(",", lr.Mats.Select(m => Item(b, m)[0]));
            Assert.Equal("", b.Submit(b.Get("/Freight/cost_statement"), "knkstatus", "sts", "K", "ids", ids));
            Assert.Equal("K", Item(b, lr.Mats[0])[9]);
            Assert.Equal("K", Item(b, lr.Mats[1])[9]);
        }
    }
}
