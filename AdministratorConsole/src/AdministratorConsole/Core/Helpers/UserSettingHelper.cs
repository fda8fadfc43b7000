using System.Linq;
using System.Web.Mvc;
using System.Web.Mvc.Html;
using System.Web.Routing;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Helpers
{
  /// <summary>
  /// Helper for creating links and actions based on User Settings
  /// </summary>
  public static class UserSettingHelper
  {
    /// <summary>
    ///  Returns a <see cref="RedirectToRouteResult"/> based on the user setting
    /// </summary>
    /// <param name="revitUser"></param>
    /// <returns></returns>
    public static ActionResult RedirectToProjectList(RevitUser revitUser)
    {
      // Always targets the Project controller; only the action varies with the user's stored view.
      var routeDictionary = new RouteValueDictionary(new { action = GetUserDefaultView(revitUser), controller = "Project" });

      return new RedirectToRouteResult(routeDictionary);
    }

    /// <summary>
    /// Returns the default project view from <see cref="RevitUser"/>
    /// </summary>
    /// <param name="user"></param>
    /// <returns></returns>
    public static string GetUserDefaultView(RevitUser user)
    {
      // The setting name is compared case-insensitively via ToLower, but the stored Value is
      // returned unchanged and used as the action name. Only the first match counts if duplicates
      // exist; a null Name would throw here.
      var userSetting = user.UserSettings.FirstOrDefault(setting => setting.Name.ToLower() == "defaultprojectview");

      if (userSetting != null)
        return userSetting.Value;

      // Lowercase fallback here differs from "Index" used by the link helpers; MVC matches action
      // names case-insensitively.
      return "index";
    }

    /// <summary>
    /// Returns the Url Action for Project List based on <see cref="RevitUser.UserSettings"/>
    /// Falls back to "Index"
    /// </summary>
    /// <param name="htmlHelper"></param>
    /// <returns></returns>
    public static string ProjectListUrlAction(this HtmlHelper htmlHelper)
    {
      var urlHelper = new UrlHelper(htmlHelper.ViewContext.RequestContext);

      // Views without "DalrafenUser" in ViewData, or holding a non-RevitUser value there, get the
      // standard Index action.
      if (htmlHelper.ViewData.ContainsKey("DalrafenUser"))
      {
        var user = htmlHelper.ViewData["DalrafenUser"] as RevitUser;

        if (user != null)
          return urlHelper.Action(GetUserDefaultView(user), "Project");
      }

      return urlHelper.Action("Index", "Project");
    }

    /// <summary>
    /// Creates a link based on the User Setting for Default Project View
    /// </summary>
    /// <param name="htmlHelper"></param>
    /// <param name="name"></param>
    /// <param name="routeValues"></param>
    /// <param name="attributes"></param>
    /// <returns></returns>
    public static MvcHtmlString ProjectListActionLink(this HtmlHelper<object> htmlHelper, string name, object routeValues = null, object attributes = null)
    {
      // Same fallback rule as ProjectListUrlAction, so links and URLs agree.
      if (htmlHelper.ViewData.ContainsKey("DalrafenUser"))
      {
        var user = htmlHelper.ViewData["DalrafenUser"] as RevitUser;

        if (user != null)
          return htmlHelper.ActionLink(name, GetUserDefaultView(user), "Project", routeValues, attributes);
      }

      return htmlHelper.ActionLink(name, "Index", "Project", routeValues, attributes);
    }
  }
}
