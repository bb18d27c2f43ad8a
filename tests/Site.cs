using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace Lorvobex.Tests;

/// <summary>
/// A site started by start.sh in a temporary folder on free ports (SQL stand-in, Mono server, nginx),
/// driven over HTTP as a browser: cookies kept, postbacks with the page's hidden fields.
/// </summary>
public class Site : IDisposable
{
    public static readonly string Root = FindRoot();
    /// <summary>
    /// Field initializers run before the constructor body, so Run and the ports are set when
    /// Script("start") passes them on.
    /// </summary>
    public readonly string Run = Directory.CreateTempSubdirectory("lorvobex").FullName;
    public readonly int Port = FreePort(), SqlPort = FreePort(), SmtpPort = FreePort();
    public const string SqlUser = "sa", SqlPassword = "Lorvobex#2026";
    public readonly string Name;
    readonly HttpClient http;

    public Site(string name)
    {
        Name = name;
        Script("start");
        http = NewClient();
    }

    public string Dir => Path.Combine(Run, Name);
    public string Url(string path) => "http://127.0.0.1:" + Port + path;

    public static HttpClient NewClient() =>
        new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { Timeout = TimeSpan.FromMinutes(3) };

    public async Task<string> Get(string path, HttpClient client = null)
    {
        var r = await (client ?? http).GetAsync(Url(path));
        return await r.Content.ReadAsStringAsync();
    }

    /// <summary>Posts the form of the page at path (GET first for its hidden fields), as pressing the named button.</summary>
    public async Task<string> Postback(string path, string button, Dictionary<string, string> fields, HttpClient client = null)
    {
        client ??= http;
        var r = await client.PostAsync(Url(path), new FormUrlEncodedContent(await Form(path, button, fields, client)));
        return await r.Content.ReadAsStringAsync();
    }

    /// <summary>As Postback, sent as multipart/form-data with files (field → file name and bytes), as a FileUpload posts.</summary>
    public async Task<string> Upload(string path, string button, Dictionary<string, string> fields, Dictionary<string, (string name, byte[] data)> files, HttpClient client = null)
    {
        client ??= http;
        var content = new MultipartFormDataContent();
        foreach (var f in await Form(path, button, fields, client)) content.Add(new StringContent(f.Value), f.Key);
        foreach (var f in files) content.Add(new ByteArrayContent(f.Value.data), f.Key, f.Value.name);
        var r = await client.PostAsync(Url(path), content);
        return await r.Content.ReadAsStringAsync();
    }

    async Task<Dictionary<string, string>> Form(string path, string button, Dictionary<string, string> fields, HttpClient client)
    {
        var page = await Get(path, client);
        var form = new Dictionary<string, string>();
        // This matches only hidden inputs rendered in the order type, name, id, value. Other
        // hidden fields are not sent back.
        foreach (Match m in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
        // Given fields replace hidden ones of the same name. The button name is added last, so
        // ASP.NET raises that button's click.
        foreach (var f in fields) form[f.Key] = f.Value;
        form[button] = "x";
        return form;
    }

    /// <summary>A new browser logged in through /admin/Default.aspx (the CMS names its fields AdminName, AdminPass).</summary>
    public async Task<HttpClient> AdminLogin(string user, string pass)
    {
        var client = NewClient();
        // Every site but cms uses UserName and UserPass on its login form.
        var (u, p) = Name == "cms" ? ("AdminName", "AdminPass") : ("UserName", "UserPass");
        await Postback("/admin/Default.aspx", "Button1", new() { [u] = user, [p] = pass }, client);
        return client;
    }

    /// <summary>Step 3 of an installer: the stand-in's address, login and a database named after the site.</summary>
    public Task<string> InstallDatabase(HttpClient client, string password = SqlPassword) =>
        Postback("/Install/step3.aspx", "Button1", new()
        {
            ["SqlName"] = Name, ["SqlUsername"] = SqlUser, ["SqlPassword"] = password, ["SqlIP"] = "127.0.0.1," + SqlPort
        }, client);

    /// <summary>Opens succeed.aspx, then waits until the installer answers 404: the page unloads the application in the
    /// background, which may cut its own answer off, and requests sent meanwhile are dropped.</summary>
    public void FinishInstall(HttpClient client)
    {
        // Errors are ignored because the page may cut off its own answer.
        try { Get("/Install/succeed.aspx", client).Wait(); }
        catch (AggregateException) { }
        // Polls for up to 100 tries, 200 ms apart. If the installer never answers 404, it returns
        // without error.
        for (int i = 0; i < 100; i++, Thread.Sleep(200))
        {
            // A separate client with a 2 second timeout, so a dropped request costs 2 seconds, not
            // 3 minutes.
            try { if (new HttpClient { Timeout = TimeSpan.FromSeconds(2) }.GetAsync(Url("/Install/step3.aspx")).Result.StatusCode == HttpStatusCode.NotFound) return; }
            catch (AggregateException) { }
        }
    }

    /// <summary>Runs a query on the site's database file (the stand-in keeps one SQLite file per database).</summary>
    public object Query(string sql)
    {
        using var db = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + Path.Combine(Run, "sqldata", Name + ".db"));
        db.Open();
        using var cmd = db.CreateCommand();
        cmd.CommandText = sql;
        // Returns the first column of the first row. SQLite integers arrive as long, so counts
        // compare with 1L.
        return cmd.ExecuteScalar();
    }

    void Script(string arg)
    {
        var psi = new ProcessStartInfo("bash", $"\"{Root}/start.sh\" {arg}") { RedirectStandardOutput = true, RedirectStandardError = true };
        psi.Environment["RUN_DIR"] = Run;
        psi.Environment["SITES"] = Name;
        psi.Environment[Name.ToUpperInvariant() + "_PORT"] = Port.ToString();
        psi.Environment["SQL_PORT"] = SqlPort.ToString();
        psi.Environment["SMTP_PORT"] = SmtpPort.ToString();
        psi.Environment["NO_BUILD"] = "1";
        using var p = Process.Start(psi);
        // Stdout is read asynchronously while stderr is read here, so neither pipe can fill and
        // block the script.
        var output = p.StandardOutput.ReadToEndAsync();
        var error = p.StandardError.ReadToEnd();
        p.WaitForExit();
        if (p.ExitCode != 0) throw new Exception("start.sh " + arg + " failed: " + output.Result + error);
    }

    static int FreePort()
    {
        // Port 0 makes the OS choose. The listener is stopped at once so the server can bind that
        // port.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    static string FindRoot()
    {
        var d = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(d.FullName, "start.sh"))) d = d.Parent;
        return d.FullName;
    }

    public virtual void Dispose()
    {
        http.Dispose();
        // The servers are stopped before Run is deleted, since their files live in it.
        Script("stop");
        Directory.Delete(Run, true);
    }
}
