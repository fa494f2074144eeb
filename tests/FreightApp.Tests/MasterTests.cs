/*
 * Checks the master forms under /Freight: transporters, customers, vehicles, zones, distances,
 * diesel prices and contracts. Each save posts a form and must land on /Freight/Index; Landed
 * checks that page for the save's message and for the master's section being open. Route builds a
 * vehicle plus a zone and distance sharing one unique suffix, because a contract needs a known
 * vehicle and destination. The contract tests then save contracts from the form and from a CSV
 * upload and look them up with contr_list.
 */
using System;
using Xunit;

namespace FreightApp.Tests
{
    public class MasterTests
    {
        /// <summary>
        /// The leading space is part of the message as the page renders it.
        /// </summary>
        const string Saved = " Record saved successfully";

        /// <summary>A save lands on Freight/Index with its message and the master it saved open.</summary>
        static void Landed(string page, Browser b, string msg, string section)
        {
            // b.Url is the address after any redirect, so this proves the save redirected to the
            // index.
            Assert.Equal("/Freight/Index", b.Url);
            Assert.Contains("<p>" + msg + "</p>", page);
            // The open details element shows which master's list the index expanded after the
            // save.
            Assert.Matches("<details open=\"open\">\\s*<summary>" + section, page);
        }

        [Fact]
        public void TransporterIsListedAndItsCodeIsUnique()
        {
            var b = new Browser();
            string code = "T" + Browser.Unique();
            string page = Masters.Transporter(b, code);
            Landed(page, b, Saved, "Transporters");
            Assert.Contains("<td>" + code + "</td><td>Transporter " + code + "</td><td>road</td>", page);

            page = Masters.Transporter(b, code);
            Landed(page, b, "Vendor already added with code " + code, "Transporters");
            // The second save with the same code adds no row, so the code appears in exactly one
            // cell.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(page, "<td>" + code + "</td>"));

            // A blank required field is reported and nothing is saved.
            string blank = "T" + Browser.Unique();
            // The name is left blank while every other field is filled, so only the name check can
            // refuse this save.
            page = b.Post("/Freight/trans_Create_save", "VEN_CODE", blank, "VEN_NAME", "", "VEN_TYPE", "road", "VEN_ADDR", "Addr", "CONTACT", "99");
            Landed(page, b, "Incomplete Data..!!", "Transporters");
            Assert.DoesNotContain(blank, page);
        }

        [Fact]
        public void CustomerAndVehicleAreListed()
        {
            var b = new Browser();
            string code = "C" + Browser.Unique(), veh = "V" + Browser.Unique();
            // The destination is passed with spaces around it, and the listed row must show it
            // trimmed.
            string page = Masters.Customer(b, code, " Dest " + code + " ");
            Landed(page, b, Saved, "Customers");
            Assert.Contains("<td>" + code + "</td><td>Customer " + code + "</td><td>Addr " + code + "</td><td>Dest " + code + "</td>", page);
            page = Masters.Vehicle(b, veh, 120, "6");
            Landed(page, b, Saved, "Vehicles");
            // The vehicle code appears twice, as code and name, followed by average 6 and
            // loadability 120.
            Assert.Contains("<td>" + veh + "</td><td>" + veh + "</td><td>6</td><td>120</td>", page);
            string unnamed = "V" + Browser.Unique();
            page = b.Post("/Freight/vehi_Create_save", "VEH_NAME", "", "VEH_CODE", unnamed, "VEH_AVG", "6", "LOADABILITY", "120");
            Landed(page, b, "Incomplete Data..!!", "Vehicles");
            Assert.DoesNotContain(unnamed, page);
        }

        [Fact]
        public void ZoneTakesAStateOnceAndDistanceTakesStateAndZoneFromTheZoneMaster()
        {
            var b = new Browser();
            string state = "S" + Browser.Unique(), zone = "Z" + Browser.Unique(), dest = "D" + Browser.Unique();
            string page = Masters.Zone(b, state, zone);
            Landed(page, b, Saved, "Zones");
            Assert.Contains("<td>" + state + "</td><td>" + zone + "</td>", page);
            // A state can belong to only one zone, so assigning it to a second zone is refused.
            page = Masters.Zone(b, state, "other");
            Landed(page, b, "State already assigned...!!", "Zones");
            Assert.DoesNotContain("<td>" + state + "</td><td>other</td>", page);

            page = Masters.Distance(b, state, dest, 640, 4);
            Landed(page, b, Saved, "Distances");
            // The distance form is given only the state. The row shows the zone because it is
            // looked up from the zone master.
            Assert.Contains("<td>" + state + "</td><td>" + zone + "</td><td>" + dest + "</td><td>640</td><td>4</td>", page);
        }

