/*
 * Runs xUnit tests over HTTP against one installed site that the class fixture shares, driving the
 * group admin pages as a browser would and checking the replies, the database rows and the files
 * the site writes. Each test makes its own Browser, so the cookie jar and the client address are
 * per test. Login posts the login form through LoginPage and returns a Browser only when the frame
 * page came back. Upload scrapes a page's hidden fields to post a file. Tests that change state
 * put shared things back or pick rows and addresses no other test uses.
 */
using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Lorvobex.Tests;

/// <summary>The group admin: login, frame and home, licence serial, password, settings, backups, themes, templates, keep-alive.</summary>
public class GroupAdminTests : IClassFixture<InstalledGroup>
{
    // a second admin whose name InputText changes ("or" is stored as "┱or┱"), as the founder's is
    const string SecondAdmin = "editor@example.com", SecondAdminRow = "edit┱or┱@example.com";
    const string Admin888 = "B1F6AFN53M6F1V8YT5Y1JJ65425T61518F36105F0A3682DF";
    /// <summary>
    /// One fixture instance serves every test in the class, so a change one test makes, such as an
    /// edited template, stays for the tests that run after it.
    /// </summary>
    readonly InstalledGroup site;
    public GroupAdminTests(InstalledGroup site) => this.site = site;

    /// <summary>A browser of its own: cookies kept, and a client IP of its own when given (X-Forwarded-For).</summary>
    class Browser
    {
        public readonly CookieContainer Cookies = new();
        public readonly HttpClient Client;
        public Browser(string ip = null)
        {
            // Each client gets its own handler and cookie container, so a login in one test never
            // lends its SecurityID cookie to another test.
            Client = new HttpClient(new HttpClientHandler { CookieContainer = Cookies }) { Timeout = TimeSpan.FromMinutes(3) };
            // A distinct forwarded address gives the site's per-address failure count a fresh
            // start. Clients without one share whatever address the site sees directly.
            if (ip != null) Client.DefaultRequestHeaders.Add("X-Forwarded-For", ip);
        }
        /// <summary>
        /// Reads the cookie set for the site root and returns null when that cookie is absent,
        /// which is how the logout and refusal checks detect it.
        /// </summary>
        public string Cookie(Site site, string name) => Cookies.GetCookies(new Uri(site.Url("/")))[name]?.Value;
    }

    Task<string> LoginPage(Browser b, string user, string pass, bool remember = false)
    {
        var fields = new Dictionary<string, string> { ["UserName"] = user, ["UserPass"] = pass };
        // A browser leaves an unchecked box out of the post, so the field is added only when
        // remembering.
        if (remember) fields["CheckBox1"] = "on";
        return site.Postback("/admin/Default.aspx", "Button1", fields, b.Client);
    }

    async Task<Browser> Login(string user = InstalledGroup.Founder, string pass = InstalledGroup.FounderPass)
    {
        var b = new Browser();
        // The divMain element appears only on the admin frame, so a refused login fails here
        // instead of in the calling test.
        Assert.Contains("id=\"divMain\"", await LoginPage(b, user, pass));
        return b;
    }

    [Fact]
    public async Task AdminLogsInToTheFrameAndTheLoginRemembersTheName()
    {
        var b = new Browser();
        var main = await LoginPage(b, InstalledGroup.Founder, InstalledGroup.FounderPass, remember: true);
        Assert.Contains("<strong>" + InstalledGroup.Founder + "</strong>", main);
        // The session id is 32 lowercase hex characters.
        Assert.Matches("^[0-9a-f]{32}$", b.Cookie(site, "SecurityID"));
        // A later plain GET of the login page prefills the name because remember was checked.
        Assert.Contains("value=\"" + InstalledGroup.Founder + "\"", await site.Get("/admin/Default.aspx", b.Client));
    }

