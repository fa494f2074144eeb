/*
 * Checks the cost-statement pages and the LR number change on a sale uploaded by Uploads.Sale. The
 * first test finds the LR through get_invs and reads its get_coststate page. It then edits the LR
 * with savevals and reads the page again to see the freight spread over the items. Once a bill
 * amount is saved, further edits are refused. The second test moves an LR to a new number with
 * savelrno, checks it through ChangeRegister, and checks that a repeated or stale move is refused.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace FreightApp.Tests
{
    /// <summary>Freight2: CostStatement, get_invs, get_coststate, savevals; ChangeRegister and savelrno (jobs 26, 29).</summary>
    public class CostStatementTests
    {
        /// <summary>
        /// Shared by every test in the class, so each test can draw its own billing day.
        /// </summary>
        static readonly Random Rnd = new Random();

        /// <summary>An October day of 2040-2089, which no other test bills on.</summary>
        static DateTime October() => new DateTime(2040 + Rnd.Next(50), 10, 1 + Rnd.Next(31));

        /// <summary>
        /// Each call changes one field, named by validd, of the LR whose number is idd. The
        /// endpoint answers with a short status text such as "Success" or "Status-K".
        /// </summary>
        static string Save(Browser b, string lrNo, string validd, string val) => b.Post("/Freight2/savevals", "idd", lrNo, "validd", validd, "val", val);

        [Fact]
        public void CostStatementListsTheLrAndItsEditsRespreadTheFreightUntilBilled()
        {
            var b = new Browser();
            var day = October();
            var lr = Uploads.Sale(b, day, 30, 60);
            // The transporter filter on the CostStatement page uses an id rather than the vendor
            // code, so the id is read from the option labelled with the vendor's name.
            string trans = Regex.Match(b.Get("/Freight2/CostStatement"), "<option value=\"(\\d+)\">Transporter " + lr.Vendor + "</option>").Groups[1].Value;
            string d = day.ToString("yyyy-MM-dd"), invs = b.Post("/Freight2/get_invs", "stdt", d, "endt", d, "trans", trans);
            Assert.Equal(new[] { lr.BillDate, lr.Ref, lr.LrNo, "Transporter " + lr.Vendor, "Ship " + lr.ShipTo, "Cost statement" }, Uploads.Row(invs, lr.LrNo));

            // The page is fetched again after every edit through the same link, so every read
            // shows the same LR.
            string link = Regex.Match(invs, "href=\"(/Freight2/get_coststate[^\"]*lrno=" + lr.LrNo + ")\"").Groups[1].Value;
            string page = b.Get(link);
            // Status N marks an LR that is not yet billed; 9000 is the contract freight for 30 +
            // 60 boxes.
            Assert.Equal(new[] { "Total Freight", "9000", "Status", "N" }, Uploads.Row(page, "Total Freight"));
            Assert.Equal(new[] { "Empty loss", "900", "Bill No.", "" }, Uploads.Row(page, "Empty loss"));
            // An LR number with no items shows an empty cost state.
            Assert.Equal(new[] { "Total Freight", "", "Status", "" }, Uploads.Row(b.Get("/Freight2/get_coststate?lrno=" + lr.LrNo + "X"), "Total Freight"));

            // After these edits the total is 9000 + 500 detention + 250 other charges = 9750.
            Assert.Equal("Success", Save(b, lr.LrNo, "dtn", "500"));
            Assert.Equal("Success", Save(b, lr.LrNo, "otherc", "250"));
            Assert.Equal("500", Save(b, lr.LrNo, "dnote", "No space"));
            page = b.Get(link);
            Assert.Equal(new[] { "Total Freight", "9750", "Status", "N" }, Uploads.Row(page, "Total Freight"));
            Assert.Equal(new[] { "Detention note", "No space", "Penalty note", "" }, Uploads.Row(page, "Detention note"));
            // The 750 of extra charges is spread by boxes: 30/90 x 750 = 250 goes to the first
            // item (3000 to 3250) and 60/90 x 750 = 500 to the second (6000 to 6500).
            Assert.Equal(new[] { "3000", "3250", "N" }, Uploads.Row(page, lr.Mats[0]).Skip(7));
            Assert.Equal(new[] { "6000", "6500", "N" }, Uploads.Row(page, lr.Mats[1]).Skip(7));

            // Saving a bill amount marks the LR billed (status K). After that, a save answers
            // "Status-K" and changes nothing, so the total stays 9750.
            Assert.Equal("Success", Save(b, lr.LrNo, "bilc", "9750"));
            Assert.Equal("Status-K", Save(b, lr.LrNo, "otherc", "1"));
            page = b.Get(link);
            Assert.Equal(new[] { "Total Freight", "9750", "Status", "K" }, Uploads.Row(page, "Total Freight"));
            Assert.Equal(new[] { "3000", "3250", "K" }, Uploads.Row(page, lr.Mats[0]).Skip(7));
            // Trans_rep counts the billed LR as billed, not as unbilled.
            var transRep = b.Post("/Freight2/Trans_rep", "stdt", d, "endt", d);
            // The two columns after the first four are the billed and unbilled freight for the
            // vendor on that day.
            Assert.Equal(new[] { "9750", "0" }, Uploads.Row(transRep, lr.Vendor).Skip(4).Take(2));
            Assert.Contains("Billed: 9750.", transRep);
        }

        [Fact]
        public void SavelrnoMovesAnLrToANewNumberOnce()
        {
            var b = new Browser();
            var lr = Uploads.Sale(b, October(), 30, 60);
            Assert.Contains(lr.Mats[1], b.Post("/Freight2/ChangeRegister", "lr", lr.LrNo));
            string newLr = lr.LrNo + "N";
            Assert.Equal("Success", b.Post("/Freight2/savelrno", "oldlrno", lr.LrNo, "newlrno", newLr));
            string found = b.Post("/Freight2/ChangeRegister", "lr", newLr);
            Assert.Equal(newLr, Uploads.Row(found, lr.Mats[0])[0]);
            Assert.Equal(newLr, Uploads.Row(found, lr.Mats[1])[0]);
            // Moving onto a number that already exists is refused. The old number is then gone, so
            // moving it again is refused as well.
            Assert.Equal("New Lr Number Already presnt", b.Post("/Freight2/savelrno", "oldlrno", newLr, "newlrno", newLr));
            Assert.Equal("Old Lr Number Is not presnt,Please check again", b.Post("/Freight2/savelrno", "oldlrno", lr.LrNo, "newlrno", lr.LrNo + "M"));
        }
    }
}
