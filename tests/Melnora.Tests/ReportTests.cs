/*
 * Checks Report.aspx, QuickReport.aspx and Graph.aspx against the seeded loggers. It covers the
 * opening defaults, the project, area and logger choices, the summary, daily-mean and detailed
 * grids, the limits on held users, validation messages, and the Excel and PDF exports. ReportFor
 * and Range build the usual posts: admin's report page with a project chosen, and a range from a
 * given day to today ending at 23:59. The PDF bytes are read back with the pdftotext program,
 * which must be on the path.
 */
using System.Diagnostics;
using Xunit;

namespace Melnora.Tests;

[Collection("site")]
public class ReportTests
{
    /// <summary>
    /// The Label1 message expected when the range holds no readings.
    /// </summary>
    const string NoReport = "گزارشی برای نمایش وجود ندارد";
    readonly Site site;
    public ReportTests(Site site) { this.site = site; }

    /// <summary>
    /// Admin's login lands on the report page. Posting DropDownList3 as the target then selects the
    /// project there before any button is pressed.
    /// </summary>
    Browser ReportFor(string project)
    {
        var b = new Browser(site).Login("admin");
        return b.Post(new() { ["DropDownList3"] = project }, target: "DropDownList3");
    }

    /// <summary>
    /// from is written with Site.Jalali and the end is today at 23:59, while txtFromTime keeps its
    /// opening 00:00. extra, when given, adds one more field, such as a checkbox or the interval.
    /// </summary>
    static Dictionary<string, string> Range(DateTime from, string extra = null, string value = null)
    {
        var fields = new Dictionary<string, string> { ["txtFromDate"] = Site.Jalali(from), ["txtToDate"] = Site.Today, ["txtToTime"] = "23:59" };
        if (extra != null) fields[extra] = value;
        return fields;
    }

    [Fact]
    public void OpensWithTodayProjectsAreasLoggerChoicesAndIntervals()
    {
        var b = new Browser(site).Login("admin");
        Assert.Equal(Site.Today, b.ValueOf("txtFromDate"));
        Assert.Equal(Site.Today, b.ValueOf("txtToDate"));
        Assert.Equal("00:00", b.ValueOf("txtFromTime"));
        Assert.Matches(@"^\d\d:\d\d$", b.ValueOf("txtToTime"));
        // Admin sees the all-projects entry first, then both projects. DropDownList1 offers either
        // every logger or a pick from the checklist.
        Assert.Equal(new[] { "همه پروژه ها", "تهران - انبار مرکزی", "کرج - انبار غرب" }, b.Options("DropDownList3"));
        Assert.Contains("سالن یک", b.Options("DropDownList2"));
        Assert.Equal(new[] { "همه دستگاه ها", "انتخاب از فهرست دستگاه ها" }, b.Options("DropDownList1"));
        Assert.Contains("15 دقیقه", b.Options("drpBox1"));
        Assert.Equal("Login.aspx", new Browser(site).Get("Report.aspx").Page);
    }

    [Fact]
    public void ProjectAndAreaChoicesListTheirAreasAndLoggers()
    {
        // Project 2 lists only its own area. In checklist mode L9's label appears and L1's does
        // not. Turning </label> into < lets >L9< match the label text exactly.
        var b = ReportFor("2");
        Assert.Equal(new[] { "همه انبارها", "سالن غرب" }, b.Options("DropDownList2"));
        b.Post(new() { ["DropDownList1"] = "انتخاب از فهرست دستگاه ها" }, target: "DropDownList1");
        Assert.Contains(">L9<", b.Html.Replace("</label>", "<"));
        Assert.DoesNotContain(">L1<", b.Html.Replace("</label>", "<"));
        // Project 1 area 1 must give exactly two checklist items. CheckBoxList item ids start at
        // _0, so _1 must exist and _2 must not.
        b = ReportFor("1").Post(new() { ["DropDownList2"] = "1" }, target: "DropDownList2");
        b.Post(new() { ["DropDownList1"] = "انتخاب از فهرست دستگاه ها" }, target: "DropDownList1");
        Assert.Contains("CheckBoxList1_1", b.Html);
        Assert.DoesNotContain("CheckBoxList1_2", b.Html);
    }