    [Fact]
    public async Task FrameShowsMenuAndHomeAndLogoutEndsIt()
    {
        var b = await Login();
        var main = await site.Get("/admin/main.aspx?id=" + b.Cookie(site, "SecurityID"), b.Client);
        // Counts the menu entries that link to pages under Group/ or System/. There must be
        // exactly 13.
        Assert.Equal(13, Regex.Matches(main, "murl\\(this,'(Group|System)/\\w+\\.aspx'\\)").Count);
        Assert.Contains("murl(this,'Group/GroupShow.aspx')", main);
        Assert.Contains("murl(this,'System/SysDatabase.aspx')", main);
        Assert.Contains("<iframe src=\"sysHome.aspx\"", main);
        var home = await site.Get("/admin/sysHome.aspx", b.Client);
        Assert.Contains("当前版本：1.3.6", home);
        Assert.Contains("免费用户", home);
        Assert.Contains("<a href=\"key.aspx\"", home);
        // Quitting returns the login form and clears the SecurityID cookie. After that, even a
        // well-formed 32-hex id is refused.
        Assert.Contains("id=\"UserName\"", await site.Get("/admin/sysQuit.aspx", b.Client));
        Assert.Null(b.Cookie(site, "SecurityID"));
        Assert.Contains("alert(\"security error\")", await site.Get("/admin/main.aspx?id=0123456789abcdef0123456789abcdef", b.Client));
    }

    [Fact]
    public async Task LicenceSerialIsWrittenAndShownOnTheHome()
    {
        var b = await Login();
        // Nine groups of five characters plus eight dashes give the required length of 53 (45 +
        // 8).
        const string sn = "ABCDE-FGHIJ-KLMNO-PQRST-UVWXY-Z0123-45678-9ABCD-EFGHI";
        Assert.Contains("网站序列号更新成功", await site.Postback("/admin/key.aspx", "Button1", new() { ["SN"] = sn }, b.Client));
        Assert.Contains("产品ID：" + sn, await site.Get("/admin/sysHome.aspx", b.Client));
    }

    [Fact]
    public async Task KeyRefusesASerialWithoutDashOrNot53Long()
    {
        // The first serial has the length of 53 but no dash. The second has a dash but is only 11
        // long. Both get the same refusal.
        foreach (var sn in new[] { new string('A', 53), "ABCDE-FGHIJ" })
            Assert.Contains("序列号不正确", await site.Postback("/admin/key.aspx", "Button1", new() { ["SN"] = sn }, new Browser().Client));
    }

    [Fact]
    public async Task AdminChangesOwnPassword()
    {
        // Deleting first lets the insert succeed on a rerun. The row name is the stored form,
        // which differs from the name typed at login.
        site.Query($"delete from Lorvobex_Users where UserName='{SecondAdminRow}'");
        site.Query($"insert into Lorvobex_Users(UserType,UserName,UserPass,NickName) values(8,'{SecondAdminRow}','{Admin888}','管理员二')");
        var b = await Login(SecondAdmin, "admin888");
        Assert.Contains("\"修改密码\"操作成功", await site.Postback("/admin/System/ModifyPass.aspx", "Button1",
            new() { ["oldUserPass"] = "admin888", ["UserPass1"] = "changed99" }, b.Client));
        // The stored value must change, and the new password must then log in.
        Assert.NotEqual(Admin888, site.Query($"select UserPass from Lorvobex_Users where UserName='{SecondAdminRow}'"));
        await Login(SecondAdmin, "changed99");
    }

    [Fact]
    public async Task ModifyPassRefusesAWrongOldPassword()
    {
        var b = await Login();
        Assert.Contains("您的旧密码不正确!", await site.Postback("/admin/System/ModifyPass.aspx", "Button1",
            new() { ["oldUserPass"] = "not-it", ["UserPass1"] = "whatever1" }, b.Client));
        // A wrong old password leaves the stored value of user 1 untouched.
        Assert.Equal(Admin888, site.Query("select UserPass from Lorvobex_Users where UserID=1"));
    }

