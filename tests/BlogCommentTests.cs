/*
 * Drives the visitor pages of a blog installed with test data, and the admin pages that moderate
 * them, over HTTP through the shared fixture. Visitor loads the captcha image in a new cookie
 * client and then reads the session's code through a small page it writes into the site. Comment
 * and Register post their forms with a chosen Referer. Settings resubmits the whole settings form,
 * and each test that changes a setting restores the defaults in finally, because one site serves
 * the whole class. Results are checked in the HTML, through site.Query, and in files under
 * site.Dir.
 */
using System.Net;
using Xunit;

namespace Lorvobex.Tests;

/// <summary>
/// The blog's visitor side and its moderation, on a blog installed with test data: comments with the captcha,
/// comment moderation, tags and their word lists, attachments, search, tag pages and registration.
/// </summary>
public class BlogCommentTests : IClassFixture<BlogWithTestData>
{
    readonly BlogWithTestData site;
    public BlogCommentTests(BlogWithTestData site) => this.site = site;

    /// <summary>
    /// Both defaults are the founder's, so a bare Login() returns a client logged in as the
    /// founder.
    /// </summary>
    Task<HttpClient> Login(string user = InstalledBlog.Founder, string pass = InstalledBlog.FounderPass) => site.AdminLogin(user, pass);

    /// <summary>A visitor's browser that has loaded the captcha image; the code is the one scode.aspx keeps in the session
    /// (Session["vCode"]), read through a page this test adds to its copy of the site.</summary>
    async Task<(HttpClient client, string code)> Visitor()
    {
        // The captcha image must be loaded with this same client, so that the session the image
        // sets is the one vcode.aspx reads.
        var client = Site.NewClient();
        var image = await client.GetAsync(site.Url("/common/scode.aspx"));
        Assert.Equal("image/gif", image.Content.Headers.ContentType.MediaType);
        // The echo page is rewritten on every call with the same content; it shares the visitor's
        // session through the session cookie.
        File.WriteAllText(File_("/common/vcode.aspx"), "<%@ Page Language=\"C#\" %><%= Session[\"vCode\"] %>");
        return (client, await site.Get("/common/vcode.aspx", client));
    }

    /// <summary>Posts a form as a browser does from the page at referer (null: no Referer).</summary>
    async Task<string> Post(HttpClient client, string path, Dictionary<string, string> fields, string referer)
    {
        var request = new HttpRequestMessage(HttpMethod.Post, site.Url(path)) { Content = new FormUrlEncodedContent(fields) };
        // A null referer sends no Referer header at all, which commentsave.aspx refuses.
        if (referer != null) request.Headers.Referrer = new Uri(referer);
        return await (await client.SendAsync(request)).Content.ReadAsStringAsync();
    }

    /// <summary>The comment form of a generated post (welcome.html, PostID 1), sent from that page.</summary>
    Task<string> Comment(HttpClient client, string code, string nick, string text, string referer = "") =>
        Post(client, "/common/commentsave.aspx", new()
        {
            ["id"] = "1", ["returnURL"] = "/post/welcome.html", ["iNickName"] = nick, ["iContent"] = text, ["mcode"] = code
        }, referer == "" ? site.Url("/post/welcome.html") : referer);

    /// <summary>
    /// The Referer is always the register page on the test site, so only the captcha and the form
    /// fields vary between calls.
    /// </summary>
    Task<string> Register(HttpClient client, string code, string email, string nick, string pass = "author888") =>
        Post(client, "/register.aspx?act=save", new()
        {
            ["iUserName"] = email, ["iNickName"] = nick, ["iUserPass1"] = pass, ["iUserPass2"] = pass, ["icode"] = code
        }, site.Url("/register.aspx"));

