/*
 * Shows sensor log rows in the gvCustomers grid. On the first request the grid is bound to a blank
 * five-column table, and clicking Button1 replaces that with up to 12000 rows read from tbllogs,
 * ordered by date and then time.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Configuration;
using System.Data;

namespace Melnora
{
    public partial class ReportNew : System.Web.UI.Page
    {
        protected void Page_Load(object sender, System.EventArgs e)
            {

            // Skipped on postbacks, so the placeholder is not rebound on every round trip before
            // Button1_Click runs.
            if (!IsPostBack)
            {
                DataTable dt = new DataTable();
                
                
                dt.Columns.Add("date");
                dt.Columns.Add("time");
                dt.Columns.Add("code");
                dt.Columns.Add("temp");
                dt.Columns.Add("damp");

                // A single row of empty cells lets the grid draw its column headers, because a
                // GridView with no rows shows its empty-data output instead.
                dt.Rows.Add();
                this.gvCustomers.DataSource = dt;
                this.gvCustomers.DataBind();
            }

        }

        protected void Button1_Click(object sender, EventArgs e)
        {

                string sql = "SELECT top 12000 date,time,code,temp,damp from tbllogs order by date , time";
            string Conn = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;
            using (SqlConnection con = new SqlConnection(Conn))
            {
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.CommandText = sql;
                    cmd.Connection = con;
                    // CommandTimeout is in seconds, so 3600 lets the query run for up to one hour.
                    cmd.CommandTimeout = 3600;
                    using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                    {
                        DataSet ds = new DataSet();
                        // Fill opens and closes the connection itself, since it is still closed
                        // here. With no DataMember set, the grid binds to the first table of the
                        // DataSet.
                        sda.Fill(ds);
                        gvCustomers.DataSource = ds;
                        gvCustomers.DataBind();
                    }
                }
            }
        }

    }
}
