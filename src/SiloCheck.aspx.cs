/*
 * Queues a command for the silo area given in the Run query string. It reads that area's extra
 * value from tblsilomonitor and inserts it into tblcommands with ishex and active set to '1'.
 * Requests with no LoginUserID in session go to Login.aspx, and any failure in the lookup or the
 * insert redirects to SiloMonitor.aspx.
 */
using System;
using System.Web.UI;
using System.Web;
using System.Data.SqlClient;
using System.Configuration;

namespace Melnora
{
    public partial class SiloCheck : System.Web.UI.Page
    {
        /// <summary>
        /// Returns the extra column of the first matching row. If no row matches, ExecuteScalar
        /// returns null and ToString throws, and Page_Load's catch turns that into a redirect.
        /// </summary>
        private string ReturnCode(string myArea)
        {
            using SqlConnection SQLConnection1 = new SqlConnection();
            SQLConnection1.ConnectionString = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;
            SQLConnection1.Open();
            SqlCommand comm = new SqlCommand("select extra from tblsilomonitor where area = @area", SQLConnection1);
            // With no Run parameter the area is sent as DBNull, and under default SQL null
            // comparison "area = NULL" matches no row.
            comm.Parameters.AddWithValue("@area", (object)myArea ?? DBNull.Value);

            string thisCode = comm.ExecuteScalar().ToString();

            SQLConnection1.Close();
            return thisCode;
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Convert.ToString turns a missing session entry into an empty string, so a missing
            // login and an empty login both redirect.
            if (string.IsNullOrEmpty(Convert.ToString(Session["LoginUserID"])))
            {
                Response.Redirect("Login.aspx");
            }
            else if (!this.Page.IsPostBack)
            {
				try
				{
					using SqlConnection SQLConnection1 = new SqlConnection();
					SQLConnection1.ConnectionString = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;
					SQLConnection1.Open();
					// ReturnCode opens its own second connection while this one is still open.
					string codeSelected = ReturnCode(Page.Request.QueryString["Run"]);

					SqlCommand comm = new SqlCommand("insert into tblcommands(ishex,command,active) values('1',@command,'1')", SQLConnection1);
					comm.Parameters.AddWithValue("@command", codeSelected);
					comm.ExecuteNonQuery();
					SQLConnection1.Close();
				}
				catch
				{
					Response.Redirect("SiloMonitor.aspx");
				}

			}
        }
    }
}