    [Fact]
    public async Task LoginRefusesUnknownAccountsAndWrongPasswords()
    {
        // This address is used by no other test, so its failures do not add to another test's
        // count.
        var b = new Browser("10.5.0.1");
        Assert.Contains("帐号不存在", await LoginPage(b, "nobody@example.com", "admin888"));
        Assert.Contains("密码不正确", await LoginPage(b, InstalledGroup.Founder, "wrong-one"));
        Assert.Null(b.Cookie(site, "SecurityID"));
    }

    [Fact]
    public async Task MoreThanFiveFailuresBlockTheLoginFromThatAddress()
    {
        var b = new Browser("10.5.0.2");
        // The first six wrong passwords still get the plain wrong-password reply.
        for (int i = 0; i < 6; i++)
            Assert.Contains("密码不正确", await LoginPage(b, InstalledGroup.Founder, "wrong-" + i));
        // The seventh try, even with the right password, is blocked and sets no cookie.
        Assert.Contains("尝试次数太多，请稍后", await LoginPage(b, InstalledGroup.Founder, InstalledGroup.FounderPass));
        Assert.Null(b.Cookie(site, "SecurityID"));
        // A client without the forwarded header still logs in, so the block holds only for
        // 10.5.0.2.
        await Login();
    }

    [Fact]
    public async Task DatabaseIsBackedUpListedDownloadedAndDeleted()
    {
        var b = await Login();
        // The backup name comes from today's date, for example 20260101.bak.
        var bak = "/backup/" + DateTime.Now.ToString("yyyyMMdd") + ".bak";
        Assert.Contains("\"创建数据库备份\"操作成功", await site.Get("/admin/System/SysDatabase.aspx?backup=1", b.Client));
        // A second backup on the same day is refused.
        Assert.Contains("已经存在有相同日期的备份", await site.Get("/admin/System/SysDatabase.aspx?backup=1", b.Client));
        Assert.Contains("/common/LoadFile.aspx?filePath=" + bak, await site.Get("/admin/System/SysDatabase.aspx", b.Client));
        // The download must match the file on disk byte for byte. The path starts with "/", so
        // plain concatenation joins it to site.Dir.
        Assert.Equal(File.ReadAllBytes(site.Dir + bak), await b.Client.GetByteArrayAsync(site.Url("/common/LoadFile.aspx?filePath=" + bak)));
        var id = site.Query("select DbID from Qwx_Databases");
        Assert.DoesNotContain(bak, await site.Get("/admin/System/SysDatabase.aspx?delID=" + id, b.Client));
        // The leading "/" is trimmed because Path.Combine would drop site.Dir for a rooted second
        // path.
        Assert.False(File.Exists(Path.Combine(site.Dir, bak.TrimStart('/'))));
    }

    [Fact]
    public async Task LoadFileRefusesExtensionsOutsideItsList()
    {
        // A .config path is not on the extension list, and the reply body is exactly "security
        // error".
        Assert.Equal("security error", await site.Get("/common/LoadFile.aspx?filePath=/xml/dbconfig.config", new Browser().Client));
    }

    [Fact]
    public async Task SettingsAreShownAndSavedWithTheRewriteRules()
    {
        var b = await Login();
        Assert.Contains("value=\"" + site.Url("") + "\"", await site.Get("/admin/System/SysConfig.aspx", b.Client));
        Assert.Contains("网站设置更新成功", await site.Postback("/admin/System/SysConfig.aspx", "Button1", new()
        {
            ["SiteUrl"] = site.Url(""), ["SiteName"] = "小组社区", ["SiteKey"] = "小组", ["SiteDes"] = "话题", ["ServerSmtp"] = "127.0.0.1:2525",
            ["ServerUserName"] = "mail@example.com", ["ServerPassword"] = "pw", ["RwSuffix"] = "html", ["RegM"] = "RadioButton3"
        }, b.Client));
        // Saving rewrites the XML config. The third radio button is stored as RegM 2.
        var config = File.ReadAllText(Path.Combine(site.Dir, "xml/webconfig.config"));
        Assert.Contains("<SiteName>小组社区</SiteName>", config);
        Assert.Contains("<RwSuffix>html</RwSuffix>", config);
        Assert.Contains("<RegM>2</RegM>", config);
        // The rewrite rules are regenerated with the chosen suffix "html".
        Assert.Contains("^/topic/(\\d+)\\.html$", File.ReadAllText(Path.Combine(site.Dir, "xml/rewriter.config")));
        var page = await site.Get("/admin/System/SysConfig.aspx", b.Client);
        // The reloaded page reflects the saved suffix and the checked radio button.
        Assert.Contains("<option selected=\"selected\" value=\"html\">", page);
        Assert.Matches("id=\"RadioButton3\"[^>]*checked", page);
    }

