using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Hosting;

namespace Melnora
{
    public class SiteMaster : System.Web.UI.MasterPage
    {
        protected HtmlHead Head1;
        protected ContentPlaceHolder head;
        protected HtmlForm form1;
        protected Image Image1;
        protected Label lblAreaName;
        protected Panel PanelreLogin;
        protected HtmlGenericControl PanelLogin;
        protected Button btnExitServer;
        protected Label lblUserLogin;
        protected Label lblSystemName;
        protected ContentPlaceHolder ContentPlaceHolder1;
        protected Panel pnlLoginText;
        protected Literal LitHelping;
        protected Literal pnlCopyright;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Both literals are written on every request, postbacks included, so their markup is
            // always replaced here.
            LitHelping.Text = "<p style='font-size:13pt; color:red; font-weight:bold; text-align:justify'>در صورت نیاز به پشتیبانی سخت\u200Cافزاری و نرم\u200Cافزاری و یا کسب اطلاعات بیشتر در رابطه با نحوه استفاده از سیستم مانیتورینگ آنلاین و یا اطلاع از جدیدترین محصولات و خدمات می\u200Cتوانید با شماره تلفن\u200Cهای زیر در ارتباط باشید:<br /><br /><b>02100000001</b><br /><b>09100000002</b></p>";
            pnlCopyright.Text = "<p class='copyrightRalvirio'>Copyright &copy; 2021 by <a href='http://monitoring.example'>Example Monitoring Company</a> &reg; Call us: 02100000001</p>";
            // Guest view: PanelLogin is hidden through an inline visibility style rather than
            // Visible, so it is still rendered into the page. PanelreLogin is left as the markup
            // sets it.
            if (String.IsNullOrEmpty(this.Session["LoginUserID"].ToString()))
            {
                pnlLoginText.Visible = true;
                lblUserLogin.Text = "کاربر میهمان";
                PanelLogin.Style.Add("visibility", "hidden");
                PanelLogin.Attributes.Add("display","none");
            }
            else
            {
                // Logged-in view: the re-login panel is dropped from the output through Visible
                // and is also styled hidden.
                PanelreLogin.Visible = false ;
                PanelreLogin.Style.Add("visibility", "hidden");
                PanelreLogin.Attributes.Add("display", "none");
                lblUserLogin.Text = this.Session["LoginUserName"].ToString();
            }
        }
        protected void btnExitServer_Click(object sender, EventArgs e)
        {
            // Emptying LoginUserID is the signal the pages test for; the session itself is not
            // abandoned.
            Session["LoginUserID"] = "";
            Session["LoginUserName"] = "";
			Response.Redirect("Login.aspx");
        }
    }
}
