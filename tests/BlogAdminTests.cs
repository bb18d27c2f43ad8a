/*
 * Drives the blog's admin area over HTTP and checks each result in the returned HTML, in the
 * database through site.Query, or in files under site.Dir. Each test logs in through Login, which
 * gives every caller its own cookie jar and, when asked, its own X-Forwarded-For address. The test
 * then calls admin pages through the fixture's Get, Postback and Upload helpers. Guid reads the
 * tGUID cookie that the frame page expects as its id. One fixture site serves every test in the
 * class, so tests use their own addresses, accounts and file names to keep their data apart.
 */
using System.Net;
using Xunit;

namespace Lorvobex.Tests;

/// <summary>The blog's admin on a blog installed without test data: login, frame, logout, key, users, profile, snippets, themes, templates.</summary>
public class BlogAdminTests : IClassFixture<BlogWithoutTestData>
{
    /// <summary>
    /// The founder account and password come from InstalledBlog, so the logins here match what that
    /// class holds.
    /// </summary>
    const string Founder = InstalledBlog.Founder, FounderPass = InstalledBlog.FounderPass;
    /// <summary>
    /// Image bytes decoded once and sent as the avatar file in the user-add and profile uploads;
    /// the profile test contrasts them with a text file that the page refuses.
    /// </summary>
    static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAADCAIAAAA7ljmRAAAAEElEQVR4nGM4o6QERww4OQAAzgzBjfebfQAAAABJRU5ErkJggg==");
    readonly BlogWithoutTestData site;
    public BlogAdminTests(BlogWithoutTestData site) => this.site = site;

    /// <summary>Logs in through /admin/Default.aspx from the given client address (X-Forwarded-For); the page is where it lands.</summary>
    async Task<(HttpClient client, CookieContainer jar, string page)> Login(string user, string pass, string ip = null, bool remember = false)
    {
        // A new jar per login keeps each caller's session and cookies separate; the jar is
        // returned so tests can read tGUID or copy cookies into another client.
        var jar = new CookieContainer();
        var client = new HttpClient(new HttpClientHandler { CookieContainer = jar });
        // A distinct address per test keeps the failure rows, keyed by LoginIP and UserName, from
        // adding up across tests that share the site.
        if (ip != null) client.DefaultRequestHeaders.Add("X-Forwarded-For", ip);
        var fields = new Dictionary<string, string> { ["UserName"] = user, ["UserPass"] = pass };
        // CheckBox1 is sent only when remember is set, because a browser leaves an unchecked
        // checkbox out of the form post.
        if (remember) fields["CheckBox1"] = "on";
        var page = await site.Postback("/admin/Default.aspx", "Button1", fields, client);
        return (client, jar, page);
    }

    /// <summary>
    /// Returns null when the jar holds no tGUID cookie, for example after logout; concatenating
    /// that null into "?id=" gives an empty id.
    /// </summary>
    string Guid(CookieContainer jar) => jar.GetCookies(new Uri(site.Url("/")))["tGUID"]?.Value;

    /// <summary>Adds a user through UserAdd.aspx as the founder.</summary>
    async Task<string> AddUser(HttpClient admin, string name, string nick, string pass, string type = "7") =>
        await site.Upload("/admin/System/UserAdd.aspx", "Button1", new()
        {
            ["UserType"] = type, ["UserName"] = name, ["NickName"] = nick, ["UserPass1"] = pass, ["UserPass2"] = pass, ["UserSign"] = ""
        }, new(), admin);

    [Fact]
    public async Task LoginOpensTheFrameAndRemembersTheName()
    {
        // The login is made with remember set; the check on the next call depends on it.
        var (client, _, page) = await Login(Founder, FounderPass, remember: true);
        Assert.Contains("id=\"LeftMenu\"", page);
        // A fresh GET of the login page comes back with the founder's name filled into the
        // UserName field.
        Assert.Contains("value=\"" + Founder + "\" name=\"UserName\"", await site.Get("/admin/Default.aspx", client));
    }

