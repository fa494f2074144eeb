/*
 * Adds HandleErrorAttribute as a global filter, so it applies to every MVC controller action.
 */
using System.Web;
using System.Web.Mvc;

namespace FreightApp
{
    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
        }
    }
}