    /// <summary>Blog settings through SysConfig.aspx; the defaults are those the installer leaves.</summary>
    Task<string> Settings(HttpClient admin, bool commentAudit = false, int registerType = 1, string siteUrl = null) =>
        site.Postback("/admin/System/SysConfig.aspx", "Button1", new()
        {
            ["SiteTitle"] = "Lorvobex Blog", ["SubTitle"] = "记录生活", ["SiteUrl"] = siteUrl ?? "http://127.0.0.1:" + site.Port, ["SiteKey"] = "博客", ["SiteDes"] = "个人博客",
            ["ModelPage"] = "/{dir:fname}.html", ["ModelPost"] = "/post/{dir:fname}.html", ["ModelCategory"] = "/category/{dir:category}/", ["ModelUser"] = "/author/{dir:user}/",
            ["CreateAuto"] = "RadioButton2", ["ExtPic"] = "RadioButton11", ["PostAudit"] = "RadioButton3",
            ["CommentAudit"] = commentAudit ? "RadioButton6" : "RadioButton5", ["RegisterType"] = "RadioButton" + (7 + registerType)
        }, admin);

    /// <summary>
    /// The leading slash is trimmed because Path.Combine drops site.Dir when its second argument is
    /// rooted.
    /// </summary>
    string File_(string path) => Path.Combine(site.Dir, path.TrimStart('/'));
    /// <summary>
    /// The comment text is put directly into the SQL; the call returns null when no comment has
    /// that text, which the delete test relies on.
    /// </summary>
    object CommentID(string text) => site.Query("select CommentID from Lorvobex_Comments where Content='" + text + "'");

    [Fact]
    public async Task AVisitorCommentsOnAGeneratedPostWithTheCaptcha()
    {
        // Generating every page first makes welcome.html exist as a static page carrying the
        // comment form.
        await site.Get("/admin/Post/generate.aspx?create=all", await Login());
        Assert.Contains("action=\"/common/commentsave.aspx\"", await site.Get("/post/welcome.html"));
        var count = (long)site.Query("select CommentCount from Lorvobex_Posts where PostID=1");
        var (visitor, code) = await Visitor();
        var page = await Comment(visitor, code, "路人甲", "写得真好");
        Assert.Contains("谢谢您的评论", page);
        Assert.Contains("window.location.href='/post/welcome.html?", page);
        // With comment audit off, a new comment is stored with IsAudit 0, and the post's
        // CommentCount rises by one.
        Assert.Equal(0L, site.Query("select IsAudit from Lorvobex_Comments where Content='写得真好'"));
        Assert.Equal(count + 1, site.Query("select CommentCount from Lorvobex_Posts where PostID=1"));
        Assert.Contains("<b>路人甲</b>", await site.Get("/post/welcome.html"));
    }

    [Fact]
    public async Task CommentsWithAWrongCaptchaEmptyTextOrFromAnotherSiteAreRefused()
    {
        var (visitor, code) = await Visitor();
        // The cases are, in order: a wrong code, a client with no captcha session, empty text, no
        // Referer, and a Referer on another host; none of them stores a row.
        Assert.Contains("验证码错误！", await Comment(visitor, code + "x", "访客", "验证码不对"));
        Assert.Contains("验证码错误！", await Comment(Site.NewClient(), "", "访客", "没有验证码"));
        Assert.Contains("请你填写评论！", await Comment(visitor, code, "访客", ""));
        Assert.Contains("提交错误！", await Comment(visitor, code, "访客", "没有来源", null));
        Assert.Contains("提交错误！", await Comment(visitor, code, "访客", "别的网站", "http://other.example/post/welcome.html"));
        Assert.Equal(0L, site.Query("select count(*) from Lorvobex_Comments where Content in ('验证码不对','没有验证码','没有来源','别的网站')"));
    }

    [Fact]
    public async Task TheRefererCheckUsesTheSiteUrlAsEnteredInTheSettings()
    {
        var admin = await Login();
        Assert.Contains("博客设置更新成功", await Settings(admin, siteUrl: "http://blog.lorvobex.example"));
        try
        {
            var (visitor, code) = await Visitor();
            Assert.Contains("谢谢您的评论", await Comment(visitor, code, "访客", "来自本站域名", "http://blog.lorvobex.example/post/welcome.html"));
            Assert.NotNull(CommentID("来自本站域名"));
        }
        finally { await Settings(admin); }
    }

