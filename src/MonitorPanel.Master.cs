/*
 * Master page for the monitoring screens: on each load it writes the session's LoginSystem into a
 * label, and each of its three buttons redirects to its own fixed page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Melnora
{
    public partial class MonitorPanel : System.Web.UI.MasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The label is looked up on this master page's own parent master, not among this
            // page's controls.
            Label lblTitle = (Label)Master.FindControl("lblSystemName");
            lblTitle.Text = Session["LoginSystem"].ToString();
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            Response.Redirect("Monitor.aspx");
        }

        protected void Button3_Click(object sender, EventArgs e)
        {
            Response.Redirect("Offline.aspx");
        }

        protected void Button2_Click(object sender, EventArgs e)
        {
            Response.Redirect("MonitorNew.aspx");
        }
    }
}
