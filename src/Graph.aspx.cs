/*
 * Graph page: its load handler sends a visitor with no login to Login.aspx and shows the session's
 * system name in the master page's label.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
namespace Melnora
{
    public partial class Graph : System.Web.UI.Page
    {
        DataBaseClass db = new DataBaseClass();
        protected void Page_Load(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(Session["LoginUserID"].ToString()))
            {
                Response.Redirect("Login.aspx");
            }
            Label lblSystemName = (Label)Master.FindControl("lblSystemName");
            lblSystemName.Text = Session["LoginSystem"].ToString();
        }
    }
}