    [Fact]
    public async Task FrameShowsTheMenuAndHomeShowsVersionLicenceAndKeyLink()
    {
        var (client, jar, _) = await Login(Founder, FounderPass);
        // The frame only opens when the id in the query string matches the tGUID cookie; the next
        // test shows that id=0 is refused.
        var main = await site.Get("/admin/main.aspx?id=" + Guid(jar), client);
        Assert.Contains("<strong>" + Founder + "</strong>", main);
        Assert.Contains("murl(this,'Post/PostAdd.aspx')", main);
        // Both spaces in the expected markup are needed, because Assert.Contains compares the text
        // exactly.
        Assert.Contains("<li  class=\"tline\"></li>", main);
        Assert.Contains("murl(this,'System/ThemeShow.aspx')", main);
        Assert.Contains("<iframe src=\"sysHome.aspx\"", main);
        // The home page is the page the frame loads in its iframe, and the test fetches it
        // directly with the same logged-in client.
        var home = await site.Get("/admin/sysHome.aspx", client);
        Assert.Contains("程序名称：Lorvobex Blog", home);
        Assert.Contains("免费用户", home);
        Assert.Contains("<a href=\"key.aspx\"", home);
    }

    [Fact]
    public async Task FrameAndItsPagesRefuseAWrongIdOrMissingCookies()
    {
        var (client, jar, _) = await Login(Founder, FounderPass);
        // Valid cookies with a wrong id are still refused with the security-error alert.
        Assert.Contains("alert(\"security error\")", await site.Get("/admin/main.aspx?id=0", client));
        // A client with no cookies at all gets the same alert from an inner admin page.
        Assert.Contains("alert(\"security error\")", await site.Get("/admin/System/UserShow.aspx", Site.NewClient()));
        // the browser closed and opened again: its session ended, the day-long cookies remain
        var reopened = new CookieContainer();
        // Every cookie except ASP.NET_SessionId is copied over, so the two checks that follow show
        // that both the frame and the inner pages also need the session and not only the
        // longer-lived cookies.
        foreach (Cookie c in jar.GetAllCookies()) if (c.Name != "ASP.NET_SessionId") reopened.Add(c);
        var browser = new HttpClient(new HttpClientHandler { CookieContainer = reopened });
        Assert.Contains("alert(\"security error\")", await site.Get("/admin/main.aspx?id=" + Guid(jar), browser));
        Assert.Contains("alert(\"security error\")", await site.Get("/admin/System/UserShow.aspx", browser));
    }

    [Fact]
    public async Task LogoutDropsTheLoginCookies()
    {
        var (client, jar, _) = await Login(Founder, FounderPass);
        var guid = Guid(jar);
        // Logging out with be=1 returns the login form; the checks that follow show the old guid
        // no longer opens the frame.
        var page = await site.Get("/admin/sysQuit.aspx?be=1", client);
        Assert.Contains("id=\"UserPass\"", page);
        // The guid was read before logout, because Guid(jar) would return null once the cookie is
        // gone.
        Assert.Contains("alert(\"security error\")", await site.Get("/admin/main.aspx?id=" + guid, client));
    }

    [Fact]
    public async Task KeyStoresASerialThatHomeReadsBackWithoutPassingTheLicenceCheck()
    {
        var (client, _, _) = await Login(Founder, FounderPass);
        // A short serial is rejected; the long dash-separated serial below is accepted.
        Assert.Contains("序列号不正确", await site.Postback("/admin/key.aspx", "Button1", new() { ["SN"] = "ABC-123" }, client));
        // A serial in this format is stored: the page reports success, a dll is written under bin,
        // and home shows the serial as the product ID while still showing the free-user status.
        const string serial = "ABCDE-1234567-1234567-1234567-1234567-1234567-7890123";
        Assert.Contains("网站序列号更新成功", await site.Postback("/admin/key.aspx", "Button1", new() { ["SN"] = serial }, client));
        Assert.True(File.Exists(Path.Combine(site.Dir, "bin/Lorvobex.License.dll")));
        var home = await site.Get("/admin/sysHome.aspx", client);
        Assert.Contains("产品ID：" + serial, home);
        Assert.Contains("免费用户", home);
    }

