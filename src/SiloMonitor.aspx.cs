/*
 * Shows the latest state of a silo. After a login check, the first request fills the project list
 * (DropDownList3) and the area list (DropDownList2) according to session access values, and
 * changing the project refills the areas. Button1 maps the selected area to a silo code and charts
 * its 30 latest level rows. It then builds HTML into litSilo and litGraph from the newest
 * tblsilomonitor row (geometry and density) and the newest tblsiloLevel row (measured distance,
 * status and signal). SiloProperties carries the CSS class of the fill gauge, and the other
 * buttons redirect to SiloCheck.aspx or SiloReport.aspx.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Configuration;
using C1.Web.Wijmo.Controls.C1GridView;
using C1.Web.Wijmo.Controls.C1BarChart;
using C1.Web.Wijmo.Controls.C1ComboBox;
using C1.Web.Wijmo.Controls.C1Chart;
using System.Data;
using System.Web.Services;




namespace Melnora
{
    public partial class SiloMonitor : System.Web.UI.Page
    {
		/// <summary>
		/// This default class stays in use unless Button1_Click finds a level status it recognises.
		/// </summary>
		public string SiloProperties = "Silo-isEmty";

		protected void Page_Load(object sender, System.EventArgs e)
        {
            if (string.IsNullOrEmpty(Convert.ToString(Session["LoginUserID"])))
            {
                Response.Redirect("Login.aspx");
            }
            else if (!this.Page.IsPostBack)
            {

                // Managers and admins get every project of their system, and SetAllArea("") picks
                // areas from AccessProject. A session entry missing here makes ToString throw.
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
                        // With restricted area access, the list holds only the user's own area,
                        // shown as LoginArea with AccessArea as its value, and it is locked.
                        ListItem ProductArea = new ListItem();
                        ProductArea.Text = Session["LoginArea"].ToString();
                        ProductArea.Value = Session["AccessArea"].ToString();
                        DropDownList2.Items.Add(ProductArea);
                        DropDownList2.Enabled = false;
                    }


                }
                else if (Session["AccessArea"].ToString().ToLower() == "all")
                {
                    // The project list is locked to the user's single project, while all areas of
                    // that project stay selectable.
                    ListItem ProductProject = new ListItem();
                    ProductProject.Text = Session["LoginProject"].ToString();
                    ProductProject.Value = Session["AccessProject"].ToString();
                    DropDownList3.Items.Add(ProductProject);
                    DropDownList3.Enabled = false;
                    SetAllArea(Session["AccessProject"].ToString());
                }
                else
                {
                    // Neither project nor area is "all", so each list gets one locked entry taken
                    // from the session.
                    ListItem ProductArea = new ListItem();
                    ProductArea.Text = Session["LoginArea"].ToString();
                    ProductArea.Value = Session["AccessArea"].ToString();
                    DropDownList2.Items.Add(ProductArea);
                    DropDownList2.Enabled = false;

                    ProductArea = new ListItem();
                    ProductArea.Text = Session["LoginProject"].ToString();
                    ProductArea.Value = Session["AccessProject"].ToString();
                    DropDownList3.Items.Add(ProductArea);
                    DropDownList3.Enabled = false;
                }


              
            }
        }

        /// <summary>
        /// Rebuilds DropDownList3 with a leading entry of value "0", followed by every project of
        /// the session's AccessSystem, shown as "city - name". Any failure clears LoginUserID and
        /// sends the user to Login.aspx.
        /// </summary>
        void SetAllProject()
        {
            try
            {
                this.DropDownList3.Enabled = true;
                string mySQLRegion = "select id,city + ' - ' + name as name from tblProjects where SYSTEM = @system";

                SqlConnection SQLConnection1 = new SqlConnection();
                SQLConnection1.ConnectionString = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;

                SQLConnection1.Open();
                this.DropDownList3.Items.Clear();
                SqlDataReader reader;


                SqlCommand comm = new SqlCommand(mySQLRegion, SQLConnection1);
                comm.Parameters.AddWithValue("@system", Session["AccessSystem"].ToString());
                reader = comm.ExecuteReader();
                ListItem Product = new ListItem();

                Product.Text = "همه پروژه ها";
                // Value "0" at index 0 is the entry that DropDownList3_SelectedIndexChanged treats
                // as all projects.
                Product.Value = "0";
                DropDownList3.Items.Add(Product);

                if (reader.HasRows)
                {

                    while (reader.Read())
                    {
                        Product = new ListItem();
                        Product.Text = reader["name"].ToString();
                        Product.Value = reader["id"].ToString();
                        DropDownList3.Items.Add(Product);
                    }
                }
                reader.Close();
                SQLConnection1.Close();
            }
            catch
            {
                Session["LoginUserID"] = "";
                Response.Redirect("Login.aspx");
            }
        }

        /// <summary>
        /// Picks the area filter, then refills DropDownList2. For example, "12" gives project = 12,
        /// "all" gives system = AccessSystem, and "" uses AccessProject, or the system when
        /// AccessProject is "all". This method has no catch, so database errors reach the caller.
        /// </summary>
        void SetAllArea(string MYProject)
        {
            this.DropDownList2.Enabled = true;
            string mySQLRegion = "";
            string filterValue = "";
            if (!string.IsNullOrEmpty(MYProject))
            {
            
                mySQLRegion = "select id,name from tblarea where extra='level' and project = @filter";
                filterValue = MYProject;
                if (MYProject.ToLower() == "all")
                {
                    mySQLRegion = "select id,name from tblarea where extra='level' and system = @filter";
                    filterValue = Session["AccessSystem"].ToString();
                }
            }
            else
            {
                mySQLRegion = "select id,name from tblarea where extra='level' and project = @filter";
                filterValue = Session["AccessProject"].ToString();
                if (Session["AccessProject"].ToString().ToLower() == "all")
                {
                    mySQLRegion = "select id,name from tblarea where extra='level' and system = @filter";
                    filterValue = Session["AccessSystem"].ToString();
                }
            }
            
            SqlConnection SQLConnection1 = new SqlConnection();
            SQLConnection1.ConnectionString = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;
            SQLConnection1.Open();
            this.DropDownList2.Items.Clear();

            SqlDataReader reader;


            SqlCommand comm = new SqlCommand(mySQLRegion, SQLConnection1);
            comm.Parameters.AddWithValue("@filter", filterValue);
            reader = comm.ExecuteReader();
            ListItem Product = new ListItem();

            if (reader.HasRows)
            {

                while (reader.Read())
                {
                    Product = new ListItem();
                    Product.Text = reader["name"].ToString();
                    Product.Value = reader["id"].ToString();
                    DropDownList2.Items.Add(Product);
                }
            }
            reader.Close();
            SQLConnection1.Close();
        }

        /// <summary>
        /// Maps a signal reading to one of ten labels by inclusive ranges: 1–90, 91–150, 151–250,
        /// 251–350, 351–500, 501–800, 801–1000, 1001–1300, 1301–1800 and 1801 up. Zero and negative
        /// readings keep the initial label, and 300, for example, falls in 251–350. int.Parse
        /// throws on non-numeric text, which Button1_Click's catch absorbs.
        /// </summary>
        public string checkSignal(string SignalIN)
        {
            string checkSignalOUT = "قطع ارتباط";
            int mySignal = int.Parse(SignalIN);
            if (mySignal >= 1 && mySignal <= 90)
                checkSignalOUT = "بهترین حالت ممکن";
            
            else if (mySignal >= 91 && mySignal <= 150)
                checkSignalOUT = "عالی";
       
            else if (mySignal >= 151 && mySignal <= 250)
                checkSignalOUT = "خیلی خوب";
          
            else if (mySignal >= 251 && mySignal <= 350)
                checkSignalOUT = "خوب";
            
            else if (mySignal >= 351 && mySignal <= 500)
                checkSignalOUT = "در حد متوسط";
            
            else if (mySignal >= 501 && mySignal <= 800)
                checkSignalOUT = "قابل شناسایی";
            
            else if (mySignal >= 801 && mySignal <= 1000)
                checkSignalOUT = "ضعیف";
            
            else if (mySignal >= 1001 && mySignal <= 1300)
                checkSignalOUT = "بسیار ضعیف";
            
            else if (mySignal >= 1301 && mySignal <= 1800)
				checkSignalOUT = "بد";
			else if (mySignal >= 1801 )
				checkSignalOUT = "خیلی بد";

			return checkSignalOUT;
        }

        protected void DropDownList3_SelectedIndexChanged(object sender, EventArgs e)
        {

            // Index 0 is the leading "0" entry from SetAllProject, so choosing it lists the areas
            // of the whole access system.
            if (DropDownList3.SelectedIndex != 0)
            {
                SetAllArea(DropDownList3.SelectedValue);
            }
            else
                SetAllArea("all");

        }

		/// <summary>
		/// Runs the given query and binds the resulting table to the chart, adding one series per
		/// column except the last, each plotted against the "extra" column as a string X axis. The
		/// query must therefore put a column named extra last. Button1_Click's query gives two
		/// series, totalvolume and totalweight. Any error hides the chart.
		/// </summary>
		void MakeCharts(string sql)
		{
			try
			{
				this.C1LineChart2.Visible = true;
				this.C1LineChart2.SeriesList.Clear();
				string Conn = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;
				using SqlConnection cnx = new SqlConnection(Conn);
				SqlCommand SqlCmd = new SqlCommand(sql, cnx);
				// 1200 seconds, that is twenty minutes.
				SqlCmd.CommandTimeout = 1200;
				SqlDataAdapter sda = new SqlDataAdapter(SqlCmd);
				cnx.Open();

				DataTable dt = new DataTable();
				sda.Fill(dt);

				this.C1LineChart2.DataSource = dt;
				for (int k = 0; k != dt.Columns.Count - 1; k++)
				{
					C1.Web.Wijmo.Controls.C1Chart.C1ChartBinding binding = new C1.Web.Wijmo.Controls.C1Chart.C1ChartBinding();
					binding.XField = "extra";
					binding.XFieldType = C1.Web.Wijmo.Controls.C1Chart.ChartDataXFieldType.String;
					binding.YField = dt.Columns[k].ColumnName;
					binding.YFieldType = C1.Web.Wijmo.Controls.C1Chart.ChartDataYFieldType.Number;
					this.C1LineChart2.DataBindings.Add(binding);
				}
				this.C1LineChart2.DataBind();
				cnx.Close();
			}
			catch
			{
				this.C1LineChart2.Visible = false;
			}
		}

		/// <summary>
		/// Looks up the silo code for an area id. On any error, including no matching row
		/// (ExecuteScalar returns null), it sets lblMessage and returns "", and Button1_Click then
		/// works with an empty code.
		/// </summary>
		string ReturnCode(string myArea)
		{
			try
			{
				using SqlConnection SQLConnection1 = new SqlConnection();
				SQLConnection1.ConnectionString = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;
				SQLConnection1.Open();
				SqlCommand comm = new SqlCommand("select code from tblsilomonitor where area = @area", SQLConnection1);
				comm.Parameters.AddWithValue("@area", (object)myArea ?? DBNull.Value);

				string thisCode = comm.ExecuteScalar().ToString();

				SQLConnection1.Close();
				return thisCode;
			}
			catch
			{
				lblMessage.Text = "اطلاعات این سیلو ثبت نشده است";
				return "";
			}
		}
		protected void Button1_Click(object sender, EventArgs e)
		{
			// lblMessage is cleared before ReturnCode so that a lookup message set there survives.
			// checkSignal overwrites it later only if a level row is found.
			litGraph.Text = lblMessage.Text = "";
			string selectedCode = ReturnCode(DropDownList2.SelectedValue);
			
				try
				{
					// Single quotes in the code are doubled before it goes into the literal. TOP
					// 30 with descending id takes the newest rows first.
					MakeCharts("select top 30 totalvolume,totalweight,extra from tblsilolevel where code = '" + selectedCode.Replace("'", "''") + "' order by id desc");
					using SqlConnection SQLConnection1 = new SqlConnection();
					SQLConnection1.ConnectionString = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;
					SQLConnection1.Open();
					SqlCommand comm = new SqlCommand("select top 1 * from tblsilomonitor where code = @code order by id desc", SQLConnection1);
					comm.Parameters.AddWithValue("@code", selectedCode);
					SqlDataReader reader;
					reader = comm.ExecuteReader();

					// litSilo builds up the whole description table, and the catch below replaces
					// it wholesale on any failure.
					litSilo.Text = "<div class='silo-Desc'><table class='isBorder'>";
			
					double sD = 0;
					double sVolume = 0;
					double rVolume = 0;
					double gVolume = 0;
					double sigH = 0;
					double bodyH = 0;
					double gH = 0;
					double rH = 0;
					double workW = 0;
					double gW = 0;
					int VolumeInt = 0;

					double density = 0;
					double Weight = 0;
					string fullText = "";
					string fullextaText = "";
					// Worked example: width 6000, siloHeight 10000, roof 2000, ground 0 give sD =
					// 3 and sVolume = π·9·10 ≈ 282.74. rVolume = π·9·2/3 ≈ 18.85, so VolumeInt =
					// 302, and density 750 gives Weight = 226.5.
					if (reader.Read())
					{
						// bodyH keeps bodyHeight as the 100% reference, while workW is later
						// reduced by the measured distance.
						workW = bodyH = double.Parse(reader["bodyHeight"].ToString());
						// An empty or unparsable groundheight leaves gH at 0, so the lower cone
						// adds no volume.
						try
						{
							gH = double.Parse(reader["groundheight"].ToString());
						}
						catch
						{

						}
						rH = double.Parse(reader["roofheight"].ToString());
						sigH = double.Parse(reader["siloHeight"].ToString());
						// Dividing by 2000 halves the width and scales it by 1/1000, so sD is a
						// radius in the same scale as the heights divided by 1000.
						sD = double.Parse(reader["siloWidth"].ToString()) / 2000 ;
						// The total is a cylinder plus a roof cone and an optional ground cone,
						// each cone being one third of a cylinder of the same radius.
						sVolume = Math.PI * (sD * sD) * (sigH / 1000);
						rVolume = Math.PI * (sD * sD) * (rH / 1000) / 3;
						if(gH>0)
						gVolume = Math.PI * (sD * sD) * (gH / 1000) / 3;
						// Convert.ToInt32 rounds to the nearest integer, with halves going to the
						// even value.
						VolumeInt = Convert.ToInt32(sVolume + rVolume + gVolume);
						if (!string.IsNullOrEmpty(reader["density"].ToString()))
							density = double.Parse(reader["density"].ToString());
					
						// When density is missing or not positive, 770.0 is used as the multiplier
						// instead.
						if (density > 0)
							Weight = (VolumeInt * density) / 1000;
						else
							Weight = (VolumeInt * 770.0) / 1000;
						// gW keeps the full-capacity weight as the base for the percentage worked
						// out later.
						gW = Weight;
						litSilo.Text += "<tr><td>" + "نام سیلو:" + "</td><td colspan='5' class='color-Blue'>" + reader["name"].ToString() + "</td></tr>";
						litSilo.Text += "<tr><td>" + "ارتفاع بدنه:" + "</td><td class='color-Blue center'>" + reader["siloHeight"].ToString() + " میلیمتر</td>";

						
						litSilo.Text += "<td class='pad-right'>" + "قطر سیلو:" + "</td><td class='color-Blue center'>" + reader["siloWidth"].ToString() + " میلیمتر" + "</td>";

						
						litSilo.Text += "<td class='pad-right'>" + "ارتفاع سقف سیلو:" + "</td><td class='color-Blue center'>" + reader["roofheight"].ToString() + " میلیمتر" + "</td></tr>";

						litSilo.Text += "<tr>" + "<td colspan='3'>ارتفاع ذخیره سازی: <span class='color-Green'>" + reader["bodyHeight"].ToString() + " میلیمتر</span></td><td>نوع ماده: <span class='color-Green'>" + reader["material"].ToString() + "</span></td>";


						litSilo.Text += "<td colspan='2'>چگالی: <span class='color-Green'>" + reader["density"].ToString() + " کیلو بر مترمکعب</span></td></tr>";
						// fullText and fullextaText are held back until the level row adds the
						// gauge cell, so without a level row they are never written.
						fullText = "<table class='tableInfo noBorder'>";
						fullText += "<tr><td class='back1' colspan='3'>حجم کلی مخزن و نحوه ذخیره سازی و وزن ماده موجود</td></tr>";
						fullText += "<tr>";
						fullText += "<td colspan='2'>حجم کل سیلو: <span class='color-blueLight'>" + VolumeInt.ToString() + " متر مکعب</span></td>";
						fullextaText = "<tr>";
						fullextaText += "<td colspan='2'>ظرفیت کل سیلو: <span class='color-blueLight'>" + Weight.ToString("#,###.00") + " تن</span></td>";
					}
					reader.Close();
					// The first reader is closed before this, because a connection without
					// multiple active result sets allows only one open reader.
					comm = new SqlCommand("select top 1 * from tblsiloLevel  where code = @code order by id desc", SQLConnection1);
					comm.Parameters.AddWithValue("@code", selectedCode);
					SqlDataReader reader2;
					reader2 = comm.ExecuteReader();
					if (reader2.Read())
					{
						// The checks run in sequence, and a replaced label matches none of the
						// later keys, so at most one applies. An unknown status keeps its raw text
						// and the default SiloProperties.
						string checkStatus = reader2["status"].ToString();
						if (checkStatus.ToLower() == "add")
						{
							checkStatus = "در حال پر شدن";
							SiloProperties = "Silo-isAdd";
						}
						if (checkStatus.ToLower() == "reduce")
						{
							checkStatus = "در حال خالی شدن";
							SiloProperties = "Silo-isReducel";
						}
						if (checkStatus.ToLower() == "full")
						{
							checkStatus = "سیلو پر است";
							SiloProperties = "Silo-isFull";
						}
						if (checkStatus.ToLower() == "empty")
						{
							checkStatus = "سیلو خالی است";
							SiloProperties  = "Silo-isEmty";
						}
						if (checkStatus.ToLower() == "change")
						{
							checkStatus = "تغییری نداشته";
							SiloProperties = "Silo-isChange";
						}
						// Level = storage height minus measured distance, clamped at 0. With
						// bodyHeight 8000 and meansens 3000, workW = 5000, sVolume = π·9·5 ≈
						// 141.37 gives 141, and density 750 gives 105.75.
						workW = workW - double.Parse(reader2["meansens"].ToString());
						if (workW < 0)
							workW = 0;

						// Only the cylinder is counted for the current contents, without the
						// cones.
						sVolume = (Math.PI * sD * sD) * (workW / 1000);
						VolumeInt = Convert.ToInt32(sVolume);
						if (density > 0)
							Weight = (VolumeInt * density) / 1000;
						else
							Weight = (VolumeInt * 770.0) / 1000;
					
						// The zeroing below 50 comes after the volume and weight are computed, so
						// those still reflect the small level.
						if (workW < 50)
							workW = 0;

						// Percent of storage height: 5000·100/8000 = 62.5. A bodyHeight of 0 gives
						// Infinity or NaN rather than an exception.
						bodyH = ((workW * 100) / bodyH);

						litGraph.Text = "<div class='Silo-text'>" + bodyH.ToString("00.00") + " %</div>";
						litGraph.Text += "<div class='thermometer thermometer-noconfig' id='thermometer-f' data-percent='" + bodyH.ToString("00.00") + "' data-orientation='vertical'>";
						litGraph.Text += "<div class='thermometer-outer thermometer-outer-v " + SiloProperties + "'>"+
                        "<div class='thermometer-inner thermometer-inner-v'></div>" +
                    "</div>";
						// sensor2signal is used only when sensor1signal is exactly "0".
						string signal = reader2["sensor1signal"].ToString();
						if (signal == "0")
							signal = reader2["sensor2signal"].ToString();
						lblMessage.Text = checkSignal(signal);
						litSilo.Text += "<tr><td colspan='2'>آخرین بررسی سطح و وزن:</td><td class='color-redLight' colspan='2'>"+ reader2["savedate"].ToString() + " " + reader2["savetime"].ToString()+ "</td><td>آخرین وضعیت:</td><td class='color-redLight'>" + checkStatus + "</td></tr>";
						litSilo.Text += "<tr><td colspan='2'>ارتفاع سطح فعلی:</td><td class='color-Magenta' colspan='2'>" + workW.ToString() + " میلیمتر" + "</td><td>فاصله سنجیده شده:</td><td class='color-Magenta'>" + reader2["meansens"].ToString() + " میلیمتر" + "</td></tr></table>";
						// Current weight as a percentage of full capacity: 105.75·100/226.5 ≈
						// 46.69. gW is 0 when no monitor row was read.
						gW = Weight * 100 / gW;
						fullText += "<td rowspan='4'><div class='cdev' data-percent='" + gW.ToString("00.00") + "' data-duration='1000' data-color=',#3498db'></div></td></tr>";
						litSilo.Text += fullText + fullextaText;
						litSilo.Text += "<tr><td colspan='2'>حجم غله موجود: <span class='color-Magenta center'>"+ VolumeInt.ToString() + " متر مکعب</span></td></tr>";
						litSilo.Text += "<tr><td colspan='2'>وزن تقریبی غله موجود: <span class='color-Magenta center'>" + Weight.ToString("#,###.00") + " تن</span></td></tr></table>";

						litSilo.Text += "</div>";
					}
					reader2.Close();
					SQLConnection1.Close();
				}
				catch
				{
					// Any exception above, including parse failures, replaces everything built in
					// litSilo with this one error row.
					litSilo.Text = "<tr><td class='color-red'>فراخوانی اطلاعات مقدور نیست. یکبار دیگر درخواست محاسبه را ارسال نمایید.</td></tr>";
				}
			}

		protected void btnNewCheck_Click(object sender, EventArgs e)
		{
			// The area id is passed as Run, which SiloCheck uses to look up that area's extra
			// value.
			Response.Redirect("SiloCheck.aspx?Run=" + DropDownList2.SelectedValue);
		}
		protected void btnReporter_Click(object sender, EventArgs e)
		{
			Response.Redirect("SiloReport.aspx");

		}
	}
}