    /// <summary>Posts the form of the page at path with a file in FileUpload1, as pressing Button1.</summary>
    async Task<string> Upload(Browser b, string path, string name, string content)
    {
        // The GET supplies the hidden ASP.NET fields, such as the view state, that the postback
        // needs.
        var page = await site.Get(path, b.Client);
        var form = new MultipartFormDataContent();
        // The regex expects type, name, id and value in that order. Values are HTML-decoded
        // because they come out of attributes.
        foreach (Match m in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            form.Add(new StringContent(WebUtility.HtmlDecode(m.Groups[2].Value)), m.Groups[1].Value);
        form.Add(new StringContent("x"), "Button1");
        // With a null name, no file part is sent, which is how the refusal test posts an empty
        // upload.
        if (name != null) form.Add(new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(content)), "FileUpload1", name);
        var r = await b.Client.PostAsync(site.Url(path), form);
        return await r.Content.ReadAsStringAsync();
    }

    [Fact]
    public async Task ThemesAreExportedImportedActivatedAndDeleted()
    {
        var b = await Login();
        Assert.Contains("?export=true", await site.Get("/admin/System/ThemeShow.aspx", b.Client));
        var pack = await site.Get("/admin/System/ThemeShow.aspx?export=true", b.Client);
        Assert.Contains("<tpath>template/css/style.css</tpath>", pack);
        // the Mono server keeps no theme file open after an export
        await site.Get("/admin/System/ThemeShow.aspx?export=true", b.Client);
        // Finds the Mono server serving site.Dir. In /proc cmdline the arguments are separated by
        // NUL, so "\0" marks the end of the path argument. First throws when no such process
        // exists.
        var mono = Process.GetProcessesByName("mono").First(p => File.ReadAllText($"/proc/{p.Id}/cmdline").Contains("/:" + site.Dir + "\0"));
        // Each entry in the fd directory links to a file the process holds open, so no link may
        // point under the theme folder.
        Assert.DoesNotContain(new DirectoryInfo($"/proc/{mono.Id}/fd").GetFiles(), f => f.LinkTarget?.StartsWith(site.Dir + "/theme/") == true);
        // Only the first id tag is renamed, giving a copy of the default pack under the theme name
        // "blue".
        var blue = new Regex("<id>default</id>").Replace(pack, "<id>blue</id>", 1);
        Assert.Contains("\"主题上传\"操作成功", await Upload(b, "/admin/System/ThemeShow.aspx", "blue.gzt", blue));
        Assert.True(File.Exists(Path.Combine(site.Dir, "theme/blue/template/css/style.css")));
        // The list offers an activation link for the new theme.
        Assert.Contains("?qThemePath=/theme/blue/", await site.Get("/admin/System/ThemeShow.aspx", b.Client));
        // Once blue is active, the link offered is the one for default, and the config records
        // blue as the theme path.
        Assert.Contains("?qThemePath=/theme/default/", await site.Get("/admin/System/ThemeShow.aspx?qThemePath=/theme/blue/", b.Client));
        Assert.Contains("<ThemePath>/theme/blue/</ThemePath>", File.ReadAllText(Path.Combine(site.Dir, "xml/webconfig.config")));
        // Puts the site back on the default theme before blue is deleted, so later tests see the
        // default theme.
        await site.Get("/admin/System/ThemeShow.aspx?qThemePath=/theme/default/", b.Client);
        Assert.DoesNotContain("/theme/blue/", await site.Get("/admin/System/ThemeShow.aspx?delThemePath=/theme/blue/", b.Client));
        Assert.False(Directory.Exists(Path.Combine(site.Dir, "theme/blue")));
    }

