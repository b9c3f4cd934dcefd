/*
 * Checks the level-silo pages and the logs web service. This covers SiloMonitor.aspx's last
 * reading and check button, SiloReport.aspx's grid, chart, Excel export and access limits,
 * ReportNew.aspx's grid, and TableLogs1.asmx answering JSON and SOAP posts. Seeded silo 3 has
 * readings and silo 4 has none. Most tests act as admin through Manager, while held users are made
 * with site.User.
 */
using System.Net.Http.Headers;
using Xunit;

namespace Melnora.Tests;

[Collection("site")]
public class SiloTests
{
    readonly Site site;
    public SiloTests(Site site) { this.site = site; }

    Browser Manager(string page) => new Browser(site).Login("admin").Get(page);

    [Fact]
    public void SiloMonitorShowsTheLastReadingOfASilo()
    {
        // Only the two silos are listed. Silo 3 shows its fixed data, today's last check at 03:00,
        // a percentage with two decimals and 2 chart polylines. Silo 4 shows the failure text.
        var b = Manager("SiloMonitor.aspx");
        Assert.Equal(new[] { "سیلو الف", "سیلو ب" }, b.Options("DropDownList2"));
        b.Post(new() { ["DropDownList2"] = "3" }, "Button1");
        string text = b.Text;
        Assert.Contains("نام سیلو: سیلو الف", text);
        Assert.Contains("قطر سیلو: 6000 میلیمتر", text);
        Assert.Contains("نوع ماده: گندم", text);
        Assert.Contains("چگالی: 750", text);
        Assert.Contains("حجم کل سیلو: 302 متر مکعب", text);
        Assert.Contains($"آخرین بررسی سطح و وزن: {Site.Today} 03:00", text);
        Assert.Contains("آخرین وضعیت: در حال پر شدن", text);
        Assert.Contains("ارتفاع سطح فعلی: 6300 میلیمتر", text);
        Assert.Contains("70.00 %", text);
        Assert.Equal("عالی", b.Of("lblMessage"));
        Assert.Equal(2, b.Html.Split("<polyline").Length - 1);
        b.Post(new() { ["DropDownList2"] = "4" }, "Button1");
        Assert.Contains("فراخوانی اطلاعات مقدور نیست", b.Text);
        Assert.Equal("Login.aspx", new Browser(site).Get("SiloMonitor.aspx").Page);
    }

    [Fact]
    public void SiloMonitorButtonsQueueACheckAndOpenTheReport()
    {
        // btnNewCheck must queue exactly one active AA55 hex command and move to
        // SiloCheck.aspx?Run=3. Only the URL part after the last slash is compared.
        var b = Manager("SiloMonitor.aspx").Post(new() { ["DropDownList2"] = "3" }, "btnNewCheck");
        Assert.Equal("SiloCheck.aspx?Run=3", b.Url.Substring(b.Url.LastIndexOf('/') + 1));
        Assert.Equal(1L, site.Scalar("select count(*) from tblcommands where command = 'AA55' and ishex = '1' and active = '1'"));
        // Opening SiloCheck.aspx with Run=1 leads back to SiloMonitor.aspx, and btnReporter opens
        // SiloReport.aspx.
        Assert.Equal("SiloMonitor.aspx", b.Get("SiloCheck.aspx?Run=1").Page);
        Assert.Equal("SiloReport.aspx", Manager("SiloMonitor.aspx").Post(button: "btnReporter").Page);
    }

    [Fact]
    public void SiloReportListsReadingsAndExportsThem()
    {
        // Project 1, silo 3, up to 23:59 gives a header plus 3 readings, the first 71 at 01:00.
        // The Excel export keeps the header cells in order and the same 4 rows.
        var b = Manager("SiloReport.aspx").Post(new() { ["DropDownList3"] = "1" }, target: "DropDownList3");
        b.Post(new() { ["drpSiloSelect"] = "3", ["txtToTime"] = "23:59" }, "BtnReport");
        var rows = b.Grid("GridView2");
        Assert.Equal(new[] { "نام مخزن", "کد سنسور", "وزن غله", "تاریخ", "ساعت" }, rows[0]);
        Assert.Equal(new[] { "سیلو الف", "LS01", "71", Site.Today, "01:00" }, rows[1]);
        Assert.Equal(4, rows.Count);
        Assert.Equal(2, b.Html.Split("<polyline").Length - 1);
        b.Post(button: "btnExcel");
        Assert.Equal("application/ms-excel", b.Response.Content.Headers.ContentType.MediaType);
        Assert.Contains("<B>نام مخزن</B></Td><Td style='background:#65d3fc'><B>کد سنسور</B>", b.Html);
        Assert.Contains("<B>ساعت</B></Td></TR>", b.Html);
        Assert.Contains("</Table>", b.Html);
        Assert.Equal(4, System.Text.RegularExpressions.Regex.Matches(b.Html, "<TR>").Count);
    }

