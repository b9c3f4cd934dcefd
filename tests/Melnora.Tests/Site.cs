/*
 * Provides shared xUnit support for end-to-end tests. Site launches the program through start.sh
 * with a free loopback port and a new SQLite file, polls until Login.aspx answers, then seeds
 * rows; tests add further rows through its Sql helpers. Browser drives pages over HTTP with one
 * cookie jar: Get, Login, Post and Upload all end in Send, which records the final Url, Body and
 * Html and fails the test on a non-success status. Form, Name, Post and the readers parse the Html
 * from the last response, so a Post must follow a Get or Post of the page it targets.
 */
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Melnora.Tests;

/// <summary>
/// Every test class marked with the "site" collection shares one Site instance, created before the
/// first such test and disposed after the last.
/// </summary>
[CollectionDefinition("site")]
public class SiteCollection : ICollectionFixture<Site> { }

// Starts the program through ./start.sh on its own HTTP port with a fresh database file, seeds the
// rows that devices write, and stops it afterwards.
public class Site : IDisposable
{
    /// <summary>
    /// Five directories above the test assembly's output folder; start.sh is resolved against this
    /// path.
    /// </summary>
    public static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
    public readonly string BaseUrl;
    public readonly string DatabaseFile;
    readonly Process process;

    public Site()
    {
        int port = FreePort();
        BaseUrl = $"http://127.0.0.1:{port}/";
        // The "N" format gives 32 hex digits with no dashes, so each fixture gets its own database
        // file in the temp folder.
        DatabaseFile = Path.Combine(Path.GetTempPath(), $"melnora-test-{Guid.NewGuid():N}.db");
        var start = new ProcessStartInfo("bash", Path.Combine(Root, "start.sh")) { RedirectStandardOutput = true, RedirectStandardError = true };
        // The chosen port and database path are passed to start.sh only as environment variables.
        start.Environment["MELNORA_PORT"] = port.ToString();
        start.Environment["MELNORA_DB"] = DatabaseFile;
        process = Process.Start(start);
        // Both streams are redirected, so they must be drained; otherwise a full pipe buffer could
        // block the child process.
        process.OutputDataReceived += (_, _) => { };
        process.ErrorDataReceived += (_, _) => { };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        // Polls once a second for up to five minutes, and each probe can itself take up to 60
        // seconds.
        for (var until = DateTime.Now.AddMinutes(5); ; Thread.Sleep(1000))
        {
            if (process.HasExited || DateTime.Now > until)
                throw new Exception("./start.sh did not serve Login.aspx");
            try
            {
                // While the server is not yet listening, .Result throws an AggregateException,
                // which is swallowed; any non-200 status also just retries.
                if (http.GetAsync(BaseUrl + "Login.aspx").Result.StatusCode == HttpStatusCode.OK)
                    break;
            }
            catch (AggregateException) { }
        }
        // Seeding runs only once the program is serving pages, and writes to the same file given
        // in MELNORA_DB.
        Seed();
    }

    public static string Today => Jalali(DateTime.Now);
    /// <summary>
    /// Formats a day in the Persian calendar with zero padding; for example, 20 March 2024 gives
    /// "1403/01/01", and Compact turns that into "14030101".
    /// </summary>
    public static string Jalali(DateTime day)
    {
        var pc = new PersianCalendar();
        return $"{pc.GetYear(day):0000}/{pc.GetMonth(day):00}/{pc.GetDayOfMonth(day):00}";
    }
    public static string Compact(DateTime day) => Jalali(day).Replace("/", "");

    /// <summary>
    /// Binds values by position as $1, $2, …; a null becomes DBNull so it is stored as SQL NULL.
    /// The 30-second timeout lets the write wait while the running site holds the database.
    /// </summary>
    public void Sql(string sql, params object[] values)
    {
        using var connection = new SqliteConnection($"Data Source={DatabaseFile};Default Timeout=30");
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        for (int i = 0; i < values.Length; i++)
            command.Parameters.AddWithValue("$" + (i + 1), values[i] ?? DBNull.Value);
        command.ExecuteNonQuery();
    }

    /// <summary>
    /// Returns the first column of the first row, or null when the query returns no rows.
    /// </summary>
    public object Scalar(string sql)
    {
        using var connection = new SqliteConnection($"Data Source={DatabaseFile}");
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        return command.ExecuteScalar();
    }

