using Xunit;

namespace Melnora.Tests;

[Collection("site")]
public class SignInTests
{
    const string WrongCredentials = "نام کاربری یا رمز عبور اشتباه وارد شده است.";
    readonly Site site;
    public SignInTests(Site site) { this.site = site; }

    /// <summary>
    /// The name is pasted into the SQL, so it is only fit for the fixed test user names.
    /// </summary>
    string Stored(string user) => (string)site.Scalar($"select password from tblusers where username = '{user}'");

    [Theory]
    [InlineData("Login.aspx")]
    [InlineData("")]
    public void GuestSeesTheLoginFormInsideTheMaster(string path)
    {
        var b = new Browser(site).Get(path);
        Assert.Equal("کاربر میهمان", b.Of("lblUserLogin"));
        // Name throws when no control has this ID, so these also prove the fields exist.
        Assert.Contains("TextBox2", b.Name("TextBox2"));
        Assert.Contains("TextBox3", b.Name("TextBox3"));
    }

    [Fact]
    public void ErrorAndAboutPagesOpen()
    {
        Assert.Contains("خطایی رخ داده است", new Browser(site).Get("Error.aspx").Text);
        Assert.Contains("سامانه ملنورا", new Browser(site).Get("About.aspx").Text);
    }

    [Fact]
    public void ManagerLogsInToReportWithNameInMaster()
    {
        var b = new Browser(site).Login("admin");
        Assert.Equal("Report.aspx", b.Page);
        Assert.Equal("مدیر سامانه", b.Of("lblUserLogin"));
    }

    [Fact]
    public void SignedInPagesLinkToEverySection()
    {
        var b = new Browser(site).Login("admin");
        foreach (var page in new[] { "Report.aspx", "QuickReport.aspx", "Graph.aspx", "Monitor.aspx", "SiloMonitor.aspx", "ReportNew.aspx", "Admin.aspx", "About.aspx" })
            Assert.Contains($"<a href=\"{page}\">", b.Html);
        Assert.Equal("Monitor.aspx", b.Get("Monitor.aspx").Page);
        // The Admin link is still there on a page other than Report.aspx.
        Assert.Contains("<a href=\"Admin.aspx\">", b.Html);
    }

    [Fact]
    public void SiloSystemUserGoesToMonitorNew()
    {
        Assert.Equal("MonitorNew.aspx", new Browser(site).Login("silo").Page);
    }

    [Fact]
    public void WrongPasswordUnknownUserAndDisabledUserAreRefused()
    {
        var b = new Browser(site).Login("admin", "nope");
        Assert.Equal("Login.aspx", b.Page);
        Assert.Equal(WrongCredentials, b.Of("Label1"));
        Assert.Equal(WrongCredentials, new Browser(site).Login("nobody").Of("Label1"));
        Assert.Equal("نام کاربری شما غیرفعال شده است. لطفا با مدیریت تماس بگیرید.", new Browser(site).Login("off").Of("Label1"));
    }

    [Fact]
    public void DefaultPageLogsInTheSameWay()
    {
        // Site.User stores the password as plain text equal to the name. After the first login it
        // is read back as a pbkdf2 hash.
        site.User("dflt", "Manager", "1", "All", "All");
        var b = new Browser(site).Get("Default.aspx");
        b.Post(new() { ["TextBox2"] = "dflt", ["TextBox3"] = "dflt" }, "Button1");
        Assert.Equal("Report.aspx", b.Page);
        Assert.StartsWith("pbkdf2$", Stored("dflt"));
        // A wrong password for a known user gets the same message as an unknown user.
        b = new Browser(site).Get("Default.aspx").Post(new() { ["TextBox2"] = "admin", ["TextBox3"] = "x" }, "Button1");
        Assert.Equal(WrongCredentials, b.Of("Label1"));
    }

    [Fact]
    public void ExitButtonEndsTheSession()
    {
        var b = new Browser(site).Login("admin");
        b.Post(button: "btnExitServer");
        Assert.Equal("Login.aspx", b.Page);
        Assert.Equal("کاربر میهمان", b.Of("lblUserLogin"));
        Assert.Equal("Login.aspx", b.Get("Report.aspx").Page);
    }

    [Fact]
    public void PasswordChangeChecksTheOldPasswordAndTheRepetition()
    {
        site.User("pass", "Manager", "1", "All", "All");
        var b = new Browser(site).Login("pass").Get("Password.aspx");
        // The login above has already replaced the plain-text password with a hash.
        string kept = Stored("pass");
        Assert.StartsWith("pbkdf2$", kept);
        b.Post(new() { ["TextBox1"] = "wrong", ["TextBox2"] = "n1", ["TextBox3"] = "n1" }, "Button1");
        Assert.Equal("رمز عبور وارد شده صحیح نیست. لطفا رمز عبور را دوباره وارد کنید.", b.Of("lblError"));
        b.Post(new() { ["TextBox1"] = "pass", ["TextBox2"] = "n1", ["TextBox3"] = "n2" }, "Button1");
        Assert.Equal("رمز عبور وارد شده و تکرار آن یکسان نیست. لطفا رمز عبور را دوباره وارد کنید.", b.Of("lblError"));
        b.Post(new() { ["TextBox1"] = "pass", ["TextBox2"] = "n1", ["TextBox3"] = "n1" }, "Button1");
        Assert.Equal("رمز عبور شما با موفقیت ثبت شد.", b.Of("lblError"));
        Assert.StartsWith("pbkdf2$", Stored("pass"));
        // A new password gets a new hash, and the old password stops working.
        Assert.NotEqual(kept, Stored("pass"));
        Assert.Equal("Login.aspx", new Browser(site).Login("pass", "pass").Page);
        Assert.Equal("Report.aspx", new Browser(site).Login("pass", "n1").Page);
    }
}
