/*
 * Exercises the blog's admin pages for posts, pages and categories, plus the static HTML files
 * those pages generate. All tests run against one installed-with-test-data fixture, signing in
 * through AdminLogin and posting forms through Postback or Upload. Each test checks both the
 * database with Query and the generated files on disk or over HTTP. Because the blog is shared,
 * each test uses its own titles and aliases. Tests that change shared settings or templates
 * restore them in a finally block.
 */
using System.Net;
using Xunit;

namespace Lorvobex.Tests;

/// <summary>The blog's posts, pages, categories and generated static site, on a blog installed with test data.</summary>
public class BlogPostTests : IClassFixture<BlogWithTestData>
{
    /// <summary>
    /// The picture bytes uploaded as FileUpload1 under the name photo.png wherever a post needs an
    /// uploaded thumbnail.
    /// </summary>
    static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAADCAIAAAA7ljmRAAAAEElEQVR4nGM4o6QERww4OQAAzgzBjfebfQAAAABJRU5ErkJggg==");
    readonly BlogWithTestData site;
    /// <summary>
    /// xUnit gives this class its own BlogWithTestData instance, separate from the one
    /// BlogInstallTests uses, so posts added here never reach that class's counts.
    /// </summary>
    public BlogPostTests(BlogWithTestData site) => this.site = site;

    /// <summary>
    /// Defaults to the founder, so Login() returns an admin client. Passing other credentials signs
    /// in as that user. AddPost below leaves Intro, Keywords and Description blank so the server
    /// fills them in. Its category "2" is the test-data category whose list lives at
    /// /category/test/. A null picture sends an empty file set.
    /// </summary>
    Task<HttpClient> Login(string user = InstalledBlog.Founder, string pass = InstalledBlog.FounderPass) => site.AdminLogin(user, pass);

    /// <summary>Writes a post through PostAdd.aspx (auto intro, tags and description), with an optional picture.</summary>
    Task<string> AddPost(HttpClient client, string title, string alias, string content, string category = "2", byte[] picture = null) =>
        site.Upload("/admin/Post/PostAdd.aspx", "Button1", new()
        {
            ["CategoryID"] = category, ["Title"] = title, ["VisitFile"] = alias, ["Intro"] = "", ["Content"] = content, ["Keywords"] = "", ["Description"] = ""
        }, picture == null ? new() : new() { ["FileUpload1"] = ("photo.png", picture) }, client);

    /// <summary>
    /// Posts the whole settings form, since every field is resubmitted each time. Only the post
    /// audit choice varies: RadioButton4 turns audit on and RadioButton3 turns it off. The URL
    /// models decide generated paths; for example, alias seaside under /post/{dir:fname}.html gives
    /// /post/seaside.html.
    /// </summary>
    Task<string> Settings(HttpClient admin, bool postAudit) =>
        site.Postback("/admin/System/SysConfig.aspx", "Button1", new()
        {
            ["SiteTitle"] = "Lorvobex Blog", ["SubTitle"] = "记录生活", ["SiteUrl"] = "http://127.0.0.1:" + site.Port, ["SiteKey"] = "博客", ["SiteDes"] = "个人博客",
            ["ModelPage"] = "/{dir:fname}.html", ["ModelPost"] = "/post/{dir:fname}.html", ["ModelCategory"] = "/category/{dir:category}/", ["ModelUser"] = "/author/{dir:user}/",
            ["CreateAuto"] = "RadioButton2", ["ExtPic"] = "RadioButton11", ["PostAudit"] = postAudit ? "RadioButton4" : "RadioButton3", ["CommentAudit"] = "RadioButton5", ["RegisterType"] = "RadioButton8"
        }, admin);

    /// <summary>
    /// The leading slash is trimmed because Path.Combine discards the first argument when the
    /// second is rooted. For example, "/post/welcome.html" becomes Dir/post/welcome.html rather
    /// than a path from the drive root.
    /// </summary>
    string File_(string path) => Path.Combine(site.Dir, path.TrimStart('/'));
    /// <summary>
    /// Returns the raw Query value, which tests compare against other Query results or splice into
    /// later SQL.
    /// </summary>
    object PostID(string title) => site.Query("select PostID from Lorvobex_Posts where Title='" + title + "'");

