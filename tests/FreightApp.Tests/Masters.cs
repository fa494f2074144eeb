using System;
using System.Text.RegularExpressions;

namespace FreightApp.Tests
{
    /// <summary>
    /// Creates masters through the Freight/Index forms, as a user does. Each returns the page the
    /// save redirects to (Freight/Index with its message).
    /// </summary>
    public static class Masters
    {
        /// <summary>A transporter; any type but "export" also gets a TRANSLOGIN (USERID = venCode, password PASSWORD).</summary>
        public static string Transporter(Browser b, string venCode, string venType = "road") =>
            b.Post("/Freight/trans_Create_save", "VEN_CODE", venCode, "VEN_NAME", "Transporter " + venCode, "VEN_TYPE", venType,
                "VEN_ADDR", "Addr " + venCode, "CONTACT_PER", "Contact " + venCode, "CONTACT", "9999999999", "EMAIL", venCode + "@example.com");

        public static string Customer(Browser b, string custCode, string destination) =>
            b.Post("/Freight/cust_Create_save", "CUST_CODE", custCode, "CUST_NAME", "Customer " + custCode, "CUST_ADDR", "Addr " + custCode,
                "DESTINATION", destination, "STATE", "STATE", "CITY", destination);

        public static string Vehicle(Browser b, string vehName, int loadability = 100, string average = "5") =>
            b.Post("/Freight/vehi_Create_save", "VEH_NAME", vehName, "VEH_CODE", vehName, "VEH_AVG", average, "LOADABILITY", loadability.ToString());

        public static string Zone(Browser b, string state, string zone) =>
            b.Post("/Freight/zone_Create_save", "STATE", state, "ZONE", zone);

        /// <summary>A KM_M row for a destination in a state already in the zone master (its zone is that state's).</summary>
        public static string Distance(Browser b, string state, string destination, int km = 500, int transitDays = 3)
        {
            string id = Option(b.Get("/Freight/km_Create"), "state", state);
            return b.Post("/Freight/km_Create_save", "state", id, "zone", id, "DESTINATION", destination,
                "KM", km.ToString(), "TRANSIT_TM", transitDays.ToString());
        }

        /// <summary>
        /// A contract for a vehicle and a destination already in the vehicle and distance masters.
        /// montyr is the April-to-March year as the sales register looks it up, e.g. "Apr-24".
        /// </summary>
        public static string Contract(Browser b, string vehName, string destination, string montyr, double amount, DateTime updated)
        {
            string form = b.Get("/Freight/contr_Create");
            return b.Post("/Freight/contr_Create_save", "veh", Option(form, "veh", vehName), "destn", Option(form, "destn", destination),
                "MONTYR", montyr, "AMOUNT", amount.ToString(System.Globalization.CultureInfo.InvariantCulture),
                "DTUPDATED", updated.ToString("yyyy-MM-dd"));
        }

        /// <summary>The value of the option showing text in the select named name.</summary>
        static string Option(string html, string name, string text)
        {
            string select = Regex.Match(html, "<select[^>]*name=\"" + name + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline).Groups[1].Value;
            var m = Regex.Match(select, "<option value=\"([^\"]*)\">" + Regex.Escape(text) + "</option>");
            if (!m.Success) throw new InvalidOperationException(text + " is not in the " + name + " list");
            return m.Groups[1].Value;
        }
    }
}