    [Fact]
    public async Task CommentsWaitForApprovalWhileCommentAuditIsOn()
    {
        var admin = await Login();
        Assert.Contains("博客设置更新成功", await Settings(admin, commentAudit: true));
        try
        {
            var (visitor, code) = await Visitor();
            Assert.Contains("审核通过就会显示", await Comment(visitor, code, "访客", "等待审核的评论"));
            var id = CommentID("等待审核的评论");
            // While audit is on, the comment is stored with IsAudit 1, stays off the post page,
            // and is marked [审] in the admin list.
            Assert.Equal(1L, site.Query("select IsAudit from Lorvobex_Comments where CommentID=" + id));
            Assert.DoesNotContain("等待审核的评论", await site.Get("/post/welcome.html"));
            Assert.Contains("<font color=\"#FF0000\">[审]</font>等待审核的评论", await site.Get("/admin/Post/CommentShow.aspx", admin));

            // A GET with IsAudit=0 approves the comment, and it then shows on the post page.
            await site.Get("/admin/Post/CommentShow.aspx?Page=1&CommentID=" + id + "&PostID=1&IsAudit=0", admin);
            Assert.Equal(0L, site.Query("select IsAudit from Lorvobex_Comments where CommentID=" + id));
            Assert.Contains("等待审核的评论", await site.Get("/post/welcome.html"));
        }
        finally { await Settings(admin); }
    }

    [Fact]
    public async Task CommentsAreRecommendedRepliedToRejectedAndDeleted()
    {
        var admin = await Login();
        var (visitor, code) = await Visitor();
        await Comment(visitor, code, "读者乙", "请问怎么安装");
        var id = CommentID("请问怎么安装");
        // A GET with IsElite=1 marks the comment as recommended.
        await site.Get("/admin/Post/CommentShow.aspx?Page=1&CommentID=" + id + "&IsElite=1", admin);
        Assert.Equal(1L, site.Query("select IsElite from Lorvobex_Comments where CommentID=" + id));

        var edit = "/admin/Post/CommentEdit.aspx?Page=1&CommentID=" + id + "&PostID=1";
        var form = await site.Get(edit, admin);
        Assert.Contains("<span id=\"Label1\">读者乙</span>", form);
        Assert.Contains("请问怎么安装</textarea>", form);
        // One post of the edit form changes the comment text and adds a reply, and the post page
        // shows both.
        Assert.Contains("评论编辑回复成功", await site.Postback(edit, "Button1", new() { ["Content"] = "请问怎么安装？", ["ReplyContent"] = "看使用说明" }, admin));
        var post = await site.Get("/post/welcome.html");
        Assert.Contains("<p>请问怎么安装？</p><p class=\"reply\">回复：看使用说明", post);
        Assert.Contains("[已回复]</font>请问怎么安装？", await site.Get("/admin/Post/CommentShow.aspx", admin));

        // A GET with IsAudit=1 sends an approved comment back to pending, which removes it from
        // the post page.
        await site.Get("/admin/Post/CommentShow.aspx?Page=1&CommentID=" + id + "&PostID=1&IsAudit=1", admin);
        Assert.DoesNotContain("请问怎么安装？", await site.Get("/post/welcome.html"));

        // The count is taken before the delete; afterwards the post's CommentCount equals that
        // count minus one.
        var count = (long)site.Query("select count(*) from Lorvobex_Comments where PostID=1");
        await site.Get("/admin/Post/CommentShow.aspx?Page=1&delID=" + id + "&PostID=1", admin);
        Assert.Null(CommentID("请问怎么安装？"));
        Assert.Equal(count - 1, site.Query("select CommentCount from Lorvobex_Posts where PostID=1"));
    }