    [Fact]
    public async Task ThemeImportWithoutAFileIsRefused()
    {
        var b = await Login();
        Assert.Contains("请选择你要上传的gzt文件", await Upload(b, "/admin/System/ThemeShow.aspx", null, null));
    }

    [Fact]
    public async Task ThemeInfoIsEdited()
    {
        var b = await Login();
        // The theme folder name is shown in Label1.
        Assert.Contains("<span id=\"Label1\">default</span>", await site.Get("/admin/System/ThemeInfo.aspx?tPath=/theme/default/", b.Client));
        Assert.Contains("主题信息更新成功", await site.Postback("/admin/System/ThemeInfo.aspx?tPath=/theme/default/", "Button1", new()
        {
            ["xname"] = "蓝色主题", ["xauthor"] = "Lorvobex", ["xwebsite"] = "http://127.0.0.1/", ["xpubdate"] = "2026-01-01"
        }, b.Client));
        // The edits are written into the theme's own theme.xml.
        var xml = File.ReadAllText(Path.Combine(site.Dir, "theme/default/theme.xml"));
        Assert.Contains("<name>蓝色主题</name>", xml);
        Assert.Contains("<pubdate>2026-01-01</pubdate>", xml);
    }

    [Fact]
    public async Task TemplatesAreListedAndEdited()
    {
        var b = await Login();
        const string css = "/theme/default/template/css/style.css";
        Assert.Contains("TemplateModify.aspx?tPath=" + css, await site.Get("/admin/System/TemplateShow.aspx?tPath=/theme/default/", b.Client));
        Assert.Contains(">" + css + "</td>", await site.Get("/admin/System/TemplateModify.aspx?tPath=" + css, b.Client));
        Assert.Contains("模板编辑成功", await site.Postback("/admin/System/TemplateModify.aspx?tPath=" + css, "Button1",
            new() { ["TemplateContent"] = "body{color:#123456}" }, b.Client));
        // An anonymous GET returns the new CSS, so the edit reached the file the site serves. This
        // changes the shared default theme for the rest of the run.
        Assert.Contains("body{color:#123456}", await site.Get(css));
    }

    [Fact]
    public async Task KeepAliveUpdatesTheSessionAndChecksTheFrame()
    {
        var b = await Login();
        // The update call comes first, and the online check that follows must report "succeed".
        await site.Get("/common/sysUpdate.aspx?id=1", b.Client);
        Assert.Equal("succeed", await site.Get("/common/sysOnlines.aspx?id=2", b.Client));
        var main = site.Url("/admin/main.aspx?id=" + b.Cookie(site, "SecurityID"));
        // sysUrl accepts the frame URL that carries the current SecurityID and refuses another
        // admin page.
        Assert.Equal("succeed", await site.Get("/common/sysUrl.aspx?id=3&sUrl=" + Uri.EscapeDataString(main), b.Client));
        Assert.Contains("security error", await site.Get("/common/sysUrl.aspx?id=4&sUrl=" + Uri.EscapeDataString(site.Url("/admin/System/ModifyPass.aspx")), b.Client));
    }

    [Fact]
    public async Task KeepAliveFailsWithoutLoginOrAfterAStaleHeartbeat()
    {
        // Without a login, the online check fails.
        Assert.Equal("security error", await site.Get("/common/sysOnlines.aspx?id=1", new Browser().Client));
        var b = await Login();
        // The session id is taken from the tSessionID entry inside the tUser cookie.
        var session = Regex.Match(b.Cookie(site, "tUser"), "tSessionID=(\\w+)").Groups[1].Value;
        // Backdating the online row's update time makes the last heartbeat stale, so the next
        // check must fail.
        site.Query($"update Lorvobex_UOnlines set UpdateTime='2000-01-01 00:00:00.000' where OSessionID='{session}'");
        Assert.Equal("security error", await site.Get("/common/sysOnlines.aspx?id=2", b.Client));
    }
}