    [Fact]
    public void SiloReportChecksProjectAndTime()
    {
        // Without a project, BtnReport gives the project-required message. A time without two
        // digits gives the format message.
        Assert.Equal("برای مشاهده گزارش، انتخاب یک پروژه/شهر الزامی است.", Manager("SiloReport.aspx").Post(button: "BtnReport").Of("Label1"));
        var b = Manager("SiloReport.aspx").Post(new() { ["DropDownList3"] = "1" }, target: "DropDownList3");
        Assert.Equal("ساعت باید به این شکل نوشته شود: 23:06 یعنی برای ساعت و دقیقه حتما 2 کاراکتر ثبت شود.",
            b.Post(new() { ["txtFromTime"] = "9:5" }, "BtnReport").Of("Label1"));
        // 02:00 to 02:30 must keep only the 02:00 reading.
        b.Post(new() { ["drpSiloSelect"] = "3", ["txtFromTime"] = "02:00", ["txtToTime"] = "02:30" }, "BtnReport");
        Assert.Equal(new[] { "02:00" }, b.Grid("GridView2").Skip(1).Select(r => r[4]));
        // level1, made with 1, 1, All, needs no project choice and sees the same 4 rows. level3,
        // made with 1, All, 3, gets a single silo choice.
        site.User("level1", "User", "1", "1", "All");
        b = new Browser(site).Login("level1").Get("SiloReport.aspx").Post(new() { ["drpSiloSelect"] = "3", ["txtToTime"] = "23:59" }, "BtnReport");
        Assert.Equal(4, b.Grid("GridView2").Count);
        site.User("level3", "User", "1", "All", "3");
        b = new Browser(site).Login("level3").Get("SiloReport.aspx").Post(new() { ["DropDownList3"] = "1" }, target: "DropDownList3");
        Assert.Single(b.Options("drpSiloSelect"));
    }

    [Fact]
    public void ReportNewFillsItsGridWithTheLogs()
    {
        // ReportNew.aspx opens without login, and its grid first holds one empty row. After
        // Button1 it lists over 100 logs starting two days back at 08:00.
        var b = new Browser(site).Get("ReportNew.aspx");
        var rows = b.Grid("gvCustomers");
        Assert.Equal(new[] { "date", "time", "code", "temp", "damp" }, rows[0]);
        Assert.All(rows[1], cell => Assert.Equal("", cell));
        rows = b.Post(button: "Button1").Grid("gvCustomers");
        Assert.Equal(new[] { Site.Compact(DateTime.Now.AddDays(-2)), "08:00" }, rows[1].Take(2));
        Assert.True(rows.Count > 100);
    }

    [Fact]
    public void LogsServiceAnswersSoapAndJson()
    {
        var http = new HttpClient();
        // The JSON answer wraps today's 08:00 L9 row in d, with every value as a string. An
        // unknown code gives d null.
        var json = http.PostAsync(site.BaseUrl + "TableLogs1.asmx/GetLogs", new StringContent("{\"code\":\"L9\"}", System.Text.Encoding.UTF8, "application/json")).Result;
        string day = Site.Compact(DateTime.Now);
        Assert.Equal($"{{\"d\":{{\"LocalDate\":\"x\",\"Date\":\"{day}\",\"Time\":\"08:00\",\"Code\":\"L9\",\"Temp\":\"30\",\"Damp\":\"70\"}}}}", json.Content.ReadAsStringAsync().Result);
        var unknown = http.PostAsync(site.BaseUrl + "TableLogs1.asmx/GetLogs", new StringContent("{\"code\":\"NONE\"}", System.Text.Encoding.UTF8, "application/json")).Result;
        Assert.Equal("{\"d\":null}", unknown.Content.ReadAsStringAsync().Result);
        // The SOAP call names GetLogs in both the SOAPAction header and the body element. The
        // answer carries the same fields as elements of GetLogsResult.
        var soap = new StringContent("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
            "<GetLogs xmlns=\"http://tempuri.org/\"><code>L9</code></GetLogs></soap:Body></soap:Envelope>", System.Text.Encoding.UTF8, "text/xml");
        soap.Headers.Add("SOAPAction", "\"http://tempuri.org/GetLogs\"");
        string answer = http.PostAsync(site.BaseUrl + "TableLogs1.asmx", soap).Result.Content.ReadAsStringAsync().Result;
        Assert.Contains($"<GetLogsResult><LocalDate>x</LocalDate><Date>{day}</Date><Time>08:00</Time><Code>L9</Code><Temp>30</Temp><Damp>70</Damp></GetLogsResult>", answer);
    }
}