    [Fact]
    public async Task TagsAreAddedEditedRecommendedAndDeleted()
    {
        var admin = await Login();
        // Every call posts the same keywords with a full-width comma; the query after the add
        // shows them stored with an ASCII comma.
        Dictionary<string, string> Fields(string name) => new() { ["TagName"] = name, ["Keywords"] = "旅行，户外", ["Description"] = "出门走走", ["LinkUrl"] = "" };
        Assert.Contains("\"添加标签\"操作成功", await site.Postback("/admin/Post/TagAdd.aspx", "Button1", Fields("远足"), admin));
        var id = site.Query("select TagID from Lorvobex_Tags where TagName='远足'");
        Assert.Equal("旅行,户外", site.Query("select Keywords from Lorvobex_Tags where TagID=" + id));
        Assert.Contains("名称已经存在！", await site.Postback("/admin/Post/TagAdd.aspx", "Button1", Fields("远足"), admin));
        // A one-character tag name is refused.
        Assert.Contains("标签不复合要求！", await site.Postback("/admin/Post/TagAdd.aspx", "Button1", Fields("远"), admin));

        var edit = "/admin/Post/TagEdit.aspx?Page=1&TagID=" + id;
        Assert.Contains("value=\"出门走走\"", await site.Get(edit, admin));
        // Renaming to the name of another existing tag is refused with the same message as adding
        // a duplicate.
        Assert.Contains("名称已经存在！", await site.Postback(edit, "Button1", Fields("博客"), admin));
        Assert.Contains("\"编辑标签\"操作成功", await site.Postback(edit, "Button1", Fields("徒步"), admin));
        Assert.Equal("徒步", site.Query("select TagName from Lorvobex_Tags where TagID=" + id));

        // A GET with IsElite=1 marks the tag as recommended, and the list then shows it with the
        // recommendation marker.
        await site.Get("/admin/Post/TagShow.aspx?Page=1&TagID=" + id + "&IsElite=1", admin);
        Assert.Contains("徒步&nbsp;&nbsp;<font color=\"#9900FF\">荐</font>", await site.Get("/admin/Post/TagShow.aspx", admin));
        await site.Get("/admin/Post/TagShow.aspx?Page=1&delID=" + id, admin);
        Assert.Equal(0L, site.Query("select count(*) from Lorvobex_Tags where TagID=" + id));
    }

    [Fact]
    public async Task RebuildingTheWordListsMakesTagsOfNewPostsAndLinksThoseWithAUrl()
    {
        var admin = await Login();
        await site.Postback("/admin/Post/TagAdd.aspx", "Button1", new() { ["TagName"] = "Lorvobex", ["Keywords"] = "", ["Description"] = "博客程序", ["LinkUrl"] = "http://lorvobex.example/" }, admin);
        await site.Postback("/admin/Post/TagAdd.aspx", "Button1", new() { ["TagName"] = "摄影", ["Keywords"] = "", ["Description"] = "", ["LinkUrl"] = "" }, admin);
        // act=1 rebuilds the word lists: ext_tags.config holds tag names separated by "|", and
        // ext_links.config holds only the tag that has a LinkUrl.
        Assert.Contains("\"提取词库更新\"操作成功", await site.Get("/admin/Post/TagShow.aspx?act=1", admin));
        var words = File.ReadAllText(File_("/xml/ext_tags.config")).Split('|');
        Assert.Contains("L┱or┱vobex", words);
        Assert.Contains("摄影", words);
        Assert.Equal("L┱or┱vobex", File.ReadAllText(File_("/xml/ext_links.config")));

        // The new post's title and content contain both words, so the generated page shows the
        // linked word and lists the other as a tag.
        await site.Upload("/admin/Post/PostAdd.aspx", "Button1", new()
        {
            ["CategoryID"] = "2", ["Title"] = "用Lorvobex写摄影日记", ["VisitFile"] = "photolog", ["Intro"] = "", ["Content"] = "<p>我用 Lorvobex 记录摄影。</p>", ["Keywords"] = "", ["Description"] = ""
        }, new(), admin);
        var html = await site.Get("/post/photolog.html");
        // The linked word uses the tag's LinkUrl as href and its Description as title.
        Assert.Contains("<a href=\"http://lorvobex.example/\" target=\"_blank\" title=\"博客程序\">Lorvobex</a>", html);
        Assert.Contains("记录摄影。</p>", html);
        // The slice runs from the tags paragraph to its first </p>, so the check finds the tag
        // link there and not in the post body.
        var tags = html[html.IndexOf("<p class=\"tags\">标签：")..];
        Assert.Contains(">摄影</a>", tags[..tags.IndexOf("</p>")]);
    }