    [Fact]
    public void ShowGivesSummaryAndDailyMeansOfTheProject()
    {
        // Today's summary is the header plus L1 and L2, 3 rows. L1 has a single reading, so min,
        // max and mean are all 20 and 50. Area 1's daily mean row has temperature 20/24/22 and
        // humidity 50/60/55. GridView2 stays empty because chkGraphTwo is not ticked.
        var b = ReportFor("1").Post(Range(DateTime.Now), "Button1");
        var summary = b.Grid("GridQuickReport");
        Assert.Equal(new[] { "code", "area", "project", "TempMin", "TempMax", "Temp", "DampMin", "DampMax", "Damp" }, summary[0]);
        Assert.Equal(new[] { "L1", "سالن یک", "انبار مرکزی", "20", "20", "20", "50", "50", "50" }, summary[1]);
        Assert.Equal("L2", summary[2][0]);
        Assert.Equal(3, summary.Count);
        var means = b.Grid("GridViewMean");
        Assert.Equal(new[] { "سالن یک", Site.Compact(DateTime.Now), "20", "24", "22", "50", "60", "55" }, means[1]);
        Assert.Empty(b.Grid("GridView2"));
        // From yesterday 09:00 to today 10:00, L1's mean temperature in column 5 must read 20.3.
        b = ReportFor("1").Post(new() { ["txtFromDate"] = Site.Jalali(DateTime.Now.AddDays(-1)), ["txtFromTime"] = "09:00", ["txtToTime"] = "10:00" }, "Button1");
        Assert.Equal("20.3", b.Grid("GridQuickReport")[1][5]);
    }

    [Fact]
    public void UsersHeldToAProjectOrAnAreaReportOnTheirOwnLoggers()
    {
        // L3 is added with a reading ten days back, inside the range. area1's report must still
        // count 2 loggers, with L1 and L2 columns only.
        site.Logger("L3", 1, 1, 3);
        site.Log("L3", DateTime.Now.AddDays(-10), "09:00", 40, 90);
        site.User("area1", "AreaUser", "1", "1", "1");
        var fields = Range(DateTime.Now.AddDays(-10), "chkGraphTwo", "on");
        var b = new Browser(site).Login("area1").Post(fields, "Button1");
        Assert.Contains("تعداد کل دیتالاگرها: 2", b.Html);
        Assert.Equal(new[] { "تاریخ", "ساعت", "L1.T", "L1.H", "L2.T", "L2.H" }, b.Grid("GridView2")[0]);
        // The same range posted by west must list L9 alone.
        b = new Browser(site).Login("west").Post(fields, "Button1");
        Assert.Equal(new[] { "L9" }, b.Grid("GridQuickReport").Skip(1).Select(r => r[0]));
        // anyproject has All as its project and can choose project 2. Even so, the area list has
        // one entry and the report counts the same two loggers.
        site.User("anyproject", "AreaUser", "1", "All", "1");
        b = new Browser(site).Login("anyproject").Post(new() { ["DropDownList3"] = "2" }, target: "DropDownList3");
        Assert.Single(b.Options("DropDownList2"));
        Assert.Contains("تعداد کل دیتالاگرها: 2", b.Post(fields, "Button1").Html);
    }

    [Fact]
    public void DetailedReportKeepsTheChosenIntervalOverSeveralDaysWithChart()
    {
        // From yesterday at 15-minute steps gives 9 rows per day starting 08:00, then 08:15. That
        // makes 1 header + 2×9 rows. With both chart boxes ticked the page has 4 polylines, and
        // the mean grid stays empty.
        var fields = Range(DateTime.Now.AddDays(-1), "drpBox1", "15 دقیقه");
        fields["chkGraphTwo"] = "on";
        fields["chkGraph"] = "on";
        var b = ReportFor("1").Post(fields, "Button1");
        var rows = b.Grid("GridView2");
        Assert.Equal(new[] { "تاریخ", "ساعت", "L1.T", "L1.H", "L2.T", "L2.H" }, rows[0]);
        Assert.Equal(new[] { Site.Compact(DateTime.Now.AddDays(-1)), "08:00", "21", "50", "25", "60" }, rows[1]);
        Assert.Equal("08:15", rows[2][1]);
        Assert.Equal(1 + 2 * 9, rows.Count);
        Assert.Equal(4, b.Html.Split("<polyline").Length - 1);
        Assert.Empty(b.Grid("GridViewMean"));
        // Posting CheckBox1 with no value drops the temperature columns and leaves only the .H
        // columns.
        fields["CheckBox1"] = null;
        b = ReportFor("1").Post(fields, "Button1");
        Assert.Equal(new[] { "تاریخ", "ساعت", "L1.H", "L2.H" }, b.Grid("GridView2")[0]);
    }

