/*
 * Live view of the latest readings. A system marked "silo" is sent to MonitorNew.aspx. Otherwise
 * the page finds the latest log time for today's Persian date and shows each logger's temp and
 * damp at exactly that time, with area and city, for the session's system. Users who are neither
 * manager nor admin see only loggers of their access project, in both queries.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
namespace Melnora
{
    public partial class Monitor : System.Web.UI.Page
    {
        DataBaseClass db = new DataBaseClass();
        protected void Page_Load(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(Session["LoginUserID"].ToString()))
            {
                Response.Redirect("Login.aspx");
            }
            if (Session["isSilo"].ToString().ToLower() == "silo")
            {
                Response.Redirect("MonitorNew.aspx");
            }
            else
            {
                string SQL = "", maxtime = "";
                // CurrentDate gives "yyyy/mm/dd", and DateToString turns it into the yyyymmdd form
                // compared with tbllogs.date, for example "1402/07/05" into "14020705".
                string today = db.CurrentDate();
                db.DateToString(ref today);
                GridView1.AutoGenerateColumns = false;
                GridView1.Visible = true;
                // Step one finds the newest time logged today; only readings carrying exactly that
                // time appear in the grid.
                SQL = "select max(time) from tbllogs where date = @today";
                if (Session["UserIsManager"].ToString() == "No" && Session["UserIsAdmin"].ToString() == "No")
                    SQL = "select max(time) from tbllogs,tbllogger where tbllogger.code=tbllogs.code and date = @today and tbllogger.project=@project";
                SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
                try
                {
                    myConnection.Open();
                    SqlCommand myCommand = new SqlCommand(SQL, myConnection);
                    myCommand.Parameters.AddWithValue("@today", today);
                    // @project is added even when the chosen SQL does not use it, so one command
                    // serves both role cases.
                    myCommand.Parameters.AddWithValue("@project", Session["AccessProject"].ToString());
                    maxtime = myCommand.ExecuteScalar().ToString();
                    // Closed here and reopened before Fill; the outer finally closes it again on
                    // every path.
                    myConnection.Close();
                    SQL = "select tblLogs.Date,tblLogs.Time,tblLogs.Code,tblLogs.temp,tblLogs.Damp, tblArea.Name as area, tblProjects.City  from tblArea,tblLogger,tblLogs, tblProjects where tblLogger.Code = tblLogs.Code and tblLogger.Area = tblArea.Id and tblArea.Project = tblProjects.id and tbllogs.date = @today and tbllogs.time = @maxtime";
                    if (Session["UserIsManager"].ToString() == "No" && Session["UserIsAdmin"].ToString() == "No")
                        SQL = SQL + " and tbllogger.project=@project";
                    // The system filter and the ordering by city, area and code apply to every
                    // role.
                    SQL = SQL + " and tbllogger.system=@system order by city, area, code";
                    using (SqlCommand myCommand2 = new SqlCommand(SQL, myConnection))
                    {
                        myCommand2.Parameters.AddWithValue("@today", today);
                        myCommand2.Parameters.AddWithValue("@maxtime", maxtime);
                        myCommand2.Parameters.AddWithValue("@project", Session["AccessProject"].ToString());
                        myCommand2.Parameters.AddWithValue("@system", Session["AccessSystem"].ToString());
                        using (SqlDataAdapter MyDataAdapter = new SqlDataAdapter(myCommand2))
                        {
                            try
                            {
                                myConnection.Open();
                                DataTable dt = new DataTable();
                                MyDataAdapter.Fill(dt);
                                DataView DV = dt.DefaultView;
                                GridView1.DataSource = DV;
                                GridView1.DataBind();
                                // Clears any earlier error text once the grid is bound.
                                Label2.Text = "";
                            }
                            catch {Label2.Text = "امکان مشاهده گزارش وجود ندارد";}
                        }
                    }
                }
                catch { Label2.Text = "امکان مشاهده گزارش وجود ندارد"; }
                finally { myConnection.Close(); }
            }
        }
    }
}