    [Fact]
    public async Task LoginRefusesAWrongPasswordAnUnknownAccountAndANameThatIsNoEmail()
    {
        var (_, _, page) = await Login(Founder, "wrong", "10.0.0.11");
        Assert.Contains("密码不正确", page);
        Assert.Equal(1L, site.Query("select FailNum from Lorvobex_UFails where LoginIP='10.0.0.11' and UserName='admin@l┱or┱vobex.example'"));
        // An unknown account gets a different message from a wrong password.
        Assert.Contains("帐号不存在", (await Login("nobody@blog.example", "wrong", "10.0.0.11")).page);
        // A user name that is not an email is refused before any account lookup; the page starts
        // with "security error" instead of showing the form.
        Assert.StartsWith("security error", (await Login("admin", FounderPass, "10.0.0.11")).page);
    }

    [Fact]
    public async Task SixFailuresLockTheAccountForThatAddressOnly()
    {
        for (int i = 0; i < 6; i++) Assert.Contains("密码不正确", (await Login(Founder, "wrong", "10.0.0.12")).page);
        var page = (await Login(Founder, FounderPass, "10.0.0.12")).page;
        Assert.Contains("尝试次数太多", page);
        Assert.DoesNotContain("LeftMenu", page);
        Assert.Contains("id=\"LeftMenu\"", (await Login(Founder, FounderPass, "10.0.0.13")).page);
    }

    [Fact]
    public async Task UsersAreAddedWithAThumbnailMarkedLockedEditedAndDeleted()
    {
        var (admin, _, _) = await Login(Founder, FounderPass);
        // Upload sends a multipart form; the avatar goes in FileUpload1 under a .png name.
        var page = await site.Upload("/admin/System/UserAdd.aspx", "Button1", new()
        {
            ["UserType"] = "7", ["UserName"] = "amy@blog.example", ["NickName"] = "艾米", ["UserPass1"] = "amy12345", ["UserPass2"] = "amy12345", ["UserSign"] = "你好"
        }, new() { ["FileUpload1"] = ("face.png", Png) }, admin);
        Assert.Contains("\"用户添加\"操作成功", page);
        var id = site.Query("select UserID from Lorvobex_Users where UserName='amy@blog.example'");
        var face = (string)site.Query("select UserFace from Lorvobex_Users where UserID=" + id);
        // The stored UserFace is a site-relative path, so it is appended to site.Dir to reach the
        // file on disk.
        Assert.StartsWith("/upfile/user_face/", face);
        Assert.True(File.Exists(site.Dir + face));
        // Saving an avatar writes two files: one under user_face and one with the same name under
        // user_face_original.
        Assert.True(File.Exists(site.Dir + face.Replace("/user_face/", "/user_face_original/")));
        Assert.Contains("艾米", await site.Get("/admin/System/UserShow.aspx", admin));

        // A GET on the list page with IsExpert=1 or IsLocked=1 sets that column on the user; no
        // form post is involved.
        await site.Get("/admin/System/UserShow.aspx?Page=1&UserID=" + id + "&IsExpert=1", admin);
        await site.Get("/admin/System/UserShow.aspx?Page=1&UserID=" + id + "&IsLocked=1", admin);
        Assert.Equal(1L, site.Query("select IsExpert from Lorvobex_Users where UserID=" + id));
        Assert.Equal(1L, site.Query("select IsLocked from Lorvobex_Users where UserID=" + id));

        Assert.Contains("value=\"艾米\"", await site.Get("/admin/System/UserEdit.aspx?Page=1&UserID=" + id, admin));
        // Empty password fields and no file leave the password and avatar as they were; the final
        // check shows UserFace unchanged.
        page = await site.Upload("/admin/System/UserEdit.aspx?Page=1&UserID=" + id, "Button1", new()
        {
            ["UserType"] = "8", ["UserName"] = "amy@blog.example", ["NickName"] = "艾米二", ["UserPass1"] = "", ["UserPass2"] = "", ["UserSign"] = "再见"
        }, new(), admin);
        // A successful edit sends the browser back to the list at the page given in the query
        // string.
        Assert.Contains("UserShow.aspx?page=1", page);
        Assert.Equal(8L, site.Query("select UserType from Lorvobex_Users where UserID=" + id));
        Assert.Equal("艾米二", site.Query("select NickName from Lorvobex_Users where UserID=" + id));
        Assert.Equal(face, site.Query("select UserFace from Lorvobex_Users where UserID=" + id));

        // A GET with delID deletes the user, leaving zero rows for that id.
        await site.Get("/admin/System/UserShow.aspx?Page=1&delID=" + id, admin);
        Assert.Equal(0L, site.Query("select count(*) from Lorvobex_Users where UserID=" + id));
    }