    [Fact]
    public void ChecklistChoiceReportsOnlyTheTickedLoggers()
    {
        var b = ReportFor("1").Post(new() { ["DropDownList1"] = "انتخاب از فهرست دستگاه ها" }, target: "DropDownList1");
        var fields = Range(DateTime.Now, "chkGraphTwo", "on");
        // CheckBoxList1$1 is the second checklist item, value 2, so only L2's columns are
        // reported.
        fields["CheckBoxList1$1"] = "2";
        b.Post(fields, "Button1");
        Assert.Equal(new[] { "تاریخ", "ساعت", "L2.T", "L2.H" }, b.Grid("GridView2")[0]);
    }

    [Fact]
    public void MistakesGetTheirMessages()
    {
        // Each mistake is posted on its own: a time without two digits, Button1 with no project,
        // checklist mode with nothing ticked, and a range in 1390 with no readings.
        var b = ReportFor("1").Post(new() { ["txtFromTime"] = "9:5" }, "Button1");
        Assert.Equal("ساعت باید به این شکل نوشته شود: 23:06 یعنی برای ساعت و دقیقه حتما 2 کاراکتر ثبت شود.", b.Of("Label1"));
        b = new Browser(site).Login("admin").Post(button: "Button1");
        Assert.Equal("برای مشاهده گزارش، انتخاب یک پروژه/شهر الزامی است.", b.Of("Label1"));
        b = ReportFor("1").Post(new() { ["DropDownList1"] = "انتخاب از فهرست دستگاه ها" }, target: "DropDownList1").Post(button: "Button1");
        Assert.Equal("هیچ دستگاهی انتخاب نشده است. لطفا یک یا چند دستگاه را انتخاب کنید.", b.Of("Label1"));
        b = ReportFor("1").Post(new() { ["txtFromDate"] = "1390/01/01", ["txtToDate"] = "1390/01/05" }, "Button1");
        Assert.Equal(NoReport, b.Of("Label1"));
    }

    [Fact]
    public void ExcelAndPdfExportTheDetailedGrid()
    {
        // The Excel export is HTML table text sent as an attachment. For today it has 1 header row
        // plus 25 rows, with the time cells shaded.
        var b = ReportFor("1").Post(Range(DateTime.Now, "chkGraphTwo", "on"), "Button1");
        b.Post(button: "Button2");
        Assert.Equal("application/ms-excel", b.Response.Content.Headers.ContentType.MediaType);
        Assert.StartsWith("attachment", b.Response.Content.Headers.GetValues("Content-Disposition").First());
        Assert.Contains("<B>L1.T</B>", b.Html);
        Assert.Equal(1 + 25, System.Text.RegularExpressions.Regex.Matches(b.Html, "<TR>").Count);
        Assert.Contains("<TD style='background:#cbe8fe'>10:00</Td>", b.Html);

        // The PDF must begin with %PDF. Given - as its output, pdftotext writes the text to
        // standard output.
        b = ReportFor("1").Post(Range(DateTime.Now, "chkGraphTwo", "on"), "Button1").Post(button: "Button3");
        Assert.Equal("application/pdf", b.Response.Content.Headers.ContentType.MediaType);
        Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(b.Body, 0, 4));
        string file = Path.GetTempFileName();
        File.WriteAllBytes(file, b.Body);
        var pdftotext = Process.Start(new ProcessStartInfo("pdftotext", $"{file} -") { RedirectStandardOutput = true });
        string text = pdftotext.StandardOutput.ReadToEnd();
        Assert.Contains("Temperature/Humidity Report", text);
        Assert.Contains("09:55", text);
        Assert.Contains(Site.Compact(DateTime.Now), text);