    [Fact]
    public async Task WritingAPostStoresItsThumbnailAndAutoFieldsAndGeneratesItsPageAndLists()
    {
        var admin = await Login();
        File.WriteAllText(File_("/xml/ext_tags.config"), "摄影|旅行");
        site.Query("insert into Lorvobex_Attachments(UserID,PostID,AttPath,AttName) values(1,1,'/upfile/att/old.zip','old.zip'),(1,0,'/upfile/att/new.zip','new.zip')");
        var page = await AddPost(admin, "去海边", "seaside", "<p>这次旅行去了海边，旅行很愉快。</p>", picture: Png);
        Assert.Contains("\"文章添加\"操作成功", page);
        var id = PostID("去海边");
        Assert.Equal(1L, site.Query("select PostID from Lorvobex_Attachments where AttName='old.zip'"));
        Assert.Equal(id, site.Query("select PostID from Lorvobex_Attachments where AttName='new.zip'"));
        var pic = (string)site.Query("select PicPath from Lorvobex_Posts where PostID=" + id);
        Assert.Matches(@"^/upfile/syspic/\d{6}/\d+cut\.png$", pic);
        Assert.True(File.Exists(File_(pic)));
        Assert.False(File.Exists(File_(pic.Replace("cut.", "."))));
        // With Intro and Description left blank, both are filled from the content's text without
        // its paragraph tags.
        Assert.Equal("这次旅行去了海边，旅行很愉快。", site.Query("select Intro from Lorvobex_Posts where PostID=" + id));
        Assert.Equal("这次旅行去了海边，旅行很愉快。", site.Query("select Description from Lorvobex_Posts where PostID=" + id));
        Assert.Equal("{" + site.Query("select TagID from Lorvobex_Tags where TagName='旅行'") + "}", site.Query("select Keywords from Lorvobex_Posts where PostID=" + id));
        // A founder's post is published at once, so IsAudit is 0.
        Assert.Equal(0L, site.Query("select IsAudit from Lorvobex_Posts where PostID=" + id));
        Assert.Equal("/post/seaside.html", site.Query("select VisitUrl from Lorvobex_Posts where PostID=" + id));
        var html = await site.Get("/post/seaside.html");
        Assert.Contains("<title>去海边 - Lorvobex Blog</title>", html);
        Assert.Contains("<p>这次旅行去了海边，旅行很愉快。</p>", html);
        Assert.Contains(">旅行</a>", html);
        Assert.DoesNotContain("{post:", html);
        // The home page, category list and author list are all regenerated to include the new
        // post.
        Assert.Contains("src=\"" + pic + "\"", await site.Get("/"));
        Assert.Contains("href=\"/post/seaside.html\"", await site.Get("/category/test/"));
        Assert.Contains("href=\"/post/seaside.html\"", await site.Get("/author/1/"));
    }

    [Fact]
    public async Task AnImageInTheContentBecomesTheThumbnailUnlessOneIsUploadedAndEditingKeepsTheUploadedOne()
    {
        var admin = await Login();
        // The content holds an image, so a post without an upload gets a thumbnail extracted from
        // it, named extract_…cut.png.
        const string content = "<p>图文</p><img src=\"/theme/default/screenshot.png\" />";
        await AddPost(admin, "内容配图", "inlinepic", content);
        Assert.Matches(@"/extract_\d+cut\.png$", (string)site.Query("select PicPath from Lorvobex_Posts where Title='内容配图'"));
        // With an upload, the uploaded file wins over the image in the content.
        await AddPost(admin, "上传配图", "uploadpic", content, picture: Png);
        var id = PostID("上传配图");
        var pic = (string)site.Query("select PicPath from Lorvobex_Posts where PostID=" + id);
        Assert.DoesNotContain("extract_", pic);
        // Editing without a new upload keeps the uploaded thumbnail path and leaves IsPic at 1.
        var page = await site.Postback("/admin/Post/PostEdit.aspx?Page=1&PostID=" + id, "Button1", new()
        {
            ["CategoryID"] = "2", ["Title"] = "上传配图", ["VisitFile"] = "uploadpic", ["Intro"] = "", ["Content"] = content + "<p>改</p>", ["Keywords"] = "", ["Description"] = ""
        }, admin);
        Assert.Contains("\"文章编辑\"操作成功", page);
        Assert.Equal(pic, site.Query("select PicPath from Lorvobex_Posts where PostID=" + id));
        Assert.Equal(1L, site.Query("select IsPic from Lorvobex_Posts where PostID=" + id));
    }

