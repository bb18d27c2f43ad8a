/*
 * Drives the CMS admin area over HTTP against one CmsSite per test class and checks results in
 * three places: the returned HTML, the site's database through site.Query, and files under
 * site.Dir. Login posts the login form's button through site.Postback and returns the page.
 * LoggedIn wraps Login on a fresh client and asserts that the frame's left menu appeared, so later
 * calls on that client run as the admin through its cookies. AddAdmin creates extra accounts, so
 * tests that lock out, reset or delete act on accounts other than the seeded admin. Some tests
 * change state that later tests in the class see, namely the settings file and every row of the
 * online table.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Lorvobex.Tests;

/// <summary>The CMS started with its script (www/cms.sql): schema and the first admin.</summary>
public class CmsSite : Site { public CmsSite() : base("cms") { } }

public class CmsAdminTests : IClassFixture<CmsSite>
{
    /// <summary>
    /// Admin and Pass log in as the seeded account. Hash123456 is compared verbatim with the
    /// AdminPass column after a reset to the password 123456, so it must equal exactly what the
    /// site stores.
    /// </summary>
    const string Admin = "admin@example.com", Pass = "123456", Hash123456 = "F1F5A9N5BMD65VFYT7YEJJD5A2FTB1087A81D4DCA06C4910";
    readonly CmsSite site;
    public CmsAdminTests(CmsSite site) => this.site = site;

    /// <summary>
    /// Posts the login form's Button1 with the two name fields and returns the resulting page,
    /// whether that is the frame or an error. When remember is set it adds CheckBox1=on, the value
    /// a ticked checkbox sends.
    /// </summary>
    async Task<string> Login(HttpClient client, string name = Admin, string pass = Pass, bool remember = false)
    {
        var fields = new Dictionary<string, string> { ["AdminName"] = name, ["AdminPass"] = pass };
        if (remember) fields["CheckBox1"] = "on";
        return await site.Postback("/admin/Default.aspx", "Button1", fields, client);
    }

    /// <summary>
    /// Logs in on a new client and fails the calling test at once unless the frame's LeftMenu
    /// appears, so a bad name or password surfaces here rather than on some later page.
    /// </summary>
    async Task<HttpClient> LoggedIn(string name = Admin, string pass = Pass)
    {
        var client = Site.NewClient();
        Assert.Contains("id=\"LeftMenu\"", await Login(client, name, pass));
        return client;
    }

    /// <summary>
    /// Posts the add-admin form with the password typed twice, identically. The caller must already
    /// be logged in on client, and the returned page text is not checked here.
    /// </summary>
    Task<string> AddAdmin(HttpClient client, string name, string pass) =>
        site.Postback("/admin/System/AdminAdd.aspx", "Button1", new() { ["AdminName"] = name, ["AdminPass1"] = pass, ["AdminPass2"] = pass }, client);

    /// <summary>
    /// With remember set, the frame shows the name in bold. A later visit to the login page on the
    /// same client comes back with the name already filled in, which is the remembering under test.
    /// </summary>
    [Fact]
    public async Task LoginOpensTheFrameAndRemembersTheName()
    {
        var client = Site.NewClient();
        var frame = await Login(client, remember: true);
        Assert.Contains("<strong>" + Admin + "</strong>", frame);
        Assert.Contains("value=\"" + Admin + "\"", await site.Get("/admin/Default.aspx", client));
    }

    /// <summary>
    /// Each attempt uses its own client, so no cookie carries across. A wrong password reports in
    /// Label2 and an unknown account in Label1. A name that is not an email address gets a bare
    /// body starting with security error instead of the form.
    /// </summary>
    [Fact]
    public async Task LoginRefusesAWrongPasswordAnUnknownAccountAndANonEmailName()
    {
        Assert.Contains("<span id=\"Label2\" class=\"err\">帐号/密码错误</span>", await Login(Site.NewClient(), pass: "wrong1"));
        Assert.Contains("<span id=\"Label1\" class=\"err\">帐号/密码错误</span>", await Login(Site.NewClient(), "nobody@example.com"));
        Assert.StartsWith("security error", await Login(Site.NewClient(), "admin"));
    }

    [Fact]
    public async Task LoginIsRefusedAfterMoreThanFiveFailuresFromOneAddress()
    {
        await AddAdmin(await LoggedIn(), "editor@example.com", "editor1");
        var client = Site.NewClient();
        // Every request from this client carries the forwarded address, and the failure row
        // checked below is keyed by that same LoginIP value.
        client.DefaultRequestHeaders.Add("X-Forwarded-For", "10.20.30.40");
        // Six wrong passwords each get the ordinary error. That takes the count past five, so the
        // seventh attempt is refused with the try-later message even though its password is right.
        for (int i = 0; i < 6; i++) Assert.Contains("帐号/密码错误", await Login(client, "editor@example.com", "wrong" + i));
        Assert.Contains("尝试次数太多，请稍后", await Login(client, "editor@example.com", "editor1"));
        // The refused seventh attempt does not add to the count: FailNum holds the six real
        // failures.
        Assert.Equal(6L, site.Query("select FailNum from Lorvobex_Fails where LoginIP='10.20.30.40'"));
        // A new client without the forwarded header still logs in with the same account and
        // password, so the refusal follows the address and not the account.
        await LoggedIn("editor@example.com", "editor1");
    }

    /// <summary>
    /// The frame must link every admin page through murl and load mainHome.aspx in its iframe. The
    /// home page must show the version line, the free-user label, a product ID caption and a link
    /// to key.aspx.
    /// </summary>
    [Fact]
    public async Task FrameShowsTheMenuAndTheHomePageShowsVersionLicenceAndProductID()
    {
        var client = Site.NewClient();
        var frame = await Login(client);
        foreach (var link in new[] { "Info/InfoIndex.aspx", "Info/ColumnShow.aspx", "Info/ColumnAdd.aspx", "Info/TemplateShow.aspx", "Info/TemplateAdd.aspx",
            "Info/LabelShow.aspx", "Info/LabelAdd.aspx", "Info/ALinkShow.aspx", "Info/ALinkAdd.aspx", "System/SConfig.aspx", "System/SDatabase.aspx",
            "System/AdminShow.aspx", "System/AdminAdd.aspx" })
            Assert.Contains("murl(this,'" + link + "')", frame);
        Assert.Contains("<iframe src=\"mainHome.aspx\"", frame);
        var home = await site.Get("/admin/mainHome.aspx", client);
        Assert.Contains("当前版本：V1.0 Beta2", home);
        Assert.Contains("免费用户", home);
        Assert.Contains("产品ID：", home);
        Assert.Contains("href=\"key.aspx\"", home);
    }

    /// <summary>
    /// Three refusals are checked. A visitor with no cookies is sent back to the login page by
    /// script. A logged-in client opening the frame with an id other than its own SecurityID is
    /// refused. A client holding only the non-session cookies is refused on admin pages, and also
    /// on the frame with its genuine SecurityID.
    /// </summary>
    [Fact]
    public async Task AdminPagesRefuseAVisitorAndAWrongFrameID()
    {
        Assert.Contains("alert(\"security error\");window.location.href='/admin/Default.aspx'", await site.Get("/admin/System/AdminShow.aspx", Site.NewClient()));
        var jar = new CookieContainer();
        var client = new HttpClient(new HttpClientHandler { CookieContainer = jar });
        Assert.Contains("id=\"LeftMenu\"", await Login(client));
        Assert.Contains("alert(\"security error\")", await site.Get("/admin/main.aspx?id=0123456789abcdef0123456789abcdef", client));
        // the browser closed and opened again: its session ended, the day-long cookies remain
        var reopened = new CookieContainer();
        // Every cookie except ASP.NET_SessionId is copied into the new jar, so the login has to
        // depend on the session and not on these cookies alone.
        foreach (Cookie c in jar.GetAllCookies()) if (c.Name != "ASP.NET_SessionId") reopened.Add(c);
        var browser = new HttpClient(new HttpClientHandler { CookieContainer = reopened });
        Assert.Contains("alert(\"security error\")", await site.Get("/admin/System/AdminShow.aspx", browser));
        Assert.Contains("alert(\"security error\")", await site.Get("/admin/main.aspx?id=" + jar.GetCookies(new Uri(site.Url("/")))["SecurityID"].Value, browser));
    }

    [Fact]
    public async Task LogoutEndsTheLogin()
    {
        var client = await LoggedIn();
        // After mainQuit returns the login form, the same cookies no longer open the home page,
        // and the online check answers with exactly security error.
        Assert.Contains("id=\"AdminName\"", await site.Get("/admin/mainQuit.aspx", client));
        Assert.Contains("security error", await site.Get("/admin/mainHome.aspx", client));
        Assert.Equal("security error", await site.Get("/common/sysOnlines.aspx?id=1", client));
    }

    [Fact]
    public async Task KeyStoresTheSerialNumberAndRefusesAMalformedOne()
    {
        var client = await LoggedIn();
        const string sn = "ABCDEFGHIJ-KLMNOPQRST-UVWXYZ0123-456789ABCD-EFGHIJKLM";
        // The serial is five dash-separated groups. Replacing the dashes with X keeps the length
        // but breaks that shape, so the first post is refused and the second is stored.
        Assert.Contains("序列号不正确", await site.Postback("/admin/key.aspx", "Button1", new() { ["SN"] = sn.Replace("-", "X") }, client));
        Assert.Contains("网站序列号更新成功", await site.Postback("/admin/key.aspx", "Button1", new() { ["SN"] = sn }, client));
        var home = await site.Get("/admin/mainHome.aspx", client);
        // After saving, the product ID shows the serial while the licence label stays 免费用户, so
        // storing a serial alone does not change the licence shown.
        Assert.Contains("产品ID：" + sn, home);
        Assert.Contains("免费用户", home);
    }

    [Fact]
    public async Task ChangesOwnPasswordOnlyWithTheOldOne()
    {
        // A fresh account changes its own password. The wrong old password is refused first, then
        // the right one succeeds, and logging in with the new password proves the change was
        // saved.
        await AddAdmin(await LoggedIn(), "staff5@example.com", "first5");
        var client = await LoggedIn("staff5@example.com", "first5");
        var fields = new Dictionary<string, string> { ["oldAdminPass"] = "wrong5", ["AdminPass1"] = "second5", ["AdminPass2"] = "second5" };
        Assert.Contains("您的旧密码不正确!", await site.Postback("/admin/System/AdminModifyPwd.aspx", "Button1", fields, client));
        fields["oldAdminPass"] = "first5";
        Assert.Contains("\"修改密码\"操作成功", await site.Postback("/admin/System/AdminModifyPwd.aspx", "Button1", fields, client));
        await LoggedIn("staff5@example.com", "second5");
    }

    [Fact]
    public async Task ListsAdminsResetsOneToTheInitialPasswordAndDeletesOne()
    {
        var client = await LoggedIn();
        await AddAdmin(client, "temp6@example.com", "first6");
        // The new account's id, read from the database, drives three things: the delete link in
        // the list, the reset by PwdID and the final delete by delID. The list also holds a
        // disabled delete entry next to the enabled one.
        var id = site.Query("select AdminID from Lorvobex_Admin where AdminName='temp6@example.com'");
        var list = await site.Get("/admin/System/AdminShow.aspx", client);
        Assert.Contains("<td class=\"srow\">" + Admin + "</td>", list);
        Assert.Contains("<span disabled=\"disabled\">[删除]</span>", list);
        Assert.Contains("itip('确定要删除该帐号吗？','?delID=" + id + "')", list);
        Assert.Contains("初始化为\"123456\"成功", await site.Get("/admin/System/AdminShow.aspx?PwdID=" + id, client));
        // The page reports the reset to 123456, and the stored AdminPass must equal the Hash123456
        // constant.
        Assert.Equal(Hash123456, site.Query("select AdminPass from Lorvobex_Admin where AdminID=" + id));
        Assert.DoesNotContain("temp6@example.com", await site.Get("/admin/System/AdminShow.aspx?delID=" + id, client));
    }

    /// <summary>
    /// Accounts added from the form are not system accounts (IsSystem 0). A second add with the
    /// same email is refused whatever its password, leaving a single row.
    /// </summary>
    [Fact]
    public async Task AddsAnAdminAndRefusesADuplicate()
    {
        var client = await LoggedIn();
        Assert.Contains("\"添加后台帐号\"操作成功", await AddAdmin(client, "new7@example.com", "first7"));
        Assert.Equal(0L, site.Query("select IsSystem from Lorvobex_Admin where AdminName='new7@example.com'"));
        Assert.Contains("登录邮箱已经存在，你重新输入!", await AddAdmin(client, "new7@example.com", "other7"));
        Assert.Equal(1L, site.Query("select count(*) from Lorvobex_Admin where AdminName='new7@example.com'"));
    }

    [Fact]
    public async Task SettingsShowAndSaveTheSiteAndItsTemplates()
    {
        var client = await LoggedIn();
        var page = await site.Get("/admin/System/SConfig.aspx", client);
        Assert.Contains("<option value=\"/Template/index.html\" selected=\"selected\">", page);
        // The ModelInfo rule is read from the settings file before anything is saved, so the form
        // is compared with whatever the file holds at that moment rather than with a fixed text.
        var rule = Regex.Match(File.ReadAllText(Path.Combine(site.Dir, "xml/webconfig.config")), "<ModelInfo>(.*)</ModelInfo>").Groups[1].Value;
        Assert.Contains("value=\"" + rule + "\" size=\"60\" name=\"ModelInfo\"", page);
        // The save points both the index and the search template at search.html. This settings
        // file belongs to the site, so later tests in this class run with these values.
        page = await site.Postback("/admin/System/SConfig.aspx", "Button1", new()
        {
            ["SiteUrl"] = site.Url(""), ["SiteName"] = "测试站点", ["SiteKey"] = "新闻，公司、产品", ["SiteDes"] = "站点描述", ["DirInfo"] = "pages",
            ["IndexTemplate"] = "/Template/search.html", ["SearchTemplate"] = "/Template/search.html",
            ["ModelInfo"] = "{dir:info}/{dir:column}/{dir:fname}.html", ["ModelPage"] = "{dir:info}/{dir:column}", ["ModelColumn"] = "{dir:info}/{dir:column}"
        }, client);
        Assert.Contains("网站设置更新成功", page);
        var config = File.ReadAllText(Path.Combine(site.Dir, "xml/webconfig.config"));
        Assert.Contains("<SiteName>测试站点</SiteName>", config);
        // The keywords were typed with a full-width comma and an enumeration comma; the saved
        // value shows both separators turned into plain commas.
        Assert.Contains("<SiteKey>新闻,公司,产品</SiteKey>", config);
        Assert.Contains("<IndexTemplate>/Template/search.html</IndexTemplate>", config);
        Assert.Contains("<ModelInfo>{dir:info}/{dir:column}/{dir:fname}.html</ModelInfo>", config);
    }

    [Fact]
    public async Task GeneratingAllOnASiteWithNoArticleEndsAndWritesTheHomePage()
    {
        var client = await LoggedIn();
        // Generating everything must run to the completion script, after which the site root
        // answers 200.
        Assert.Contains("SetCompleted('InfoIndex.aspx')", await site.Get("/admin/Info/InfoIndex.aspx?create=1", client));
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync(site.Url("/"))).StatusCode);
    }

    [Fact]
    public async Task BacksUpOnceADayListsDownloadsAndDeletesTheBackup()
    {
        var client = await LoggedIn();
        Assert.Contains("\"创建数据库备份\"操作成功", await site.Get("/admin/System/SDatabase.aspx?backup=1", client));
        // A second backup on the same day is refused, because backups are named by date.
        Assert.Contains("已经存在有相同日期的备份", await site.Get("/admin/System/SDatabase.aspx?backup=1", client));
        // The path is built with yyyyMMdd: eight digits, year then month then day, from the local
        // clock, the same way the backup name is formed.
        var file = "/backup/" + DateTime.Now.ToString("yyyyMMdd") + ".bak";
        var list = await site.Get("/admin/System/SDatabase.aspx", client);
        Assert.Contains("<td class=\"srow\">" + DateTime.Now.ToString("yyyy-MM-dd") + "</td>", list);
        Assert.Contains("iurl('/common/LoadFile.aspx?filePath=" + file + "')", list);
        // Downloading through LoadFile returns the file's exact bytes. A config file path is
        // refused with security error even when logged in, and a visitor gets the alert instead.
        Assert.Equal(File.ReadAllBytes(site.Dir + file), await client.GetByteArrayAsync(site.Url("/common/LoadFile.aspx?filePath=" + file)));
        Assert.Equal("security error", await site.Get("/common/LoadFile.aspx?filePath=/xml/dbconfig.config", client));
        Assert.Contains("alert(\"security error\")", await site.Get("/common/LoadFile.aspx?filePath=" + file, Site.NewClient()));
        var range = new HttpRequestMessage(HttpMethod.Get, site.Url("/common/LoadFile.aspx?filePath=" + file));
        // The Range header asks for bytes from 0 to 10000 past the end, yet the whole file must
        // still come back. The 30-second token makes a response that never ends fail the test
        // instead of blocking it.
        range.Headers.Range = new System.Net.Http.Headers.RangeHeaderValue(0, new FileInfo(site.Dir + file).Length + 10000);
        using (var cut = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
            Assert.Equal(File.ReadAllBytes(site.Dir + file), await (await client.SendAsync(range, cut.Token)).Content.ReadAsByteArrayAsync(cut.Token));
        // Query returns a single value, taken here as this backup's id. The delete removes both
        // the list entry and the file on disk.
        var id = site.Query("select DbID from Lorvobex_Databases");
        Assert.DoesNotContain("LoadFile.aspx", await site.Get("/admin/System/SDatabase.aspx?delID=" + id, client));
        Assert.False(File.Exists(site.Dir + file));
    }

    [Fact]
    public async Task FrameChecksTheSessionAndKeepsItAlive()
    {
        var jar = new CookieContainer();
        var client = new HttpClient(new HttpClientHandler { CookieContainer = jar });
        Assert.Contains("id=\"LeftMenu\"", await Login(client));
        // SecurityID is the cookie whose value the frame URL carries in its id parameter. sysUrl
        // answers succeed for that id and refuses id=x.
        var securityID = jar.GetCookies(new Uri(site.Url("/")))["SecurityID"].Value;
        Assert.Equal("succeed", await site.Get("/common/sysUrl.aspx?id=1&sUrl=" + Uri.EscapeDataString(site.Url("/admin/main.aspx?id=" + securityID)), client));
        Assert.StartsWith("security error", await site.Get("/common/sysUrl.aspx?id=1&sUrl=" + Uri.EscapeDataString(site.Url("/admin/main.aspx?id=x")), client));
        Assert.Equal("succeed", await site.Get("/common/sysOnlines.aspx?id=1", client));
        // Setting UpdateTime two hours back makes sysOnlines refuse this session. The update
        // touches every online row, not just this client's. sysUpdate then refreshes the session
        // so the check succeeds again, while a client without the login cookies is refused
        // regardless.
        site.Query("update Lorvobex_Online set UpdateTime='" + DateTime.Now.AddHours(-2).ToString("yyyy-MM-dd HH:mm:ss.fff") + "'");
        Assert.Equal("security error", await site.Get("/common/sysOnlines.aspx?id=1", client));
        await site.Get("/common/sysUpdate.aspx?id=1", client);
        Assert.Equal("succeed", await site.Get("/common/sysOnlines.aspx?id=1", client));
        Assert.Equal("security error", await site.Get("/common/sysOnlines.aspx?id=1", Site.NewClient()));
    }
}
