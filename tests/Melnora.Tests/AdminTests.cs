/*
 * Exercises the manager pages end to end. Each test opens a Browser logged in as a seeded account,
 * posts fields, postback targets or buttons, and checks the page it lands on, label text, grid
 * rows or list options. Some tests also read the stored row back through site.Scalar. Tests in the
 * "site" collection share one Site and run one after another, not in parallel. Nothing here
 * deletes the areas, loggers and users it adds, so each test uses codes and usernames no other
 * test creates.
 */
using Xunit;

namespace Melnora.Tests;

[Collection("site")]
public class AdminTests
{
    readonly Site site;
    public AdminTests(Site site) { this.site = site; }

    /// <summary>
    /// Logs in as admin and opens the page. Most tests below start here to reach pages that the
    /// menu test shows are refused to other accounts.
    /// </summary>
    Browser Manager(string page) => new Browser(site).Login("admin").Get(page);

    [Fact]
    public void MenuButtonsOpenTheirPagesForManagersOnly()
    {
        // Maps each menu button's control name to the page a click on it must reach. There are
        // seven entries, Button1 to Button7.
        var pages = new Dictionary<string, string>
        {
            ["Button1"] = "Admin.aspx", ["Button2"] = "RemoveLogger.aspx", ["Button3"] = "AllArea.aspx", ["Button4"] = "AreaMap.aspx",
            ["Button5"] = "AllProject.aspx", ["Button6"] = "UserList.aspx", ["Button7"] = "NewUser.aspx",
        };
        // One browser is reused, but it goes back to UserList.aspx before every click. That way
        // each button is posted from the same menu page, not from wherever the previous click led.
        var b = Manager("UserList.aspx");
        foreach (var (button, page) in pages)
            Assert.Equal(page, b.Get("UserList.aspx").Post(button: button).Page);
        // The non-manager west is sent to Report.aspx and an anonymous browser to Login.aspx, so
        // the menu pages are held to managers.
        Assert.Equal("Report.aspx", new Browser(site).Login("west").Get("Admin.aspx").Page);
        Assert.Equal("Login.aspx", new Browser(site).Get("AllArea.aspx").Page);
    }

    /// <summary>
    /// Each listed page must open under its own name and show the system name label. A page that
    /// redirects or loses its master label fails here.
    /// </summary>
    [Theory]
    [InlineData("AllProject.aspx")]
    [InlineData("AreaMap.aspx")]
    [InlineData("RemoveLogger.aspx")]
    [InlineData("UserList.aspx")]
    [InlineData("Manager.aspx")]
    [InlineData("LoggerList.aspx")]
    public void MenuTargetsOpen(string page)
    {
        var b = Manager(page);
        Assert.Equal(page, b.Page);
        Assert.Equal("ملنورا", b.Of("lblSystemName"));
    }

    [Fact]
    public void AdminListsTheLoggersOfAnAreaOrAProject()
    {
        // Project and area are chosen in two separate postbacks, each raised by its own dropdown
        // as target. The area choice is made only after the project postback has run.
        var b = Manager("Admin.aspx").Post(new() { ["DropDownList3"] = "1" }, target: "DropDownList3");
        b.Post(new() { ["DropDownList2"] = "1" }, target: "DropDownList2");
        // Row 0 is the header, hence Skip(1), and column 1 holds the logger code. L9 belongs to
        // project 2 and must not appear under project 1.
        var codes = b.Grid("GridView1").Skip(1).Select(r => r[1]).ToList();
        Assert.Contains("L1", codes);
        Assert.DoesNotContain("L9", codes);
        // Posting area 0 must still list project 1's loggers, L2 among them.
        b.Post(new() { ["DropDownList2"] = "0" }, target: "DropDownList2");
        Assert.Contains("L2", b.Grid("GridView1").Select(r => r[1]));
        // Button1 on Admin.aspx must lead to the new-logger form.
        Assert.Equal("NewLogger.aspx", b.Post(button: "Button1").Page);
    }