    [Fact]
    public async Task PostAddRefusesANumericOrTakenAlias()
    {
        var admin = await Login();
        Assert.Contains("别名重复，请重新输入别名（禁用纯数字）。", await AddPost(admin, "数字别名", "2024", "<p>x</p>"));
        Assert.Contains("别名重复，请重新输入别名（禁用纯数字）。", await AddPost(admin, "重复别名", "WELCOME", "<p>x</p>"));
        Assert.Equal(0L, site.Query("select count(*) from Lorvobex_Posts where Title in ('数字别名','重复别名')"));
    }

    [Fact]
    public async Task AuthorsPostsWaitForApprovalWhileAuditIsOnAndAreGeneratedWhenApproved()
    {
        var admin = await Login();
        // Turns post audit on. The finally block turns it off again so other tests sharing the
        // fixture publish directly.
        Assert.Contains("博客设置更新成功", await Settings(admin, true));
        try
        {
            // Creates a user of type 7 through the upload form, with no file attached.
            await site.Upload("/admin/System/UserAdd.aspx", "Button1", new()
            {
                ["UserType"] = "7", ["UserName"] = "writer@blog.example", ["NickName"] = "写手", ["UserPass1"] = "writer888", ["UserPass2"] = "writer888", ["UserSign"] = ""
            }, new(), admin);
            var author = await Login("writer@blog.example", "writer888");
            Assert.Contains("\"文章添加\"操作成功", await AddPost(author, "待审文章", "awaiting", "<p>等待审核</p>"));
            await AddPost(admin, "管理员文章", "byadmin", "<p>直接发布</p>");
            // Even with audit on, the admin's own post is not held. The author's post gets IsAudit
            // 1, and no page file is written for it.
            Assert.Equal(0L, site.Query("select IsAudit from Lorvobex_Posts where Title='管理员文章'"));
            var id = PostID("待审文章");
            Assert.Equal(1L, site.Query("select IsAudit from Lorvobex_Posts where PostID=" + id));
            Assert.False(File.Exists(File_("/post/awaiting.html")));
            var list = await site.Get("/admin/Post/PostShow.aspx", admin);
            Assert.Contains("[待审]</font>待审文章", list);
            // The admin list marks the post as awaiting and offers an approve link that sends
            // IsAudit=0.
            Assert.Contains("PostID=" + id + "&IsAudit=0');return false;\" >通过</a>", list);

            // Approving through the list's query string clears IsAudit, generates the post page
            // and adds the post to its author's list.
            await site.Get("/admin/Post/PostShow.aspx?Page=1&PostID=" + id + "&IsAudit=0", admin);
            Assert.Equal(0L, site.Query("select IsAudit from Lorvobex_Posts where PostID=" + id));
            Assert.Contains("等待审核", await site.Get("/post/awaiting.html"));
            Assert.Contains("href=\"/post/awaiting.html\"", await site.Get("/author/" + site.Query("select UserID from Lorvobex_Posts where PostID=" + id) + "/"));

            // Setting IsAudit back to 1 takes the post off the home page again.
            await site.Get("/admin/Post/PostShow.aspx?Page=1&PostID=" + id + "&IsAudit=1", admin);
            Assert.Equal(1L, site.Query("select IsAudit from Lorvobex_Posts where PostID=" + id));
            Assert.DoesNotContain("/post/awaiting.html", await site.Get("/"));
        }
        finally { await Settings(admin, false); }
    }

    [Fact]
    public async Task PostListPinsRecommendsAndDeletes()
    {
        var admin = await Login();
        await AddPost(admin, "列表操作", "listops", "<p>x</p>");
        var id = PostID("列表操作");
        // Pinning and recommending are plain GETs on the list page. The list then prefixes the
        // title with both red and purple markers, and delID removes the row.
        await site.Get("/admin/Post/PostShow.aspx?Page=1&PostID=" + id + "&IsTop=1", admin);
        await site.Get("/admin/Post/PostShow.aspx?Page=1&PostID=" + id + "&IsElite=1", admin);
        Assert.Equal(1L, site.Query("select IsTop from Lorvobex_Posts where PostID=" + id));
        Assert.Equal(1L, site.Query("select IsElite from Lorvobex_Posts where PostID=" + id));
        Assert.Contains("<font color=\"#FF0000\">顶</font><font color=\"#9900FF\">荐</font>列表操作", await site.Get("/admin/Post/PostShow.aspx", admin));
        await site.Get("/admin/Post/PostShow.aspx?Page=1&delID=" + id, admin);
        Assert.Equal(0L, site.Query("select count(*) from Lorvobex_Posts where PostID=" + id));
    }