        [Fact]
        public void DieselPriceIsSavedAndListedByBothDieselActions()
        {
            var b = new Browser();
            // A random price makes this run's row easy to find among rows left by other tests.
            string price = new Random().Next(10000, 99999).ToString();
            // The same date goes in twice: as dd/MM/yyyy in MONTYRDD and as ISO in DT. Both
            // columns of the row are shown in dd/MM/yyyy.
            string page = b.Post("/Freight/datepick_Create_save", "MONTYRDD", "15/01/2035", "PRICE_D", price, "DT", "2035-01-15");
            Landed(page, b, Saved, "Customers and diesel prices");
            string row = "<td>15/01/2035</td><td>" + price + "</td><td>15/01/2035</td>";
            Assert.Contains(row, page);
            Assert.Contains(row, b.Get("/Freight/datepick"));
            Assert.Contains("action=\"/Freight/datepick_Create_save\"", b.Get("/Freight/datepick_create"));
        }

        /// <summary>A vehicle and a destination in the distance master, which contracts need.</summary>
        static string[] Route(Browser b)
        {
            string u = Browser.Unique(), veh = "V" + u, dest = "D" + u;
            Masters.Vehicle(b, veh);
            Masters.Zone(b, "S" + u, "Z" + u);
            // The distance must be saved after the zone, since its state has to already be in the
            // zone master.
            Masters.Distance(b, "S" + u, dest);
            return new[] { veh, dest };
        }

        [Fact]
        public void ContractFromTheFormIsFoundByVehicleAndDestination()
        {
            var b = new Browser();
            var r = Route(b);
            Landed(Masters.Contract(b, r[0], r[1], "Apr-24", 1500, new DateTime(2024, 4, 5)), b, Saved, "Contracts");
            // This post has no vehicle or destination, so it is refused with the blanks message.
            Landed(b.Post("/Freight/contr_Create_save", "MONTYR", "Apr-24", "AMOUNT", "1600"), b, "Blanks not allowed", "Contracts");
            string row = "<td>" + r[0] + "</td><td>" + r[1] + "</td><td>Apr-24</td><td>1500</td><td>05/04/2024</td>";
            Assert.Contains(row, b.Get("/Freight/contr_list?veh=" + r[0] + "&dest=" + r[1]));
            Assert.Contains(row, b.Get("/Freight/contr_list?veh=&dest=" + r[1]));
            Assert.Contains(row, b.Get("/Freight/contr_list?veh=" + r[0] + "&dest="));
            Assert.Contains("<p>Please enter correct destination && vehicle name</p>", b.Get("/Freight/contr_list?veh=&dest="));
            // The missing space before "and" is part of the expected page text.
            Assert.Contains("<p>No contract signed for vehicle " + r[0] + "and destination nowhere</p>",
                b.Get("/Freight/contr_list?veh=" + r[0] + "&dest=nowhere"));
        }

        [Fact]
        public void ContractUploadSavesAValidFileAndNothingWhenAVehicleIsUnknown()
        {
            var b = new Browser();
            var r = Route(b);
            var r2 = Route(b);
            string u = Browser.Unique(), head = "Vehicle Name,Rate,Destination,UpdatedDate\n";
            // The upload is made after visiting the contract index, so the upload page is reached
            // as in normal use.
            b.Get("/Freight/contr_index");
            // A quoted amount with a thousands separator; another route's contract of the same date is no duplicate.
            string page = b.PostFile("/Freight/File_Upload", "fileupload", "Contract_" + u + ".csv",
                head + r[0] + ",\"2,100\"," + r[1] + ",10/03/2025\n" + r2[0] + ",1800," + r2[1] + ",10/03/2025\n");
            // The count of 2 covers both routes. Matching rows on the same date do not count as
            // duplicates because their routes differ.
            Landed(page, b, "File contains2Records.All records uploaded Successfully.", "Contracts");
            // The quoted amount "2,100" is stored as 2100. The date 10/03/2025 falls in the
            // April-to-March year that starts in April 2024, so the contract's month stays Apr-24.
            Assert.Contains("<td>" + r[0] + "</td><td>" + r[1] + "</td><td>Apr-24</td><td>2100</td><td>10/03/2025</td>",
                b.Get("/Freight/contr_list?veh=" + r[0] + "&dest=" + r[1]));
            Assert.Contains("<td>1800</td>", b.Get("/Freight/contr_list?veh=" + r2[0] + "&dest=" + r2[1]));

            page = b.PostFile("/Freight/File_Upload", "fileupload", "Contract_" + u + "b.csv",
                head + r[0] + ",2200," + r[1] + ",11/04/2025\nNOVEH" + u + ",900," + r[1] + ",12/04/2025\n");
            // One unknown vehicle makes the whole file fail. The valid first row, dated
            // 11/04/2025, would belong to Apr-25, and that month does not appear afterwards.
            Landed(page, b, "NOVEH" + u + " does not found in vehicle master!", "Contracts");
            Assert.DoesNotContain("Apr-25", b.Get("/Freight/contr_list?veh=" + r[0] + "&dest=" + r[1]));
        }
    }
}
