/*
 * Checks the monitoring pages. These are Monitor.aspx with today's readings and its panel buttons,
 * the silo view with its lines, report cells and fan control, and Offline.aspx importing card
 * lines from an upload or from a file on the server. Browsers log in as seeded accounts or as
 * users made with site.User. Results are checked in labels, grids and raw HTML, and in tbllogs and
 * tblsilo through site.Scalar. Two tests change shared state: the fan test deletes the tblsilo row
 * and puts it back in finally, and the drive test writes and deletes /data.txt at the filesystem
 * root.
 */
using Xunit;

namespace Melnora.Tests;

[Collection("site")]
public class MonitorTests
{
    readonly Site site;
    public MonitorTests(Site site) { this.site = site; }

    /// <summary>
    /// Today as yyyy/MM/dd in the invariant culture, the date form the card lines are written in.
    /// The same readings are then counted in tbllogs under Site.Compact(DateTime.Now).
    /// </summary>
    static string Gregorian => DateTime.Now.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture);

    [Fact]
    public void PanelButtonsOpenTheMonitoringPages()
    {
        var b = new Browser(site).Login("admin");
        // Each click starts from a fresh Get of Monitor.aspx, so every button is pressed from the
        // panel page.
        Assert.Equal("Monitor.aspx", b.Get("Monitor.aspx").Post(button: "Button1").Page);
        Assert.Equal("MonitorNew.aspx", b.Get("Monitor.aspx").Post(button: "Button2").Page);
        Assert.Equal("Offline.aspx", b.Get("Monitor.aspx").Post(button: "Button3").Page);
    }

    [Fact]
    public void MonitorShowsTodaysLatestReadingsWithinTheUsersAccess()
    {
        var rows = new Browser(site).Login("admin").Get("Monitor.aspx").Grid("GridView1");
        // After the header, L1's 10:00 reading today must appear as a whole row. Codes beginning
        // S01, the cell codes seen in the silo report, must stay off this grid.
        Assert.Equal(new[] { "تاریخ", "ساعت", "کد دستگاه", "دما", "رطوبت", "انبار", "شهر" }, rows[0]);
        Assert.Contains(new List<string> { Site.Compact(DateTime.Now), "10:00", "L1", "20", "50", "سالن یک", "تهران" }, rows);
        Assert.Contains(rows, r => r[2] == "L9" && r[6] == "کرج");
        Assert.DoesNotContain(rows, r => r[2].StartsWith("S01"));
        // west must see L9 but not L1.
        var west = new Browser(site).Login("west").Get("Monitor.aspx").Grid("GridView1");
        Assert.Contains(west, r => r[2] == "L9");
        Assert.DoesNotContain(west, r => r[2] == "L1");
        // The silo account is sent from Monitor.aspx to MonitorNew.aspx, and an anonymous visit
        // goes to Login.aspx.
        Assert.Equal("MonitorNew.aspx", new Browser(site).Login("silo").Get("Monitor.aspx").Page);
        Assert.Equal("Login.aspx", new Browser(site).Get("Monitor.aspx").Page);
    }

    /// <summary>
    /// Logs in as silo and picks an area by posting DropDownList2 as the target. Areas 5 and 6 are
    /// the two silos used in these tests.
    /// </summary>
    Browser Silo(string area)
    {
        var b = new Browser(site).Login("silo");
        return b.Post(new() { ["DropDownList2"] = area }, target: "DropDownList2");
    }

    [Fact]
    public void ChoosingASiloShowsItsLines()
    {
        var b = Silo("5");
        // Area 5 shows three lines, both in lblLines and as the Silo3 class. Area 6 renders with
        // Silo2.
        Assert.Equal("تعداد لاین: 3", b.Of("lblLines"));
        Assert.Contains("class=\"Silo3\"", b.Html);
        Assert.Contains("class=\"Silo2\"", Silo("6").Html);
    }

    [Fact]
    public void SiloReportFillsLevelsCellsFanAndChart()
    {
        // Area 5's report gives level 1 min/max/avg 11/31/21 and level 6 16/36/26. The cells s11
        // and s51 read 16 and 36.
        var b = Silo("5").Post(button: "btnReport");
        Assert.Equal(("11", "31", "21"), (b.Of("min1"), b.Of("max1"), b.Of("avg1")));
        Assert.Equal(("16", "36", "26"), (b.Of("min6"), b.Of("max6"), b.Of("avg6")));
        Assert.Equal("23.5 °C", b.Of("lblCurrent"));
        Assert.Equal("16", b.Of("s11"));
        // The s11 span carries its cell code and value in its title and a colour in its style. Its
        // id has the ctl00_ContentPlaceHolder1_ prefix of content-page controls.
        Assert.Contains("id=\"ctl00_ContentPlaceHolder1_s11\" title=\"S01L1-6: 16\" style=\"color:#00DCFF;\"", b.Html);
        Assert.Equal("36", b.Of("s51"));
        // The fan label joins the stored date and time with two underscores. The 18 polylines are
        // counted from the page's chart. Area 6 has no report data and shows the Label2 message
        // instead.
        Assert.Equal("1405/01/01__07:00", b.Of("lblFan"));
        Assert.Contains("img/siloFan.gif", b.Html);
        Assert.Equal(18, b.Html.Split("<polyline").Length - 1);
        Assert.Equal("امکان دریافت اطلاعات میسر نیست. منتظر دریافت اطلاعات باشید", Silo("6").Post(button: "btnReport").Of("Label2"));
    }

    [Fact]
    public void FanButtonsSwitchTheFanUntilNoFanIsControlled()
    {
        // Button1 must set the status to ON and write an hh:mm time into extra. Button2 must set
        // it back to OFF. Both are read from the single row that the finally block restores.
        var b = Silo("5");
        b.Post(button: "Button1");
        Assert.Equal("ON", site.Scalar("select status from tblsilo"));
        Assert.Matches(@"^\d\d:\d\d$", (string)site.Scalar("select extra from tblsilo"));
        b.Post(button: "Button2");
        Assert.Equal("OFF", site.Scalar("select status from tblsilo"));
        // With tblsilo emptied, the page must report no fan control and drop the fan button. The
        // button's full posted name is built from btnReport's, so the check covers its whole
        // control name.
        site.Sql("delete from tblsilo");
        try
        {
            b.Post(button: "btnReport");
            Assert.Equal("کنترل فن فعال نیست", b.Of("lblFan"));
            Assert.DoesNotContain(b.Name("btnReport").Replace("btnReport", "Button1"), b.Html);
        }
        finally
        {
            // Restores the row even if an assertion above failed, so later tests in the shared
            // site still find a fan row.
            site.Sql("insert into tblsilo values('OFF','07:00','true','1405/01/01','07:00')");
        }
    }

    [Fact]
    public void UserHeldToOneSiloSeesItAndItsReport()
    {
        // silo5 is created with the values 2, 3 and 5. Its area and project lists must each hold
        // one entry, and its report must match the one admin sees for area 5.
        site.User("silo5", "User", "2", "3", "5");
        var b = new Browser(site).Login("silo5");
        Assert.Equal(new[] { "سیلو یک" }, b.Options("DropDownList2"));
        Assert.Equal(new[] { "سیلو شرق" }, b.Options("DropDownList3"));
        b.Post(button: "btnReport");
        Assert.Equal(("11", "31", "21"), (b.Of("min1"), b.Of("max1"), b.Of("avg1")));
        Assert.Contains("title=\"S01L1-6: 16\"", b.Html);
        // silo6 has All in place of a fixed area. Choosing project 3 must still leave a single
        // silo in DropDownList2.
        site.User("silo6", "User", "2", "All", "6");
        b = new Browser(site).Login("silo6").Post(new() { ["DropDownList3"] = "3" }, target: "DropDownList3");
        Assert.Single(b.Options("DropDownList2"));
    }

    Browser Offline() => new Browser(site).Login("admin").Get("Offline.aspx");

    [Fact]
    public void UploadedCardIsImportedAndShows()
    {
        // CARD01 is registered first, so this import runs without chkNewLogger, unlike the
        // four-sensor card below.
        site.Logger("CARD01", 1, 2, 2);
        var b = Offline().Post(new() { ["Source"] = "RadioButton3" }, target: "RadioButton3");
        // Each line is &code$date!time@temp#damp followed by CRLF. Two lines for today are sent at
        // 09:55 and 10:00.
        string card = $"&CARD01${Gregorian}!09:55@21.500#45.5000\r\n&CARD01${Gregorian}!10:00@22.500#46.5000\r\n";
        b.Upload("FileUpload1", "data.txt", card, new() { ["Source"] = "RadioButton3" }, "Button1");
        Assert.Contains("اطلاعات کارت حافظه به سرور انتقال پیدا کرد", b.Text);
        Assert.Equal(2L, site.Scalar($"select count(*) from tbllogs where code = 'CARD01' and date = '{Site.Compact(DateTime.Now)}'"));
        // A later upload of one 09:50 line adds to the two stored rows instead of replacing them,
        // giving 3.
        b.Upload("FileUpload1", "data.txt", $"&CARD01${Gregorian}!09:50@22.000#46.0000\r\n", new() { ["Source"] = "RadioButton3" }, "Button1");
        Assert.Equal(3L, site.Scalar($"select count(*) from tbllogs where code = 'CARD01' and date = '{Site.Compact(DateTime.Now)}'"));
        // Monitor must show the 10:00 reading (22.5, 46.5) although 09:50 was imported last. The
        // quick report's min and max for the day are 21.5 and 22.5.
        Assert.Contains(new Browser(site).Login("admin").Get("Monitor.aspx").Grid("GridView1"), r => r[2] == "CARD01" && r[3] == "22.5" && r[4] == "46.5");
        var report = new Browser(site).Login("admin").Post(new() { ["DropDownList3"] = "2" }, target: "DropDownList3");
        report.Post(new() { ["txtToTime"] = "23:59" }, "Button1");
        Assert.Contains(report.Grid("GridQuickReport"), r => r[0] == "CARD01" && r[3] == "21.5" && r[4] == "22.5");
    }

    [Fact]
    public void FourSensorCardWithRoundedMinutes()
    {
        // A four-sensor line carries temperatures after @, #, ^ and *. With chkNewLogger the
        // unregistered CARD02 is stored as CARD02-1 to CARD02-4 holding 21.5 to 24.5, which is
        // 20.5 plus the sensor number. With chkTimeFormat, 07:47 is stored as 07:40.
        var b = Offline().Post(new() { ["Source"] = "RadioButton3" }, target: "RadioButton3");
        string card = $"&CARD02${Gregorian}!07:47@21.50#22.50^23.50*24.5\r\n";
        b.Upload("FileUpload1", "data.txt", card, new() { ["Source"] = "RadioButton3", ["chkNewLogger"] = "on", ["chkTimeFormat"] = "on" }, "Button1");
        for (int sensor = 1; sensor <= 4; sensor++)
            Assert.Equal(20.5 + sensor, site.Scalar($"select temp from tbllogs where code = 'CARD02-{sensor}' and time = '07:40'"));
    }

    [Fact]
    public void DriveSourceReadsAndDeletesDataTxt()
    {
        // RadioButton1 reads data.txt from the folder chosen in DropDownList1, here the root. With
        // no file present, Label1 must give its not-available message.
        var b = Offline().Post(new() { ["Source"] = "RadioButton1" }, target: "RadioButton1");
        File.Delete("/data.txt");
        b.Post(new() { ["Source"] = "RadioButton1", ["DropDownList1"] = "/" }, "Button1");
        Assert.Equal("اطلاعات کارت حافظه در دسترس نیست. لطفا مجددا تلاش فرمایید", b.Of("Label1"));
        File.WriteAllText("/data.txt", $"&CARD03${Gregorian}!06:00@19.000#40.0000\r\n");
        b.Post(new() { ["Source"] = "RadioButton1", ["DropDownList1"] = "/" }, "Button1");
        Assert.Equal(19.0, site.Scalar("select temp from tbllogs where code = 'CARD03'"));
        // After a fully stored import the file is deleted. When a line fails, here the one with
        // month 99, the count of unsaved records is shown and the file is kept.
        Assert.False(File.Exists("/data.txt"));
        File.WriteAllText("/data.txt", $"&CARD03${Gregorian}!06:05@19.000#40.0000\r\n&CARD03$2026/99/99!06:10@19.000#40.0000\r\n");
        b.Post(new() { ["Source"] = "RadioButton1", ["DropDownList1"] = "/" }, "Button1");
        Assert.Contains("1 رکورد ثبت نشد", b.Text);
        Assert.True(File.Exists("/data.txt"));
        File.Delete("/data.txt");
        // Posting Button1 on a fresh page with no source chosen gives a different Label1 message.
        Assert.Equal("اطلاعات دریافت نشد. لطفا مسیر درست را انتخاب کنید", Offline().Post(button: "Button1").Of("Label1"));
    }

    [Fact]
    public void SourceChoicesAndSaveAllShowTheirPanels()
    {
        // The page opens without the upload control. Each source radio shows its own panel: 1 the
        // folder list, 3 the upload, and 2 ListBox2 with CheckBox1 disabled.
        var b = Offline();
        Assert.DoesNotContain("FileUpload1", b.Html);
        Assert.Contains("DropDownList1", b.Post(new() { ["Source"] = "RadioButton1" }, target: "RadioButton1").Html);
        b.Post(new() { ["Source"] = "RadioButton3" }, target: "RadioButton3");
        Assert.Contains("FileUpload1", b.Html);
        Assert.DoesNotContain("DropDownList1", b.Html);
        b.Post(new() { ["Source"] = "RadioButton2" }, target: "RadioButton2");
        Assert.Contains("ListBox2", b.Html);
        Assert.Contains("disabled", System.Text.RegularExpressions.Regex.Match(b.Html, "<[^>]*CheckBox1[^>]*>").Value);
        // On a fresh page, CheckBox1 posted as the target with no value brings in the date fields.
        b = Offline();
        Assert.DoesNotContain("txtFromDate", b.Html);
        Assert.Contains("txtFromDate", b.Post(new() { ["CheckBox1"] = null }, target: "CheckBox1").Html);
    }
}