    [Fact]
    public async Task TitleSearchFindsPostsAndActsOnThem()
    {
        var admin = await Login();
        await AddPost(admin, "独一无二的Portland", "unique", "<p>x</p>");
        var id = PostID("独一无二的P┱or┱tl┱and┱");
        // The search page wraps the matched term in a red font tag and leaves out posts that do
        // not match, such as the welcome post.
        var page = await site.Get("/admin/Post/pSearch.aspx?skey=Portland", admin);
        Assert.Contains("独一无二的<font color=\"#FF0000\">Portland</font>", page);
        Assert.DoesNotContain("欢迎使用博客", page);
        await AddPost(admin, "Why? It's Portland", "whyrain", "<p>x</p>");
        // Searching for "Why? It's" shows the page re-encodes skey into its edit links as
        // Why%3f+It%27s: a lowercase hex escape, a plus sign for the space and an escaped
        // apostrophe.
        Assert.Contains("iurl('PostEdit.aspx?skey=Why%3f+It%27s&Page=1&PostID=", await site.Get("/admin/Post/pSearch.aspx?skey=" + Uri.EscapeDataString("Why? It's"), admin));
        // With no skey the page asks for a keyword instead of listing posts.
        Assert.Contains("请输入关键词！", await site.Get("/admin/Post/pSearch.aspx", admin));
        // The search page accepts the same action parameters as the list page, keeping skey in the
        // URL.
        await site.Get("/admin/Post/pSearch.aspx?skey=Portland&Page=1&PostID=" + id + "&IsElite=1", admin);
        Assert.Equal(1L, site.Query("select IsElite from Lorvobex_Posts where PostID=" + id));
    }

    [Fact]
    public async Task EditingAPostRegeneratesItUnderItsNewAliasAndRefusesATakenOne()
    {
        var admin = await Login();
        await AddPost(admin, "编辑前", "beforeedit", "<p>旧正文</p>");
        var id = PostID("编辑前");
        var form = await site.Get("/admin/Post/PostEdit.aspx?PostID=" + id, admin);
        Assert.Contains("value=\"beforeedit\"", form);
        var fields = new Dictionary<string, string>
        {
            ["CategoryID"] = "1", ["Title"] = "编辑后", ["VisitFile"] = "welcome", ["Intro"] = "", ["Content"] = "<p>新正文</p>", ["Keywords"] = "编辑", ["Description"] = ""
        };
        // welcome already belongs to another post, so the edit is refused and the post keeps its
        // alias.
        Assert.Contains("别名重复，请重新输入别名", await site.Postback("/admin/Post/PostEdit.aspx?PostID=" + id, "Button1", fields, admin));
        fields["VisitFile"] = "afteredit";
        Assert.Contains("\"文章编辑\"操作成功", await site.Postback("/admin/Post/PostEdit.aspx?PostID=" + id, "Button1", fields, admin));
        // After the edit the URL follows the new alias. The post moves to category 1, whose link
        // is /category/default/. The typed keyword becomes a tag link on the page.
        Assert.Equal("/post/afteredit.html", site.Query("select VisitUrl from Lorvobex_Posts where PostID=" + id));
        Assert.Equal(1L, site.Query("select CategoryID from Lorvobex_Posts where PostID=" + id));
        var html = await site.Get("/post/afteredit.html");
        Assert.Contains("<p>新正文</p>", html);
        Assert.Contains("<a href=\"/category/default/\">默认分类</a> · 浏览", html);
        Assert.Contains(">编辑</a>", html);
    }