    [Fact]
    public async Task UserAddAndEditRefuseATakenAccountOrNickName()
    {
        var (admin, _, _) = await Login(Founder, FounderPass);
        // An account name already taken (the founder's) is reported in Label1.
        var page = await AddUser(admin, Founder, "新昵称", "pass12345");
        Assert.Contains("<span id=\"Label1\" class=\"swa\">对不起，帐号/昵称重复！</span>", page);
        // A nickname already in use is reported in Label2, even though the account name is new.
        page = await AddUser(admin, "ben@blog.example", "博主", "pass12345");
        Assert.Contains("<span id=\"Label2\" class=\"swa\">对不起，帐号/昵称重复！</span>", page);
        Assert.Contains("操作成功", await AddUser(admin, "ben@blog.example", "阿本", "pass12345"));
        var id = site.Query("select UserID from Lorvobex_Users where UserName='ben@blog.example'");
        // Editing a user to a nickname held by another user is refused with the Label2 message,
        // and the stored nickname stays unchanged.
        page = await site.Upload("/admin/System/UserEdit.aspx?UserID=" + id, "Button1", new()
        {
            ["UserType"] = "7", ["UserName"] = "ben@blog.example", ["NickName"] = "博主", ["UserPass1"] = "", ["UserPass2"] = "", ["UserSign"] = ""
        }, new(), admin);
        Assert.Contains("<span id=\"Label2\" class=\"swa\">对不起，帐号/昵称重复！</span>", page);
        Assert.Equal("阿本", site.Query("select NickName from Lorvobex_Users where UserID=" + id));
    }

    [Fact]
    public async Task LockedAccountsCannotLogIn()
    {
        var (admin, _, _) = await Login(Founder, FounderPass);
        await AddUser(admin, "cat@blog.example", "小猫", "cat12345");
        var id = site.Query("select UserID from Lorvobex_Users where UserName='cat@blog.example'");
        Assert.Contains("id=\"LeftMenu\"", (await Login("cat@blog.example", "cat12345", "10.0.0.14")).page);
        await site.Get("/admin/System/UserShow.aspx?UserID=" + id + "&IsLocked=1", admin);
        var page = (await Login("cat@blog.example", "cat12345", "10.0.0.14")).page;
        // A locked account gets the under-review message instead of the frame.
        Assert.Contains("帐号审核中", page);
        Assert.DoesNotContain("LeftMenu", page);
    }

