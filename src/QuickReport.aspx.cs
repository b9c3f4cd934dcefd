/*
 * Shows a per-logger summary of temp and damp readings for a chosen date and time range. Page_Load
 * checks the session, fills the master page's labels and defaults the range to today from 00:00 to
 * now. Button1_Click converts the dates through the shared DataBaseClass instance and pulls any
 * future date back to today. It then runs a single-day or a multi-day grouped query and binds the
 * rows to GridView1, with a caption in Label1.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Data.SqlClient;
using System.Data;
using System.Web.UI.WebControls;

namespace Melnora
{
    public partial class QuickReport : System.Web.UI.Page
    {
        /// <summary>
        /// Created with each page instance and used for every date conversion below.
        /// </summary>
        DataBaseClass db = new DataBaseClass();
        protected void Page_Load(object sender, EventArgs e)
        {
            // The defaults below are set only on the first request, not on postbacks, so a
            // postback keeps whatever range the user typed.
            if (String.IsNullOrEmpty(Session["LoginUserID"].ToString()))
                Response.Redirect("Login.aspx");
            else if (!Page.IsPostBack)
            {
                Label lblTemp = (Label)Master.FindControl("lblSystemName");
                lblTemp.Text = Session["LoginSystem"].ToString();
                txtFromDate.Text = db.CurrentDate();
                txtToDate.Text = db.CurrentDate();
                txtFromTime.Text = "00:00";
                string hour = System.DateTime.Now.Hour.ToString();
                string minute = System.DateTime.Now.Minute.ToString();
                // Zero-pads hour and minute to two digits, e.g. at 9:05 hour "9" and minute "5"
                // become "09:05".
                txtToTime.Text = (hour.Length < 2 ? "0" + hour : hour) + ":" + (minute.Length < 2 ? "0" + minute : minute);
                // Managers, admins and users whose AccessProject is "all" in any letter case see
                // system, project and address area; everyone else sees system and their own area.
                if ((Session["UserIsManager"].ToString() == "Yes" || Session["UserIsAdmin"].ToString() == "Yes") || Session["AccessProject"].ToString().ToLower() == "all")
                {
                    Label lblArea = (Label)Master.FindControl("lblAreaName");
                    lblArea.Text = Session["LoginSystem"].ToString() + " - " + Session["LoginProject"].ToString() + " - " + Session["AddressArea"].ToString();
                }

                else
                {
                    Label lblArea = (Label)Master.FindControl("lblAreaName");
                    lblArea.Text = Session["LoginSystem"].ToString() + " - " + Session["LoginArea"].ToString();
                }
            }

        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            Label1.Visible = true;

            string query = "";

            string tempdate = db.CurrentDate();
            // DateToString rewrites each date string in place; the results are parsed with
            // double.Parse and compared as numbers, so they must parse and a later date must give
            // a larger number.
            db.DateToString(ref tempdate);
            string fromdate = txtFromDate.Text;
            db.DateToString(ref fromdate);
            string todate = txtToDate.Text;
            db.DateToString(ref todate);
            string fromtime = txtFromTime.Text;
            string totime = txtToTime.Text;

            // A from date after today discards the whole request and shows today from 00:00 to
            // now, writing the reset values back into the boxes.
            if (double.Parse(fromdate) > double.Parse(tempdate))
            {
                fromdate=tempdate;
                txtFromDate.Text=db.CurrentDate();

                
                todate = tempdate;
                txtToDate.Text = db.CurrentDate();

                
                fromtime="00:00";
                txtFromTime.Text =fromtime;
                string hour = System.DateTime.Now.Hour.ToString();
                string minute = System.DateTime.Now.Minute.ToString();
                totime = txtToTime.Text = (hour.Length < 2 ? "0" + hour : hour) + ":" + (minute.Length < 2 ? "0" + minute : minute);
            }

            // Only the end is clamped here, to today at the current time, and the start is kept;
            // after the branch above this test is already false.
            if (double.Parse(todate) > double.Parse(tempdate))
            {

                todate = tempdate;
                txtToDate.Text = db.CurrentDate();

                string hour = System.DateTime.Now.Hour.ToString();
                string minute = System.DateTime.Now.Minute.ToString();
                totime = txtToTime.Text = (hour.Length < 2 ? "0" + hour : hour) + ":" + (minute.Length < 2 ? "0" + minute : minute);
            }

            // The converted strings are compared, so a one-day range uses a single time window on
            // that date.
            if (fromdate == todate)
            {
                // Groups rows by logger code joined to its area and project names; Left(...,4)
                // keeps the first four characters of the average's text, e.g. 23.4567 shows as
                // 23.4.
                query = "SELECT tbllogger.code, tblArea.name as area,tblProjects.name as project, min(temp) as TempMin,Max(temp) as TempMax, Left(avg(temp),4) as Temp,min(damp) as DampMin,max(damp)as DampMax, Left(AVG(damp),4) as Damp ";
                query += "FROM tblLogs,tblLogger,tblArea,tblProjects where tblLogger.Code = tblLogs.code and tbllogger.area = tblarea.id and tbllogger.project = tblprojects.id and  date=@todate and time>=@fromtime and time<=@totime group by tbllogger.code,tblArea.name,tblProjects.name";

                using (SqlConnection conn = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
                {
                    using (SqlCommand command = new SqlCommand(query, conn))
                    {
                        command.Parameters.AddWithValue("@todate", todate);
                        command.Parameters.AddWithValue("@fromtime", fromtime);
                        command.Parameters.AddWithValue("@totime", totime);
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            try
                            {
                                conn.Open();

                                DataTable tbl = new DataTable();
                                da.Fill(tbl);

                                DataView tempdv = tbl.DefaultView;
                                GridView1.DataSource = tempdv;
                                GridView1.DataBind();
                            }
                            catch 
                            {
                                // Any exception, from opening the connection or from the query,
                                // shows the no-report message and returns before the caption at
                                // the end; an empty result raises none and still binds an empty
                                // grid.
                                Label1.Text = "برای اطلاعات درخواست شده گزارشی موجود نیست";
                                return;
                            }
                        }
                    }
                }
            }
            else
            {
                // Splits the range into three slices: the from date from fromtime on, the whole
                // days strictly between, and the to date up to totime. Each slice gives a per-code
                // min, max, sum and row count.
                query = "SELECT tbllogger.code, tblArea.name as area,tblProjects.name as project, MIN(s.tempmin) as TempMin, MAX(s.tempmax) as TempMax , Left(SUM(s.temp)/SUM(s.N),4) as Temp, MIN(s.dampmin) as DampMin, MAX(s.dampMax) as dampMax, Left(SUM(s.Damp)/SUM(s.N),4) as Damp from ( ";
                query += "select code, min(temp) as TempMin,Max(temp) as TempMax,sum(temp) as Temp,min(damp) as DampMin,max(damp)as DampMax,sum(damp) as Damp,count(*) as N from tblLogs  where date = @fromdate and time >= @fromtime group by code ";
                query += "union all select code, min(temp) as TempMin,Max(temp) as TempMax,sum(temp) as Temp,min(damp) as DampMin,max(damp)as DampMax,sum(damp) as Damp,count(*) as N from tblLogs  where date > @fromdate and DATE< @todate group by code ";
                query += "union all select code, min(temp) as TempMin,Max(temp) as TempMax,sum(temp) as Temp,min(damp) as DampMin,max(damp)as DampMax,sum(damp) as Damp,count(*) as N from tblLogs  where date = @todate and time <= @totime group by code )s , tbllogger,tblArea,tblProjects ";
                // The outer grouping takes the min of mins and the max of maxes, and averages as
                // total sum over total count, weighting each slice by its rows: sums 60 over 3
                // rows and 25 over 1 row give 85/4 = 21.25, shown as 21.2.
                query += "where tblLogger.Code = s.code and tbllogger.area = tblarea.id and tbllogger.project = tblprojects.id group by tbllogger.code,tblArea.name,tblProjects.name";

                using (SqlConnection conn = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
                {
                    using (SqlCommand command = new SqlCommand(query, conn))
                    {
                        command.Parameters.AddWithValue("@fromdate", fromdate);
                        command.Parameters.AddWithValue("@todate", todate);
                        command.Parameters.AddWithValue("@fromtime", fromtime);
                        command.Parameters.AddWithValue("@totime", totime);
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            try
                            {
                                conn.Open();

                                DataTable tbl = new DataTable();
                                da.Fill(tbl);

                                DataView tempdv = tbl.DefaultView;
                                GridView1.DataSource = tempdv;
                                GridView1.DataBind();
                            }
                            catch
                            {
                                // Same handling as the single-day branch: the caption is skipped.
                                Label1.Text = "برای اطلاعات درخواست شده گزارشی موجود نیست";
                                return;
                            }
                        }
                    }
                }
            }
                // The caption shows the converted date strings and the possibly clamped times, not
                // the text boxes as typed.
                Label1.Text = "گزارش کلی دما و رطوبت از تاریخ " + fromdate + " ساعت " + fromtime + " تا تاریخ " + todate + " ساعت " + totime;
        }
    }
}