    [Fact]
    public async Task CategoriesAreAddedOrderedPutInTheNavEditedGeneratedAndDeleted()
    {
        var admin = await Login();
        var page = await site.Postback("/admin/Post/CategoryAdd.aspx", "Button1", new()
        {
            ["CategoryName"] = "美食", ["CategoryDir"] = "food", ["CategoryIntro"] = "吃", ["Keywords"] = "", ["Description"] = ""
        }, admin);
        Assert.Contains("\"分类添加\"操作成功", page);
        var id = site.Query("select CategoryID from Lorvobex_Categorys where CategoryName='美食'");
        var order = (long)site.Query("select OrderID from Lorvobex_Categorys where CategoryID=" + id);
        // A new category takes the highest OrderID, so it sorts last.
        Assert.Equal((long)site.Query("select max(OrderID) from Lorvobex_Categorys"), order);
        Assert.Contains(">美食</a>", await site.Get("/admin/Post/CategoryShow.aspx", admin));

        // Moving up gives the category a smaller OrderID than before, and IsOnTop=1 adds the nav
        // label in the admin list.
        await site.Get("/admin/Post/CategoryShow.aspx?CategoryID=" + id + "&Order=up", admin);
        Assert.True((long)site.Query("select OrderID from Lorvobex_Categorys where CategoryID=" + id) < order);
        await site.Get("/admin/Post/CategoryShow.aspx?CategoryID=" + id + "&IsOnTop=1", admin);
        Assert.Equal(1L, site.Query("select IsOnTop from Lorvobex_Categorys where CategoryID=" + id));
        Assert.Contains("美食&nbsp;&nbsp;<font color=\"#FF0000\">导航</font>", await site.Get("/admin/Post/CategoryShow.aspx", admin));

        Assert.Contains("value=\"food\"", await site.Get("/admin/Post/CategoryEdit.aspx?CategoryID=" + id, admin));
        page = await site.Postback("/admin/Post/CategoryEdit.aspx?CategoryID=" + id, "Button1", new()
        {
            ["CategoryName"] = "美食家", ["CategoryDir"] = "foodie", ["CategoryIntro"] = "好吃的", ["Keywords"] = "", ["Description"] = ""
        }, admin);
        Assert.Contains("\"分类编辑\"操作成功", page);
        // Regenerating one category returns by going back in history rather than to a fixed page.
        Assert.Contains("SetCompleted('javascript:history.back(-1)')", await site.Get("/admin/Post/generate.aspx?create=category&cid=" + id, admin));
        var list = await site.Get("/category/foodie/");
        Assert.Contains("<h2>美食家</h2><p>好吃的</p>", list);
        Assert.Contains("<a href=\"/category/foodie/\">美食家</a>", list);
        // Renaming the alias to foodie also updates the stored VisitUrl.
        Assert.Equal("/category/foodie/", site.Query("select VisitUrl from Lorvobex_Categorys where CategoryID=" + id));

        await AddPost(admin, "分类下的文章", "infood", "<p>x</p>", id.ToString());
        await site.Get("/admin/Post/CategoryShow.aspx?delID=" + id, admin);
        Assert.Equal(0L, site.Query("select count(*) from Lorvobex_Categorys where CategoryID=" + id));
        Assert.Equal(0L, site.Query("select count(*) from Lorvobex_Posts where CategoryID=" + id));
    }

    [Fact]
    public async Task CategoryAddAndEditRefuseATakenNameOrAlias()
    {
        var admin = await Login();
        Dictionary<string, string> Fields(string name, string dir) => new()
        {
            ["CategoryName"] = name, ["CategoryDir"] = dir, ["CategoryIntro"] = "", ["Keywords"] = "", ["Description"] = ""
        };
        // 测试栏目 is the test-data category's name and TEST matches its alias despite the different
        // case. Both adds are refused, so nothing is inserted.
        Assert.Contains("名称已经存在", await site.Postback("/admin/Post/CategoryAdd.aspx", "Button1", Fields("测试栏目", "other"), admin));
        Assert.Contains("别名已经存在", await site.Postback("/admin/Post/CategoryAdd.aspx", "Button1", Fields("另一个", "TEST"), admin));
        Assert.Equal(0L, site.Query("select count(*) from Lorvobex_Categorys where CategoryName='另一个' or CategoryDir='other'"));

        await site.Postback("/admin/Post/CategoryAdd.aspx", "Button1", Fields("读书", "books"), admin);
        var id = site.Query("select CategoryID from Lorvobex_Categorys where CategoryName='读书'");
        // Editing is checked against the other categories too, and after both refusals the alias
        // stays books.
        Assert.Contains("名称已经存在", await site.Postback("/admin/Post/CategoryEdit.aspx?CategoryID=" + id, "Button1", Fields("测试栏目", "books"), admin));
        Assert.Contains("别名已经存在", await site.Postback("/admin/Post/CategoryEdit.aspx?CategoryID=" + id, "Button1", Fields("读书", "test"), admin));
        Assert.Equal("books", site.Query("select CategoryDir from Lorvobex_Categorys where CategoryID=" + id));
    }