    [Fact]
    public void NewAreaIsStoredAndListed()
    {
        // The project, the new area's name, its manager and the button all go in one post.
        var b = Manager("AllArea.aspx").Post(new() { ["DropDownList3"] = "2", ["txtNewArea"] = "سالن تازه", ["txtManager"] = "رضا" }, "Button1");
        Assert.Equal("محل نصب جدید به نام سالن تازه ثبت شد", b.Of("lblState"));
        // Reads tblarea directly, so the test checks that the manager and project were stored and
        // not just echoed by the label.
        Assert.Equal("رضا", site.Scalar("select manager from tblarea where name = 'سالن تازه' and project = 2"));
        // The grid must hold the new area as a whole two-cell row, its name beside its project's
        // label.
        Assert.Contains(new List<string> { "سالن تازه", "انبار غرب - کرج" }, Manager("AllArea.aspx").Grid("GridView1"));
        // Admin's login lands on the report page, so this post chooses project 2 there. The new
        // area must then be offered in DropDownList2.
        var report = new Browser(site).Login("admin").Post(new() { ["DropDownList3"] = "2" }, target: "DropDownList3");
        Assert.Contains("سالن تازه", report.Options("DropDownList2"));
    }

    [Fact]
    public void NewLoggerIsStoredWithItsLimitsOnce()
    {
        var b = Manager("NewLogger.aspx");
        // txtSaveDate is prefilled with Site.Today, which the grid check below expects back as the
        // stored savedate.
        Assert.Equal(Site.Today, b.ValueOf("txtSaveDate"));
        // Project 2 is chosen first so that the area value 2 in the fields is one the form offers.
        b.Post(new() { ["DropDownList3"] = "2" }, target: "DropDownList3");
        var fields = new Dictionary<string, string>
        {
            ["txtCode"] = "NEW1", ["drpModel"] = "G20", ["DropDownList1"] = "GPRS", ["DropDownList2"] = "2",
            ["txtMinTemp"] = "2", ["txtMaxTemp"] = "8", ["txtMinDamp"] = "30", ["txtMaxDamp"] = "70", ["txtState"] = "انبار سرد",
        };
        b.Post(fields, "Button1");
        Assert.Equal("دستگاه با کد NEW1 ثبت شد", b.Of("lblState"));
        // Reads the new logger's row from Admin.aspx under project 2 and area 2. Cells are looked
        // up by header name, not by position, so the checks do not depend on column order.
        var row = Manager("Admin.aspx").Post(new() { ["DropDownList3"] = "2" }, target: "DropDownList3")
            .Post(new() { ["DropDownList2"] = "2" }, target: "DropDownList2").Grid("GridView1");
        var header = row[0];
        var logger = row.First(r => r[1] == "NEW1");
        string Cell(string column) => logger[header.IndexOf(column)];
        Assert.Equal(("G20", "GPRS", "2", Site.Today), (Cell("model"), Cell("connection"), Cell("area"), Cell("savedate")));
        Assert.Equal(("2", "8", "30", "70"), (Cell("tempmin"), Cell("tempmax"), Cell("dampmin"), Cell("dampmax")));
        // Posting the very same fields again must give a different lblState message, so a logger
        // code is stored only once.
        b.Post(fields, "Button1");
        Assert.Equal("کد دستگاه مورد نظر قبلا ثبت شده است", b.Of("lblState"));
    }

    /// <summary>
    /// drpGroup is posted as the target first, so the later posts on the form are made for the
    /// chosen group.
    /// </summary>
    Browser NewUser(string group) => Manager("NewUser.aspx").Post(new() { ["drpGroup"] = group }, target: "drpGroup");

    /// <summary>
    /// Password is "p" plus the username, so user p1 later logs in with pp1 and r1 with pr1.
    /// </summary>
    static Dictionary<string, string> Person(string user) => new() { ["txtName"] = "نام " + user, ["txtUser"] = user, ["txtPass"] = "p" + user };