    [Fact]
    public async Task ProfileChangesPasswordAvatarAndSignatureOfTheLoggedInUser()
    {
        var (admin, _, _) = await Login(Founder, FounderPass);
        // Type 8 is passed here to create the user as a different type from the default 7.
        await AddUser(admin, "dora@blog.example", "朵拉", "dora1234", "8");
        var (client, _, _) = await Login("dora@blog.example", "dora1234");
        var page = await site.Get("/admin/System/Profile.aspx", client);
        // The profile page shows the account name and nickname read-only, so the form posts only
        // the password, signature and avatar.
        Assert.Contains("value=\"dora@blog.example\" readonly=\"ReadOnly\"", page);
        Assert.Contains("value=\"朵拉\" readonly=\"ReadOnly\"", page);
        page = await site.Upload("/admin/System/Profile.aspx", "Button1", new()
        {
            ["UserPass1"] = "dora5678", ["UserPass2"] = "dora5678", ["UserSign"] = "热爱 & 生活"
        }, new() { ["FileUpload1"] = ("me.png", Png) }, client);
        Assert.Contains("\"个人资料更新\"操作成功", page);
        Assert.Equal("热爱 ┓ 生活", site.Query("select UserSign from Lorvobex_Users where UserName='d┱or┱a@blog.example'"));
        var face = (string)site.Query("select UserFace from Lorvobex_Users where UserName='d┱or┱a@blog.example'");
        Assert.True(File.Exists(site.Dir + face));
        Assert.Contains("<span id=\"OldUserFace\">" + face + "</span>", await site.Get("/admin/System/Profile.aspx", client));
        // A .txt avatar is refused with the avatar-type message, and the next check shows the
        // stored face path is untouched.
        Assert.Contains("头像只能上传", await site.Upload("/admin/System/Profile.aspx", "Button1", new() { ["UserSign"] = "" },
            new() { ["FileUpload1"] = ("notes.txt", "notes"u8.ToArray()) }, client));
        Assert.Equal(face, site.Query("select UserFace from Lorvobex_Users where UserName='d┱or┱a@blog.example'"));
        Assert.Contains("id=\"LeftMenu\"", (await Login("dora@blog.example", "dora5678")).page);
        Assert.Contains("密码不正确", (await Login("dora@blog.example", "dora1234", "10.0.0.15")).page);
    }

    [Fact]
    public async Task SnippetsAreAddedAndEditedWithUniqueNames()
    {
        var (admin, _, _) = await Login(Founder, FounderPass);
        // The name posted here is "Board", while the query below finds "board", so the snippet
        // name is stored in lower case.
        var page = await site.Postback("/admin/System/LabelAdd.aspx", "Button1", new()
        {
            ["LabelTitle"] = "侧栏公告", ["LabelName"] = "Board", ["LabelContent"] = "<p>欢迎光临</p>"
        }, admin);
        Assert.Contains("\"饰件添加\"操作成功", page);
        var id = site.Query("select LabelID from Lorvobex_Labels where LabelName='board'");
        // A snippet added here is stored with IsSystem 0.
        Assert.Equal(0L, site.Query("select IsSystem from Lorvobex_Labels where LabelID=" + id));
        var list = await site.Get("/admin/System/LabelShow.aspx", admin);
        // The list shows the snippet's placeholder, built from the label_ prefix and the stored
        // name.
        Assert.Contains("{label_board}", list);
        Assert.Contains("<font color=\"#999999\">删除</font>", list);
        // Adding a second snippet with the same name is refused with the duplicate-module message.
        page = await site.Postback("/admin/System/LabelAdd.aspx", "Button1", new()
        {
            ["LabelTitle"] = "又一个", ["LabelName"] = "board", ["LabelContent"] = "x"
        }, admin);
        Assert.Contains("模块重复", page);

        Assert.Contains("value=\"board\"", await site.Get("/admin/System/LabelEdit.aspx?LabelID=" + id, admin));
        page = await site.Postback("/admin/System/LabelEdit.aspx?LabelID=" + id, "Button1", new()
        {
            ["LabelTitle"] = "公告", ["LabelName"] = "board", ["LabelContent"] = "<b>新公告</b>"
        }, admin);
        Assert.Contains("\"编辑饰件\"操作成功", page);
        Assert.Equal("<b>新公告</b>", site.Query("select LabelContent from Lorvobex_Labels where LabelID=" + id));
        // Renaming to a name that another snippet already holds is refused in the same way as
        // adding one.
        page = await site.Postback("/admin/System/LabelEdit.aspx?LabelID=" + id, "Button1", new()
        {
            ["LabelTitle"] = "公告", ["LabelName"] = "footer", ["LabelContent"] = "x"
        }, admin);
        Assert.Contains("模块重复", page);

        // A GET with delID removes the snippet row.
        await site.Get("/admin/System/LabelShow.aspx?delID=" + id, admin);
        Assert.Equal(0L, site.Query("select count(*) from Lorvobex_Labels where LabelID=" + id));
    }