    [Fact]
    public async Task PagesAreAddedEditedAndGeneratedAtTheirAlias()
    {
        var admin = await Login();
        var fields = new Dictionary<string, string>
        {
            ["Title"] = "联系我们", ["VisitFile"] = "contact", ["Content"] = "<p>写信给我</p>", ["Keywords"] = "", ["Description"] = "", ["IsComment"] = "on"
        };
        // A page is stored as a post with CategoryID 0 and generated at its alias directly under
        // the root. Ticking IsComment puts a comment form on it.
        Assert.Contains("\"页面添加\"操作成功", await site.Postback("/admin/Post/PageAdd.aspx", "Button1", fields, admin));
        var id = PostID("联系我们");
        Assert.Equal(0L, site.Query("select CategoryID from Lorvobex_Posts where PostID=" + id));
        var html = await site.Get("/contact.html");
        Assert.Contains("<p>写信给我</p>", html);
        Assert.Contains("action=\"/common/commentsave.aspx\"", html);
        Assert.Contains("<a href=\"/contact.html\">联系我们</a>", await site.Get("/"));
        Assert.Contains(">联系我们</a>", await site.Get("/admin/Post/PageShow.aspx", admin));
        // Posting the same form again is refused because contact is already taken.
        Assert.Contains("别名重复，请重新输入别名", await site.Postback("/admin/Post/PageAdd.aspx", "Button1", fields, admin));

        Assert.Contains("value=\"contact\"", await site.Get("/admin/Post/PageEdit.aspx?PostID=" + id, admin));
        // Removing the key unticks IsComment, so the edit stores 0 and the regenerated page has no
        // comment form.
        fields.Remove("IsComment");
        fields["Title"] = "联系方式";
        Assert.Contains("\"页面编辑\"操作成功", await site.Postback("/admin/Post/PageEdit.aspx?PostID=" + id, "Button1", fields, admin));
        Assert.Equal(0L, site.Query("select IsComment from Lorvobex_Posts where PostID=" + id));
        html = await site.Get("/contact.html");
        Assert.Contains("<title>联系方式 - ", html);
        Assert.DoesNotContain("commentsave.aspx", html);

        await site.Get("/admin/Post/PageShow.aspx?delID=" + id, admin);
        Assert.Equal(0L, site.Query("select count(*) from Lorvobex_Posts where PostID=" + id));
    }

    [Fact]
    public async Task GenerateRebuildsAllTheHomeACategoryAndAnAuthorBehindTheProgressBarThenReturns()
    {
        var admin = await Login();
        // Deleting the welcome page first proves that create=all writes it again.
        File.Delete(File_("/post/welcome.html"));
        // furl sets where SetCompleted sends the browser after a full rebuild.
        var page = await site.Get("/admin/Post/generate.aspx?create=all&furl=generate.aspx", admin);
        Assert.Contains("function SetPorgressBar", page);
        Assert.Contains("正在生成：", page);
        Assert.Contains("SetPorgressBar('99','正在创建首页')", page);
        Assert.Contains("SetCompleted('generate.aspx')", page);
        foreach (var f in new[] { "/index.html", "/post/welcome.html", "/about.html", "/category/test/index.html", "/category/default/index.html", "/author/1/index.html" })
            Assert.True(File.Exists(File_(f)), f);
        Assert.Equal("/author/1/", site.Query("select VisitDir from Lorvobex_Users where UserID=1"));
        Assert.Equal("/author/1/", site.Query("select VisitUrl from Lorvobex_Users where UserID=1"));
        Assert.Equal("/category/test/", site.Query("select VisitUrl from Lorvobex_Categorys where CategoryID=2"));

        // Each single target is deleted and then rebuilt on its own, and each returns through
        // history.back.
        foreach (var (query, file) in new[] { ("create=index", "/index.html"), ("create=category&cid=2", "/category/test/index.html"), ("create=user&uid=1", "/author/1/index.html") })
        {
            File.Delete(File_(file));
            Assert.Contains("SetCompleted('javascript:history.back(-1)')", await site.Get("/admin/Post/generate.aspx?" + query, admin));
            Assert.True(File.Exists(File_(file)), file);
        }
        // A client that is not signed in gets a script alert instead of a rebuild.
        Assert.Contains("alert(\"security error\")", await site.Get("/admin/Post/generate.aspx?create=all", Site.NewClient()));
    }