    [Fact]
    public async Task AttachmentsAreListedAndDeletedWithTheirFile()
    {
        var admin = await Login();
        // The file and the attachment row are created directly; a size of 2048 bytes is shown in
        // the list as 2.00 KB.
        Directory.CreateDirectory(File_("/upfile/att"));
        File.WriteAllText(File_("/upfile/att/notes.zip"), "zip");
        site.Query("insert into Lorvobex_Attachments(UserID,PostID,AttPath,AttName,AttSize,AddTime) values(1,1,'/upfile/att/notes.zip','笔记.zip',2048,'2026-01-02 03:04:05')");
        var id = site.Query("select AttID from Lorvobex_Attachments where AttName='笔记.zip'");
        var list = await site.Get("/admin/Post/AttShow.aspx", admin);
        Assert.Contains("<img src=\"../skin/fileico/zip.png\" width=\"16\" height=\"16\" />&nbsp;&nbsp;笔记.zip</td><td class=\"srow\">2.00 KB</td>", list);
        Assert.Contains("&delID=" + id + "'", list);
        Assert.True(File.Exists(File_("/admin/skin/fileico/zip.png")));

        // Deleting the attachment removes both its row and its file on disk.
        await site.Get("/admin/Post/AttShow.aspx?Page=1&delID=" + id, admin);
        Assert.Equal(0L, site.Query("select count(*) from Lorvobex_Attachments where AttID=" + id));
        Assert.False(File.Exists(File_("/upfile/att/notes.zip")));
    }

    [Fact]
    public async Task SearchListsPublishedPostsMatchingTitleOrIntroWithPaging()
    {
        // The search term is percent-encoded, so Chinese text, "?" and "&" reach the page as one
        // wd value.
        string Search(string key) => "/search.aspx?wd=" + Uri.EscapeDataString(key);
        var page = await site.Get(Search("使用说明"));
        Assert.Contains("<title>搜索：使用说明 - Lorvobex Blog</title>", page);
        Assert.Contains("共找到 1 篇文章", page);
        Assert.Contains(">博客使用说明</a></h2>", page);
        Assert.Contains(">欢迎使用博客</a></h2>", await site.Get(Search("第一篇")));
        Assert.Contains("共找到 0 篇文章", await site.Get(Search("关于本博客")));
        // The term is HTML-encoded when echoed into the heading, so R&D appears as R&amp;D.
        Assert.Contains("<h2>搜索：R&amp;D</h2>", await site.Get(Search("R&D")));
        // Paging links encode the term in lower-case hex with "+" for a space: "博客? R&D" becomes
        // %e5%8d%9a%e5%ae%a2%3f+R%26D.
        Assert.Contains("<a href=\"search.aspx?wd=%e5%8d%9a%e5%ae%a2%3f+R%26D&pn=1\">上一页</a>", await site.Get(Search("博客? R&D") + "&pn=2"));

        var template = File_("/theme/default/template/search.html");
        var original = File.ReadAllText(template);
        // Showing one result per page makes two matches span two pages; the template is restored
        // in finally because other tests read it.
        File.WriteAllText(template, original.Replace("{func:list(10)}", "{func:list(1)}"));
        try
        {
            var first = await site.Get(Search("博客"));
            // The first page shows 1 as the current page and links to page 2, and page 2 links
            // back to page 1.
            Assert.Contains("<span>1</span><a href=\"search.aspx?wd=%e5%8d%9a%e5%ae%a2&pn=2\">2</a>", first);
            var second = await site.Get(Search("博客") + "&pn=2");
            Assert.Contains("<a href=\"search.aspx?wd=%e5%8d%9a%e5%ae%a2&pn=1\">上一页</a>", second);
            Assert.NotEqual(first, second);
        }
        finally { File.WriteAllText(template, original); }
    }

    [Fact]
    public async Task TheTagPageListsItsPostsAndCountsTheVisit()
    {
        // The tag page raises the tag's ViewCount by one for each visit.
        var views = (long)site.Query("select ViewCount from Lorvobex_Tags where TagID=2");
        var page = await site.Get("/tag.aspx?tid=2");
        Assert.Contains("<title>标签：测试 - Lorvobex Blog</title>", page);
        Assert.Contains(">欢迎使用博客</a></h2>", page);
        Assert.DoesNotContain(">博客使用说明</a></h2>", page);
        Assert.Contains("<a href=\"/tag.aspx?tid=1\">博客</a>", page);
        // The count read before the visit plus one is expected after it.
        Assert.Equal(views + 1, site.Query("select ViewCount from Lorvobex_Tags where TagID=2"));
    }

