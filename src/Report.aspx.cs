/*
 * Builds temperature and humidity reports for data loggers from SQL Server and shows them as
 * grids, as a line chart, or as Excel and PDF downloads. Page_Load fills the project, area and
 * device selectors from the session's access scope, and the selector change handlers refill the
 * lists that depend on them. The report button checks the times, collects the logger codes, runs a
 * per-logger summary, and then builds one query with a temperature and/or humidity column per
 * logger over the distinct date/time pairs in range. The export buttons read back the table that
 * MakeReport stored in ViewState["dtList"] during an earlier request.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.html.simpleparser;
using ListItem = System.Web.UI.WebControls.ListItem;
namespace Melnora
{
    public class Report : System.Web.UI.Page
    {
        /// <summary>
        /// Only CurrentDate and DateToString are called on this object. Their string results are
        /// later parsed with double.Parse or int.Parse and compared as text in SQL, so they have to
        /// come out as plain digit strings.
        /// </summary>
        DataBaseClass db = new DataBaseClass();
        /// <summary>
        /// Holds the per-logger summary for the current request and is replaced by each
        /// QuickReportMaker call. Button1_Click reads its row count and its first column, the
        /// logger code. It is an instance field, so it does not survive between postbacks.
        /// </summary>
        DataTable QuickView;

        protected DropDownList DropDownList3;
        protected DropDownList DropDownList2;
        protected DropDownList DropDownList1;
        protected CheckBoxList CheckBoxList1;
        protected TextBox txtFromDate;
        protected TextBox txtFromTime;
        protected TextBox txtToDate;
        protected TextBox txtToTime;
        protected CheckBox CheckBox1;
        protected CheckBox CheckBox2;
        protected CheckBox chkReport;
        protected CheckBox chkGraph;
        protected CheckBox chkGraphTwo;
        protected Label lblTextTime;
        protected DropDownList drpBox1;
        protected Button Button1;
        protected Button Button2;
        protected Button Button3;
        protected Button btnPrint;
        protected Panel pnlContents;
        protected Label Label2;
        protected Label LabelStatus;
        protected GridView GridViewMean;
        protected GridView GridQuickReport;
        protected Label LabelState1;
        protected Literal Literal1;
        protected C1.Web.Wijmo.Controls.C1Chart.C1LineChart C1LineChart2;
        protected C1.Web.Wijmo.Controls.C1Chart.C1LineChart C1LineChart1;
        protected Label Label1;
        protected ImageButton Button4;
        protected ImageButton Button5;
        protected ImageButton Button6;
        protected GridView GridView2;

        /// <summary>
        /// Runs a ready-made SQL text, binds the result to GridView2 and keeps the DataTable in
        /// ViewState so the Excel and PDF handlers can read it in a later postback. Failures leave
        /// a message in Label1 instead of reaching the caller.
        /// </summary>
        private void MakeReport(string SQLquery)
        {
            try
            {
                GridView2.DataSource = null;

                using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
                {
                    SqlCommand command = new SqlCommand(SQLquery, con);
                    // Allows up to 1200 seconds (20 minutes). The pivot query built in
                    // Button1_Click adds one LEFT JOIN per logger and measure, so it grows with
                    // the selection.
                    command.CommandTimeout = 1200;

                    SqlDataAdapter adap = new SqlDataAdapter(command);
                    try
                    {
                        con.Open();

                        DataTable dtList = new DataTable();
                        adap.Fill(dtList);

                        DataView dv = dtList.DefaultView;
                        GridView2.DataSource = dv;
                        GridView2.DataBind();
                        // This is the only place the key is written. Exports therefore work only
                        // after a report was shown with chkGraphTwo checked, because only that
                        // path calls MakeReport.
                        this.ViewState["dtList"] = dtList;

                        con.Close();
                    }
                    catch (Exception ex)
                    {
                        // Open and Fill errors land here. The outer catch swallows anything thrown
                        // earlier, such as a missing connection string entry, without any message.
                        Label1.Text = "برای اطلاعات درخواست شده گزارشی موجود نیست";
                    }

                }

            }
            catch
            {

            }
        }
        //////////////////////////////////////////////////////////////////////////////////
        private void MakeReportMean()
        {
            // Per-area daily summary, shown when the detail grid is not requested. For every area
            // and day it returns the min, max and average of temp and damp. Left(...,4) cuts the
            // average's text, so an average of 23.456 shows as "23.4". The dates come from the
            // textboxes through db.DateToString and are compared as strings.
            try
            {
                GridViewMean.Visible = true;

                string fDate = txtFromDate.Text;
                db.DateToString(ref fDate);

                string tDate = txtToDate.Text;
                db.DateToString(ref tDate);

                using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
                {
                    string strsql = "";
                    // An area value of "0" means all areas, so the filter falls back to the
                    // selected project id. Otherwise only rows of the chosen area id are kept.
                    if (DropDownList2.SelectedValue == "0")
                    {
                        strsql = "select tblarea.name,tbllogs.date,min(tbllogs.temp) as tempmin,max(tbllogs.temp) as tempmax,Left(avg(tbllogs.temp),4) as temp, min(tbllogs.damp) as dampmin,max(tbllogs.damp) as dampmax,Left(avg(tbllogs.damp),4) as damp from tblLogs, tblArea, tblLogger  where tbllogs.code = tblLogger.code and tblLogger.Area = tblArea.id and tblarea.project ='" + DropDownList3.SelectedValue + "' and tbllogs.date >= '" + fDate + "' and tbllogs.date <= '" + tDate + "'  group by tblarea.name,tbllogs.date order by tbllogs.date,tblarea.name";
                    }
                    else
                    {
                        strsql = "select tblarea.name,tbllogs.date,min(tbllogs.temp) as tempmin,max(tbllogs.temp) as tempmax,Left(avg(tbllogs.temp),4) as temp, min(tbllogs.damp) as dampmin,max(tbllogs.damp) as dampmax,Left(avg(tbllogs.damp),4) as damp from tblLogs, tblArea, tblLogger  where tbllogs.code = tblLogger.code and tblLogger.Area = tblArea.id and tblarea.id ='" + DropDownList2.SelectedValue + "' and tbllogs.date >= '" + fDate + "' and tbllogs.date <= '" + tDate + "'  group by tblarea.name,tbllogs.date order by tbllogs.date,tblarea.name";
                    }
                    SqlCommand command = new SqlCommand(strsql, con);
                    command.CommandTimeout = 1200;

                    SqlDataAdapter adap = new SqlDataAdapter(command);
                    try
                    {
                        con.Open();
                        DataTable dtList = new DataTable();
                        adap.Fill(dtList);
                        DataView dv = dtList.DefaultView;
                        GridViewMean.DataSource = dv;
                        GridViewMean.DataBind();
                        con.Close();
                    }
                    catch (Exception ex)
                    {
                        Label1.Text = "برای اطلاعات درخواست شده گزارشی موجود نیست";
                    }

                }

            }
            catch
            {

            }
        }
        /////////////////////////////////////////////////////////////////////////////////
        private void MakeCharts(string sql)
        {
            // Binds the pivot query from Button1_Click to C1LineChart2. Columns 0 and 1 are date
            // and time, and every later column is one logger's temperature or humidity series.
            // Gaps left by the LEFT JOINs are filled before binding. Any exception hides both
            // charts and puts its message in LabelState1.
            try
            {
                C1LineChart1.Visible = false;
                C1LineChart2.Visible = true;
                LabelState1.Visible = true;

                // Clear any previous data from the chart
                C1LineChart2.SeriesList.Clear();
                // Bindings are added once per column further down, so the old ones have to be
                // cleared or series from an earlier report would stay on the chart.
                C1LineChart2.DataBindings.Clear();

                string connStr = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;
                using (SqlConnection conn = new SqlConnection(connStr))
                {
                    // Execute the query and get the DataTable from it
                    SqlCommand comm = new SqlCommand(sql, conn);
                    comm.CommandTimeout = 1200;
                    SqlDataAdapter da = new SqlDataAdapter(comm);
                    DataTable dt = new DataTable();
                    da.Fill(dt);

                    // An empty result returns early with the chart hidden and a message in
                    // LabelState1, so no bindings are created.
                    if (dt.Rows.Count == 0)
                    {
                        C1LineChart2.Visible = false;
                        LabelState1.Text = "داده‌ای برای رسم نمودار وجود ندارد";
                        return;
                    }

                    // Gap filling runs column by column, and lastValid is reset for each column,
                    // so a value never carries over from another logger. Trace for one column
                    // holding null, 21.5, "", "x", 22: the result is 0, 21.5, 21.5, 21.5, 22.0. A
                    // blank or non-numeric cell before the first good value becomes 0.
                    for (int i = 2; i < dt.Columns.Count; i++)
                    {
                        //i=2 --> temp, i=3 --> humi,(i>3) --> other Devices Info
                        object lastValid = null;

                        foreach (DataRow row in dt.Rows)
                        {
                            object value = row[i];

                            if (value == DBNull.Value || value == null || string.IsNullOrWhiteSpace(value.ToString()))
                            {
                                // If value is empty, set to previous valid value or 0
                                if (lastValid != null)
                                {
                                    row[i] = lastValid;
                                }
                                else
                                {
                                    row[i] = 0;
                                }
                            }
                            else
                            {
                                // Validate numeric format
                                double temp;
                                if (double.TryParse(value.ToString(), out temp))
                                {
                                    // Good values are written back as double, so every series cell
                                    // the chart reads holds a number.
                                    row[i] = temp;
                                    lastValid = temp; // Update last valid value
                                }
                                else
                                {
                                    if (lastValid != null)
                                        row[i] = lastValid;
                                    else
                                        row[i] = 0;
                                }
                            }
                        }
                    }

                    // Bind this data to the chart
                    C1LineChart2.DataSource = dt;

                    // Adds one binding per data column. All bindings share "time" as a string X
                    // value, and the Y field is the column alias, a logger code followed by T or
                    // H.
                    for (int i = 2; i < dt.Columns.Count; i++)
                    {
                        //i=2 --> temp, i=3 --> humi,(i>3) --> other Devices Info
                        C1.Web.Wijmo.Controls.C1Chart.C1ChartBinding xBinding = new C1.Web.Wijmo.Controls.C1Chart.C1ChartBinding();
                        xBinding.XField = "time";
                        xBinding.XFieldType = C1.Web.Wijmo.Controls.C1Chart.ChartDataXFieldType.String;
                        xBinding.YField = dt.Columns[i].ColumnName;
                        xBinding.YFieldType = default(C1.Web.Wijmo.Controls.C1Chart.ChartDataYFieldType);
                        C1LineChart2.DataBindings.Add(xBinding);
                    }
                    C1LineChart2.DataBind();
                }
            }
            catch (Exception ex)
            {
                C1LineChart1.Visible = false;
                C1LineChart2.Visible = false;
                LabelState1.Text = "امکان رسم نمودار وجود ندارد: " + ex.Message;
            }


        }
        /// <summary>
        /// PDF export. Rebuilds the stored table as a styled temporary GridView, renders it to
        /// HTML, and lets iTextSharp's HTMLWorker turn that HTML into an A4 document written
        /// straight into the response as Logger.pdf.
        /// </summary>
        protected void Button3_Click(object sender, EventArgs e)
        {
            DataTable dt = (DataTable)ViewState["dtList"];
            System.Web.UI.WebControls.GridView GridView3 = new System.Web.UI.WebControls.GridView();
            GridView3.DataSource = dt;

            GridView3.Font.Size = 7;
            GridView3.CellPadding = -1;
            GridView3.BackColor = System.Drawing.Color.LightGray;
            GridView3.HeaderStyle.Font.Name = "Tahoma";
            GridView3.HeaderStyle.Font.Size = 6;
            GridView3.HeaderStyle.Font.Bold = true;
            GridView3.HeaderStyle.ForeColor = System.Drawing.Color.BlueViolet;
            GridView3.HeaderStyle.BorderWidth = 1;
            GridView3.CellSpacing = -1;
            GridView3.RowStyle.BorderStyle = BorderStyle.Dotted;
            GridView3.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center;

            GridView3.DataBind();
            // The response is cleared and buffered first so only PDF bytes reach the client.
            // Response.End below stops the rest of the page from rendering after Flush.
            Response.Clear();
            Response.Buffer = true;
            Response.Charset = "UTF-8";
            Response.ContentType = "application/pdf";
            Response.AddHeader("content-disposition", "attachment;filename=Logger.pdf");
            System.IO.StringWriter sw = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter hw = new System.Web.UI.HtmlTextWriter(sw);
            GridView3.RenderControl(hw);
            System.IO.StringReader sr = new System.IO.StringReader(sw.ToString());
            iTextSharp.text.Document pdfDoc = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4);
            iTextSharp.text.html.simpleparser.HTMLWorker htmlparser = new iTextSharp.text.html.simpleparser.HTMLWorker(pdfDoc);
            // The writer targets Response.OutputStream directly, so nothing else may be written to
            // the response once parsing starts.
            PdfWriter writer = PdfWriter.GetInstance(pdfDoc, Response.OutputStream);
            // The arguments are left, right, top and bottom in points: 30, 30, 60, 30. The page
            // handler's OnStartPage later sets top and bottom to 90 and 60.
            pdfDoc.SetMargins(30, 30, 60, 30);

            pdfDoc.Open();
            // Each page gets its header from OnEndPage and its footer from OnStartPage of this
            // handler.
            writer.PageEvent = new myPDFpgHandler();
            htmlparser.Parse(sr);
            // Close completes the PDF structure in the output stream, so it has to run before
            // Flush and End.
            pdfDoc.Close();
            Response.Flush();
            Response.End();
        }
        /// <summary>
        /// Page event handler that draws the same header and footer on every page. pdfContent only
        /// holds the writer's DirectContent between drawing calls.
        /// </summary>
        public class myPDFpgHandler : PdfPageEventHelper
        {
            PdfContentByte pdfContent;
            PdfTemplate template;
            protected BaseFont helv = null;
            BaseFont bf = null;
            /// <summary>
            /// Draws a borderless three-cell header row: logo on the left, report title in the
            /// centre, a second phrase on the right. A rule is drawn below it. On A4 (595 x 842
            /// points) the table is 575 wide, starts at x 10 with its top at y 837, and the rule
            /// runs from x 30 to x 545 at y 792.
            /// </summary>
            public override void OnEndPage(PdfWriter writer, Document document)
            {

                iTextSharp.text.Phrase phrase = new iTextSharp.text.Phrase("Temperature/Humidity Report", iTextSharp.text.FontFactory.GetFont("Arial", 11));
                iTextSharp.text.Phrase phrase2 = new iTextSharp.text.Phrase("Example Instruments", iTextSharp.text.FontFactory.GetFont("Tahoma", 6));

                iTextSharp.text.Image jpg;
                // The logo path is first tried with an extra backslash. If loading throws, it is
                // retried with the path joined without it.
                try
                {
                    jpg = iTextSharp.text.Image.GetInstance(HttpRuntime.AppDomainAppPath + "\\Img\\logo_2.png");
                }
                catch
                {
                    jpg = iTextSharp.text.Image.GetInstance(HttpRuntime.AppDomainAppPath + "Img\\logo_2.png");
                }

                iTextSharp.text.pdf.PdfPTable table = new iTextSharp.text.pdf.PdfPTable(3);
                jpg.ScalePercent(35f);
                jpg.SetAbsolutePosition(document.PageSize.Width - 50f - 500f, document.PageSize.Height - 780f - 300.6f);
                iTextSharp.text.pdf.PdfPCell cell = new iTextSharp.text.pdf.PdfPCell(jpg);
                iTextSharp.text.pdf.PdfPCell cell2 = new iTextSharp.text.pdf.PdfPCell(phrase);
                iTextSharp.text.pdf.PdfPCell cell3 = new iTextSharp.text.pdf.PdfPCell(phrase2);
                cell.HorizontalAlignment = 0;
                cell2.HorizontalAlignment = 1; //0=Left, 1=Centre, 2=Right
                cell3.HorizontalAlignment = 2;
                cell.Border = 0;
                cell2.Border = 0;
                cell3.Border = 0;
                cell.Indent = 0;
                cell2.Indent = 0;
                cell3.Indent = 0;
                table.AddCell(cell);
                table.AddCell(cell2);
                table.AddCell(cell3);
                table.SpacingAfter = 40f;
                table.TotalWidth = document.PageSize.Width - 20f;
                BaseFont titreBase = BaseFont.CreateFont("Times-Roman", "Cp1252", false);
                Font font = new Font(titreBase, 12, Font.ITALIC);
                // WriteSelectedRows(0, -1, ...) writes all rows at absolute coordinates on the
                // direct content, outside the document flow. The header uses no body space; only
                // the margins keep body text away from it.
                table.WriteSelectedRows(0, -1, 10, document.PageSize.Height - 5f, writer.DirectContent);
                pdfContent = writer.DirectContent;
                pdfContent.MoveTo(30, document.PageSize.Height - 50);
                pdfContent.LineTo(document.PageSize.Width - 50, document.PageSize.Height - 50);
                pdfContent.Stroke();
            }
            /// <summary>
            /// Draws a footer: one right-aligned, borderless cell in a 316-point-wide table.
            /// Passing table.TotalHeight as the top y puts the table's bottom edge at y 0, the
            /// bottom of the page. The method also sets the top and bottom margins to 90 and 60 so
            /// body text stays clear of the header rule and the footer.
            /// </summary>
            public override void OnStartPage(PdfWriter writer, Document document)
            {
                iTextSharp.text.Phrase phrase = new iTextSharp.text.Phrase("Temperature and Humidity Monitoring System © 2019  www.monitoring.example", iTextSharp.text.FontFactory.GetFont("Times New Roman", 8));
                PdfPTable table = new PdfPTable(1);
                PdfPCell cell2 = new PdfPCell(phrase);
                cell2.HorizontalAlignment = 2;
                cell2.Border = 0;
                table.TotalWidth = 316f;
                float[] widths = new float[] { 2f };
                // A single relative width gives the one column the whole 316 points.
                table.SetWidths(widths);
                table.AddCell(cell2);
                table.WriteSelectedRows(0, -1, 10, table.TotalHeight, writer.DirectContent);
                document.SetMargins(document.LeftMargin, document.RightMargin, 90f, 60f);
                pdfContent = writer.DirectContent;
                pdfContent.MoveTo(30, document.PageSize.Height - 50);
                pdfContent.Stroke();
            }
        }

        /// <summary>
        /// Excel export. Writes the stored table as an HTML table with an ms-excel content type,
        /// which Excel opens as a sheet. The file name is Report_ followed by day, month and year
        /// without zero padding. A missing table or any other error ends as a message in Label1.
        /// </summary>
        protected void Button2_Click(object sender, EventArgs e)
        {
            try
            {
                DataTable dt = (DataTable)ViewState["dtList"];
                if (dt == null)
                {
                    // Thrown only so the catch below shows it as the Label1 message.
                    throw new Exception("No Records to Export");
                }

                HttpContext.Current.Response.Clear();
                HttpContext.Current.Response.ClearContent();
                HttpContext.Current.Response.ClearHeaders();
                HttpContext.Current.Response.Buffer = true;
                HttpContext.Current.Response.ContentType = "application/ms-excel";

                HttpContext.Current.Response.Write("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\">");

                //sets the file name
                HttpContext.Current.Response.AddHeader("Content-Disposition", "attachment;filename=Report_" + DateTime.Now.Day.ToString() + "_" + DateTime.Now.Month.ToString() + "_" + DateTime.Now.Year.ToString() + ".xls");

                // UTF-8 charset and encoding keep the non-Latin header and cell text readable when
                // the sheet is opened.
                HttpContext.Current.Response.Charset = "utf-8";
                HttpContext.Current.Response.ContentEncoding = System.Text.Encoding.GetEncoding("utf-8");

                HttpContext.Current.Response.Write(@"<font style='font-size:10.0pt; font-family:Tahoma;'>");
                HttpContext.Current.Response.Write("<BR><BR>");
                HttpContext.Current.Response.Write("<Table border='1' bgColor='#ffffff' borderColor='#000000' cellSpacing='0' cellPadding='0' style='font-size:10.0pt; font-family:Calibri; background:white;'> <TR>");
                // Headers come from GridView2.Columns by index. Column j of the stored table must
                // match the j-th field Button1_Click added: Date, Time, then the T and H fields in
                // the order the query selected them. If Columns is shorter, this throws and the
                // error is reported.
                int columnscount = dt.Columns.Count;

                for (int j = 0; j < columnscount; j++)
                {      //write in new column
                    HttpContext.Current.Response.Write("<Td style='background:#65d3fc'>");
                    //Get column headers  and make it as bold in excel columns
                    HttpContext.Current.Response.Write("<B>");
                    HttpContext.Current.Response.Write(GridView2.Columns[j].HeaderText);
                    HttpContext.Current.Response.Write("</B>");
                    HttpContext.Current.Response.Write("</Td>");
                }
                HttpContext.Current.Response.Write("</TR>");

                // i counts rows from 1, so odd rows get #cbe8fe and even rows #e4f3f5, giving
                // alternating stripes.
                int i = 1;
                foreach (DataRow row in dt.Rows)
                {
                    //write in new row
                    HttpContext.Current.Response.Write("<TR>");
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        if (i % 2 == 0)
                            HttpContext.Current.Response.Write("<TD style='background:#e4f3f5'>");
                        else
                            HttpContext.Current.Response.Write("<TD style='background:#cbe8fe'>");

                        // Each value is written as its ToString text, so a DBNull becomes an empty
                        // cell.
                        HttpContext.Current.Response.Write(row[j].ToString());
                        HttpContext.Current.Response.Write("</Td>");
                    }

                    HttpContext.Current.Response.Write("</TR>");
                    i++;
                }
                HttpContext.Current.Response.Write("</Table>");
                HttpContext.Current.Response.Write("</font>");
                HttpContext.Current.Response.Flush();
                HttpContext.Current.Response.End();
            }
            catch (Exception e1)
            {
                Label1.Text = "امکان ساخت فایل اکسل وجود ندارد: " + e1.Message;
            }
        }

        /// <summary>
        /// Sends text to the current request as a file download. It clears the headers, sets the
        /// disposition and content type, writes the content and ends the response. Response.End
        /// ends the request, so no code after a call to this runs.
        /// </summary>
        public static void WriteAttachment(string FileName, string FileType, string content)
        {
            HttpResponse Response = System.Web.HttpContext.Current.Response;
            Response.ClearHeaders();
            Response.AppendHeader("Content-Disposition", "attachment; filename=" + FileName);
            Response.ContentType = FileType;
            Response.Write(content);
            Response.End();



        }

        /// <summary>
        /// Report button. Checks the input, adjusts dates and times, collects the logger codes in
        /// dtSql, builds the pivot SQL, and then shows the chart, the detail grid or the area
        /// summary. Every early return leaves its reason in Label1.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            // Numbers the join aliases t0, t1, … with one per added measure column, so every LEFT
            // JOIN in the pivot gets a unique alias.
            int TempHeaderIndex = 0;

            // && binds tighter than ||, so each time box is checked on its own. A non-empty value
            // shorter than five characters is refused: "9:05" fails, "09:05" passes. The emptiness
            // test trims but the length test does not.
            if (!(string.IsNullOrEmpty(txtFromTime.Text.Trim())) && (txtFromTime.Text.Length < 5) || !(string.IsNullOrEmpty(txtToTime.Text.Trim())) && (txtToTime.Text.Length < 5))
            {
                Label1.Text = "ساعت باید به این شکل نوشته شود: 23:06 یعنی برای ساعت و دقیقه حتما 2 کاراکتر ثبت شود.";

                return;
            }
            // The report is refused only when the project value is "0", the area value is "0" and
            // the device list is at index 0 together. Any one narrower choice lets it continue.
            if  (DropDownList3.SelectedValue == "0" && DropDownList2.SelectedValue == "0" && DropDownList1.SelectedIndex== 0)
            {
                Label1.Text = "برای مشاهده گزارش، انتخاب یک پروژه/شهر الزامی است.";

                return;
            }

            // ClearItems also hides CheckBoxList1; the end of this method shows it again in
            // device-list mode.
            ClearItems();
            // The chart reuses the pivot query built in the report branch below, so asking for a
            // graph also ticks the report box.
            if (chkGraph.Checked)
                chkReport.Checked = true;

            // With neither measure ticked, temperature is chosen so the pivot gets at least one
            // data column per logger.
            if ((!CheckBox1.Checked) && (!CheckBox2.Checked))
                CheckBox1.Checked = true;
            string strCurrentDate = db.CurrentDate();
            // double.Parse on these strings further down throws unless DateToString leaves digits
            // only. That call is outside any try, so bad input ends the request.
            db.DateToString(ref strCurrentDate);
            string strStartDate = txtFromDate.Text;
            db.DateToString(ref strStartDate);
            string strEndDate = txtToDate.Text;
            db.DateToString(ref strEndDate);

            // Single quotes are doubled because the times go into quoted SQL literals.
            string strStartTime = txtFromTime.Text.Replace("'", "''");
            string strEndTime = txtToTime.Text.Replace("'", "''");
            string strIntervalNo;

            // The interval option's text, such as a number followed by a unit word, decides the
            // sampling step in minutes.
            string intervalType = drpBox1.SelectedItem.ToString();

            // Regex.Split on every digit removes the digits, and joining with null gives back the
            // unit word. The next line keeps only the digits. "90 دقیقه" gives the unit "دقیقه"
            // and the number "90".
            string timeTypeInterval = string.Join(null, System.Text.RegularExpressions.Regex.Split(intervalType, "[\\d]"));
            string timeIntervalLeft = new string(intervalType.ToCharArray().Where(c => Char.IsDigit(c)).ToArray());
            switch (timeTypeInterval.Trim())
            {
                case "دقیقه":
                    strIntervalNo = timeIntervalLeft;
                    break;
                // The hour unit becomes minutes: "2 ساعت" gives 2 × 60 = 120.
                case "ساعت":
                    strIntervalNo = (int.Parse(timeIntervalLeft) * 60).ToString();
                    break;
                // The first option in Page_Load has no digits, so the step is 1 and the interval
                // filter keeps every minute.
                default:
                    strIntervalNo = "1";
                    break;
            }

            #region Time Comparison
            // An empty start time becomes midnight, and the textbox is updated so the page shows
            // the range actually used.
            if (string.IsNullOrEmpty(strStartTime))
            {
                strStartTime = "00:00";
                txtFromTime.Text = strStartTime;
            }
            // An empty end time becomes the current time padded to hh:mm. Hour 9 and minute 5 give
            // "09:05".
            if (string.IsNullOrEmpty(strEndTime))
            {
                string ftempHour = System.DateTime.Now.Hour.ToString();
                string ftempMinute = System.DateTime.Now.Minute.ToString();
                strEndTime = ((ftempHour.Length < 2) ? "0" + ftempHour : ftempHour) + ":" + ((ftempMinute.Length < 2) ? "0" + ftempMinute : ftempMinute);
                txtToTime.Text = strEndTime;
            }
            // A start date after today moves the whole range to today and updates the textboxes,
            // from 00:00 to the current time.
            if (double.Parse(strStartDate) > double.Parse(strCurrentDate))
            {
                strStartDate = strCurrentDate;
                txtFromDate.Text = db.CurrentDate();
                strEndDate = strCurrentDate;
                txtToDate.Text = db.CurrentDate();
                strStartTime = "00:00";
                txtFromTime.Text = strStartTime;
                string ftempHour = System.DateTime.Now.Hour.ToString();
                string ftempMinute = System.DateTime.Now.Minute.ToString();
                txtToTime.Text = ((ftempHour.Length < 2) ? "0" + ftempHour : ftempHour) + ":" + ((ftempMinute.Length < 2) ? "0" + ftempMinute : ftempMinute);
            }
            // An end date after today is clamped to today, and the end time box shows the current
            // time.
            if (double.Parse(strEndDate) > double.Parse(strCurrentDate))
            {
                strEndDate = strCurrentDate;
                txtToDate.Text = db.CurrentDate();
                string ftempHour = System.DateTime.Now.Hour.ToString();
                string ftempMinute = System.DateTime.Now.Minute.ToString();
                txtToTime.Text = ((ftempHour.Length < 2) ? "0" + ftempHour : ftempHour) + ":" + ((ftempMinute.Length < 2) ? "0" + ftempMinute : ftempMinute);
            }
            #endregion


            DataTable dtSql = new DataTable();
            string strSql = "";
            // Warning banner HTML for Literal1. Logger counts are appended to it once the summary
            // has run.
            string strInfo = "<div class='icWarning'>خروجی فایل های اکسل و PDF زمانی امکان دارد که شما گزینه مربوط به جدول گزارش را انتخاب کرده باشید.</div>";
            #region TimeAndDate
            // Device mode "0" (all devices) reads the logger codes from tblLogger according to the
            // area and project choice. The other mode takes the codes ticked in CheckBoxList1.
            // Both modes end with a single "code" column in dtSql.
            if (DropDownList1.SelectedValue == "0")
            {
                if (DropDownList2.SelectedIndex == 0)
                {
                    // A single area entry means Page_Load fixed the area for this user. That
                    // area's value is used even though the index is 0.
                    if (DropDownList2.Items.Count == 1)
                    {

                        using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
                        {
                            SqlCommand command = new SqlCommand("SELECT code from tblLogger where Area = " + DropDownList2.SelectedValue, con);
                            command.CommandTimeout = 1200;

                            SqlDataAdapter adap = new SqlDataAdapter(command);
                            try
                            {
                                con.Open();
                                adap.Fill(dtSql);
                                con.Close();
                            }
                            catch
                            {
                                Label1.Text = "دیتالاگر انتخاب نشده است";
                                return;
                            }
                        }
                    }
                    else
                    {
                        // When neither project nor area is chosen, the codes cover the session's
                        // whole system.
                        if (DropDownList3.SelectedValue == "0")
                        {
                            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
                            {
                                SqlCommand command = new SqlCommand("SELECT code from tblLogger where System = " + Session["AccessSystem"].ToString(), con);
                                command.CommandTimeout = 1200;

                                SqlDataAdapter adap = new SqlDataAdapter(command);
                                try
                                {
                                    con.Open();
                                    adap.Fill(dtSql);
                                    con.Close();
                                }
                                catch
                                {
                                    Label1.Text = "دیتالاگر انتخاب نشده است";
                                    return;
                                }
                            }
                        }
                        else
                        {
                            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
                            {
                                SqlCommand command = new SqlCommand("SELECT code from tblLogger where Project = " + DropDownList3.SelectedValue, con);
                                command.CommandTimeout = 1200;

                                SqlDataAdapter adap = new SqlDataAdapter(command);
                                try
                                {
                                    con.Open();
                                    adap.Fill(dtSql);
                                    con.Close();
                                }
                                catch
                                {
                                    Label1.Text = "دیتالاگر انتخاب نشده است";
                                    return;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // This branch keeps the default command timeout, unlike the other lookups.
                    using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
                    {
                        SqlCommand command = new SqlCommand("SELECT code from tblLogger where Area = " + DropDownList2.SelectedValue, con);

                        SqlDataAdapter adap = new SqlDataAdapter(command);
                        try
                        {
                            con.Open();
                            adap.Fill(dtSql);
                            con.Close();
                        }
                        catch
                        {
                            Label1.Text = "دیتالاگر انتخاب نشده است";
                            return;
                        }
                    }

                }
            }
            else
            {

                // li.Text holds the logger code and Value holds the id. The code is what tblLogs
                // is filtered by below.
                var queryResultcode = from ListItem li in CheckBoxList1.Items where li.Selected == true select li.Text;
                List<string> Listcode = queryResultcode.ToList();
                int Listcount = Listcode.Count;

                if (Listcount == 0)
                {
                    Label1.Text = "هیچ دستگاهی انتخاب نشده است. لطفا یک یا چند دستگاه را انتخاب کنید.";
                    return;
                }
                // Creates the same single "code" column the database lookups return, so later code
                // reads column 0 in both modes.
                dtSql.Columns.Add("code", typeof(string));

                foreach (string col in Listcode)
                {
                    DataRow dtrw = dtSql.NewRow();
                    dtrw[0] = col;
                    dtSql.Rows.Add(dtrw);
                }
            }
            #endregion
            try
            {
                // The pivot SQL is built only here. If neither report nor graph is ticked, strSql
                // stays empty.
                if (chkReport.Checked || chkGraph.Checked)
                {
                    // Rebuilds the grid's columns: Date and Time first, matching the first two
                    // columns the pivot selects. The measure fields are appended per logger below.
                    GridView2.Columns.Clear();


                    BoundField nb = new BoundField();
                    nb.HeaderText = "تاریخ";
                    nb.DataField = "Date";
                    GridView2.Columns.Add(nb);
                    nb = new BoundField();
                    nb.HeaderText = "ساعت";
                    nb.DataField = "Time";
                    GridView2.Columns.Add(nb);


                    // Fills QuickView and GridQuickReport with one row per logger that has
                    // readings in the range.
                    QuickReportMaker(strStartDate, strEndDate, strStartTime, strEndTime);

                    int reportedLoggerCount = QuickView.Rows.Count;


                    int loggerCount = dtSql.Rows.Count;
                    // No logger codes at all ends the request with a message before any pivot is
                    // built.
                    if (loggerCount == 0)
                    {
                        Label1.Text = "گزارشی برای نمایش وجود ندارد";
                        return;
                    }
                    // The "with report" count shown to the user is capped at the number of
                    // loggers. With 10 loggers and 12 summary rows, it shows 10.
                    if (reportedLoggerCount <= loggerCount)
                        strInfo += "<table class='tblLogger'><tr><td> تعداد کل دیتالاگرها: " + loggerCount.ToString() + "</td><td>&nbsp; &nbsp;</td><td>تعداد دیتالاگرهای دارای گزارش: " + reportedLoggerCount.ToString() + "</td></tr></table>";
                    else
                        strInfo += "<table class='tblLogger'><tr><td> تعداد کل دیتالاگرها: " + loggerCount.ToString() + "</td><td>&nbsp; &nbsp;</td><td>تعداد دیتالاگرهای دارای گزارش: " + loggerCount.ToString() + "</td></tr></table>";

                    if (reportedLoggerCount == 0)
                    {
                        Label1.Text = "گزارشی برای نمایش وجود ندارد";
                        return;
                    }
                    // If fewer loggers have readings than were collected, dtSql is replaced by the
                    // codes from QuickView's first column, so the pivot only gets columns for
                    // loggers with data. 5 collected and 3 reported leaves those 3 codes. If more
                    // are reported, only the count is capped and dtSql stays as it was.
                    if (loggerCount != reportedLoggerCount)
                    {
                        if (reportedLoggerCount > loggerCount)
                        {
                            reportedLoggerCount = loggerCount;
                        }
                        else
                        {
                            dtSql.Rows.Clear();
                            for (int i = 0; i != reportedLoggerCount; i++)
                            {
                                dtSql.Rows.Add(QuickView.Rows[i][0].ToString());
                            }
                        }
                    }


                    string mainQuery;
                    string headerPart;
                    string bodyPart;
                    string tailPart;
                    string orderPart;

                    // Skeleton of the pivot: tt is the set of distinct (date, time) pairs in
                    // range. Each logger and measure is LEFT JOINed onto it, the interval filter
                    // is applied, and the rows are sorted by date and time.
                    mainQuery = "select tt.Date, tt.time ";
                    // DATEDIFF(minute, 0, time) gives minutes since midnight, and only multiples
                    // of the step are kept. With a step of 30, 10:30 is 630 minutes and stays,
                    // while 10:45 is 645, leaves 15, and is dropped.
                    bodyPart = " where DATEDIFF(minute, 0, tt.time) % " + strIntervalNo + " = 0 ";
                    headerPart = "";
                    tailPart = "";
                    orderPart = " order by Date, time";

                    // There are three forms of the date window: a single day from the start time
                    // to the end time; two days whose numbers differ by 1; or a start day, whole
                    // middle days and an end day. The third form also gives the right rows for
                    // adjacent days whose numbers differ by more than 1, because the middle part
                    // then matches nothing.
                    if (strStartDate == strEndDate)
                    {
                        headerPart = " from (select distinct date, time from tblLogs where Date = '" + strStartDate + "' and Time >= '" + strStartTime + "' and Time <= '" + strEndTime + "') tt";
                    }
                    else if ((int.Parse(strEndDate) - int.Parse(strStartDate)) == 1)
                    {
                        headerPart = " from (select distinct date, time from tblLogs where (Date = '" + strStartDate + "' and Time >= '" + strStartTime + "') or (Date = '" + strEndDate + "' and Time <= '" + strEndTime + "')) tt";
                    }
                    else
                    {
                        headerPart = " from (select distinct date, time from tblLogs where (Date = '" + strStartDate + "' and Time >= '" + strStartTime + "') or (Date > '" + strStartDate + "' and Date < '" + strEndDate + "') or (Date = '" + strEndDate + "' and Time <= '" + strEndTime + "')) tt";
                    }

                    DataView tblDS = dtSql.DefaultView;
                    foreach (DataRowView row in tblDS)
                    {
                        string theCode = row.Row[0].ToString();

                        if ((CheckBox1.Checked))
                        {
                            string queryPart1;
                            string queryPart2;
                            string newColumnName;

                            // For code "L12" at index 0, the alias is t0, the selected column is
                            // [L12T] and the grid header is "L12.T".
                            queryPart1 = "t" + TempHeaderIndex.ToString();
                            newColumnName = theCode + "T";
                            mainQuery += "," + queryPart1 + ".[" + newColumnName + "]";

                            queryPart2 = "";

                            if (strStartDate == strEndDate)
                            {
                                // MAX merges several readings at the same date and time into one
                                // value. The subquery limits only by date; the time window comes
                                // from tt through the join.
                                queryPart2 = "(select Date, time, MAX(temp) as [" + newColumnName + "] from tbllogs where code = '" + theCode + "' and Date = '" + strStartDate + "' group by Date, time)";
                            }
                            else
                            {
                                queryPart2 = "(select Date, time, MAX(temp) as [" + newColumnName + "] from tbllogs where code = '" + theCode + "' and Date >= '" + strStartDate + "' and Date <= '" + strEndDate + "' group by Date, time)";
                            }

                            // LEFT JOIN keeps every tt timestamp even where this logger has no
                            // reading. NULL is left there for MakeCharts to fill.
                            tailPart = tailPart + " LEFT JOIN " + queryPart2 + " " + queryPart1 + " ON " + queryPart1 + ".date = tt.date AND " + queryPart1 + ".time = tt.time ";
                            TempHeaderIndex++;
                            nb = new BoundField();
                            nb.HeaderText = theCode + ".T";
                            nb.DataField = newColumnName;
                            GridView2.Columns.Add(nb);
                        }
                        // The humidity column uses suffix H and MAX(damp). TempHeaderIndex is
                        // shared with temperature, so with both ticked logger A gets t0 and t1 and
                        // logger B gets t2 and t3.
                        if (CheckBox2.Checked)
                        {
                            string queryPart1;
                            string queryPart2;
                            string newColumnName;

                            queryPart1 = "t" + TempHeaderIndex.ToString();
                            newColumnName = theCode + "H";
                            mainQuery += "," + queryPart1 + ".[" + newColumnName + "]";

                            queryPart2 = "";
                            if (strStartDate == strEndDate)
                            {
                                queryPart2 = "(select Date, time, MAX(damp) as [" + newColumnName + "] from tbllogs where code = '" + theCode + "' and Date = '" + strStartDate + "' group by Date, time)";
                            }
                            else
                            {
                                queryPart2 = "(select Date, time, MAX(damp) as [" + newColumnName + "] from tbllogs where code = '" + theCode + "' and Date >= '" + strStartDate + "' and Date <= '" + strEndDate + "' group by Date, time)";
                            }

                            tailPart = tailPart + " LEFT JOIN " + queryPart2 + " " + queryPart1 + " ON " + queryPart1 + ".date = tt.date AND " + queryPart1 + ".time = tt.time ";
                            TempHeaderIndex++;

                            nb = new BoundField();
                            nb.HeaderText = theCode + ".H";
                            nb.DataField = newColumnName;
                            GridView2.Columns.Add(nb);
                        }
                    }

                    // The WHERE part comes after all joins, so the interval filter applies to tt's
                    // time for every row.
                    strSql = mainQuery + headerPart + tailPart + bodyPart + orderPart;
                }

            }
            catch
            {
                // Any exception while building, such as int.Parse on a date or an empty summary
                // table, shows this message and stops before the outputs are shown.
                Label1.Text = "امکان مشاهده گزارش درخواست شده، وجود ندارد.";
                return;
            }

            // Shows the export and print controls and the result area. What fills them depends on
            // the checkboxes below.
            Button4.Visible = true;
            Button5.Visible = true;
            Button6.Visible = true;
            btnPrint.Visible = true;
            LabelState1.Visible = false;
            GridView2.Visible = true;
            Label1.Visible = true;
            Label2.Visible = true;
            Literal1.Text = strInfo;

            // The chart is drawn from the same pivot SQL that the detail grid would use.
            if (chkGraph.Checked)
            {
                LabelState1.Visible = true;
                MakeCharts(strSql);
            }
            // chkGraphTwo selects the detail grid, which also stores the export table. Without it,
            // the per-area daily summary is shown instead.
            if (chkGraphTwo.Checked)
            {
                Label1.Visible = true;
                MakeReport(strSql);
            }
            else
            {
                Label1.Visible = true;
                MakeReportMean();
            }

            // In device-list mode the checklist is shown again, since ClearItems hid it.
            if (DropDownList1.SelectedIndex != 0)
                CheckBoxList1.Visible = true;
        }

        /// <summary>
        /// Builds the per-logger summary: code, area, project, and the min, max and average of temp
        /// and damp over the exact date and time window. It fills QuickView and GridQuickReport,
        /// and afterwards writes the range into LabelStatus. A query error leaves QuickView
        /// unchanged from before the Fill and puts a message in Label1.
        /// </summary>
        private void QuickReportMaker(string fromDate, string toDate, string fromTime, string toTime)
        {
            string strSql = "";
            GridQuickReport.Visible = true;

            if ((fromDate == toDate))
            {
                // Both arms build the same text. The filter is the project id when the area value
                // is "0", and the area id otherwise.
                if (DropDownList3.SelectedIndex == 0)
                {
                    if (DropDownList2.SelectedValue == "0")
                        strSql = "SELECT tbllogger.code, tblArea.name as area,tblProjects.name as project, min(temp) as TempMin,Max(temp) as TempMax, Left(avg(temp),4) as Temp,min(damp) as DampMin,max(damp)as DampMax, Left(AVG(damp),4) as Damp FROM tblLogs,tblLogger,tblArea,tblProjects where tblLogger.Code = tblLogs.code and tbllogger.area = tblarea.id and tbllogger.project = tblprojects.id and  date='" +
                            toDate + "' and time>='" + fromTime + "' and time<='" + toTime + "' and tblprojects.id='" + DropDownList3.SelectedValue + "' group by tbllogger.code,tblArea.name,tblProjects.name";
                    else
                        strSql = "SELECT tbllogger.code, tblArea.name as area,tblProjects.name as project, min(temp) as TempMin,Max(temp) as TempMax, Left(avg(temp),4) as Temp,min(damp) as DampMin,max(damp)as DampMax, Left(AVG(damp),4) as Damp FROM tblLogs,tblLogger,tblArea,tblProjects where tblLogger.Code = tblLogs.code and tbllogger.area = tblarea.id and tbllogger.project = tblprojects.id and  date='" +
                            toDate + "' and time>='" + fromTime + "' and time<='" + toTime + "' and tblarea.id='" + DropDownList2.SelectedValue + "' group by tbllogger.code,tblArea.name,tblProjects.name";

                }
                else
                {
                    if (DropDownList2.SelectedValue == "0")
                        strSql = "SELECT tbllogger.code, tblArea.name as area,tblProjects.name as project, min(temp) as TempMin,Max(temp) as TempMax, Left(avg(temp),4) as Temp,min(damp) as DampMin,max(damp)as DampMax, Left(AVG(damp),4) as Damp FROM tblLogs,tblLogger,tblArea,tblProjects where tblLogger.Code = tblLogs.code and tbllogger.area = tblarea.id and tbllogger.project = tblprojects.id and  date='" +
                            toDate + "' and time>='" + fromTime + "' and time<='" + toTime + "' and tblprojects.id='" + DropDownList3.SelectedValue + "' group by tbllogger.code,tblArea.name,tblProjects.name";
                    else
                        strSql = "SELECT tbllogger.code, tblArea.name as area,tblProjects.name as project, min(temp) as TempMin,Max(temp) as TempMax, Left(avg(temp),4) as Temp,min(damp) as DampMin,max(damp)as DampMax, Left(AVG(damp),4) as Damp FROM tblLogs,tblLogger,tblArea,tblProjects where tblLogger.Code = tblLogs.code and tbllogger.area = tblarea.id and tbllogger.project = tblprojects.id and  date='" +
                            toDate + "' and time>='" + fromTime + "' and time<='" + toTime + "' and tblarea.id='" + DropDownList2.SelectedValue + "' group by tbllogger.code,tblArea.name,tblProjects.name";

                }
                using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
                {
                    SqlCommand command = new SqlCommand(strSql, con);
                    command.CommandTimeout = 1200;

                    SqlDataAdapter adap = new SqlDataAdapter(command);
                    try
                    {
                        con.Open();
                        // A new table is created before Fill, so rows from an earlier call never
                        // mix into this one.
                        QuickView = new DataTable();
                        adap.Fill(QuickView);

                        DataView dv = QuickView.DefaultView;
                        GridQuickReport.DataSource = dv;
                        GridQuickReport.DataBind();
                    }
                    catch
                    {
                        Label1.Text = "برای اطلاعات درخواست شده گزارشی موجود نیست";
                    }

                }
            }
            else
            {
                // For several days, three slices are combined with UNION ALL: the first day from
                // fromTime, the whole middle days, and the last day up to toTime. Each slice
                // returns per-code min, max, sums and a count N. The outer query takes the min of
                // the mins and the max of the maxes, and divides the summed sums by the summed
                // counts. Sums of 100 over 4 readings and 230 over 10 give 330/14, an average over
                // all 14 readings rather than an average of the two slice averages.
                strSql = "SELECT tbllogger.code, tblArea.name as area,tblProjects.name as project, MIN(s.tempmin) as TempMin, MAX(s.tempmax) as TempMax , Left(SUM(s.temp)/SUM(s.N),4) as Temp, MIN(s.dampmin) as DampMin, MAX(s.dampMax) as dampMax, Left(SUM(s.Damp)/SUM(s.N),4) as Damp from ( ";
                strSql += "select code, min(temp) as TempMin,Max(temp) as TempMax,sum(temp) as Temp,min(damp) as DampMin,max(damp)as DampMax,sum(damp) as Damp,count(*) as N from tblLogs  where date = '" + fromDate + "' and time >= '" + fromTime + "' group by code ";
                strSql += "union all select code, min(temp) as TempMin,Max(temp) as TempMax,sum(temp) as Temp,min(damp) as DampMin,max(damp)as DampMax,sum(damp) as Damp,count(*) as N from tblLogs  where date > '" + fromDate + "' and DATE< '" + toDate + "' group by code ";
                strSql += "union all select code, min(temp) as TempMin,Max(temp) as TempMax,sum(temp) as Temp,min(damp) as DampMin,max(damp)as DampMax,sum(damp) as Damp,count(*) as N from tblLogs  where date = '" + toDate + "' and time <= '" + toTime + "' group by code )s , tbllogger,tblArea,tblProjects ";
                strSql += "where tblLogger.Code = s.code and tbllogger.area = tblarea.id and tbllogger.project = tblprojects.id ";
                // With a project chosen, a chosen area or a single fixed area filters by area;
                // otherwise the filter is the project. With project "0", only an area filter can
                // apply, and without one every logger in the database is summarised.
                if (DropDownList3.SelectedValue != "0")
                {
                    if (DropDownList2.SelectedIndex != 0)
                        strSql += " and tblarea.id='" + DropDownList2.SelectedValue + "' ";
                    else
                    {
                        if (DropDownList2.Items.Count == 1)
                            strSql += " and tblarea.id='" + DropDownList2.SelectedValue + "' ";
                        else
                            strSql += " and tblProjects.id='" + DropDownList3.SelectedValue + "' ";

                    }

                }
                else
                {
                    if (DropDownList2.SelectedIndex != 0)
                        strSql += " and tblarea.id='" + DropDownList2.SelectedValue + "' ";
                    else
                    {
                        if (DropDownList2.Items.Count == 1)
                            strSql += " and tblarea.id='" + DropDownList2.SelectedValue + "' ";
                    }
                }
                // The outer GROUP BY merges the three slice rows of each logger into one.
                strSql += " group by tbllogger.code,tblArea.name,tblProjects.name";


                using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
                {
                    using (SqlCommand command = new SqlCommand(strSql, con))
                    {
                        using (SqlDataAdapter adap = new SqlDataAdapter(command))
                        {
                            try
                            {
                                con.Open();
                                QuickView = new DataTable();
                                adap.Fill(QuickView);

                                DataView dv = QuickView.DefaultView;
                                GridQuickReport.DataSource = dv;
                                GridQuickReport.DataBind();
                            }
                            catch
                            {
                                Label1.Text = "برای اطلاعات درخواست شده گزارشی موجود نیست";
                            }
                        }
                    }
                }

            }
            // Shows the range actually queried, including the defaults and clamps applied in
            // Button1_Click.
            LabelStatus.Visible = true;
            LabelStatus.Text = "گزارش وضعیت کلی دما و رطوبت از تاریخ " + fromDate + " ساعت " + fromTime + " تا تاریخ " + toDate + " ساعت " + toTime;
        }


        /// <summary>
        /// Refills the device checklist with the chosen area's loggers (text code, value id). At
        /// index 0 nothing is reloaded, so the earlier items stay in the list.
        /// </summary>
        protected void DropDownList2_SelectedIndexChanged(object sender, EventArgs e)
        {
            ClearItems();
            if (DropDownList2.SelectedIndex != 0)
            {
                string strsql = "select id,code from tbllogger where area = " + DropDownList2.SelectedValue;
                SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
                con.Open();
                CheckBoxList1.Items.Clear();

                SqlDataReader rdr;
                SqlCommand com = new SqlCommand(strsql, con);
                rdr = com.ExecuteReader();
                ListItem item = new ListItem();
                if (rdr.HasRows)
                {
                    while (rdr.Read())
                    {
                        item = new ListItem();
                        item.Text = rdr["code"].ToString();
                        item.Value = rdr["id"].ToString();
                        CheckBoxList1.Items.Add(item);
                    }
                }
                rdr.Close();
                con.Close();
            }
        }
        /// <summary>
        /// A disabled area list means Page_Load fixed the area for this user, so the area and
        /// device lists are left alone. Otherwise the areas and devices are reloaded for the chosen
        /// project, or for the whole system at index 0.
        /// </summary>
        protected void DropDownList3_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!DropDownList2.Enabled)
                return;
            ClearItems();
            if (DropDownList3.SelectedIndex != 0)
            {
                SetAllArea(DropDownList3.SelectedValue);
            }
            else
                SetAllArea("all");
        }

        /// <summary>
        /// The checklist is shown only in device-list mode (index other than 0). Button1_Click
        /// reads the ticked codes from it in that mode.
        /// </summary>
        protected void DropDownList1_SelectedIndexChanged(object sender, EventArgs e)
        {
            ClearItems();
            if (DropDownList1.SelectedIndex != 0)
                CheckBoxList1.Visible = true;
            else
                CheckBoxList1.Visible = false;
        }
        /// <summary>
        /// Hides the previous chart, grid and messages, and rebinds the grids to null so they
        /// render empty. GridQuickReport stays visible but empty.
        /// </summary>
        private void ClearItems()
        {
            C1LineChart1.Visible = false;
            C1LineChart2.Visible = false;
            GridView2.Visible = false;
            Label1.Text = "";
            LabelState1.Visible = false;
            CheckBoxList1.Visible = false;
            GridView2.DataSource = null;
            C1LineChart2.SeriesList.Clear();
            GridView2.DataBind();
            GridQuickReport.DataSource = null;
            GridViewMean.DataSource = null;
            GridViewMean.DataBind();
            GridQuickReport.DataBind();
        }

        /// <summary>
        /// Fills the device list and checklist for users whose area is fixed. The query uses the
        /// session area, or the project when the area is "all", or the whole system when both are
        /// "all".
        /// </summary>
        private void SetAllLogger()
        {
            string strsql = "select id,code from tbllogger where area = " + Session["AccessArea"].ToString();
            if (Session["AccessArea"].ToString().ToLower() == "all")
            {
                if (Session["AccessProject"].ToString().ToLower() == "all")
                {
                    strsql = "select id,code from tbllogger where system = " + Session["AccessSystem"].ToString();
                }
                else
                {
                    strsql = "select id,code from tbllogger where project = " + Session["AccessProject"].ToString();
                }
            }
            SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
            con.Open();
            DropDownList1.Items.Clear();
            CheckBoxList1.Items.Clear();

            SqlDataReader rdr;
            SqlCommand com = new SqlCommand(strsql, con);
            ListItem item = new ListItem();
            item.Text = "همه دستگاه ها";
            item.Value = "0";
            // The first entry has value "0", which Button1_Click reads as all devices. The second
            // is added from a string, so its value equals its text and is never "0".
            DropDownList1.Items.Add(item);
            DropDownList1.Items.Add("انتخاب از فهرست دستگاه ها");
            rdr = com.ExecuteReader();
            if (rdr.HasRows)
            {
                while (rdr.Read())
                {
                    item = new ListItem();
                    item.Text = rdr["code"].ToString();
                    item.Value = rdr["id"].ToString();
                    CheckBoxList1.Items.Add(item);

                }
            }
            rdr.Close();
            con.Close();
        }
        /// <summary>
        /// Fills the project list with "city - name" text and id values, headed by an "all" entry
        /// with value "0". Any exception, such as a missing session key, clears LoginUserID and
        /// sends the user to Login.aspx.
        /// </summary>
        private void SetAllProject()
        {
            try
            {
                DropDownList3.Enabled = true;
                string strsql = "select id,city + ' - ' + name as name from tblProjects where SYSTEM = " + Session["AccessSystem"].ToString();
                SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
                con.Open();
                DropDownList3.Items.Clear();

                SqlDataReader rdr;
                SqlCommand com = new SqlCommand(strsql, con);
                rdr = com.ExecuteReader();
                ListItem item = new ListItem();
                item.Text = "همه پروژه ها";
                item.Value = "0";
                DropDownList3.Items.Add(item);
                if (rdr.HasRows)
                {
                    while (rdr.Read())
                    {
                        item = new ListItem();
                        item.Text = rdr["name"].ToString();
                        item.Value = rdr["id"].ToString();
                        DropDownList3.Items.Add(item);
                    }
                }
                rdr.Close();
                con.Close();
            }
            catch
            {
                Session["LoginUserID"] = "";
                Response.Redirect("Login.aspx");
            }
        }
        /// <summary>
        /// Reloads the area list, the two fixed device-mode entries and the device checklist for
        /// one scope. An empty MYProject uses the session's AccessProject. A value of "all" in any
        /// letter case widens the lookup to the session's system. One connection is opened twice,
        /// once for areas and once for loggers.
        /// </summary>
        private void SetAllArea(string MYProject)
        {
            DropDownList2.Enabled = true;
            string strsql = "";
            if (!string.IsNullOrEmpty(MYProject))
            {
                // This text is built first and then replaced when MYProject is "all", so the check
                // below decides the final query.
                strsql = "select id,name from tblarea where project = " + MYProject;
                if (MYProject.ToLower() == "all")
                {
                    strsql = "select id,name from tblarea where system = " + Session["AccessSystem"].ToString();
                }
            }
            else
            {
                strsql = "select id,name from tblarea where project = " + Session["AccessProject"].ToString();
                if (Session["AccessProject"].ToString().ToLower() == "all")
                {
                    strsql = "select id,name from tblarea where system = " + Session["AccessSystem"].ToString();
                }
            }
            SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
            con.Open();
            DropDownList2.Items.Clear();
            // The device list and checklist are cleared too, because they belong to the old
            // project's areas.
            DropDownList1.Items.Clear();
            CheckBoxList1.Items.Clear();

            SqlDataReader rdr;
            SqlCommand com = new SqlCommand(strsql, con);
            rdr = com.ExecuteReader();
            ListItem item = new ListItem();
            item.Text = "همه انبارها";
            item.Value = "0";
            DropDownList2.Items.Add(item);
            if (rdr.HasRows)
            {
                while (rdr.Read())
                {
                    item = new ListItem();
                    item.Text = rdr["name"].ToString();
                    item.Value = rdr["id"].ToString();
                    DropDownList2.Items.Add(item);
                }
            }
            rdr.Close();
            con.Close();
            item = new ListItem();
            item.Text = "همه دستگاه ها";
            item.Value = "0";
            DropDownList1.Items.Add(item);
            DropDownList1.Items.Add("انتخاب از فهرست دستگاه ها");
            if (!string.IsNullOrEmpty(MYProject))
            {
                strsql = "select id,code from tbllogger where project = " + MYProject;
                if (MYProject.ToLower() == "all")
                {
                    strsql = "select id,code from tbllogger where system = " + Session["AccessSystem"].ToString();
                }
            }
            else
            {
                strsql = "select id,code from tbllogger where project = " + Session["AccessProject"].ToString();
                if (Session["AccessProject"].ToString().ToLower() == "all")
                {
                    strsql = "select id,code from tbllogger where system = " + Session["AccessSystem"].ToString();
                }
            }
            con.Open();
            com = new SqlCommand(strsql, con);
            rdr = com.ExecuteReader();
            if (rdr.HasRows)
            {
                while (rdr.Read())
                {
                    item = new ListItem();
                    item.Text = rdr["code"].ToString();
                    item.Value = rdr["id"].ToString();
                    CheckBoxList1.Items.Add(item);

                }
            }
            rdr.Close();
            con.Close();
        }

        /// <summary>
        /// Redirects to Login.aspx when LoginUserID is empty. On the first request it sets the
        /// default range (today, 00:00 to the current time), fills the interval options and chooses
        /// how to fill the selectors. Postbacks skip all of this, so the lists and their enabled
        /// states come back from view state.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(Session["LoginUserID"].ToString()))
                Response.Redirect("Login.aspx");
            else
            {
                if (!this.Page.IsPostBack)
                {
                    txtFromDate.Text = db.CurrentDate();
                    txtToDate.Text = db.CurrentDate();
                    txtFromTime.Text = "00:00";
                    string tempHour = System.DateTime.Now.Hour.ToString();
                    string tempMinute = System.DateTime.Now.Minute.ToString();
                    txtToTime.Text = ((tempHour.Length < 2) ? "0" + tempHour : tempHour) + ":" + ((tempMinute.Length < 2) ? "0" + tempMinute : tempMinute);
                    // The first option has no digits and maps to a one-minute step. The others are
                    // minutes or hours, with the hour values multiplied by 60 in Button1_Click.
                    drpBox1.Items.Add("همه");
                    drpBox1.Items.Add("5 دقیقه");
                    drpBox1.Items.Add("10 دقیقه");
                    drpBox1.Items.Add("15 دقیقه");
                    drpBox1.Items.Add("20 دقیقه");
                    drpBox1.Items.Add("30 دقیقه");
                    drpBox1.Items.Add("40 دقیقه");
                    drpBox1.Items.Add("45 دقیقه");
                    drpBox1.Items.Add("60 دقیقه");
                    drpBox1.Items.Add("90 دقیقه");
                    drpBox1.Items.Add("2 ساعت");
                    drpBox1.Items.Add("3 ساعت");
                    drpBox1.Items.Add("4 ساعت");
                    drpBox1.Items.Add("6 ساعت");
                    drpBox1.Items.Add("8 ساعت");
                    drpBox1.Items.Add("12 ساعت");
                    // Managers and admins get every project plus the areas of the session's
                    // AccessProject, or of the whole system when that is "all".
                    if ((Session["UserIsManager"].ToString() == "Yes") || (Session["UserIsAdmin"].ToString() == "Yes"))
                    {
                        Label AreaName = (Label)Master.FindControl("lblAreaName");
                        AreaName.Text = Session["LoginSystem"].ToString() + " - " + Session["LoginProject"].ToString() + " - " + Session["AddressArea"].ToString();
                        SetAllProject();
                        SetAllArea("");
                    }
                    else
                    {
                        // With all projects allowed, the area access decides: all areas, or one
                        // fixed and disabled area with its loggers.
                        if ((Session["AccessProject"].ToString().ToLower() == "all"))

                        {
                            SetAllProject();
                            if ((Session["AccessArea"].ToString().ToLower() == "all"))
                            {

                                Label AreaName = (Label)Master.FindControl("lblAreaName");
                                AreaName.Text = Session["LoginSystem"].ToString() + " - " + Session["LoginProject"].ToString() + " - " + Session["AddressArea"].ToString();
                                SetAllArea("");
                            }
                            else
                            {
                                ListItem item = new ListItem();
                                item.Text = Session["LoginArea"].ToString();
                                item.Value = Session["AccessArea"].ToString();
                                DropDownList2.Items.Add(item);
                                DropDownList2.Enabled = false;
                                SetAllLogger();
                            }
                        }
                        else
                        {
                            // With a fixed project, a user may see all of its areas, or one fixed
                            // area, or one fixed logger.
                            if ((Session["AccessArea"].ToString().ToLower() == "all"))
                            {
                                ListItem item = new ListItem();
                                item.Text = Session["LoginProject"].ToString();
                                item.Value = Session["AccessProject"].ToString();
                                DropDownList3.Items.Add(item);
                                DropDownList3.Enabled = false;

                                Label AreaName = (Label)Master.FindControl("lblAreaName");
                                AreaName.Text = Session["LoginSystem"].ToString() + " - " + Session["LoginProject"].ToString() + " - " + Session["AddressArea"].ToString();
                                SetAllArea(Session["AccessProject"].ToString());
                            }
                            else
                            {
                                // With all loggers of a fixed area, the project and area lists
                                // each hold one disabled entry, and SetAllLogger loads that area's
                                // devices.
                                if ((Session["AccessLogger"].ToString().ToLower() == "all"))
                                {

                                    Label AreaName = (Label)Master.FindControl("lblAreaName");
                                    AreaName.Text = Session["LoginSystem"].ToString() + " - " + Session["LoginArea"].ToString();
                                    ListItem item = new ListItem();
                                    item.Text = Session["LoginArea"].ToString();
                                    item.Value = Session["AccessArea"].ToString();
                                    DropDownList2.Items.Add(item);
                                    DropDownList2.Enabled = false;
                                    item = new ListItem();
                                    item.Text = Session["LoginProject"].ToString();
                                    item.Value = Session["AccessProject"].ToString();
                                    DropDownList3.Items.Add(item);
                                    DropDownList3.Enabled = false;
                                    SetAllLogger();

                                }
                                else
                                {
                                    Label AreaName = (Label)Master.FindControl("lblAreaName");
                                    AreaName.Text = Session["LoginSystem"].ToString() + " - " + Session["LoginArea"].ToString();
                                    ListItem item = new ListItem();
                                    item.Text = Session["LoginArea"].ToString();
                                    item.Value = Session["AccessArea"].ToString();
                                    DropDownList2.Items.Add(item);
                                    DropDownList2.Enabled = false;
                                    item = new ListItem();
                                    item.Text = Session["LoginProject"].ToString();
                                    item.Value = Session["AccessProject"].ToString();
                                    DropDownList3.Items.Add(item);
                                    DropDownList3.Enabled = false;
                                    // A single allowed logger is added from a string, so its value
                                    // is the logger code rather than "0", and the list is disabled
                                    // so it cannot change.
                                    DropDownList1.Items.Add(Session["AccessLogger"].ToString());
                                    DropDownList1.Enabled = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        protected void chkGraph_CheckedChanged(object sender, EventArgs e)
        {

        }
    }
}