    /// <summary>
    /// Has no column list, so it depends on tbllogs column order: a constant, the compact date,
    /// time, logger code, temperature, humidity.
    /// </summary>
    public void Log(string code, DateTime day, string time, double temp, double damp) =>
        Sql("insert into tbllogs values('x',$1,$2,$3,$4,$5)", Compact(day), time, code, temp, damp);

    /// <summary>
    /// Binds $1 twice, so each password equals its username, which matches Login's default
    /// password.
    /// </summary>
    public void User(string name, string group, string system, string project, string area, int enabled = 1) =>
        Sql("insert into tblusers(username,password,namefamily,telephone,usergroup,systemaccess,projectaccess,areaaccess,loggeraccess,enableuser,statement) " +
            "values($1,$1,$2,'',$3,$4,$5,$6,'All',$7,'')", name, "کاربر " + name, group, system, project, area, enabled);

    /// <summary>
    /// Every seeded logger gets the same model and limits: temperature 0 to 30 and humidity 10 to
    /// 80.
    /// </summary>
    public void Logger(string code, int system, int project, int area) =>
        Sql("insert into tbllogger(code,model,connection,system,project,area,operator,savedate,tempmin,tempmax,dampmin,dampmax) values($1,'U21','GSM',$2,$3,$4,'1','',0,30,10,80)", code, system, project, area);

    // System 1 (seeded by the schema): project 1 / area 1 with loggers L1, L2, and project 2 / area 2 with L9;
    // its level silo (area 3, LS01) and a silo without dimensions (area 4, LS02). System 2 is a silo system
    // (extra 'silo') with silos at areas 5 (3 lines, loggers S01L<line>-<level>) and 6 (no logs).
    void Seed()
    {
        Sql("insert into tblprojects(name,city,system) values('انبار غرب','کرج',1)");
        Sql("insert into tblarea(name,project,system,manager,extra,lines) values('سالن غرب',2,1,'','',0)");
        Sql("insert into tblarea(name,project,system,manager,extra,lines) values('سیلو الف',1,1,'','level',0)");
        Sql("insert into tblarea(name,project,system,manager,extra,lines) values('سیلو ب',1,1,'','level',0)");
        Sql("insert into tblsystems(name,extra) values('سیلوها','silo')");
        Sql("insert into tblprojects(name,city,system) values('سیلو شرق','مشهد',2)");
        Sql("insert into tblarea(name,project,system,manager,extra,lines) values('سیلو یک',3,2,'','',3)");
        Sql("insert into tblarea(name,project,system,manager,extra,lines) values('سیلو دو',3,2,'','',2)");
        Logger("L1", 1, 1, 1);
        Logger("L2", 1, 1, 1);
        Logger("L9", 1, 2, 2);
        // Logs for today and the two previous days; temperatures rise with age, so L1 reads 20
        // today and 22 two days back.
        foreach (int back in new[] { 0, 1, 2 })
        {
            DateTime day = DateTime.Now.AddDays(-back);
            // Runs from 480 to 600 in steps of 5, giving 25 readings per logger per day, from
            // 08:00 to 10:00 inclusive.
            for (int minute = 8 * 60; minute <= 10 * 60; minute += 5)
            {
                // For example, minute 485 becomes "08:05".
                string time = $"{minute / 60:00}:{minute % 60:00}";
                Log("L1", day, time, 20 + back, 50);
                Log("L2", day, time, 24 + back, 60);
                Log("L9", day, time, 30, 70);
            }
        }
        // Creates 18 silo loggers with two readings each today; the temperature encodes position,
        // so S01L2-3 reads 23.
        for (int line = 1; line <= 3; line++)
            for (int level = 1; level <= 6; level++)
            {
                Logger($"S01L{line}-{level}", 2, 3, 5);
                foreach (string time in new[] { "09:00", "10:00" })
                    Log($"S01L{line}-{level}", DateTime.Now, time, 10 * line + level, 0);
            }
        Sql("insert into tblsilo values('OFF','07:00','true','1405/01/01','07:00')");
        Sql("insert into tblsilomonitor(code,name,area,extra,siloHeight,siloWidth,roofheight,groundheight,bodyHeight,density,material) values('LS01','سیلو الف',3,'AA55',10000,6000,2000,0,9000,750,'گندم')");
        Sql("insert into tblsilomonitor(code,name,area,extra,siloHeight,siloWidth,roofheight,groundheight,bodyHeight,density,material) values('LS02','سیلو ب',4,'BB66',null,null,null,null,null,null,'')");
        // For i = 1 to 3, this gives volume 101–103, weight 71–73, mean sensor 2900, 2800 and
        // 2700, and times 01:00–03:00, all dated today.
        for (int i = 1; i <= 3; i++)
            Sql("insert into tblsilolevel(code,totalvolume,totalweight,extra,status,meansens,sensor1signal,sensor2signal,savedate,savetime) values('LS01',$1,$2,$3,'add',$4,0,120,$5,$6)",
                100 + i, 70 + i, "r" + i, 3000 - 100 * i, Today, $"0{i}:00");
        // The three users are a manager limited to system 2, a disabled manager, and a plain user
        // limited to project 2.
        User("silo", "Manager", "2", "All", "All");
        User("off", "Manager", "1", "All", "All", 0);
        User("west", "User", "1", "2", "All");
    }

