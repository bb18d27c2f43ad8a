/*
 * Sets up the group site by running its installer pages, then checks what installation leaves
 * behind, that backup downloads need the admin session, and that the upgrade page applies a pack
 * file. InstalledGroup starts the site through Site, posts database settings in step 3, creates
 * the founder in step 4, and waits in FinishInstall until the installer is gone. The tests share
 * that one instance through IClassFixture.
 */
using System.Net;
using System.Text;
using Xunit;

namespace Lorvobex.Tests;

/// <summary>The group site installed through its installer pages with the founder below.</summary>
public class InstalledGroup : Site
{
    /// <summary>
    /// Founder account used by every admin login in the tests.
    /// </summary>
    public const string Founder = "admin@lorvobex.example", FounderPass = "admin888";
    /// <summary>
    /// The answer from step 4, kept so the install test can inspect it after the constructor has
    /// run.
    /// </summary>
    public readonly string Step4;

    /// <summary>
    /// Blocks with Wait and Result because a constructor can't await; the database step must come
    /// before the founder step and both before finishing.
    /// </summary>
    public InstalledGroup() : base("group")
    {
        var client = NewClient();
        InstallDatabase(client).Wait();
        Step4 = Postback("/Install/step4.aspx", "Button1", new()
        {
            ["UserName"] = Founder, ["UserPass1"] = FounderPass, ["UserPass2"] = FounderPass, ["NickName"] = "创始人"
        }, client).Result;
        FinishInstall(client);
    }
}

public class GroupSiteTests : IClassFixture<InstalledGroup>
{
    readonly InstalledGroup site;
    public GroupSiteTests(InstalledGroup site) => this.site = site;

