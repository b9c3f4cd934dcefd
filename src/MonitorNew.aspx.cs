/*
 * Serves a silo temperature monitor page. It works out which projects and areas the logged-in user
 * may see, shows today's per-level readings for one area, and plots every logger's temperatures
 * over the day. Page_Load fills or locks the project list (DropDownList3) and the area list
 * (DropDownList2) from session access values, using SetAllProject and SetAllArea; changing the
 * project reloads the areas, and choosing an area stores its line count in lblLiners and sets the
 * silo layout class. btnReport_Click then reads tblLogs for the chosen area, fills the summary and
 * sensor grid labels colored by getColor, reads the fan state from tblsilo, and builds a pivot
 * query that MakeCharts binds to the line chart. A disabled area list is the shared signal that
 * the user is fixed to one area, and the report's sensor-to-label mapping uses whatever lblLiners
 * held from the last area selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Configuration;
using System.Data;
using System.Globalization;
using C1.Web.Wijmo.Controls.C1Chart;
using System.Drawing;
using System.Drawing.Imaging;

namespace Melnora
{
    public partial class MonitorNew : System.Web.UI.Page
    {
        /// <summary>
        /// Runs on every request, so the clock label and the default fan image are reset each time.
        /// The session checks and list filling run only on the first, non-postback request, so
        /// later postbacks keep the user's selections. The branches go from widest access (manager
        /// or admin) to narrowest (one fixed project and area).
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Starts from the still image; btnReport_Click swaps in the animated image only when
            // tblsilo reports the fan as started.
            imgFan.ImageUrl = "./img/siloFan.jpg";
            // Label1 carries the server time of this request; btnReport_Click may replace it with
            // an error message when the logger list cannot be read.
            Label1.Text = DateTime.Now.ToString("HH:mm:ss");
            // Session values are read with ToString, so every key used in this method must already
            // be set or the call throws. An empty LoginUserID, which SetAllProject writes when it
            // fails, sends the user back to Login.aspx.
            if (String.IsNullOrEmpty(Session["LoginUserID"].ToString()))
                Response.Redirect("Login.aspx");
            else if (!Page.IsPostBack)
            {
                // Managers and admins get an editable project list. Passing "" makes SetAllArea
                // fall back to Session["AccessProject"], so their area list is still one project's
                // areas unless that value is "all", in which case every area of
                // Session["AccessSystem"] is listed.
                if (Session["UserIsManager"].ToString() == "Yes" || Session["UserIsAdmin"].ToString() == "Yes")
                {
                    SetAllProject();
                    SetAllArea("");
                }
                else if (Session["AccessProject"].ToString().ToLower() == "all")
                {
                    // Project access "all" unlocks the project list; the area list is then either
                    // fully loaded or reduced to the user's single area, depending on AccessArea.
                    SetAllProject();
                    if (Session["AccessArea"].ToString().ToLower() == "all")
                    {
                        SetAllArea("");
                    }
                    else
                    {
                        // A restricted area is shown as one item whose text is the area name and
                        // whose value is the area id from the session; that value is what
                        // btnReport_Click later passes as @area when it loads the loggers.
                        ListItem item = new ListItem();

                        item.Text = Session["LoginArea"].ToString();
                        item.Value = Session["AccessArea"].ToString();
                        DropDownList2.Items.Add(item);
                        // Disabling the area list is how the rest of the page recognises a
                        // single-area user: DropDownList3_SelectedIndexChanged returns early, and
                        // btnReport_Click accepts index 0 and derives the silo prefix from
                        // tblLogger instead of from the list position.
                        DropDownList2.Enabled = false;
                        lblSiloName.Text = item.Text;
                    }
                }
                else if (Session["AccessArea"].ToString().ToLower() == "all")
                {
                    // One fixed project with all its areas: the project list is locked to the
                    // user's project, the header shows system, project and area, and the area list
                    // is loaded for that project id.
                    ListItem item = new ListItem();

                    item.Text = Session["LoginProject"].ToString();
                    item.Value = Session["AccessProject"].ToString();
                    DropDownList3.Items.Add(item);
                    DropDownList3.Enabled = false;

                    // Looks up lblAreaName on the master page by id, so the master page must
                    // contain a Label with that id; otherwise the result is null and the next line
                    // throws.
                    Label TopLabel = (Label)DivBigSilo.Page.Master.FindControl("lblAreaName");
                    TopLabel.Text = Session["LoginSystem"].ToString() + " - " + Session["LoginProject"].ToString() + " - " + Session["AccessArea"].ToString();

                    // Passing the project id explicitly makes SetAllArea filter tblarea by
                    // project. The case where AccessProject is "all" was taken by the earlier
                    // branch, so it does not reach this call.
                    SetAllArea(Session["AccessProject"].ToString());
                }
                else
                {
                    // Both project and area are fixed: each list gets the single session-provided
                    // item and is disabled, so no database query runs on this path.
                    ListItem item = new ListItem();

                    item.Text = Session["LoginArea"].ToString();
                    item.Value = Session["AccessArea"].ToString();
                    DropDownList2.Items.Add(item);
                    DropDownList2.Enabled = false;
                    lblSiloName.Text = item.Text;
                    // A fresh ListItem is needed because the list keeps a reference to the object
                    // just added; reusing it would rename the area item to the project name.
                    item = new ListItem();
                    item.Text = Session["LoginProject"].ToString();
                    item.Value = Session["AccessProject"].ToString();
                    DropDownList3.Items.Add(item);
                    DropDownList3.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Fills the project list with every tblProjects row of the user's system, behind a leading
        /// item with value "0". The text of each row is "city - name" and the value is the project
        /// id. DropDownList3_SelectedIndexChanged treats index 0 as that leading item and asks
        /// SetAllArea for "all". Any exception, including a missing session key or a database
        /// error, clears LoginUserID and redirects to Login.aspx, so the next Page_Load also sends
        /// the user to log in.
        /// </summary>
        private void SetAllProject()
        {
            try
            {
                DropDownList3.Enabled = true;
                // The display text is built in SQL, so a project with city "X" and name "Y"
                // appears as "X - Y"; only the id and this combined column are read back.
                string sql = "select id,city + ' - ' + name as name from tblProjects where SYSTEM = @system";
                SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
                cn.Open();
                // Clearing first keeps repeated calls from stacking duplicate projects under a
                // second placeholder.
                DropDownList3.Items.Clear();
                SqlDataReader dr;
                SqlCommand cmd = new SqlCommand(sql, cn);
                // The system filter comes only from Session["AccessSystem"], so the list never
                // shows projects of another system.
                cmd.Parameters.AddWithValue("@system", Session["AccessSystem"].ToString());
                dr = cmd.ExecuteReader();
                ListItem item = new ListItem();
                item.Text = "همه پروژه ها";
                item.Value = "0";
                // The placeholder is added before any rows are read, so it always sits at index 0,
                // which both selection handlers and btnReport_Click rely on.
                DropDownList3.Items.Add(item);

                // With no rows the list holds only the placeholder item.
                if (dr.HasRows == true)
                {
                    while (dr.Read())
                    {
                        item = new ListItem();
                        item.Text = dr["name"].ToString();
                        item.Value = dr["id"].ToString();
                        DropDownList3.Items.Add(item);
                    }
                }
                // The reader is closed before its connection. An exception raised earlier skips
                // both closes and goes straight to the catch.
                dr.Close();
                cn.Close();
            }
            catch
            {
                // Clearing LoginUserID is what makes the next Page_Load redirect as well;
                // Response.Redirect ends this request.
                Session["LoginUserID"] = "";
                Response.Redirect("Login.aspx");
            }
        }
        /// <summary>
        /// Reloads the area list from tblarea, choosing the filter from its argument or from the
        /// session. An empty argument means "use Session["AccessProject"]"; the value "all", from
        /// either source, switches the filter from project id to Session["AccessSystem"]. For
        /// example SetAllArea("12") lists the areas whose project is 12, and SetAllArea("all")
        /// lists every area of the user's system. Unlike SetAllProject, this method has no catch,
        /// so a database or session error propagates to the caller.
        /// </summary>
        private void SetAllArea(string MYProject)
        {
            DropDownList2.Enabled = true;
            string sql = "";
            string filterValue = "";
            if (!String.IsNullOrEmpty(MYProject))
            {
                sql = "select id,name from tblarea where project = @filter";
                filterValue = MYProject;
                // The "all" test is case-insensitive, so "ALL" and "All" also select the
                // system-wide query.
                if (MYProject.ToLower() == "all")
                {
                    sql = "select id,name from tblarea where system = @filter";
                    filterValue = Session["AccessSystem"].ToString();
                }
            }
            else
            {
                sql = "select id,name from tblarea where project = @filter";
                filterValue = Session["AccessProject"].ToString();
                if (Session["AccessProject"].ToString().ToLower() == "all")
                {
                    sql = "select id,name from tblarea where system = @filter";
                    filterValue = Session["AccessSystem"].ToString();
                }
            }
            // Every database call on this page reads the same "ConnectionString" entry from
            // configuration.
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
            cn.Open();
            // Clearing removes the previous project's areas, or a fixed single item, before the
            // placeholder is added back.
            DropDownList2.Items.Clear();
            SqlDataReader dr;
            SqlCommand cmd = new SqlCommand(sql, cn);
            cmd.Parameters.AddWithValue("@filter", filterValue);
            dr = cmd.ExecuteReader();
            // The placeholder has value "0" at index 0; btnReport_Click refuses to report on an
            // enabled list while this item is selected.
            ListItem item = new ListItem();
            item.Text = "همه انبارها";
            item.Value = "0";
            DropDownList2.Items.Add(item);

            if (dr.HasRows == true)
            {
                while (dr.Read())
                {
                    item = new ListItem();
                    item.Text = dr["name"].ToString();
                    item.Value = dr["id"].ToString();
                    DropDownList2.Items.Add(item);
                }
            }
            dr.Close();
            cn.Close();
        }
        /// <summary>
        /// Maps a temperature to a display color by walking the thresholds from hottest to coldest
        /// and stopping at the first one that matches. For example, 47.3 fails the 50 test and
        /// passes 45, giving orange (255,150,0). Exactly 50 gives Red, -5 gives (90,0,255) and -5.1
        /// gives (175,0,255). A NaN input fails every comparison, including the final &lt; -5, so
        /// the initial empty Color is returned. The summary labels, the per-level labels and each
        /// sensor label are all colored through this method.
        /// </summary>
        public Color getColor(double ColorValue)
        {
            Color color = new Color();
            if (ColorValue >= 50) color = Color.Red;
            else if (ColorValue >= 45) color = Color.FromArgb(255, 150, 0);
            else if (ColorValue >= 40) color = Color.FromArgb(250, 240, 0);
            else if (ColorValue >= 35) color = Color.FromArgb(200, 255, 0);
            else if (ColorValue >= 30) color = Color.FromArgb(130, 255, 0);
            else if (ColorValue >= 25) color = Color.FromArgb(0, 250, 0);
            else if (ColorValue >= 20) color = Color.FromArgb(0, 255, 200);
            else if (ColorValue >= 16) color = Color.FromArgb(0, 220, 255);
            else if (ColorValue >= 12) color = Color.FromArgb(0, 140, 255);
            else if (ColorValue >= 7) color = Color.FromArgb(0, 45, 255);
            else if (ColorValue >= 0) color = Color.FromArgb(30, 0, 255);
            else if (ColorValue >= -5) color = Color.FromArgb(90, 0, 255);
            else if (ColorValue < -5) color = Color.FromArgb(175, 0, 255);
            return color;
        }
        /// <summary>
        /// Runs the given query and binds its result to the line chart, one series per column from
        /// the third onward. Columns 0 and 1 are the Date and time selected first by
        /// btnReport_Click's pivot query, and each later column holds one logger's readings. Any
        /// failure hides the chart and puts a message in LabelState1.
        /// </summary>
        private void MakeCharts(string sql)
        {
            try
            {
                C1LineChart1.Visible = true;
                // Removing the old series keeps a previous area's lines from remaining on the
                // chart.
                C1LineChart1.SeriesList.Clear();
                String cnStr = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;
                using SqlConnection cn = new SqlConnection(cnStr);
                SqlCommand cmd = new SqlCommand(sql, cn);
                // The command may run for up to 1200 seconds; the pivot query joins one derived
                // table per logger, so its cost grows with the number of loggers.
                cmd.CommandTimeout = 1200;
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                cn.Open();

                DataTable dsChart = new DataTable();
                // Fill loads every row at once, and the chart binds to this in-memory table.
                da.Fill(dsChart);
                C1LineChart1.DataSource = dsChart;
                // Starting at 2 skips Date and time. A table with only those two columns, as when
                // the area has no loggers, adds no bindings and the chart is drawn empty.
                for (int i = 2; i != dsChart.Columns.Count; i++)
                {
                    // Every binding shares the same "time" X column, so all loggers plot against
                    // the same times. The Y field is the logger column, named as the logger code
                    // followed by "T".
                    C1LineChart1.DataBindings.Add(new C1ChartBinding()
                    {
                        XField = "time",
                        XFieldType = ChartDataXFieldType.String,
                        YField = dsChart.Columns[i].ColumnName,
                        YFieldType = ChartDataYFieldType.Number
                    });
                }
                // DataBind must come after the loop, since it draws only the bindings added above.
                C1LineChart1.DataBind();
                cn.Close();
            }
            catch
            {
                // The message replaces the chart title that btnReport_Click wrote into LabelState1
                // just before the call.
                C1LineChart1.Visible = false;
                LabelState1.Text = "امکان رسم نمودار برای اطلاعات مورد نظر، وجود ندارد";
            }
        }

        /// <summary>
        /// Writes status 'ON' and the current hour:minute into extra for every row of tblsilo,
        /// since the update has no WHERE clause. btnReport_Click reads the started, LastDate and
        /// LastTime columns, not the ones written here. On failure only lblFan shows a message, and
        /// the rest of the page is unchanged.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            using (SqlConnection objconn = new SqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
            {
                // Hours and minutes are zero-padded, so 9:05 is stored as "09:05".
                SqlCommand objcmd = new SqlCommand("update tblsilo set status = 'ON', extra='" + DateTime.Now.Hour.ToString("00") + ":" + DateTime.Now.Minute.ToString("00") + "'", objconn);
                try
                {
                    objconn.Open();
                    objcmd.ExecuteNonQuery();
                    objconn.Close();
                }
                catch
                {
                    lblFan.Text = "روشن کردن فن انجام نشد";
                }
            }
        }

        /// <summary>
        /// Mirrors Button1_Click but writes 'OFF'; the timestamp format and the all-rows update are
        /// the same.
        /// </summary>
        protected void Button2_Click(object sender, EventArgs e)
        {
            using (SqlConnection objconn = new SqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
            {
                SqlCommand objcmd = new SqlCommand("update tblsilo set status = 'OFF', extra='" + DateTime.Now.Hour.ToString("00") + ":" + DateTime.Now.Minute.ToString("00") + "'", objconn);
                try
                {
                    objconn.Open();
                    objcmd.ExecuteNonQuery();
                    objconn.Close();
                }
                catch
                {
                    lblFan.Text = "خاموش کردن فن انجام نشد";
                }
            }
        }

        /// <summary>
        /// Reloads the area list when the project changes. A disabled area list means the user is
        /// fixed to one area, so nothing is reloaded and the locked item stays. Index 0 is the
        /// placeholder from SetAllProject and maps to "all", which lists every area of the user's
        /// system; any other index passes the project id.
        /// </summary>
        protected void DropDownList3_SelectedIndexChanged(object sender, EventArgs e)
        {
            //Project 
            if (!DropDownList2.Enabled)
                return;
            // ClearItems runs first, so the old area name and chart series disappear even if
            // SetAllArea throws.
            ClearItems();
            if (DropDownList3.SelectedIndex != 0)
            {
                SetAllArea(DropDownList3.SelectedValue);
            }
            else
                SetAllArea("all");
        }

        /// <summary>
        /// Resets the area list and the chart series, and puts a prompt in lblSiloName. It leaves
        /// the sensor and summary labels alone; itemsClear handles those when an area is chosen.
        /// </summary>
        private void ClearItems()
        {
            DropDownList2.Items.Clear();
            lblSiloName.Text = "لطفا یک سیلو را انتخاب کنید";
            C1LineChart1.SeriesList.Clear();
        }
        /// <summary>
        /// Builds the report for the selected area in stages, each with its own try block. The
        /// stages are: resolve the date, cut-off time and silo prefix; fill the per-level and
        /// summary labels and the sensor grid; read the fan state; load the area's loggers; and
        /// build the pivot query for MakeCharts. The stages share one connection, which each stage
        /// opens and closes. A failure in the summary or fan stage is shown and the next stage
        /// still runs, while a failure loading the loggers ends the method before the chart.
        /// </summary>
        protected void btnReport_Click(object sender, EventArgs e)
        {
            // An enabled list must have a real area selected, not the placeholder at index 0. A
            // disabled list holds only the user's single area at index 0 and is always accepted.
            if (DropDownList2.SelectedIndex > 0 || !DropDownList2.Enabled)
            {
                DataBaseClass db = new DataBaseClass();

                // CurrDate comes from DataBaseClass and is converted in place through the ref
                // call; this string is compared directly with tblLogs.Date in every query below.
                String CurrDate = db.CurrentDate();
                db.DateToString(ref CurrDate);
                // Server time as HH:mm is only a fallback; the first query replaces it with the
                // latest logged time of the day.
                String CurrTime = DateTime.Now.ToString("HH:mm");
                //تاریخ روز جاری بدست می آید
                String CSC = "S" + DropDownList2.SelectedIndex.ToString("00");
                lblSiloName.Text = DropDownList2.SelectedItem.ToString();
                PersianCalendar pc = new PersianCalendar();
                // Builds today's Persian calendar date as year/month/day, with month and day
                // zero-padded to two digits.
                String PersianDate = pc.GetYear(DateTime.Now).ToString() + "/" + pc.GetMonth(DateTime.Now).ToString("00") + "/" + pc.GetDayOfMonth(DateTime.Now).ToString("00");
                lblSilo.Text = PersianDate;
                //زماان آخرین رکوردی که وضعیت سیلو استفاده می گردد
                SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
                // Errors in this block are swallowed, which leaves CSC as the index-based prefix
                // and CurrTime as the server time.
                try
                {
                    cn.Open();
                    //سیلوی تنهای کاربر محدود، شماره خود را از کد دستگاه هایش می گیرد (S01L1-1)
                    if (!DropDownList2.Enabled)
                    {
                        // The smallest code of the area is cut to three characters, so the prefix
                        // comes from the loggers themselves rather than from index 0 of the locked
                        // list, which would give "S00".
                        SqlCommand cmdCode = new SqlCommand("select min(code) from tblLogger where Area = @area", cn);
                        cmdCode.Parameters.AddWithValue("@area", DropDownList2.SelectedValue);
                        CSC = cmdCode.ExecuteScalar().ToString().Substring(0, 3);
                    }
                    // The latest time logged anywhere today, across all codes, becomes the cut-off
                    // for every query below. When nothing is logged today, MAX yields NULL,
                    // ExecuteScalar returns DBNull, and CurrTime becomes an empty string, so the
                    // later time comparisons match no readings.
                    SqlCommand cmdTime = new SqlCommand("select MAX(time) from tblLogs where Date = '" + CurrDate + "'", cn);
                    CurrTime = cmdTime.ExecuteScalar().ToString();
                    cn.Close();
                }
                catch
                {

                }
                //وضعیت مینیمم ماکسیمم و میانگین سیلو بدست می آید
                //امروز بر اساس لاین
                String sql = "select r.DATE,'Level1' as coder, AVG(cast (r.Temp as float)) as temper from (select * from tblLogs where Code like '" + CSC + "%-1' and Date = '" + CurrDate + "' and Time <= '" + CurrTime + "')r group by r.date union select r.DATE,'Level2' as coder, AVG(cast (r.Temp as float)) as temper from (select * from tblLogs where Code like '" + CSC + "%-2' and Date = '" + CurrDate + "' and Time <= '" + CurrTime + "')r group by r.date union select r.DATE,'Level3' as coder, AVG(cast (r.Temp as float)) as temper from (select * from tblLogs where Code like '" + CSC + "%-3' and Date = '" + CurrDate + "' and Time <= '" + CurrTime + "')r group by r.date union select r.DATE,'Level4' as coder, AVG(cast (r.Temp as float)) as temper from (select * from tblLogs where Code like '" + CSC + "%-4' and Date = '" + CurrDate + "' and Time <= '" + CurrTime + "')r group by r.date union select r.DATE,'Level5' as coder, AVG(cast (r.Temp as float)) as temper from (select * from tblLogs where Code like '" + CSC + "%-5' and Date = '" + CurrDate + "' and Time <= '" + CurrTime + "')r group by r.date union select r.DATE,'Level6' as coder, AVG(cast (r.Temp as float)) as temper from (select * from tblLogs where Code like '" + CSC + "%-6' and Date = '" + CurrDate + "' and Time <= '" + CurrTime + "')r group by r.date";
                // The three queries have one shape and differ only in the aggregate (AVG, MIN or
                // MAX). Each union branch takes today's readings up to CurrTime whose code starts
                // with the prefix and ends in "-1" through "-6". With prefix "S02", the pattern
                // 'S02%-3' collects level 3 of every line. Each branch yields one row labelled
                // Level1 to Level6 when that level has readings, and Temp is cast to float before
                // it is aggregated.
                String MinSql = "select r.DATE,'Level1' as coder, MIN(cast (r.Temp as float)) as temper from (select * from tblLogs where Code like '" + CSC + "%-1' and Date = '" + CurrDate + "' and Time <= '" + CurrTime + "')r group by r.date union select r.DATE,'Level2' as coder, MIN(cast (r.Temp as float)) as temper from (select * from tblLogs where Code like '" + CSC + "%-2' and Date = '" + CurrDate + "' and Time <= '" + CurrTime + "')r group by r.date union select r.DATE,'Level3' as coder, MIN(cast (r.Temp as float)) as temper from (select * from tblLogs where Code like '" + CSC + "%-3' and Date = '" + CurrDate + "' and Time <= '" + CurrTime + "')r group by r.date union select r.DATE,'Level4' as coder, MIN(cast (r.Temp as float)) as temper from (select * from tblLogs where Code like '" + CSC + "%-4' and Date = '" + CurrDate + "' and Time <= '" + CurrTime + "')r group by r.date union select r.DATE,'Level5' as coder, MIN(cast (r.Temp as float)) as temper from (select * from tblLogs where Code like '" + CSC + "%-5' and Date = '" + CurrDate + "' and Time <= '" + CurrTime + "')r group by r.date union select r.DATE,'Level6' as coder, MIN(cast (r.Temp as float)) as temper from (select * from tblLogs where Code like '" + CSC + "%-6' and Date = '" + CurrDate + "' and Time <= '" + CurrTime + "')r group by r.date";
                String MaxSql = "select r.DATE,'Level1' as coder, MAX(cast (r.Temp as float)) as temper from (select * from tblLogs where Code like '" + CSC + "%-1' and Date = '" + CurrDate + "' and Time <= '" + CurrTime + "')r group by r.date union select r.DATE,'Level2' as coder, MAX(cast (r.Temp as float)) as temper from (select * from tblLogs where Code like '" + CSC + "%-2' and Date = '" + CurrDate + "' and Time <= '" + CurrTime + "')r group by r.date union select r.DATE,'Level3' as coder, MAX(cast (r.Temp as float)) as temper from (select * from tblLogs where Code like '" + CSC + "%-3' and Date = '" + CurrDate + "' and Time <= '" + CurrTime + "')r group by r.date union select r.DATE,'Level4' as coder, MAX(cast (r.Temp as float)) as temper from (select * from tblLogs where Code like '" + CSC + "%-4' and Date = '" + CurrDate + "' and Time <= '" + CurrTime + "')r group by r.date union select r.DATE,'Level5' as coder, MAX(cast (r.Temp as float)) as temper from (select * from tblLogs where Code like '" + CSC + "%-5' and Date = '" + CurrDate + "' and Time <= '" + CurrTime + "')r group by r.date union select r.DATE,'Level6' as coder, MAX(cast (r.Temp as float)) as temper from (select * from tblLogs where Code like '" + CSC + "%-6' and Date = '" + CurrDate + "' and Time <= '" + CurrTime + "')r group by r.date";
                // All three commands use the shared connection, which is opened once for the three
                // fills below.
                SqlCommand cmdAVG = new SqlCommand(sql, cn);
                SqlDataAdapter adAVG = new SqlDataAdapter(cmdAVG);
                SqlCommand cmdMin = new SqlCommand(MinSql, cn);
                SqlDataAdapter adMin = new SqlDataAdapter(cmdMin);
                SqlCommand cmdMax = new SqlCommand(MaxSql, cn);
                SqlDataAdapter adMax = new SqlDataAdapter(cmdMax);
                try
                {
                    cn.Open();
                    DataTable dsAVG = new DataTable();
                    DataTable dsMin = new DataTable();
                    DataTable dsMax = new DataTable();
                    adAVG.Fill(dsAVG);
                    adMin.Fill(dsMin);
                    adMax.Fill(dsMax);
                    // Label2 shows the cut-off time used, which is the last reading time found in
                    // tblLogs unless the first stage failed.
                    Label2.Text = "زمان آخرین اطلاعات دریافت شده : " + CurrTime;
                    // Rows[0] to Rows[5] are read as Level1 to Level6. If any level has no
                    // readings, the table has fewer than six rows, the indexer throws, and the
                    // outer catch shows the waiting message. Values are cut to five characters,
                    // not rounded: "23.456789" becomes "23.45", while "-3.5" stays as it is.
                    avg1.Text = dsAVG.Rows[0]["temper"].ToString().Length < 6 ? dsAVG.Rows[0]["temper"].ToString() : (dsAVG.Rows[0]["temper"].ToString().Substring(0, 5));
                    avg2.Text = dsAVG.Rows[1]["temper"].ToString().Length < 6 ? dsAVG.Rows[1]["temper"].ToString() : (dsAVG.Rows[1]["temper"].ToString().Substring(0, 5));
                    avg3.Text = dsAVG.Rows[2]["temper"].ToString().Length < 6 ? dsAVG.Rows[2]["temper"].ToString() : (dsAVG.Rows[2]["temper"].ToString().Substring(0, 5));
                    avg4.Text = dsAVG.Rows[3]["temper"].ToString().Length < 6 ? dsAVG.Rows[3]["temper"].ToString() : (dsAVG.Rows[3]["temper"].ToString().Substring(0, 5));
                    avg5.Text = dsAVG.Rows[4]["temper"].ToString().Length < 6 ? dsAVG.Rows[4]["temper"].ToString() : (dsAVG.Rows[4]["temper"].ToString().Substring(0, 5));
                    avg6.Text = dsAVG.Rows[5]["temper"].ToString().Length < 6 ? dsAVG.Rows[5]["temper"].ToString() : (dsAVG.Rows[5]["temper"].ToString().Substring(0, 5));
                    // The maximum and minimum labels use the same five-character cut; max1 to max6
                    // and min1 to min6 refer to levels 1 to 6 in the same row order.
                    max1.Text = dsMax.Rows[0]["temper"].ToString().Length < 6 ? dsMax.Rows[0]["temper"].ToString() : (dsMax.Rows[0]["temper"].ToString().Substring(0, 5));
                    max2.Text = dsMax.Rows[1]["temper"].ToString().Length < 6 ? dsMax.Rows[1]["temper"].ToString() : (dsMax.Rows[1]["temper"].ToString().Substring(0, 5));
                    max3.Text = dsMax.Rows[2]["temper"].ToString().Length < 6 ? dsMax.Rows[2]["temper"].ToString() : (dsMax.Rows[2]["temper"].ToString().Substring(0, 5));
                    max4.Text = dsMax.Rows[3]["temper"].ToString().Length < 6 ? dsMax.Rows[3]["temper"].ToString() : (dsMax.Rows[3]["temper"].ToString().Substring(0, 5));
                    max5.Text = dsMax.Rows[4]["temper"].ToString().Length < 6 ? dsMax.Rows[4]["temper"].ToString() : (dsMax.Rows[4]["temper"].ToString().Substring(0, 5));
                    max6.Text = dsMax.Rows[5]["temper"].ToString().Length < 6 ? dsMax.Rows[5]["temper"].ToString() : (dsMax.Rows[5]["temper"].ToString().Substring(0, 5));
                    min1.Text = dsMin.Rows[0]["temper"].ToString().Length < 6 ? dsMin.Rows[0]["temper"].ToString() : (dsMin.Rows[0]["temper"].ToString().Substring(0, 5));
                    min2.Text = dsMin.Rows[1]["temper"].ToString().Length < 6 ? dsMin.Rows[1]["temper"].ToString() : (dsMin.Rows[1]["temper"].ToString().Substring(0, 5));
                    min3.Text = dsMin.Rows[2]["temper"].ToString().Length < 6 ? dsMin.Rows[2]["temper"].ToString() : (dsMin.Rows[2]["temper"].ToString().Substring(0, 5));
                    min4.Text = dsMin.Rows[3]["temper"].ToString().Length < 6 ? dsMin.Rows[3]["temper"].ToString() : (dsMin.Rows[3]["temper"].ToString().Substring(0, 5));
                    min5.Text = dsMin.Rows[4]["temper"].ToString().Length < 6 ? dsMin.Rows[4]["temper"].ToString() : (dsMin.Rows[4]["temper"].ToString().Substring(0, 5));
                    min6.Text = dsMin.Rows[5]["temper"].ToString().Length < 6 ? dsMin.Rows[5]["temper"].ToString() : (dsMin.Rows[5]["temper"].ToString().Substring(0, 5));

                    // Closed here because the sensor query below reopens the same connection.
                    cn.Close();

                    //avg
                    double avg = 0, max = 0, min = 0;
                    // The summary figures are parsed back from the label texts, so they are
                    // computed from the truncated values. Each is the plain mean of the six
                    // per-level figures, whatever the number of sensors on each level.
                    avg = (Double.Parse(avg1.Text) + Double.Parse(avg2.Text) + Double.Parse(avg3.Text) + Double.Parse(avg4.Text) + Double.Parse(avg5.Text) + Double.Parse(avg6.Text)) / 6;
                    // The displayed maximum is the mean of the six per-level maxima, not the
                    // single highest reading: level maxima of 30, 31, 32, 33, 34 and 35 give 32.5.
                    max = (Double.Parse(max1.Text) + Double.Parse(max2.Text) + Double.Parse(max3.Text) + Double.Parse(max4.Text) + Double.Parse(max5.Text) + Double.Parse(max6.Text)) / 6;
                    // Likewise, the displayed minimum is the mean of the six per-level minima.
                    min = (Double.Parse(min1.Text) + Double.Parse(min2.Text) + Double.Parse(min3.Text) + Double.Parse(min4.Text) + Double.Parse(min5.Text) + Double.Parse(min6.Text)) / 6;
                    //min
                    lblMinimum.Text = (min.ToString().Length < 6 ? min.ToString() : min.ToString().Substring(0, 5)) + " &deg;C";
                    // Each summary label is colored by its untruncated value. A mean of 49.99 is
                    // shown as "49.99" and colored orange, while 50.0001 is shown as "50.00" and
                    // colored red.
                    lblMinimum.ForeColor = getColor(min);

                    //max
                    lblMaximum.Text = (max.ToString().Length < 6 ? max.ToString() : max.ToString().Substring(0, 5)) + " &deg;C";
                    lblMaximum.ForeColor = getColor(max);

                    //current
                    lblCurrent.Text = (avg.ToString().Length < 6 ? avg.ToString() : avg.ToString().Substring(0, 5)) + " &deg;C";
                    lblCurrent.ForeColor = getColor(avg);

                    //ColorizeControls
                    cn.Open();
                    // Takes only readings stamped exactly at CurrTime for codes starting with the
                    // prefix, so each sensor label shows its latest value. A sensor that did not
                    // report at that exact time keeps whatever text its label already had.
                    SqlCommand cmdgetAllThings = new SqlCommand("select code,temp from tblLogs where Date = '" + CurrDate + "' and Time = '" + CurrTime + "' and code like '" + CSC + "%' order by code", cn);
                    SqlDataAdapter adgetAllThings = new SqlDataAdapter(cmdgetAllThings);
                    DataTable dsAllThings = new DataTable();
                    adgetAllThings.Fill(dsAllThings);
                    // Errors inside the loop are swallowed, so a bad code or an unparsable
                    // temperature stops the filling of the remaining sensor labels but keeps those
                    // already set.
                    try
                    {
                        //تنظیم دمای لاین ها
                        for (int i = 0; i < dsAllThings.Rows.Count; i++)
                        {
                            // Characters 3 to 6 of the code are the line and level part: "S02L2-5"
                            // gives "l2-5" after lowercasing. A code shorter than seven characters
                            // throws here and ends the loop.
                            String sensor = dsAllThings.Rows[i]["code"].ToString().Substring(3, 4).ToLower();
                            switch (sensor)
                            {
                                case "l1-6":
                                    {
                                        s11.Text = dsAllThings.Rows[i]["temp"].ToString();
                                        s11.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                        s11.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        break;
                                    }
                                case "l1-5":
                                    {
                                        s12.Text = dsAllThings.Rows[i]["temp"].ToString();
                                        s12.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                        s12.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        break;
                                    }
                                case "l1-4":
                                    {
                                        s13.Text = dsAllThings.Rows[i]["temp"].ToString();
                                        s13.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                        s13.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        break;
                                    }
                                case "l1-3":
                                    {
                                        s14.Text = dsAllThings.Rows[i]["temp"].ToString();
                                        s14.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                        s14.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        break;
                                    }
                                case "l1-2":
                                    {
                                        s15.Text = dsAllThings.Rows[i]["temp"].ToString();
                                        s15.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                        s15.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        break;
                                    }
                                case "l1-1":
                                    {
                                        s16.Text = dsAllThings.Rows[i]["temp"].ToString();
                                        s16.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                        s16.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        break;
                                    }
                                case "l2-6":
                                    {
                                        if (lblLiners.Text.Trim() == "3")
                                        {
                                            s31.Text = dsAllThings.Rows[i]["temp"].ToString();
                                            s31.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                            s31.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        }
                                        else if (lblLiners.Text.Trim() == "2")
                                        {
                                            s41.Text = dsAllThings.Rows[i]["temp"].ToString();
                                            s41.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                            s41.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        }
                                        else
                                        {
                                            s21.Text = dsAllThings.Rows[i]["temp"].ToString();
                                            s21.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                            s21.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        }
                                        break;
                                    }
                                case "l2-5":
                                    {
                                        if (lblLiners.Text.Trim() == "3")
                                        {
                                            s32.Text = dsAllThings.Rows[i]["temp"].ToString();
                                            s32.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                            s32.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        }
                                        else if (lblLiners.Text.Trim() == "2")
                                        {
                                            s42.Text = dsAllThings.Rows[i]["temp"].ToString();
                                            s42.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                            s42.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        }
                                        else
                                        {
                                            s22.Text = dsAllThings.Rows[i]["temp"].ToString();
                                            s22.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                            s22.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        }
                                        break;
                                    }
                                case "l2-4":
                                    {
                                        if (lblLiners.Text.Trim() == "3")
                                        {
                                            s33.Text = dsAllThings.Rows[i]["temp"].ToString();
                                            s33.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                            s33.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        }
                                        else if (lblLiners.Text.Trim() == "2")
                                        {
                                            s43.Text = dsAllThings.Rows[i]["temp"].ToString();
                                            s43.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                            s43.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        }
                                        else
                                        {
                                            s23.Text = dsAllThings.Rows[i]["temp"].ToString();
                                            s23.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                            s23.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        }
                                        break;
                                    }
                                case "l2-3":
                                    {
                                        if (lblLiners.Text.Trim() == "3")
                                        {
                                            s34.Text = dsAllThings.Rows[i]["temp"].ToString();
                                            s34.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                            s34.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        }
                                        else if (lblLiners.Text.Trim() == "2")
                                        {
                                            s44.Text = dsAllThings.Rows[i]["temp"].ToString();
                                            s44.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                            s44.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        }
                                        else
                                        {
                                            s24.Text = dsAllThings.Rows[i]["temp"].ToString();
                                            s24.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                            s24.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        }
                                        break;
                                    }
                                case "l2-2":
                                    {
                                        if (lblLiners.Text.Trim() == "3")
                                        {
                                            s35.Text = dsAllThings.Rows[i]["temp"].ToString();
                                            s35.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                            s35.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        }
                                        else if (lblLiners.Text.Trim() == "2")
                                        {
                                            s45.Text = dsAllThings.Rows[i]["temp"].ToString();
                                            s45.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                            s45.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        }
                                        else
                                        {
                                            s25.Text = dsAllThings.Rows[i]["temp"].ToString();
                                            s25.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                            s25.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        }
                                        break;
                                    }
                                case "l2-1":
                                    {
                                        if (lblLiners.Text.Trim() == "3")
                                        {
                                            s36.Text = dsAllThings.Rows[i]["temp"].ToString();
                                            s36.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                            s36.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        }
                                        else if (lblLiners.Text.Trim() == "2")
                                        {
                                            s46.Text = dsAllThings.Rows[i]["temp"].ToString();
                                            s46.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                            s46.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        }
                                        else
                                        {
                                            s26.Text = dsAllThings.Rows[i]["temp"].ToString();
                                            s26.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                            s26.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        }
                                        break;
                                    }
                                case "l3-6":
                                    {
                                        if (lblLiners.Text.Trim() == "3")
                                        {
                                            s51.Text = dsAllThings.Rows[i]["temp"].ToString();
                                            s51.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                            s51.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        }
                                        else
                                        {
                                            s31.Text = dsAllThings.Rows[i]["temp"].ToString();
                                            s31.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                            s31.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        }
                                        break;
                                    }
                                case "l3-5":
                                    {
                                        if (lblLiners.Text.Trim() == "3")
                                        {
                                            s52.Text = dsAllThings.Rows[i]["temp"].ToString();
                                            s52.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                            s52.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        }
                                        else
                                        {
                                            s32.Text = dsAllThings.Rows[i]["temp"].ToString();
                                            s32.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                            s32.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        }
                                        break;
                                    }
                                case "l3-4":
                                    {
                                        if (lblLiners.Text.Trim() == "3")
                                        {
                                            s53.Text = dsAllThings.Rows[i]["temp"].ToString();
                                            s53.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                            s53.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        }
                                        else
                                        {
                                            s33.Text = dsAllThings.Rows[i]["temp"].ToString();
                                            s33.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                            s33.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        }
                                        break;
                                    }
                                case "l3-3":
                                    {
                                        if (lblLiners.Text.Trim() == "3")
                                        {
                                            s54.Text = dsAllThings.Rows[i]["temp"].ToString();
                                            s54.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                            s54.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        }
                                        else
                                        {
                                            s34.Text = dsAllThings.Rows[i]["temp"].ToString();
                                            s34.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                            s34.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        }
                                        break;
                                    }
                                case "l3-2":
                                    {
                                        if (lblLiners.Text.Trim() == "3")
                                        {
                                            s55.Text = dsAllThings.Rows[i]["temp"].ToString();
                                            s55.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                            s55.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        }
                                        else
                                        {
                                            s35.Text = dsAllThings.Rows[i]["temp"].ToString();
                                            s35.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                            s35.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        }
                                        break;
                                    }
                                case "l3-1":
                                    {
                                        if (lblLiners.Text.Trim() == "3")
                                        {
                                            s56.Text = dsAllThings.Rows[i]["temp"].ToString();
                                            s56.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                            s56.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        }
                                        else
                                        {
                                            s36.Text = dsAllThings.Rows[i]["temp"].ToString();
                                            s36.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                            s36.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        }
                                        break;
                                    }
                                case "l4-6":
                                    {
                                        s41.Text = dsAllThings.Rows[i]["temp"].ToString();
                                        s41.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                        s41.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        break;
                                    }
                                case "l4-5":
                                    {
                                        s42.Text = dsAllThings.Rows[i]["temp"].ToString();
                                        s42.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                        s42.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        break;
                                    }
                                case "l4-4":
                                    {
                                        s43.Text = dsAllThings.Rows[i]["temp"].ToString();
                                        s43.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                        s43.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        break;
                                    }
                                case "l4-3":
                                    {
                                        s44.Text = dsAllThings.Rows[i]["temp"].ToString();
                                        s44.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                        s44.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        break;
                                    }
                                case "l4-2":
                                    {
                                        s45.Text = dsAllThings.Rows[i]["temp"].ToString();
                                        s45.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                        s45.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        break;
                                    }
                                case "l4-1":
                                    {
                                        s46.Text = dsAllThings.Rows[i]["temp"].ToString();
                                        s46.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                        s46.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        break;
                                    }
                                case "l5-6":
                                    {
                                        s51.Text = dsAllThings.Rows[i]["temp"].ToString();
                                        s51.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                        s51.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        break;
                                    }
                                case "l5-5":
                                    {
                                        s52.Text = dsAllThings.Rows[i]["temp"].ToString();
                                        s52.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                        s52.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        break;
                                    }
                                case "l5-4":
                                    {
                                        s53.Text = dsAllThings.Rows[i]["temp"].ToString();
                                        s53.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                        s53.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        break;
                                    }
                                case "l5-3":
                                    {
                                        s54.Text = dsAllThings.Rows[i]["temp"].ToString();
                                        s54.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                        s54.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        break;
                                    }
                                case "l5-2":
                                    {
                                        s55.Text = dsAllThings.Rows[i]["temp"].ToString();
                                        s55.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                        s55.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        break;
                                    }
                                case "l5-1":
                                    {
                                        s56.Text = dsAllThings.Rows[i]["temp"].ToString();
                                        s56.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                        s56.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        break;
                                    }
                                case "l6-6":
                                    {
                                        s61.Text = dsAllThings.Rows[i]["temp"].ToString();
                                        s61.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                        s61.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        break;
                                    }
                                case "l6-5":
                                    {
                                        s62.Text = dsAllThings.Rows[i]["temp"].ToString();
                                        s62.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                        s62.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        break;
                                    }
                                case "l6-4":
                                    {
                                        s63.Text = dsAllThings.Rows[i]["temp"].ToString();
                                        s63.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                        s63.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        break;
                                    }
                                case "l6-3":
                                    {
                                        s64.Text = dsAllThings.Rows[i]["temp"].ToString();
                                        s64.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                        s64.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        break;
                                    }
                                case "l6-2":
                                    {
                                        s65.Text = dsAllThings.Rows[i]["temp"].ToString();
                                        s65.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                        s65.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        break;
                                    }
                                case "l6-1":
                                    {
                                        s66.Text = dsAllThings.Rows[i]["temp"].ToString();
                                        s66.ToolTip = CSC + sensor.ToUpper() + ": " + dsAllThings.Rows[i]["temp"].ToString();
                                        s66.ForeColor = getColor(Double.Parse(dsAllThings.Rows[i]["temp"].ToString()));
                                        break;
                                    }
                            }
                        }
                    }
                    catch
                    {
                    }
                    // Closed before the level labels are colored, which needs no database access.
                    cn.Close();
                    //ColorizeMinimizeMaximizeAverage
                    double labelValue = 0;
                    // The eighteen level labels are colored by their own displayed, truncated
                    // values. A label that does not parse as a number throws and moves to the
                    // outer catch.
                    Label[] LabelsToColor = new Label[] { min1, max1, avg1, min2, max2, avg2, min3, max3, avg3, min4, max4, avg4, min5, max5, avg5, min6, max6, avg6 };
                    foreach (Label lb in LabelsToColor)
                    {
                        labelValue = Convert.ToDouble(lb.Text);
                        lb.ForeColor = getColor(labelValue);
                    }
                }
                catch
                {
                    // Any failure in the summary stage closes the connection, ignoring errors from
                    // the close. It leaves the waiting message in Label2, replacing the last-data
                    // time if that was already written. The method then continues to the fan
                    // stage.
                    try
                    {
                        cn.Close();
                    }
                    catch
                    {
                    }
                    Label2.Text = "امکان دریافت اطلاعات میسر نیست. منتظر دریافت اطلاعات باشید";
                }
                //بررسی روشن یا خاموش بودن فن سیلو
                //وضعیت روشن یا خاموش بودن فن سیلو
                SqlCommand cmdfan = new SqlCommand("select started from tblsilo", cn);
                try
                {
                    cn.Open();
                    string fanstatus = cmdfan.ExecuteScalar().ToString();
                    cn.Close();
                    //زمان آخرین عملیات روشن یا خاموش کردن فن
                    cmdfan = new SqlCommand("select LastDate +'__'+ LastTime from tblsilo", cn);
                    cn.Open();
                    lblFan.Text = cmdfan.ExecuteScalar().ToString();
                    cn.Close();
                    // A bit column reads as "True", which lowercases to "true"; a stored "1" is
                    // also accepted. Any other value shows the still image.
                    if (fanstatus.ToLower() == "true" || fanstatus == "1")
                        imgFan.ImageUrl = "./img/siloFan.gif";//روشن
                    else
                        imgFan.ImageUrl = "./img/siloFan.jpg";//خاموش
                }
                catch
                {                 
                    try
                    {
                        cn.Close();
                    }
                    catch
                    {
                    }
                    // When the fan data cannot be read, the fan image and both fan buttons are
                    // hidden on this response and lblFan shows a message instead of the last
                    // switch time.
                    imgFan.Visible = false;
                    lblFan.Text = "کنترل فن فعال نیست";
                    Button1.Visible = false;
                    Button2.Visible = false;
                }

                // The chart query is assembled from five parts, which are joined in this order
                // when MakeCharts is called: the select list, the from list, the tt time table,
                // the join conditions and the ordering.
                string sql2select = "select tt.Date, tt.time ";
                string sql2from = "from ";
                string sql2wheres = " ";
                string sql2wherem = "";
                string sql2whereX = " order by Date, time";

                //available date Range
                String startTime = "00:00";
                String endTime = CurrTime;

                //fill Loggers List

                DataTable Loggers = new DataTable();

                // The loggers come from tblLogger for the selected area id; for a locked list,
                // that id is the session's AccessArea value.
                SqlCommand cmdLoggers = new SqlCommand("SELECT code from tblLogger where Area = @area order by code", cn);
                cmdLoggers.Parameters.AddWithValue("@area", DropDownList2.SelectedValue);
                SqlDataAdapter adLoggers = new SqlDataAdapter(cmdLoggers);
                try
                {
                    cn.Open();
                    adLoggers.Fill(Loggers);
                    cn.Close();
                }
                catch
                {
                    // If the loggers cannot be read, the chart is skipped and the message goes to
                    // Label1, replacing the clock.
                    try { cn.Close(); }
                    catch { }
                    Label1.Text = "هیچ دستگاهی انتخاب نشده است";
                    return;
                }

                // tt is the set of distinct (date, time) pairs logged today up to CurrTime across
                // all codes, and every logger table is joined to it.
                sql2wherem = "(select distinct date, time from tblLogs where Date = '" + CurrDate + "' and Time >= '" + startTime + "' and Time <= '" + endTime + "' )tt";
                try
                {
                    int ccount = 0;

                    // For loggers A and B, the loop adds ",t0.[AT],t1.[BT]" to the select list and
                    // one derived table per logger, aliased t0 and t1, to the FROM list. It also
                    // adds conditions matching t0 and t1 on date and time to tt. Because every
                    // logger must match, only times at which all loggers have a reading appear on
                    // the chart.
                    foreach (DataRowView dataRowView in Loggers.DefaultView)
                    {
                        sql2select += ",t" + ccount.ToString() + ".[" + dataRowView.Row[0].ToString() + "T]";
                        // Each logger becomes a derived table of its own distinct date, time and
                        // temp for today, with the temperature column named after the code plus
                        // "T". The alias t0, t1 and so on follows the loop counter, which keeps
                        // the select list and the conditions pointing at the same table.
                        sql2from += "(select distinct Date, time ,temp as '" + dataRowView.Row[0].ToString() + "T' from tbllogs where code = '" + dataRowView.Row[0].ToString() + "' and Date = '" + CurrDate + "')t" + ccount.ToString();
                        // The first logger starts the WHERE clause and later ones append with
                        // "and". With no loggers, sql2wheres stays " ", the query is just tt
                        // ordered by time, and MakeCharts gets only Date and time.
                        if (ccount == 0)
                            sql2wheres = " where  t" + ccount.ToString() + ".date = tt.date and t" + ccount.ToString() + ".Time = tt.Time ";
                        else
                            sql2wheres += " and  t" + ccount.ToString() + ".date = tt.date and t" + ccount.ToString() + ".Time = tt.Time ";
                        // The trailing comma after every logger table lets the tt derived table
                        // follow directly in the FROM list.
                        sql2from += ",";
                        ccount++;
                    }
                }
                catch
                {
                    Label1.Text = "امکان مشاهده نمودار درخواست شده، وجود ندارد.";
                    return;
                }
                // The labels are made visible and the chart title is set before MakeCharts, which
                // replaces the title with its own message if the query or the binding fails.
                Label1.Visible = true;
                Label2.Visible = true;
                LabelState1.Visible = true;
                LabelState1.Text = "نمودار تغییرات دمای " + DropDownList2.SelectedItem.ToString() + " در تاریخ " + PersianDate;
                MakeCharts(sql2select + sql2from + sql2wherem + sql2wheres + sql2whereX);
            }
        }
        /// <summary>
        /// Blanks the 36 sensor labels, hides and empties the chart, and clears its title and the
        /// three summary labels. The per-level min, max and average labels are left as they were.
        /// </summary>
        private void itemsClear()
        {
            s11.Text = s12.Text = s13.Text = s14.Text = s15.Text = s16.Text = "";
            s21.Text = s22.Text = s23.Text = s24.Text = s25.Text = s26.Text = "";
            s31.Text = s32.Text = s33.Text = s34.Text = s35.Text = s36.Text = "";
            s41.Text = s42.Text = s43.Text = s44.Text = s45.Text = s46.Text = "";
            s51.Text = s52.Text = s53.Text = s54.Text = s55.Text = s56.Text = "";
            s61.Text = s62.Text = s63.Text = s64.Text = s65.Text = s66.Text = "";

            C1LineChart1.Visible = false;
            C1LineChart1.SeriesList.Clear();
            LabelState1.Text = "";

            lblCurrent.Text = lblMaximum.Text = lblMinimum.Text = "";
        }
        /// <summary>
        /// Loads the selected area's line count from tblarea and shows it in lblLines. It also
        /// stores the count in lblLiners for btnReport_Click's row mapping and picks the layout
        /// class Silo1 to Silo6 for DivBigSilo.
        /// </summary>
        protected void DropDownList2_SelectedIndexChanged(object sender, EventArgs e)
        {
            //تعداد لاین های سیلو
            using (SqlConnection objconn = new SqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
            {
                SqlCommand objcmd = new SqlCommand("select lines from tblarea where id= @id", objconn);
                objcmd.Parameters.AddWithValue("@id", DropDownList2.SelectedValue);
                try
                {
                    // itemsClear runs before the query, so the display is cleared even if the
                    // lookup then fails.
                    itemsClear();
                    objconn.Open();
                    // If no row matches, ExecuteScalar returns null and ToString throws; the empty
                    // catch then leaves lblLines, lblLiners and the layout class from the previous
                    // area.
                    string lines = objcmd.ExecuteScalar().ToString();
                    lblLines.Text = "تعداد لاین: " + lines;
                    lblLiners.Text = lines;
                    objconn.Close();
                    // A count outside 1 to 6 matches no case and keeps the current CSS class,
                    // while lblLiners still takes the new value.
                    switch (lines)
                    {
                        case "1":
                            DivBigSilo.CssClass = "Silo1";
                            break;
                        case "2":
                            DivBigSilo.CssClass = "Silo2";
                            break;
                        case "3":
                            DivBigSilo.CssClass = "Silo3";
                            break;
                        case "4":
                            DivBigSilo.CssClass = "Silo4";
                            break;
                        case "5":
                            DivBigSilo.CssClass = "Silo5";
                            break;
                        case "6":
                            DivBigSilo.CssClass = "Silo6";
                            break;
                    }
                }

                catch
                {

                }
            }
        }
    }

}