    static int FreePort()
    {
        // Port 0 lets the OS pick an unused port; the listener is stopped at once so the program
        // can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Dispose()
    {
        // Sends SIGTERM to the bash process running start.sh, waits up to 30 seconds for it to
        // exit, then removes the database file.
        Process.Start("kill", $"-TERM {process.Id}").WaitForExit();
        process.WaitForExit(30000);
        File.Delete(DatabaseFile);
    }
}

// A browser for Web Forms pages: fetches a page, then posts its form back with the view state, event
// validation, the fields (named by control ID), the button's name and the session cookie; follows redirects.
public class Browser
{
    readonly HttpClient http;
    readonly string baseUrl;
    public string Url { get; private set; }
    public string Html { get; private set; }
    public byte[] Body { get; private set; }
    public HttpResponseMessage Response { get; private set; }

    public Browser(Site site)
    {
        baseUrl = site.BaseUrl;
        // The cookie container carries the session cookie from Login into every later request made
        // by this Browser.
        http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { Timeout = TimeSpan.FromMinutes(2) };
    }

    /// <summary>
    /// Replaces tags with spaces, collapses whitespace and decodes entities; this plain text is
    /// used in failure messages.
    /// </summary>
    public string Text => WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(Html, "<[^>]+>", " "), @"\s+", " "));
    /// <summary>
    /// Uses the URL after redirects, so after a successful login this names the page that was
    /// reached.
    /// </summary>
    public string Page => new Uri(Url).AbsolutePath.TrimStart('/');

    public Browser Get(string path) => Send(new HttpRequestMessage(HttpMethod.Get, baseUrl + path));

    public Browser Login(string user, string password = null)
    {
        Get("Login.aspx");
        // Posts the login form's two text boxes and clicks Button1; the password defaults to the
        // username.
        return Post(new() { ["TextBox2"] = user, ["TextBox3"] = password ?? user }, "Button1");
    }

    // The form's own fields as the browser would send them, before any change.
    public Dictionary<string, string> Form()
    {
        var form = new Dictionary<string, string>();
        foreach (Match input in Regex.Matches(Html, "<input([^>]*)>"))
        {
            var a = Attributes(input.Groups[1].Value);
            // Skips nameless inputs and buttons and file inputs, because a browser sends a submit
            // only when it is clicked.
            if (!a.TryGetValue("name", out var name) || a.GetValueOrDefault("type") is "submit" or "image" or "file")
                continue;
            if (a.GetValueOrDefault("type") is "checkbox" or "radio" && !a.ContainsKey("checked"))
                continue;
            // A checked box with no value posts "on"; any other input with no value posts an empty
            // string.
            form[name] = a.GetValueOrDefault("value", a.GetValueOrDefault("type") is "checkbox" or "radio" ? "on" : "");
        }
        foreach (Match select in Regex.Matches(Html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
        {
            // Takes the selected option, or falls back to the first option, and skips selects that
            // have no option.
            var option = Regex.Match(select.Groups[2].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
            if (!option.Success)
                option = Regex.Match(select.Groups[2].Value, "<option value=\"([^\"]*)\"");
            if (option.Success)
                form[select.Groups[1].Value] = WebUtility.HtmlDecode(option.Groups[1].Value);
        }
        return form;
    }

    // The posted name of the control with this ID: the innermost one where masters repeat an ID.
    public string Name(string id)
    {
        // Candidates come from name attributes and from ids with '_' turned into '$'. A match is
        // exact or ends in "$id", and the longest wins; if nothing matches, First throws.
        var names = Regex.Matches(Html, "name=\"([^\"]+)\"").Select(m => m.Groups[1].Value)
            .Concat(Regex.Matches(Html, "id=\"([^\"]+)\"").Select(m => m.Groups[1].Value.Replace('_', '$')));
        return names.Where(n => n == id || n.EndsWith("$" + id)).OrderByDescending(n => n.Length).First();
    }

    public Browser Post(Dictionary<string, string> fields = null, string button = null, string target = null)
    {
        var form = Form();
        // A null value removes the field, as a browser does for an unchecked box.
        foreach (var (id, value) in fields ?? new())
        {
            if (value == null) form.Remove(Name(id));
            else form[Name(id)] = value;
        }
        // The clicked button posts its name with a dummy value; target fills __EVENTTARGET for
        // postbacks raised by controls rather than buttons.
        if (button != null) form[Name(button)] = "x";
        if (target != null) form["__EVENTTARGET"] = Name(target);
        return Send(new HttpRequestMessage(HttpMethod.Post, Url) { Content = new FormUrlEncodedContent(form) });
    }

    /// <summary>
    /// Sends every form field, then the file as a text part under the file control's posted name,
    /// then the clicked button, all as multipart data.
    /// </summary>
    public Browser Upload(string fileField, string fileName, string content, Dictionary<string, string> fields, string button)
    {
        var form = Form();
        foreach (var (id, value) in fields)
            form[Name(id)] = value;
        var body = new MultipartFormDataContent();
        foreach (var (name, value) in form)
            body.Add(new StringContent(value), name);
        body.Add(new StringContent(content), Name(fileField), fileName);
        body.Add(new StringContent("x"), Name(button));
        return Send(new HttpRequestMessage(HttpMethod.Post, Url) { Content = body });
    }

    public Browser Send(HttpRequestMessage request)
    {
        // Blocks on the request; the default handler follows redirects, so RequestMessage holds
        // the final URI.
        Response = http.SendAsync(request).Result;
        Url = Response.RequestMessage.RequestUri.ToString();
        // Raw bytes are kept for downloads, and the text is decoded as UTF-8 whatever the
        // response's charset.
        Body = Response.Content.ReadAsByteArrayAsync().Result;
        Html = System.Text.Encoding.UTF8.GetString(Body);
        Assert.True(Response.IsSuccessStatusCode, $"{Response.StatusCode} from {Url}: {Text}");
        return this;
    }

    // The text of a control, found by its ID.
    public string Of(string id) =>
        WebUtility.HtmlDecode(Regex.Match(Html, "id=\"[^\"]*" + id + "\"[^>]*>([^<]*)<").Groups[1].Value).Trim();

    /// <summary>
    /// Returns the value the form would post for this control, or null if it would post nothing.
    /// </summary>
    public string ValueOf(string id) => Form().GetValueOrDefault(Name(id));

    /// <summary>
    /// Returns option texts, not values; if no such select exists, the list is empty.
    /// </summary>
    public List<string> Options(string id) =>
        Regex.Matches(Regex.Match(Html, "<select[^>]*id=\"(?:[^\"]*_)?" + id + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline).Groups[1].Value, "<option[^>]*>([^<]*)<")
            .Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToList();

    // Rows of the table with this ID, each a list of its cells' text.
    public List<List<string>> Grid(string id) =>
        Regex.Matches(Regex.Match(Html, "<table[^>]*id=\"(?:[^\"]*_)?" + id + "\"[^>]*>(.*?)</table>", RegexOptions.Singleline).Groups[1].Value, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline)
            .Select(row => Regex.Matches(row.Groups[1].Value, "<t[hd][^>]*>(.*?)</t[hd]>", RegexOptions.Singleline)
                .Select(c => WebUtility.HtmlDecode(Regex.Replace(c.Groups[1].Value, "<[^>]+>", "")).Trim()).ToList())
            .ToList();

    /// <summary>
    /// When an attribute repeats, the first occurrence wins, and values are entity-decoded.
    /// </summary>
    static Dictionary<string, string> Attributes(string tag) =>
        Regex.Matches(tag, "([\\w-]+)=\"([^\"]*)\"").GroupBy(m => m.Groups[1].Value).ToDictionary(g => g.Key, g => WebUtility.HtmlDecode(g.First().Groups[2].Value));
}