    [Fact]
    public async Task TheGeneratedSiteReadsAsABlog()
    {
        var admin = await Login();
        // Rebuilds everything first so the pages read below reflect the current database.
        await site.Get("/admin/Post/generate.aspx?create=all", admin);
        var home = await site.Get("/");
        Assert.Contains("<title>Lorvobex Blog - ", home);
        Assert.Contains("<a href=\"/post/welcome.html\">欢迎使用博客</a>", home);
        Assert.Contains("<a href=\"/category/test/\">测试栏目</a>", home);
        Assert.Contains("<a href=\"/about.html\">关于</a>", home);
        Assert.Contains("<p>欢迎来到我的博客。</p>", home);
        // Login state and view counts are loaded through script includes, so the static pages
        // still show live values.
        Assert.Contains("<script type=\"text/javascript\" src=\"/common/showlogin.aspx\"></script>", home);
        Assert.Contains("src=\"/common/viewcount.aspx?id=1\"", home);
        Assert.DoesNotContain("{func:", home);

        var post = await site.Get("/post/welcome.html");
        Assert.Contains("<a href=\"/tag.aspx?tid=1\">博客</a>", post);
        Assert.Contains("src=\"/common/viewcount.aspx?id=1&tj=1\"", post);
        Assert.Contains("src=\"/common/commentcount.aspx?id=1\"", post);
        Assert.Contains("<b>访客</b>", post);
        Assert.Contains("回复：谢谢留言！", post);
        Assert.Contains("<input type=\"hidden\" name=\"returnURL\" value=\"/post/welcome.html\" />", post);
        Assert.Contains("下一篇：<a href=\"#\">没有了</a>", post);
        Assert.Contains("<p>这是安装时创建的测试页面", await site.Get("/about.html"));
        Assert.Contains("href=\"/post/welcome.html\"", await site.Get("/category/test/"));
        Assert.Contains("<h2>博主</h2>", await site.Get("/author/1/"));

        // A request with tj=1 adds one view and writes the new total. For example, ViewCount N
        // answers document.write("N+1") and stores N+1.
        var views = (long)site.Query("select ViewCount from Lorvobex_Posts where PostID=1");
        Assert.Equal("document.write(\"" + (views + 1) + "\");", await site.Get("/common/viewcount.aspx?id=1&tj=1"));
        Assert.Equal(views + 1, site.Query("select ViewCount from Lorvobex_Posts where PostID=1"));
        // The welcome post's count of 2 comes from the test data's CommentCount.
        Assert.Equal("document.write(\"2\");", await site.Get("/common/commentcount.aspx?id=1"));
        // The same script shows a login link to a new client and an admin link to a signed-in one.
        Assert.Contains(">登录</a>", await site.Get("/common/showlogin.aspx", Site.NewClient()));
        Assert.Contains(">后台管理</a>", await site.Get("/common/showlogin.aspx", admin));
    }

    [Fact]
    public async Task ListsArePagedByTheTemplateCountWithLinksBetweenPages()
    {
        var admin = await Login();
        var template = File_("/theme/default/template/category.html");
        var original = File.ReadAllText(template);
        // Changing the list size in the template from 10 to 1 puts one post per page, so category
        // 2 with two or more posts spills onto index_2.html. The finally block restores the
        // template for the other tests.
        File.WriteAllText(template, original.Replace("{func:list(10)}", "{func:list(1)}"));
        try
        {
            await site.Get("/admin/Post/generate.aspx?create=category&cid=2", admin);
            var first = await site.Get("/category/test/");
            // The current page number is shown as a plain span, while the other page is a link.
            Assert.Contains("<span>1</span><a href=\"/category/test/index_2.html\">2</a>", first);
            Assert.Contains("<a href=\"/category/test/index_2.html\">下一页</a>", first);
            var second = await site.Get("/category/test/index_2.html");
            Assert.Contains("<a href=\"/category/test/index.html\">上一页</a>", second);
            Assert.NotEqual(first, second);
        }
        finally { File.WriteAllText(template, original); }
    }
}