    [Fact]
    public async Task SettingsAreShownAndSavedToTheConfig()
    {
        var (admin, _, _) = await Login(Founder, FounderPass);
        var page = await site.Get("/admin/System/SysConfig.aspx", admin);
        // Before any change the form shows the site URL with the fixture's port, and RadioButton2
        // and RadioButton8 checked.
        Assert.Contains("value=\"http://127.0.0.1:" + site.Port + "\" name=\"SiteUrl\"", page);
        Assert.Contains("value=\"RadioButton2\" checked=\"checked\"", page);
        Assert.Contains("value=\"RadioButton8\" checked=\"checked\"", page);
        // Radio fields post the chosen button's value; the checks that follow show RadioButton4
        // stored as PostAudit 1 and RadioButton9 stored as RegisterType 2.
        page = await site.Postback("/admin/System/SysConfig.aspx", "Button1", new()
        {
            ["SiteTitle"] = "我的博客 & 生活", ["SubTitle"] = "随笔", ["SiteUrl"] = "http://127.0.0.1:" + site.Port, ["SiteKey"] = "博客，生活、随笔", ["SiteDes"] = "描述",
            ["ModelPage"] = "/{dir:fname}.html", ["ModelPost"] = "/post/{dir:fname}.html", ["ModelCategory"] = "/category/{dir:category}/", ["ModelUser"] = "/author/{dir:user}/",
            ["CreateAuto"] = "RadioButton2", ["ExtPic"] = "RadioButton11", ["PostAudit"] = "RadioButton4", ["CommentAudit"] = "RadioButton5", ["RegisterType"] = "RadioButton9"
        }, admin);
        Assert.Contains("博客设置更新成功", page);
        var xml = File.ReadAllText(Path.Combine(site.Dir, "xml/webconfig.config"));
        Assert.Contains("<SiteTitle>我的博客 ┓ 生活</SiteTitle>", xml);
        // The keywords are saved with each full-width comma and ideographic comma replaced by an
        // ASCII comma: "博客，生活、随笔" is saved as "博客,生活,随笔".
        Assert.Contains("<SiteKey>博客,生活,随笔</SiteKey>", xml);
        Assert.Contains("<PostAudit>1</PostAudit>", xml);
        Assert.Contains("<RegisterType>2</RegisterType>", xml);
        // AdminPath is never posted, yet it is present in the saved file, so saving keeps it.
        Assert.Contains("<AdminPath>admin</AdminPath>", xml);
        page = await site.Get("/admin/System/SysConfig.aspx", admin);
        // When the form is read back, the ampersand in the title is HTML-encoded as &amp; inside
        // the value attribute.
        Assert.Contains("value=\"我的博客 &amp; 生活\" name=\"SiteTitle\"", page);
        Assert.Contains("value=\"RadioButton4\" checked=\"checked\"", page);
    }

