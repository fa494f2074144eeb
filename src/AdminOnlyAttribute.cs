using System.Web.Mvc;
using System.Web.Routing;

namespace FreightApp
{
    /// <summary>Runs the action only for the signed-in admin; anyone else is sent to the sign-in page.</summary>
    public class AdminOnlyAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (filterContext.HttpContext.Session["userid"] as string != "admin")
                filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary(new { controller = "Login", action = "Login" }));
        }
    }
}