    [Fact]
    public void UsersOfEachGroupAreRegisteredAndSeeTheirAccess()
    {
        // The Manager and Admin groups need no project or area, so the person's fields are posted
        // straight after the group.
        foreach (var (group, user) in new[] { ("Manager", "m1"), ("Admin", "a1") })
        {
            Assert.Equal("کاربر جدید به نام نام " + user + " در سیستم ثبت شد", NewUser(group).Post(Person(user), "Button1").Of("lblError"));
            Assert.Equal(group, site.Scalar($"select usergroup from tblusers where username = '{user}'"));
            // The stored password must begin with pbkdf2$, so the typed password is not what ends
            // up in tblusers.
            Assert.StartsWith("pbkdf2$", (string)site.Scalar($"select password from tblusers where username = '{user}'"));
        }
        // ProjectUser needs a project, and AreaUser needs a project then an area. Each is chosen
        // by its own target postback before Button1.
        var b = NewUser("ProjectUser").Post(new() { ["DropDownList3"] = "2" }, target: "DropDownList3");
        Assert.Contains("ثبت شد", b.Post(Person("p1"), "Button1").Of("lblError"));
        b = NewUser("AreaUser").Post(new() { ["DropDownList3"] = "1" }, target: "DropDownList3")
            .Post(new() { ["DropDownList2"] = "1" }, target: "DropDownList2");
        Assert.Contains("ثبت شد", b.Post(Person("r1"), "Button1").Of("lblError"));

        // p1 was given project 2. Its project list must therefore have one entry, already
        // selected, and must leave out project 1's area.
        var project = new Browser(site).Login("p1", "pp1");
        Assert.Equal("Report.aspx", project.Page);
        Assert.Single(project.Options("DropDownList3"));
        Assert.Equal("2", project.ValueOf("DropDownList3"));
        Assert.DoesNotContain("سالن یک", project.Options("DropDownList2"));
        Assert.Contains("سالن غرب", project.Options("DropDownList2"));
        // r1 was given area 1 of project 1, so its area list is exactly that area. Asking for
        // NewUser.aspx sends it back to Report.aspx.
        var area = new Browser(site).Login("r1", "pr1");
        Assert.Equal(new[] { "سالن یک" }, area.Options("DropDownList2"));
        Assert.Equal("Report.aspx", area.Get("NewUser.aspx").Page);
    }

    [Fact]
    public void MissingAccessAndTakenUsernamesAreRefused()
    {
        // The refusals follow what is missing: the project for ProjectUser, the project for
        // AreaUser, then the area once a project is chosen.
        Assert.Equal("دسترسی کاربر فقط به یک پروژه امکان پذیر می باشد. لطفا پروژه را انتخاب کنید",
            NewUser("ProjectUser").Post(Person("x1"), "Button1").Of("lblError"));
        Assert.Equal("دسترسی کاربر فقط به یک پروژه و یک انبار امکان پذیر می باشد. لطفا پروژه را انتخاب کنید",
            NewUser("AreaUser").Post(Person("x1"), "Button1").Of("lblError"));
        var b = NewUser("AreaUser").Post(new() { ["DropDownList3"] = "1" }, target: "DropDownList3");
        Assert.Equal("دسترسی کاربر فقط به یک پروژه و یک انبار امکان پذیر می باشد. لطفا انبار را انتخاب کنید", b.Post(Person("x1"), "Button1").Of("lblError"));
        // ADMIN in capitals must be refused as already taken, so the test expects the name check
        // to match the seeded admin whatever the case.
        Assert.Equal("نام کاربری مورد نظر قبلا ثبت شده است. نام کاربری را تغییر دهید", NewUser("Manager").Post(Person("ADMIN"), "Button1").Of("lblError"));
        // None of the refused x1 forms may leave a row behind.
        Assert.Null(site.Scalar("select username from tblusers where username = 'x1'"));
    }
}
