/*
 * Sets up MVC URL routing so that requests with no path land on the login page.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace FreightApp
{
    public class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            // Keeps .axd handler requests out of MVC routing.
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            // A request to the site root runs LoginController.Login, while Login/Login/7 passes id
            // 7.
            routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "Login", action = "Login", id = UrlParameter.Optional }
            );
        }
    }
}
