/*
 * Installs the blog through its web installer and checks what each install leaves behind.
 * InstalledBlog drives the installer pages in order on one client: the database step, then the
 * founder form on step 4, then FinishInstall. Its two subclasses differ only in whether the test
 * data box is ticked. FreshBlog is never installed, so tests can look at the installer pages
 * themselves. xUnit builds each class fixture once and shares it across this class's tests, so
 * every test reads the state left by a single install.
 */
using System.Net;
using Xunit;

namespace Lorvobex.Tests;

/// <summary>The blog site installed through its installer pages, with or without the test data box ticked.</summary>
public abstract class InstalledBlog : Site
{
    /// <summary>
    /// The founder's login, reused as the default sign-in by BlogPostTests.Login.
    /// </summary>
    public const string Founder = "admin@lorvobex.example", FounderPass = "admin888";
    /// <summary>
    /// The HTML returned by the step 4 postback, kept so tests can look for the progress-bar script
    /// calls it contains.
    /// </summary>
    public readonly string Step4;

    /// <summary>
    /// Constructors cannot await, so each step blocks with Wait or Result. The steps share one
    /// client and run in installer order: the database is set up before step 4, and FinishInstall
    /// runs last.
    /// </summary>
    protected InstalledBlog(bool testData) : base("blog")
    {
        var client = NewClient();
        InstallDatabase(client).Wait();
        var fields = new Dictionary<string, string>
        {
            ["UserName"] = Founder, ["UserPass1"] = FounderPass, ["UserPass2"] = FounderPass, ["NickName"] = "博主"
        };
        // An unticked checkbox is left out of the posted form, so the key is added only when test
        // data is wanted.
        if (testData) fields["CheckBox1"] = "on";
        Step4 = Postback("/Install/step4.aspx", "Button1", fields, client).Result;
        FinishInstall(client);
    }
}

public class BlogWithTestData : InstalledBlog { public BlogWithTestData() : base(true) { } }
public class BlogWithoutTestData : InstalledBlog { public BlogWithoutTestData() : base(false) { } }
public class FreshBlog : Site { public FreshBlog() : base("blog") { } }

/// <summary>
/// Each fixture's constructor runs a full install once for this class, so these tests only read
/// results and never reinstall.
/// </summary>
public class BlogInstallTests : IClassFixture<BlogWithTestData>, IClassFixture<BlogWithoutTestData>, IClassFixture<FreshBlog>
{
    readonly BlogWithTestData full;
    readonly BlogWithoutTestData bare;
    readonly FreshBlog fresh;
    public BlogInstallTests(BlogWithTestData full, BlogWithoutTestData bare, FreshBlog fresh) => (this.full, this.bare, this.fresh) = (full, bare, fresh);