        // The recursive CTE counts n from 0 to 239, giving PDF1 one reading per minute from 00:00
        // to 03:59 on 14000101; for example n = 75 gives 01:15. These 240 rows run over several
        // pages, so pages 2 and 3 must show the same number of hh:mm times.
        site.Logger("PDF1", 1, 2, 2);
        site.Sql("with recursive m(n) as (select 0 union all select n + 1 from m where n < 239) " +
            "insert into tbllogs select 'x', '14000101', printf('%02d:%02d', n / 60, n % 60), 'PDF1', 20, 50 from m");
        // The form's 1400/01/01 selects the readings stored under 14000101 for project 2.
        b = ReportFor("2").Post(new() { ["txtFromDate"] = "1400/01/01", ["txtToDate"] = "1400/01/01", ["txtToTime"] = "23:59", ["chkGraphTwo"] = "on" }, "Button1");
        File.WriteAllBytes(file, b.Post(button: "Button3").Body);
        int RowsOnPage(int page) => System.Text.RegularExpressions.Regex.Matches(
            Process.Start(new ProcessStartInfo("pdftotext", $"-f {page} -l {page} {file} -") { RedirectStandardOutput = true }).StandardOutput.ReadToEnd(), @"\d\d:\d\d").Count;
        Assert.Equal(RowsOnPage(2), RowsOnPage(3));
    }

    [Fact]
    public void QuickReportSummarisesEveryLoggerForOneDayOrARange()
    {
        // With the default dates the quick report covers today, and the codes starting with L must
        // be L1, L2 and L9 once sorted. Widening the range to two days back makes L1's max 22 and
        // mean 21.
        var b = new Browser(site).Login("admin").Get("QuickReport.aspx");
        b.Post(new() { ["txtToTime"] = "23:59" }, "Button1");
        var rows = b.Grid("GridView1");
        Assert.Equal(new[] { "L1", "L2", "L9" }, rows.Skip(1).Select(r => r[0]).Where(c => c.StartsWith("L")).OrderBy(c => c));
        Assert.Equal(new[] { "L1", "سالن یک", "انبار مرکزی", "20", "20", "20", "50", "50", "50" }, rows.First(r => r[0] == "L1"));
        b.Post(new() { ["txtFromDate"] = Site.Jalali(DateTime.Now.AddDays(-2)), ["txtToTime"] = "23:59" }, "Button1");
        Assert.Equal(new[] { "L1", "سالن یک", "انبار مرکزی", "20", "22", "21", "50", "50", "50" }, b.Grid("GridView1").First(r => r[0] == "L1"));
        // A range in 1499 must come back with both dates reset to today.
        b.Post(new() { ["txtFromDate"] = "1499/01/01", ["txtToDate"] = "1499/01/02" }, "Button1");
        Assert.Equal(Site.Today, b.ValueOf("txtFromDate"));
        Assert.Equal(Site.Today, b.ValueOf("txtToDate"));
        // From and to both at 10:00 must still include L1's 10:00 reading.
        b.Post(new() { ["txtFromTime"] = "10:00", ["txtToTime"] = "10:00" }, "Button1");
        Assert.Contains(b.Grid("GridView1"), r => r[0] == "L1");
        b.Post(new() { ["txtFromDate"] = Site.Jalali(DateTime.Now.AddDays(-1)), ["txtFromTime"] = "09:00", ["txtToTime"] = "10:00" }, "Button1");
        Assert.Equal("20.3", b.Grid("GridView1").First(r => r[0] == "L1")[5]);
    }

    [Fact]
    public void GraphOpensWithTheSystemName()
    {
        // Graph.aspx shows the system name and sends anonymous visits to Login.aspx.
        Assert.Equal("ملنورا", new Browser(site).Login("admin").Get("Graph.aspx").Of("lblSystemName"));
        Assert.Equal("Login.aspx", new Browser(site).Get("Graph.aspx").Page);
    }
}