    [Fact]
    public async Task InstallingCreatesSchemaFounderAndTestDataThenRemovesTheInstaller()
    {
        // Step 4 answers with script calls that set a progress bar and point to succeed.aspx.
        Assert.Contains("SetPorgressBar('82'", site.Step4);
        Assert.Contains("SetCompleted('succeed.aspx')", site.Step4);
        // The founder, UserType 9, must be stored with exactly this password value.
        Assert.Equal("B1F6AFN53M6F1V8YT5Y1JJ65425T61518F36105F0A3682DF", site.Query("select UserPass from Lorvobex_Users where UserType=9"));
        Assert.Equal("admin@l┱or┱vobex.example", site.Query("select UserName from Lorvobex_Users where UserID=1"));
        Assert.Equal(1L, site.Query("select count(*) from Lorvobex_Groups"));
        Assert.Equal(2L, site.Query("select count(*) from Lorvobex_Posts"));
        // The database config holds the server address as host, comma, port.
        Assert.Contains("127.0.0.1,", File.ReadAllText(Path.Combine(site.Dir, "xml/dbconfig.config")));
        Assert.Contains("<SiteUrl>http://127.0.0.1:" + site.Port + "</SiteUrl>", File.ReadAllText(Path.Combine(site.Dir, "xml/webconfig.config")));
        // Installation removes the installer folder, Default.aspx and the installer assembly, and
        // keeps the site assembly.
        Assert.False(Directory.Exists(Path.Combine(site.Dir, "Install")));
        Assert.False(File.Exists(Path.Combine(site.Dir, "Default.aspx")));
        Assert.False(File.Exists(Path.Combine(site.Dir, "bin/Lorvobex.Group.Install.dll")));
        Assert.True(File.Exists(Path.Combine(site.Dir, "bin/Lorvobex.Groupt.dll")));
        // Both removed pages now answer 404.
        Assert.Equal(HttpStatusCode.NotFound, (await Site.NewClient().GetAsync(site.Url("/Install/step3.aspx"))).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await Site.NewClient().GetAsync(site.Url("/Default.aspx"))).StatusCode);
    }

    [Fact]
    public async Task BackupDownloadIsTheLoggedInAdminsAndARangePastTheEndStopsAtTheFile()
    {
        var admin = await site.AdminLogin(InstalledGroup.Founder, InstalledGroup.FounderPass);
        // The backup file is named after today's date, so backup and check must run on the same
        // day.
        var bak = "/backup/" + DateTime.Now.ToString("yyyyMMdd") + ".bak";
        await site.Get("/admin/System/SysDatabase.aspx?backup=1", admin);
        var link = site.Url("/common/LoadFile.aspx?filePath=" + bak);
        Assert.Equal(File.ReadAllBytes(site.Dir + bak), await admin.GetByteArrayAsync(link));
        // A client without the admin session gets the error text instead of the file.
        Assert.Equal("security error", await Site.NewClient().GetStringAsync(link));
        var ranged = new HttpRequestMessage(HttpMethod.Get, link);
        // The range ends 10000 bytes past the file, yet the answer must be exactly the file; the
        // 30-second token makes a hang fail sooner than the client's three-minute timeout.
        ranged.Headers.Range = new System.Net.Http.Headers.RangeHeaderValue(0, new FileInfo(site.Dir + bak).Length + 10000);
        var r = await admin.SendAsync(ranged, new CancellationTokenSource(TimeSpan.FromSeconds(30)).Token);
        Assert.Equal(File.ReadAllBytes(site.Dir + bak), await r.Content.ReadAsByteArrayAsync());
    }

    [Fact]
    public async Task UpgradeReleasesAPackRunsItsSqlAndBumpsTheVersion()
    {
        string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
        Directory.CreateDirectory(Path.Combine(site.Dir, "temp"));
        // The first pack's SQL inserts into a table that doesn't exist, so the database step
        // fails.
        File.WriteAllText(Path.Combine(site.Dir, "temp/tgroup_136_137.tpack"),
            "<packfile><pid>tgroup</pid><fid>1.3.6</fid><tid>1.3.7</tid>" +
            "<tfile><tpath>temp/tgroup_136_137_s.sql</tpath><tcontent>" + B64("insert into [Lorvobex_Missing]([Note]) values(N'升级');") + "</tcontent></tfile>" +
            "</packfile>");
        var failed = await site.Postback("/Upgrade.aspx", "Button1", new() { ["upass"] = "upgrade" });
        Assert.Contains("数据库升级失败", failed);
        // After the failure the recorded version is still 1.3.6.
        Assert.Contains("<cversion>1.3.6</cversion>", File.ReadAllText(Path.Combine(site.Dir, "xml/upgrade.config")));
        // Rewritten pack with a file to place and two SQL files: the _s one creates the table, and
        // the _d one inserts into it.
        File.WriteAllText(Path.Combine(site.Dir, "temp/tgroup_136_137.tpack"),
            "<packfile><pid>tgroup</pid><fid>1.3.6</fid><tid>1.3.7</tid>" +
            "<tfile><tpath>theme/default/upgrade.txt</tpath><tcontent>" + B64("1.3.7") + "</tcontent></tfile>" +
            "<tfile><tpath>temp/tgroup_136_137_s.sql</tpath><tcontent>" + B64("create table [Lorvobex_Notes]([NoteID] int IDENTITY(1,1) PRIMARY KEY,[Note] nvarchar(50));") + "</tcontent></tfile>" +
            "<tfile><tpath>temp/tgroup_136_137_d.sql</tpath><tcontent>" + B64("insert into [Lorvobex_Notes]([Note]) values(N'升级');") + "</tcontent></tfile>" +
            "</packfile>");
        var page = await site.Postback("/Upgrade.aspx", "Button1", new() { ["upass"] = "upgrade" });
        Assert.Contains("已成功升级到", page);
        Assert.Equal("1.3.7", File.ReadAllText(Path.Combine(site.Dir, "theme/default/upgrade.txt")));
        // The row exists, so the creating script ran before the inserting one.
        Assert.Equal("升级", site.Query("select Note from Lorvobex_Notes"));
        Assert.Contains("<cversion>1.3.7</cversion>", File.ReadAllText(Path.Combine(site.Dir, "xml/upgrade.config")));
    }
}
