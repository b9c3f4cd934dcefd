/*
 * Master page for the management screens. On each load it writes the session's system name into a
 * label of its own parent master. It then sends a session with no login to Login.aspx, and anyone
 * whose manager flag is not "Yes" to Report.aspx. Seven buttons each redirect to one management
 * page, and each handler checks the manager flag again first.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Melnora
{
    public partial class Admin1 : System.Web.UI.MasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The label lives in the parent master, not in this one; if it is not found the cast
            // gives null and the next line throws.
            Label lblSystemName = (Label)Master.FindControl("lblSystemName");
            lblSystemName.Text = Session["LoginSystem"].ToString();

            // The login test comes before the manager test because Response.Redirect ends the
            // request, so a visitor with no login never reaches the second test.
            if (String.IsNullOrEmpty(Session["LoginUserID"].ToString()))
            {
                Response.Redirect("Login.aspx");
            }
            if (Session["UserIsManager"].ToString() != "Yes")
            {
                Response.Redirect("Report.aspx");
            }
        }
        protected void Button1_Click(object sender, EventArgs e)
        {
            // When the flag is anything but "Yes", the click is a postback that does nothing.
            if (Session["UserIsManager"].ToString() == "Yes")
                Response.Redirect("Admin.aspx");
        }
        protected void Button2_Click(object sender, EventArgs e)
        {
            if (Session["UserIsManager"].ToString() == "Yes")
                Response.Redirect("RemoveLogger.aspx");
        }
        protected void Button3_Click(object sender, EventArgs e)
        {
            if (Session["UserIsManager"].ToString() == "Yes")
                Response.Redirect("AllArea.aspx");
        }
        protected void Button4_Click(object sender, EventArgs e)
        {
            if (Session["UserIsManager"].ToString() == "Yes")
                Response.Redirect("AreaMap.aspx");
        }
        protected void Button5_Click(object sender, EventArgs e)
        {
            if (Session["UserIsManager"].ToString() == "Yes")
                Response.Redirect("AllProject.aspx");
        }
        protected void Button6_Click(object sender, EventArgs e)
        {
            if (Session["UserIsManager"].ToString() == "Yes")
                Response.Redirect("UserList.aspx");
        }
        protected void Button7_Click(object sender, EventArgs e)
        {
            if (Session["UserIsManager"].ToString() == "Yes")
                Response.Redirect("NewUser.aspx");
        }
    }
}