    [Fact]
    public async Task InstallingWithTestDataCreatesFounderAndTestDataThenRemovesTheInstaller()
    {
        var site = full;
        Assert.Contains("SetPorgressBar('90'", site.Step4);
        Assert.Contains("SetCompleted('succeed.aspx')", site.Step4);
        Assert.Equal(9L, site.Query("select UserType from Lorvobex_Users where UserID=1"));
        // The stored password is compared with a fixed string rather than the plain FounderPass.
        Assert.Equal("B1F6AFN53M6F1V8YT5Y1JJ65425T61518F36105F0A3682DF", site.Query("select UserPass from Lorvobex_Users where UserID=1"));
        Assert.Equal("admin@l┱or┱vobex.example", site.Query("select UserName from Lorvobex_Users where UserID=1"));
        Assert.Equal(2L, site.Query("select count(*) from Lorvobex_Categorys"));
        Assert.Equal(2L, site.Query("select count(*) from Lorvobex_Posts where CategoryID<>0"));
        Assert.Equal(1L, site.Query("select count(*) from Lorvobex_Posts where CategoryID=0"));
        Assert.Equal(2L, site.Query("select CommentCount from Lorvobex_Posts where PostID=1"));
        Assert.Equal(2L, site.Query("select count(*) from Lorvobex_Tags"));
        Assert.Contains("<DbName>blog</DbName>", File.ReadAllText(Path.Combine(site.Dir, "xml/dbconfig.config")));
        Assert.Contains("<SiteUrl>http://127.0.0.1:" + site.Port + "</SiteUrl>", File.ReadAllText(Path.Combine(site.Dir, "xml/webconfig.config")));
        // Once the install finishes, the installer folder, the root Default.aspx and the installer
        // assembly are gone from disk.
        Assert.False(Directory.Exists(Path.Combine(site.Dir, "Install")));
        Assert.False(File.Exists(Path.Combine(site.Dir, "Default.aspx")));
        Assert.False(File.Exists(Path.Combine(site.Dir, "bin/Lorvobex.Blog.Install.dll")));
        // A new client carries no cookies from the install, so the 404 reflects only that the
        // files were removed.
        Assert.Equal(HttpStatusCode.NotFound, (await Site.NewClient().GetAsync(site.Url("/Install/step3.aspx"))).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await Site.NewClient().GetAsync(site.Url("/Default.aspx"))).StatusCode);
    }

    [Fact]
    public void InstallingWithoutTestDataCreatesOnlySchemaDefaultsAndFounder()
    {
        var site = bare;
        // Without test data the step 4 output never reports progress 39.
        Assert.DoesNotContain("SetPorgressBar('39'", site.Step4);
        Assert.Contains("SetCompleted('succeed.aspx')", site.Step4);
        Assert.Equal(9L, site.Query("select UserType from Lorvobex_Users where UserName='admin@l┱or┱vobex.example'"));
        Assert.Equal(1L, site.Query("select count(*) from Lorvobex_Users"));
        Assert.Equal("默认分类", site.Query("select CategoryName from Lorvobex_Categorys where CategoryID=1"));
        Assert.Equal(1L, site.Query("select count(*) from Lorvobex_Categorys"));
        // Even without test data, two system labels are created.
        Assert.Equal(2L, site.Query("select count(*) from Lorvobex_Labels where IsSystem=1"));
        Assert.Equal(0L, site.Query("select count(*) from Lorvobex_Posts"));
        Assert.Equal(0L, site.Query("select count(*) from Lorvobex_Comments"));
        Assert.Equal(0L, site.Query("select count(*) from Lorvobex_Tags"));
        Assert.False(Directory.Exists(Path.Combine(site.Dir, "Install")));
    }

    [Fact]
    public async Task RootLeadsIntoTheInstaller()
    {
        // FreshBlog has not been installed, so the root still serves the installer's welcome page
        // linking to step 2.
        var page = await fresh.Get("/");
        Assert.Contains("href=\"step2.aspx\"", page);
    }

    [Fact]
    public async Task Step2ChecksUpfileToo()
    {
        var page = await fresh.Get("/Install/step2.aspx");
        // Counts the occurrences of the ok image: removing every match shortens the page by count
        // × 13 characters. For example, 91 characters removed / 13 = 7 checks passed.
        Assert.Equal(7, (page.Length - page.Replace("images/ok.gif", "").Length) / "images/ok.gif".Length);
        Assert.Contains("href=\"step3.aspx\"", page);
        // Renaming upfile makes its check fail. The finally block renames it back because the
        // fixture is shared with the other FreshBlog tests.
        Directory.Move(Path.Combine(fresh.Dir, "upfile"), Path.Combine(fresh.Dir, "upfile.off"));
        try
        {
            page = await fresh.Get("/Install/step2.aspx", Site.NewClient());
            Assert.Contains("upfile 目录没有写入和删除权限", page);
            Assert.DoesNotContain("href=\"step3.aspx\"", page);
        }
        finally { Directory.Move(Path.Combine(fresh.Dir, "upfile.off"), Path.Combine(fresh.Dir, "upfile")); }
    }

    [Fact]
    public async Task Step3RefusesAWrongDatabasePassword()
    {
        // A wrong database password is rejected. Both config files still hold empty DbName and
        // SiteUrl, so a failed connection leaves FreshBlog uninstalled.
        var page = await fresh.InstallDatabase(Site.NewClient(), "wrong");
        Assert.Contains("数据库连接失败", page);
        Assert.Contains("<DbName></DbName>", File.ReadAllText(Path.Combine(fresh.Dir, "xml/dbconfig.config")));
        Assert.Contains("<SiteUrl></SiteUrl>", File.ReadAllText(Path.Combine(fresh.Dir, "xml/webconfig.config")));
    }
}
