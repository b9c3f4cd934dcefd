/*
 * Application class whose only work is in Session_Start; every other event handler is empty.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;

namespace Melnora
{
    public class Global : System.Web.HttpApplication
    {

        protected void Application_Start(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Seeds every session key the pages read with ToString(), so a new visitor gets values
        /// instead of missing keys. Pages treat an empty LoginUserID as not logged in. The role
        /// flags start as "No", so a fresh session passes no manager or admin test.
        /// </summary>
        protected void Session_Start(object sender, EventArgs e)
        {
            Session.Add("LoginUserName", "");
            Session.Add("LoginUser", "");
            Session.Add("LoginUserID", "");
            Session.Add("LoginSystem", "");
            Session.Add("LoginProject", "");
            Session.Add("LoginArea", "");
            Session.Add("AddressArea", "");
            Session.Add("AccessArea", "");
            Session.Add("AccessProject", "");
            Session.Add("AccessSystem", "");
            Session.Add("AccessLogger", "");
            Session.Add("UserIsAdmin", "No");
            Session.Add("NewUserRegister", "");
            Session.Add("UserIsManager", "No");
            Session.Add("UserIsDisable", "No");
            Session.Add("isSilo", "");
        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {

        }

        protected void Application_AuthenticateRequest(object sender, EventArgs e)
        {

        }

        protected void Application_Error(object sender, EventArgs e)
        {

        }

        protected void Session_End(object sender, EventArgs e)
        {

        }

        protected void Application_End(object sender, EventArgs e)
        {

        }
    }
}