    [Fact]
    public async Task AVisitorRegistersAsAnAuthorWithTheCaptchaAndLogsIn()
    {
        Assert.Contains("action=\"/register.aspx?act=save\"", await site.Get("/register.aspx"));
        var (visitor, code) = await Visitor();
        // The code is sent upper-cased and still accepted, so the captcha comparison ignores case.
        var page = await Register(visitor, code.ToUpperInvariant(), "author@blog.example", "新作者");
        Assert.Contains("新注册会员成功", page);
        Assert.Contains("window.location.href='/admin/Default.aspx'", page);
        // With registration open, a new user gets UserType 7, is not locked, and can log in at
        // once.
        Assert.Equal(7L, site.Query("select UserType from Lorvobex_Users where NickName='新作者'"));
        Assert.Equal(0L, site.Query("select IsLocked from Lorvobex_Users where NickName='新作者'"));
        Assert.Contains("id=\"LeftMenu\"", await site.Postback("/admin/Default.aspx", "Button1", new() { ["UserName"] = "author@blog.example", ["UserPass"] = "author888" }, Site.NewClient()));
    }

    [Fact]
    public async Task RegistrationRefusesAWrongCaptchaABadEmailAndATakenOne()
    {
        var (visitor, code) = await Visitor();
        // The cases are a wrong code, a client with no captcha session, an address that is not an
        // email, and the founder's taken address.
        Assert.Contains("验证码错误！", await Register(visitor, code + "x", "refused@blog.example", "被拒者"));
        Assert.Contains("验证码错误！", await Register(Site.NewClient(), "", "refused@blog.example", "被拒者"));
        Assert.Contains("请输入正确的邮箱格式！", await Register(visitor, code, "refused", "被拒者"));
        Assert.Contains("邮箱已注册过！", await Register(visitor, code, InstalledBlog.Founder, "被拒者"));
        Assert.Equal(0L, site.Query("select count(*) from Lorvobex_Users where NickName='被拒者'"));
    }

    [Fact]
    public async Task RegistrationIsClosedOrAwaitsApprovalAsTheSettingsSay()
    {
        var admin = await Login();
        try
        {
            // With registerType 0, both the register page and the save post answer that
            // registration is closed, and no user is stored.
            Assert.Contains("博客设置更新成功", await Settings(admin, registerType: 0));
            Assert.Contains("本站禁止注册会员！", await site.Get("/register.aspx"));
            var (visitor, code) = await Visitor();
            Assert.Contains("本站禁止注册会员！", await Register(visitor, code, "closed@blog.example", "关闭时"));
            Assert.Equal(0L, site.Query("select count(*) from Lorvobex_Users where NickName='关闭时'"));

            // The same visitor and code are used again after the refused registration above.
            await Settings(admin, registerType: 2);
            Assert.Contains("管理员审核后即可使用！", await Register(visitor, code, "waiting@blog.example", "待审作者"));
            var id = site.Query("select UserID from Lorvobex_Users where NickName='待审作者'");
            // With registerType 2, the new user is stored locked and gets the under-review message
            // at login.
            Assert.Equal(1L, site.Query("select IsLocked from Lorvobex_Users where UserID=" + id));
            var login = new Dictionary<string, string> { ["UserName"] = "waiting@blog.example", ["UserPass"] = "author888" };
            Assert.Contains("帐号审核中", await site.Postback("/admin/Default.aspx", "Button1", login, Site.NewClient()));
            // A GET with IsLocked=0 unlocks the user, and the same credentials then open the
            // frame.
            await site.Get("/admin/System/UserShow.aspx?Page=1&UserID=" + id + "&IsLocked=0", admin);
            Assert.Contains("id=\"LeftMenu\"", await site.Postback("/admin/Default.aspx", "Button1", login, Site.NewClient()));
        }
        finally { await Settings(admin); }
    }
}