    [Fact]
    public async Task ThemesAreExportedImportedActivatedAndDeleted()
    {
        var (admin, _, _) = await Login(Founder, FounderPass);
        var list = await site.Get("/admin/System/ThemeShow.aspx", admin);
        Assert.Contains("<span>&radic;已启用</span>", list);
        // With export=true the list page returns the theme pack, which names theme.xml among its
        // entries.
        var pack = await site.Get("/admin/System/ThemeShow.aspx?export=true", admin);
        Assert.Contains("<tpath>theme.xml</tpath>", pack);
        // Uploading with no file is refused with the message asking for a bzt file.
        Assert.Contains("请选择你要上传的bzt文件", await site.Upload("/admin/System/ThemeShow.aspx", "Button1", new(), new(), admin));
        // The exported pack is sent back with its id changed from default to t19, so it installs
        // as a second theme in theme/t19.
        var page = await site.Upload("/admin/System/ThemeShow.aspx", "Button1", new(),
            new() { ["FileUpload1"] = ("t19.bzt", System.Text.Encoding.UTF8.GetBytes(pack.Replace("<id>default</id>", "<id>t19</id>"))) }, admin);
        Assert.Contains("\"主题上传\"操作成功", page);
        Assert.True(File.Exists(Path.Combine(site.Dir, "theme/t19/theme.xml")));
        Assert.Contains("?qThemePath=/theme/t19/", await site.Get("/admin/System/ThemeShow.aspx", admin));

        // Activating a theme asks whether to rebuild and writes the new ThemePath into the config.
        Assert.Contains("是否立即重构", await site.Get("/admin/System/ThemeShow.aspx?qThemePath=/theme/t19/", admin));
        Assert.Contains("<ThemePath>/theme/t19/</ThemePath>", File.ReadAllText(Path.Combine(site.Dir, "xml/webconfig.config")));
        // Default is activated again before t19 is deleted; the final config check expects the
        // default path.
        await site.Get("/admin/System/ThemeShow.aspx?qThemePath=/theme/default/", admin);
        await site.Get("/admin/System/ThemeShow.aspx?delThemePath=/theme/t19/", admin);
        Assert.False(Directory.Exists(Path.Combine(site.Dir, "theme/t19")));
        Assert.Contains("<ThemePath>/theme/default/</ThemePath>", File.ReadAllText(Path.Combine(site.Dir, "xml/webconfig.config")));
        // LoadFile answers a request for the database config with nothing but "security error",
        // even for a logged-in admin.
        Assert.Equal("security error", await site.Get("/common/LoadFile.aspx?filePath=/xml/dbconfig.config", admin));
    }

    [Fact]
    public async Task ThemeInfoRewritesTheThemeXml()
    {
        var (admin, _, _) = await Login(Founder, FounderPass);
        // ThemeInfo shows the theme's id in Label1.
        Assert.Contains("<span id=\"Label1\">default</span>", await site.Get("/admin/System/ThemeInfo.aspx?tPath=/theme/default/", admin));
        // Posting the form rewrites name and version in theme.xml and keeps the id.
        var page = await site.Postback("/admin/System/ThemeInfo.aspx?tPath=/theme/default/", "Button1", new()
        {
            ["xversion"] = "1.1", ["xname"] = "默认主题二", ["xauthor"] = "Lorvobex", ["xwebsite"] = "http://blog.example/", ["xpubdate"] = "2016-01-01"
        }, admin);
        Assert.Contains("主题信息更新成功", page);
        var xml = File.ReadAllText(Path.Combine(site.Dir, "theme/default/theme.xml"));
        Assert.Contains("<name>默认主题二</name>", xml);
        Assert.Contains("<version>1.1</version>", xml);
        Assert.Contains("<id>default</id>", xml);
    }

    [Fact]
    public async Task TemplatesAndCssAreListedAndEdited()
    {
        var (admin, _, _) = await Login(Founder, FounderPass);
        // The template and css files are written straight to disk, so the list is shown to read
        // the folder itself, including its css subfolder.
        var dir = Path.Combine(site.Dir, "theme/default/template");
        Directory.CreateDirectory(Path.Combine(dir, "css"));
        File.WriteAllText(Path.Combine(dir, "t20.html"), "<p>{site:title}</p>");
        File.WriteAllText(Path.Combine(dir, "css/t20.css"), "p{color:red}");
        var list = await site.Get("/admin/System/TemplateShow.aspx?tPath=/theme/default/", admin);
        Assert.Contains("TemplateEdit.aspx?tPath=/theme/default/template/t20.html", list);
        Assert.Contains("TemplateEdit.aspx?tPath=/theme/default/template/css/t20.css", list);
        Assert.Contains("p{color:red}", await site.Get("/admin/System/TemplateEdit.aspx?tPath=/theme/default/template/css/t20.css", admin));
        // Saving writes the posted text into the file exactly as sent.
        var page = await site.Postback("/admin/System/TemplateEdit.aspx?tPath=/theme/default/template/t20.html", "Button1", new()
        {
            ["TemplateContent"] = "<h1>{site:title}</h1>"
        }, admin);
        Assert.Contains("模板编辑成功", page);
        Assert.Equal("<h1>{site:title}</h1>", File.ReadAllText(Path.Combine(dir, "t20.html")));
    }
}
