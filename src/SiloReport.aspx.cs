/*
 * Backs the silo level report page. On the first request it fills the project and silo dropdowns
 * from the session's access settings. The report button then checks the times, pulls future dates
 * back to today, finds the chosen silo's sensor code, and fills a line chart and a grid from the
 * level table. The grid's DataTable is saved in view state under "dtList", so a later export
 * postback writes that same table out as an Excel-readable HTML file without querying again.
 * Changing the project reloads the silo list unless that list is locked to one item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;

namespace Melnora
{
    public class SiloReport : System.Web.UI.Page
    {
        protected DropDownList DropDownList3;
        protected DropDownList drpSiloSelect;
        protected TextBox txtFromDate;
        protected TextBox txtFromTime;
        protected TextBox txtToDate;
        protected TextBox txtToTime;
        protected Button BtnReport;
        protected Button btnExcel;
        protected Button btnPrint;
        protected Panel pnlContents;
        protected Label LabelStatus;
        protected Label LabelState1;
        protected Literal Literal1;
        protected C1.Web.Wijmo.Controls.C1Chart.C1LineChart C1LineChart1;
        protected Label Label1;
        protected ImageButton Button4;
        protected ImageButton Button5;
        protected ImageButton Button6;
        protected GridView GridView2;

		/// <summary>
		/// Supplies the date text put into the date boxes (CurrentDate) and the in-place rewrite
		/// (DateToString) whose output BtnReport_Click parses with Double.Parse for its date
		/// comparisons.
		/// </summary>
		DataBaseClass db = new DataBaseClass();
        /// <summary>
        /// Runs on every request, and an empty LoginUserID sends the user to Login.aspx. Defaults
        /// and dropdown contents are set only on the first request, so postbacks do not overwrite
        /// what the user chose or typed.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(Session["LoginUserID"].ToString())) Response.Redirect("Login.aspx");
            else
            {
                if (!Page.IsPostBack)
                {
                    txtFromDate.Text = db.CurrentDate();
                    txtToDate.Text = db.CurrentDate();
                    txtFromTime.Text = "00:00";
                    txtToTime.Text = DateTime.Now.ToString("HH:mm");

                    // Managers and admins get the full project list. The silo list follows the
                    // session's AccessProject, or the whole AccessSystem when AccessProject is
                    // "all".
                    if (Session["UserIsManager"].ToString() == "Yes" || Session["UserIsAdmin"].ToString() == "Yes")
                    {
                        SetAllProject();
                        SetAllArea("");
                    }
                    else if (Session["AccessProject"].ToString().ToLower() == "all")
                    {
                        SetAllProject();
                        if (Session["AccessArea"].ToString().ToLower() == "all")
                        {
                           
                            SetAllArea("");
                        }
                        else
                        {
                            // Restricted to one area: the silo list gets a single disabled item
                            // whose text is the login area and whose value is the AccessArea id
                            // that ReturnCode later looks up.
                            ListItem item1 = new ListItem();
                            item1.Text = Session["LoginArea"].ToString();
                            item1.Value = Session["AccessArea"].ToString();
                            drpSiloSelect.Items.Add(item1);
                            drpSiloSelect.Enabled = false;
                        }
                    }
                    else if (Session["AccessArea"].ToString().ToLower() == "all")
                    {
                        // One project with all its areas: the project list is locked to that
                        // project and the silo list is loaded for that project's id.
                        ListItem item1 = new ListItem();
                        item1.Text = Session["LoginProject"].ToString();
                        item1.Value = Session["AccessProject"].ToString();
                        DropDownList3.Items.Add(item1);
                        DropDownList3.Enabled = false;
                        SetAllArea(Session["AccessProject"].ToString());
                    }
                    else
                    {
                        // Both project and area are fixed, so both lists hold one disabled item.
                        // Because the silo list is disabled, DropDownList3_SelectedIndexChanged
                        // never reloads it.
                        ListItem item1 = new ListItem();
                        item1.Text = Session["LoginArea"].ToString();
                        item1.Value = Session["AccessArea"].ToString();
                        drpSiloSelect.Items.Add(item1);
                        drpSiloSelect.Enabled = false;
                        item1 = new ListItem();
                        item1.Text = Session["LoginProject"].ToString();
                        item1.Value = Session["AccessProject"].ToString();
                        DropDownList3.Items.Add(item1);
                        DropDownList3.Enabled = false;
                    }

                }
            }
        }
        /// <summary>
        /// Rebuilds the project list for the session's AccessSystem, showing each project as city -
        /// name. Any failure, such as a missing session value or a database error, empties
        /// LoginUserID and sends the user back to Login.aspx.
        /// </summary>
        private void SetAllProject()
        {
            try
            {
                DropDownList3.Enabled = true ;
                string CommandStr;
                CommandStr = "select id,city + ' - ' + name as name from tblProjects where SYSTEM = @system";
                using SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
                conn.Open();
                DropDownList3.Items.Clear();
                SqlDataReader rdr1;
                SqlCommand cmd = new SqlCommand(CommandStr, conn);
                cmd.Parameters.AddWithValue("@system", Session["AccessSystem"].ToString());
                rdr1 = cmd.ExecuteReader();
                // The leading item with value "0" must stay first. BtnReport_Click refuses to run
                // while it is selected, and DropDownList3_SelectedIndexChanged treats index 0 as
                // the whole system.
                ListItem item1 = new ListItem();
                item1.Text = "همه پروژه ها";
                item1.Value = "0";
                DropDownList3.Items.Add(item1);
                if (rdr1.HasRows)
                {
                    while (rdr1.Read())
                    {
                        item1 = new ListItem();
                        item1.Text = rdr1["name"].ToString();
                        item1.Value = rdr1["id"].ToString();
                        DropDownList3.Items.Add(item1);
                    }
                }
                rdr1.Close();
                conn.Close();
            }
            catch
            {
                Session["LoginUserID"] = "";
                Response.Redirect("Login.aspx");
            }
        }
        /// <summary>
        /// Fills the silo list with areas whose extra is 'level', choosing the filter from
        /// MYProject. A project id filters by project, and "all" in any case filters by the
        /// session's AccessSystem. An empty string falls back to the session's AccessProject with
        /// the same "all" rule. Example: "12" gives project = 12, while "" with AccessProject "All"
        /// gives system = AccessSystem. No leading item is added, so the first silo ends up
        /// selected.
        /// </summary>
        private void SetAllArea(string MYProject)
        {
			drpSiloSelect.Enabled = true;
            string CommandStr="";
            string FilterValue = "";
            if (!String.IsNullOrEmpty(MYProject))
            {
                CommandStr = "select id,name from tblarea where extra='level' and project = @value";
                FilterValue = MYProject;
                if (MYProject.ToLower() == "all")
                {
                    CommandStr = "select id,name from tblarea where extra='level' and system = @value";
                    FilterValue = Session["AccessSystem"].ToString();
                }
            }
            else
            {
                CommandStr = "select id,name from tblarea where extra='level' and project = @value";
                FilterValue = Session["AccessProject"].ToString();
                if (Session["AccessProject"].ToString().ToLower() == "all")
                {
                    CommandStr = "select id,name from tblarea where extra='level' and system = @value";
                    FilterValue = Session["AccessSystem"].ToString();
                }
            }
            using SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
            conn.Open();
            // Cleared before reading, so each call replaces the list rather than appending to it.
            // An empty result leaves the list empty, and ReturnCode then receives an empty area.
            drpSiloSelect.Items.Clear();
            SqlDataReader rdr1;
            SqlCommand cmd = new SqlCommand(CommandStr, conn);
            cmd.Parameters.AddWithValue("@value", FilterValue);
            rdr1 = cmd.ExecuteReader();
			ListItem item1 = new ListItem();
            if (rdr1.HasRows)
            {
                while (rdr1.Read())
                {
                    item1 = new ListItem();
                    item1.Text = rdr1["name"].ToString();
                    item1.Value = rdr1["id"].ToString();
                    drpSiloSelect.Items.Add(item1);
                }
            }
            rdr1.Close();
            conn.Close();
        }
        /// <summary>
        /// Hides and unbinds the previous chart, grid and messages. BtnReport_Click calls it only
        /// after its input checks pass, so a rejected request keeps the earlier results on screen.
        /// </summary>
        private void ClearItems()
        {
            C1LineChart1.Visible = false;
			GridView2.Visible = false;
			Label1.Visible = false ;
			Label1.Text = "";
			LabelState1.Visible = false ;
			GridView2.DataSource = null ;
			GridView2.DataBind() ;
        }
	    /// <summary>
	    /// The steps run in a fixed order: input checks, clearing, date clamping, grid columns,
	    /// then the code lookup, chart and grid. Each range bound is built as date + " " + time so
	    /// that it lines up with the queries' savedate + ' ' + savetime text.
	    /// </summary>
	    protected void BtnReport_Click(object sender, EventArgs e)
		{
			// Rejects a non-blank time shorter than five characters. Example: "9:30" fails and
			// "09:30" passes. Blank times pass here and are defaulted below. The two-digit form
			// matters because the queries compare date and time as text, and as text "9:30" sorts
			// after "10:00".
			if (!(String.IsNullOrEmpty(txtFromTime.Text.Trim()) || txtFromTime.Text.Length >=5)||(!String.IsNullOrEmpty(txtToTime.Text.Trim()) && txtToTime.Text.Length < 5 ))
				{
					Label1.Text = "ساعت باید به این شکل نوشته شود: 23:06 یعنی برای ساعت و دقیقه حتما 2 کاراکتر ثبت شود.";
					return;
				}
			// A real project must be chosen; "0" is the leading item added by SetAllProject.
			if (DropDownList3.SelectedValue == "0"){
                Label1.Text="برای مشاهده گزارش، انتخاب یک پروژه/شهر الزامی است.";	
	            return;
			}
			
            ClearItems();
            string nowDate = db.CurrentDate();
			string fromDate = txtFromDate.Text;
		    string toDate = txtToDate.Text;
			// The local copies are rewritten by db.DateToString and used only for the numeric
			// comparisons below. fromDate, toDate and nowDate keep their display form for the
			// query parameters.
			string localDate = nowDate;
			string localFromDate = fromDate;
			string localToDate = toDate;
			
			db.DateToString(ref localFromDate);
			db.DateToString(ref localToDate);
			db.DateToString(ref localDate);
			
			string fromTime = txtFromTime.Text;
		    string toTime = txtToTime.Text;
			if (String.IsNullOrEmpty(fromTime))
			{
				fromTime = "00:00";
				txtFromTime.Text = fromTime;
			}
			if (String.IsNullOrEmpty(toTime)) toTime = txtToTime.Text = DateTime.Now.ToString("HH:mm");
			
			// A from-date after today moves both dates to today and the from-time to 00:00, and
			// the text boxes are refreshed to show this.
			if (Double.Parse(localFromDate) > Double.Parse(localDate))
			    {
					fromDate = nowDate;
					txtFromDate.Text = db.CurrentDate();
					toDate = nowDate;
					txtToDate.Text = db.CurrentDate();
					fromTime = "00:00";
					txtFromTime.Text = fromTime;
					txtToTime.Text = DateTime.Now.ToString("HH:mm");
				}
				// Checked on its own against the original to-date, so a to-date after today is
				// pulled back to today even when the from-date was valid.
				if (Double.Parse(localToDate) > Double.Parse(localDate))
				{
				    toDate = nowDate;
					txtToDate.Text = db.CurrentDate();
					txtToTime.Text = DateTime.Now.ToString("HH:mm");
				}
			// Columns are rebuilt on every report so repeat clicks do not stack duplicates. The
			// five fields follow the select list of the MakeReport query in order. btnExcel_Click
			// reads header text by the exported table's column index, so a column added or moved
			// here must match that query.
			GridView2.Columns.Clear();
			BoundField dataColumn = new BoundField();
                                // Initialize the DataField value.
            dataColumn.HeaderText = "نام مخزن";
            dataColumn.DataField = "Name" ;
                                // Add the newly created bound field to the GridView.
            GridView2.Columns.Add(dataColumn);
			
			dataColumn = new BoundField();
			// Initialize the DataField value.
            dataColumn.HeaderText = "کد سنسور";
            dataColumn.DataField = "Code";
										// Add the newly created bound field to the GridView.
            GridView2.Columns.Add(dataColumn);
			
			dataColumn = new BoundField();
											// Initialize the DataField value.
			dataColumn.HeaderText = "وزن غله";
			dataColumn.DataField = "totalweight";
															// Add the newly created bound field to the GridView.
			GridView2.Columns.Add(dataColumn);

			
			dataColumn = new BoundField();
                                // Initialize the DataField value.
			dataColumn.HeaderText = "تاریخ" ;
			dataColumn.DataField = "saveDate";
									// Add the newly created bound field to the GridView.
			GridView2.Columns.Add(dataColumn);

			dataColumn = new BoundField();
                                // Initialize the DataField value.
			dataColumn.HeaderText = "ساعت";
			dataColumn.DataField = "saveTime";
					// Add the newly created bound field to the GridView.
			GridView2.Columns.Add(dataColumn);
			
			// The silo's sensor code, not its area id, filters both queries. An unknown area
			// yields an empty code.
			string myCode = ReturnCode(drpSiloSelect.SelectedValue);
			// The chart query selects volume and weight, followed by extra. MakeCharts uses extra
			// as the X axis, and it must stay last because every column before it becomes a
			// series.
			MakeCharts("select totalvolume,totalweight,extra from tblsilolevel where savedate + ' ' + savetime >=@fromDate and savedate + ' ' + savetime <=@toDate and code = @code order by id", fromDate + " " + fromTime, toDate + " " + toTime, myCode);
            MakeReport("select tblSiloMonitor.name, tblSiloLevel.code,tblSiloLevel.totalweight,tblSiloLevel.SaveDate,tblSiloLevel.SaveTime from tblSiloLevel,tblSiloMonitor where tblSiloLevel.Code = tblSiloMonitor.Code and savedate + ' ' + savetime >=@fromDate and savedate + ' ' + savetime <=@toDate and tblSiloLevel.code = @code order by savedate,savetime,tblSiloLevel.id desc", fromDate + " " + fromTime, toDate + " " + toTime, myCode);
			// These stay visible after the first successful run, because ClearItems does not hide
			// them.
			Button4.Visible = true;
			Button5.Visible = true;
			Button6.Visible = true;
			btnPrint.Visible = true;
            LabelState1.Visible = false;

            GridView2.Visible = true;
			Label1.Visible = true;
        }
        /// <summary>
        /// Looks up the sensor code for an area id in tblsilomonitor, and with several matches
        /// ExecuteScalar takes the first row's first column. When nothing matches, ExecuteScalar
        /// returns null and the ToString call throws. The catch then returns an empty string, as it
        /// also does on connection errors.
        /// </summary>
        private string ReturnCode(string myArea)
        {
            try
            {
                using SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
                conn.Open();
                SqlCommand cmdQuery = new SqlCommand("select code from tblsilomonitor where area = @area", conn);
                cmdQuery.Parameters.AddWithValue("@area", myArea);
                string SiloCode = cmdQuery.ExecuteScalar().ToString();
                conn.Close();
                return SiloCode;
            }
            catch 
            {
                return "";
            }
        }
        /// <summary>
        /// Exports the table MakeReport last saved in view state, so the file reflects the last
        /// report run and not the current form values. Without a saved table, the method throws to
        /// reach the catch, which puts the message in Label1.
        /// </summary>
        protected void btnExcel_Click(object sender, EventArgs e)
        {
            try
            {
                DataTable dt = (DataTable)this.ViewState["dtList"];
                if (dt == null)
                {
                    throw new Exception("No Records to Export");
                }
                // Discards the page output already pending, so only the table ends up in the
                // downloaded file.
                HttpContext.Current.Response.Clear();
                HttpContext.Current.Response.ClearContent();
                HttpContext.Current.Response.ClearHeaders();
                HttpContext.Current.Response.Buffer = true;
                HttpContext.Current.Response.ContentType = "application/ms-excel";
                HttpContext.Current.Response.Write("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\">");
                HttpContext.Current.Response.AddHeader("Content-Disposition", "attachment;filename=Report_" + DateTime.Now.Day.ToString() + "_" + DateTime.Now.Month.ToString() + "_" + DateTime.Now.Year.ToString() + ".xls");
                HttpContext.Current.Response.Charset = "utf-8";
                HttpContext.Current.Response.ContentEncoding = System.Text.Encoding.GetEncoding("utf-8");
                HttpContext.Current.Response.Write("<font style='font-size:10.0pt; font-family:Tahoma;'>");
                HttpContext.Current.Response.Write("<BR><BR>");
                HttpContext.Current.Response.Write("<Table border='1' bgColor='#ffffff' borderColor='#000000' cellSpacing='0' cellPadding='0' " +
                  "style='font-size:10.0pt; font-family:Calibri; background:white;'> <TR>");
                int columnscount = dt.Columns.Count;
                for (int j = 0; j < columnscount; j++)
                {
                    HttpContext.Current.Response.Write("<Td style='background:#65d3fc'>");
                    HttpContext.Current.Response.Write("<B>");
                    // The header cell comes from the grid column at the same index as the table
                    // column, which relies on the grid's column order set in BtnReport_Click.
                    HttpContext.Current.Response.Write(GridView2.Columns[j].HeaderText);
                    HttpContext.Current.Response.Write("</B>");
                    HttpContext.Current.Response.Write("</Td>");
                }
                HttpContext.Current.Response.Write("</TR>");
				int i=1;
                foreach (DataRow row in dt.Rows)
                {
                    HttpContext.Current.Response.Write("<TR>");
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        // i starts at 1, so the first data row takes the second colour and the
                        // colours alternate from there.
                        if ((i % 2) == 0)
                            HttpContext.Current.Response.Write("<TD style='background:#e4f3f5'>");
                        else HttpContext.Current.Response.Write("<TD style='background:#cbe8fe'>");
                        HttpContext.Current.Response.Write(row[j].ToString());
                        HttpContext.Current.Response.Write("</Td>");
                    }

                    HttpContext.Current.Response.Write("</TR>");
					i++ ;
                }
                HttpContext.Current.Response.Write("</Table>");
                HttpContext.Current.Response.Write("</font>");
                HttpContext.Current.Response.Flush();
                // Ends the response here so the page's own markup is not appended to the file.
                HttpContext.Current.Response.End();
            }
            catch (Exception ex)
            {
                Label1.Text = "امکان ساخت فایل اکسل وجود ندارد: " + ex.Message;
            }
        }
        //======================================================
		private void MakeCharts(string sql, string fromDate, string toDate, string code)
		{
		    try
		    {
				C1LineChart1.Visible = true ;
				C1LineChart1.SeriesList.Clear() ;
			string MyConn = System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;
			using SqlConnection MyconnectionSql = new SqlConnection(MyConn);
			SqlCommand MycommandSql = new SqlCommand(sql,MyconnectionSql);
			MycommandSql.Parameters.AddWithValue("@fromDate", fromDate);
			MycommandSql.Parameters.AddWithValue("@toDate", toDate);
			MycommandSql.Parameters.AddWithValue("@code", code);
			// CommandTimeout is in seconds, so a query may run for up to twenty minutes before it
			// fails.
			MycommandSql.CommandTimeout = 1200;
			SqlDataAdapter MyadapterSql = new SqlDataAdapter(MycommandSql);
			MyconnectionSql.Open();
			DataTable dt = new DataTable();
			MyadapterSql.Fill(dt);
			C1LineChart1.DataSource = dt;
			for (int i = 0 ; i != dt.Columns.Count - 1 ; i++)
			    {
					C1.Web.Wijmo.Controls.C1Chart.C1ChartBinding binding = new C1.Web.Wijmo.Controls.C1Chart.C1ChartBinding();
					binding.XField = "extra";
					binding.XFieldType = C1.Web.Wijmo.Controls.C1Chart.ChartDataXFieldType.Auto;
					binding.YField = dt.Columns[i].ColumnName ;
					binding.YFieldType = C1.Web.Wijmo.Controls.C1Chart.ChartDataYFieldType.Auto;
					C1LineChart1.DataBindings.Add(binding);
				}
			
			C1LineChart1.DataBind() ;
			MyconnectionSql.Close();
		}
		catch(Exception)
		{
		    C1LineChart1.Visible = false ;
		}
		}
        //======================================================
	   
        private void MakeReport(string SQLquery, string fromDate, string toDate, string code)
        {
            // Binds the grid to the query result and stores the DataTable in view state under
            // "dtList" for btnExcel_Click; an empty result is still bound and stored. A failed
            // fill stores null instead and shows the no-report message in Label1, so a later
            // export reports no records.
            try
            {
                GridView2.DataSource = null;
                using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
                {
                    SqlCommand cmd = new SqlCommand(SQLquery, conn);
                    cmd.Parameters.AddWithValue("@fromDate", fromDate);
                    cmd.Parameters.AddWithValue("@toDate", toDate);
                    cmd.Parameters.AddWithValue("@code", code);
					cmd.CommandTimeout = 1200;
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    try
                    {

                        conn.Open();
                        DataTable dt = new DataTable();
                        da.Fill(dt);
                        DataView DV = dt.DefaultView;
                        GridView2.DataSource = DV;
                        GridView2.DataBind();
                        this.ViewState["dtList"] = dt;
                        conn.Close();
                    }
                    catch
                    {
						this.ViewState["dtList"] = null;
						Label1.Text = "برای اطلاعات درخواست شده گزارشی موجود نیست";
                    }
                }
            }
            catch
            {
            }
        }
		/// <summary>
		/// Reloads the silos for the newly chosen project, and index 0 loads every silo in the
		/// session's AccessSystem. A disabled silo list holds the user's single permitted area, so
		/// it is left as it is.
		/// </summary>
		protected void DropDownList3_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!drpSiloSelect.Enabled)
				return;
			if (DropDownList3.SelectedIndex != 0 ){
			{
					SetAllArea(DropDownList3.SelectedValue);
			}
		}
			else SetAllArea("all");
		}
	}
}
