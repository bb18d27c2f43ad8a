/*
 * Exercises the CMS's content side from end to end: the admin pages for columns, articles, single
 * pages, templates, labels and keyword links, and the static site those pages generate for
 * visitors. Each test logs in, creates its own objects under names made unique by U(), and drives
 * the forms with site.Postback, site.Upload or site.Get. It then checks the database through Num
 * and Text, and the generated files under site.Dir through Generated and Exists. AddColumn and
 * AddInfo both post a form and read the new row's id back, so later steps address rows by id. Some
 * tests write rows or the settings file directly; the one that swaps the settings file restores it
 * in finally.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Lorvobex.Tests;

/// <summary>The CMS's content jobs: columns, articles, templates, labels, keyword links and the generated site.</summary>
public class CmsContentTests : IClassFixture<CmsSite>
{
    readonly CmsSite site;
    public CmsContentTests(CmsSite site) => this.site = site;

    /// <summary>A fresh name part (hex), so that each test makes its own columns, templates, labels and links.</summary>
    static string U() => Guid.NewGuid().ToString("N")[..8];

    /// <summary>
    /// Every test here acts as the seeded admin account.
    /// </summary>
    Task<HttpClient> LoggedIn() => site.AdminLogin("admin@example.com", "123456");

    /// <summary>
    /// Num converts whatever the query returns to long, so counts and ids compare with long
    /// literals whatever the column's numeric type. Text casts the value to string.
    /// </summary>
    long Num(string sql) => Convert.ToInt64(site.Query(sql));
    string Text(string sql) => (string)site.Query(sql);
    /// <summary>
    /// The leading slash is trimmed because Path.Combine discards site.Dir when its second part is
    /// rooted. Left in, "/index.html" would resolve against the drive root instead of the site
    /// folder.
    /// </summary>
    string Generated(string url) => File.ReadAllText(Path.Combine(site.Dir, url.TrimStart('/')));
    bool Exists(string url) => File.Exists(Path.Combine(site.Dir, url.TrimStart('/')));

    /// <summary>
    /// Fills every field of the column form and works on both ColumnAdd and ColumnModify.
    /// ColumnType defaults to 2 and the parent to 0 (top level), and Description is derived from
    /// the name.
    /// </summary>
    Task<string> ColumnForm(HttpClient client, string page, string name, string dir, int type = 2, long parent = 0,
        string list = "/Template/qwx_list.html", string info = "/Template/qwx_end.html", string keywords = "") =>
        site.Postback(page, "Button1", new()
        {
            ["ColumnType"] = type.ToString(), ["ParentID"] = parent.ToString(), ["ColumnName"] = name, ["ColumnDir"] = dir,
            ["ColumnTemplate"] = list, ["InfoTemplate"] = info, ["Keywords"] = keywords, ["Description"] = name + "的说明"
        }, client);

    /// <summary>
    /// Names the column 栏目 plus its folder and reads the id back by ColumnDir, so the folder must
    /// be unique, which the U() suffix provides. For example, folder "a" + U() is posted with the
    /// name "栏目a" + U().
    /// </summary>
    async Task<long> AddColumn(HttpClient client, string dir, int type = 2, long parent = 0, string list = "/Template/qwx_list.html")
    {
        Assert.Contains("\"添加网站栏目\"操作成功", await ColumnForm(client, "/admin/Info/ColumnAdd.aspx", "栏目" + dir, dir, type, parent, list));
        return Num("select ColumnID from Lorvobex_Column where ColumnDir='" + dir + "'");
    }

    /// <summary>
    /// Posts the article form and takes the highest InfoID as the article just added.
    /// </summary>
    async Task<long> AddInfo(HttpClient client, long column, string title, string content, string keywords = "")
    {
        Assert.Contains("信息添加成功", await site.Postback("/admin/Info/InfoAdd.aspx?ColumnID=" + column, "Button1",
            new() { ["Title"] = title, ["Content"] = content, ["Keywords"] = keywords }, client));
        return Num("select max(InfoID) from Lorvobex_Info");
    }

    /// <summary>
    /// Reads the site-relative page address stored for an article.
    /// </summary>
    string Url(long info) => Text("select VisitUrl from Lorvobex_Info where InfoID=" + info);

    /// <summary>Published rows put straight into the table (many of them, for pagers).</summary>
    void InsertInfos(long column, string title, int count, int isPic = 0, int day = 1)
    {
        // Rows go straight into the table, bypassing the admin form. Row i gets title + i and a
        // publish minute of i on the given day, so later rows are newer; i must stay below 60 for
        // a valid time. Rows inserted with day 2 are newer than any day-1 row.
        for (int i = 0; i < count; i++)
            site.Query("insert into Lorvobex_Info(ColumnID,Title,Content,IsPic,PubTime,AddTime) values(" + column + ",'" + title + i + "','x'," + isPic +
                ",'2026-01-" + day.ToString("00") + " 10:" + i.ToString("00") + ":00','2026-01-01 10:00:00')");
    }

    /// <summary>
    /// Posts a path and a body to TemplateAdd. The path decides where the file is written and is
    /// checked for its folder and extension.
    /// </summary>
    Task<string> TemplateAdd(HttpClient client, string path, string content) =>
        site.Postback("/admin/Info/TemplateAdd.aspx", "Button1", new() { ["TemplatePath"] = path, ["TemplateContent"] = content }, client);

    // ---- jobs 10-12: columns

    [Fact]
    public async Task ColumnTreeMovesColumnsAndDeletesOneWithItsArticles()
    {
        var client = await LoggedIn();
        string a = "a" + U(), b = "b" + U(), c = "c" + U();
        // C sits under A, so the tree draws it with the end connector as A's last child, and B
        // gets its own edit link.
        long idA = await AddColumn(client, a), idB = await AddColumn(client, b), idC = await AddColumn(client, c, parent: idA);
        var tree = await site.Get("/admin/Info/ColumnShow.aspx", client);
        Assert.Contains("<img src=\"../skin/tree/end.gif\"  border=\"0\" align=\"absmiddle\" /><img src=\"../skin/tree/page.gif\"  border=\"0\"  />栏目" + c, tree);
        Assert.Contains("iurl('ColumnModify.aspx?ColumnID=" + idB + "')", tree);

        // SortStatus=1 moves B up past A while C keeps the OrderID right after A, so children
        // travel with their parent. SortStatus=2 then moves B down past A's whole block. For
        // example, the order A, C, B becomes B, A, C, then A, C, B again.
        await site.Get("/admin/Info/ColumnShow.aspx?ColumnID=" + idB + "&SortStatus=1", client);
        Assert.True(Num("select OrderID from Lorvobex_Column where ColumnID=" + idB) < Num("select OrderID from Lorvobex_Column where ColumnID=" + idA));
        Assert.Equal(Num("select OrderID from Lorvobex_Column where ColumnID=" + idA) + 1, Num("select OrderID from Lorvobex_Column where ColumnID=" + idC));
        await site.Get("/admin/Info/ColumnShow.aspx?ColumnID=" + idB + "&SortStatus=2", client);
        Assert.True(Num("select OrderID from Lorvobex_Column where ColumnID=" + idB) > Num("select OrderID from Lorvobex_Column where ColumnID=" + idC));

        // Deleting C also removes its article. The page must end with the completion script and
        // must not contain an error about headers already being sent.
        long info = await AddInfo(client, idC, "待删除文章", "<p>内容</p>");
        var deleted = await site.Get("/admin/Info/ColumnShow.aspx?delID=" + idC, client);
        Assert.Contains("SetCompleted('ColumnShow.aspx')", deleted);
        Assert.DoesNotContain("Headers have already been sent", deleted);
        Assert.Equal(0L, Num("select count(*) from Lorvobex_Column where ColumnID=" + idC));
        Assert.Equal(0L, Num("select count(*) from Lorvobex_Info where InfoID=" + info));
    }

    /// <summary>
    /// A parent with a child cannot be deleted and stays in the table. The only child is also last
    /// among its siblings, so moving it down is refused.
    /// </summary>
    [Fact]
    public async Task ColumnTreeRefusesToDeleteAParentAndToMoveTheLastChildDown()
    {
        var client = await LoggedIn();
        long parent = await AddColumn(client, "p" + U());
        long child = await AddColumn(client, "k" + U(), parent: parent);
        Assert.Contains("请先删除本栏目的子栏目", await site.Get("/admin/Info/ColumnShow.aspx?delID=" + parent, client));
        Assert.Equal(1L, Num("select count(*) from Lorvobex_Column where ColumnID=" + parent));
        Assert.Contains("此栏目已在最后面，无法移动", await site.Get("/admin/Info/ColumnShow.aspx?ColumnID=" + child + "&SortStatus=2", client));
    }

    /// <summary>
    /// The add form preselects the two default templates. A type-1 parent is made, then a type-3
    /// child whose keywords use a full-width comma and an enumeration comma. The child's row must
    /// hold the ParentID, Depth 1, the normalised keywords '公司,简介,联系' and the default info
    /// template. The parent picker then lists the child indented under its parent with a branch
    /// mark.
    /// </summary>
    [Fact]
    public async Task AddsAColumnUnderAParentWithItsTemplatesAndKeywords()
    {
        var client = await LoggedIn();
        var form = await site.Get("/admin/Info/ColumnAdd.aspx", client);
        Assert.Contains("<option value=\"/Template/qwx_list.html\" selected=\"selected\">qwx_list.html</option>", form);
        Assert.Contains("<option value=\"/Template/qwx_end.html\" selected=\"selected\">qwx_end.html</option>", form);
        long parent = await AddColumn(client, "f" + U(), type: 1);
        string dir = "s" + U();
        Assert.Contains("\"添加网站栏目\"操作成功", await ColumnForm(client, "/admin/Info/ColumnAdd.aspx", "单页" + dir, dir, 3, parent, keywords: "公司，简介、联系"));
        Assert.Equal(1L, Num("select count(*) from Lorvobex_Column where ColumnDir='" + dir + "' and ParentID=" + parent +
            " and Depth=1 and ColumnType=3 and Keywords='公司,简介,联系' and InfoTemplate='/Template/qwx_end.html'"));
        Assert.Contains("&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;├&nbsp;单页" + dir, await site.Get("/admin/Info/ColumnAdd.aspx", client));
    }

    [Fact]
    public async Task AddingAColumnRefusesADuplicateNameOrFolderAndTheSiteFolders()
    {
        var client = await LoggedIn();
        string dir = "d" + U();
        await AddColumn(client, dir);
        // The same name with a new folder fails on the name label; a new name with the same folder
        // fails on the folder label.
        Assert.Contains("<span id=\"Label1\" class=\"err\">栏目名称重复</span>", await ColumnForm(client, "/admin/Info/ColumnAdd.aspx", "栏目" + dir, "x" + U()));
        Assert.Contains("<span id=\"Label2\" class=\"err\">栏目目录重复或无法使用</span>", await ColumnForm(client, "/admin/Info/ColumnAdd.aspx", "另一" + dir, dir));
        // The site folders Template, upfile and xml are refused as column folders with the same
        // folder message.
        foreach (var reserved in new[] { "Template", "upfile", "xml" })
            Assert.Contains("栏目目录重复或无法使用", await ColumnForm(client, "/admin/Info/ColumnAdd.aspx", "保留" + U(), reserved));
        Assert.Equal(1L, Num("select count(*) from Lorvobex_Column where ColumnDir='" + dir + "'"));
    }

    [Fact]
    public async Task EditsAColumn()
    {
        var client = await LoggedIn();
        string dir = "e" + U();
        long id = await AddColumn(client, dir);
        // The edit form shows the current name and a hidden OldParentID of 0 for a top-level
        // column. Saving renames the column, changes its folder to dir + "x", switches it to type
        // 3 and changes its template and keywords, all checked by one row query.
        var page = "/admin/Info/ColumnModify.aspx?ColumnID=" + id;
        var form = await site.Get(page, client);
        Assert.Contains("value=\"栏目" + dir + "\"", form);
        Assert.Contains("<span id=\"OldParentID\" class=\"hide\">0</span>", form);
        Assert.Contains("\"修改网站栏目\"操作成功", await ColumnForm(client, page, "改名" + dir, dir + "x", 3, info: "/Template/index.html", keywords: "行业"));
        Assert.Equal(1L, Num("select count(*) from Lorvobex_Column where ColumnID=" + id +
            " and ColumnName='改名" + dir + "' and ColumnDir='" + dir + "x' and ColumnType=3 and InfoTemplate='/Template/index.html' and Keywords='行业'"));
    }

    [Fact]
    public async Task EditingAColumnRefusesItselfAsParentAndMovingAColumnThatHasChildren()
    {
        var client = await LoggedIn();
        string dir = "g" + U();
        long id = await AddColumn(client, dir), other = await AddColumn(client, "h" + U());
        await AddColumn(client, "i" + U(), parent: id);
        var page = "/admin/Info/ColumnModify.aspx?ColumnID=" + id;
        // id has a child, so giving it a parent is refused. other has no child, so the refusal it
        // gets is for naming itself as parent. After both posts, id is still top level.
        Assert.Contains("想要改变上级栏目，先删除或修改自己的下级栏目", await ColumnForm(client, page, "栏目" + dir, dir, parent: other));
        var lone = "/admin/Info/ColumnModify.aspx?ColumnID=" + other;
        Assert.Contains("你的上级栏目不能为自己", await ColumnForm(client, lone, "栏目h", "hdir", parent: other));
        Assert.Equal(0L, Num("select ParentID from Lorvobex_Column where ColumnID=" + id));
    }

    // ---- job 13: content overview and generating

    [Fact]
    public async Task OverviewGeneratesEverythingTheHomePageAndOneColumn()
    {
        var client = await LoggedIn();
        long column = await AddColumn(client, "o" + U());
        // Three columns are set up: one with an article, a single page (type 3) that the overview
        // opens with InfoPage instead of InfoAdd, and one left empty.
        long page = await AddColumn(client, "q" + U(), type: 3);
        long empty = await AddColumn(client, "z" + U());
        await AddInfo(client, column, "概览文章", "<p>内容</p>");
        var overview = await site.Get("/admin/Info/InfoIndex.aspx", client);
        var listUrl = Text("select VisitUrl from Lorvobex_Column where ColumnID=" + column);
        Assert.Contains("<a href=\"" + listUrl + "\" target=\"_blank\">栏目o", overview);
        Assert.Contains("iurl('InfoAdd.aspx?ColumnID=" + column + "')", overview);
        Assert.Contains("iurl('InfoPage.aspx?ColumnID=" + page + "')", overview);

        // create=1 returns a progress page that builds the home page at step 99 and ends with the
        // completion script. Afterwards the home page lists the article, and even the empty column
        // has a list page on disk.
        var all = await site.Get("/admin/Info/InfoIndex.aspx?create=1", client);
        Assert.Contains("<title>正在生成</title>", all);
        Assert.Contains("SetPorgressBar('99','正在创建首页')", all);
        Assert.Contains("SetCompleted('InfoIndex.aspx')", all);
        Assert.Contains("概览文章", Generated("/index.html"));
        Assert.True(Exists(Text("select VisitUrl from Lorvobex_Column where ColumnID=" + empty)));

        // Each file is deleted first, so the single-step actions must write it anew rather than
        // leave an earlier copy in place: cindex for the home page and cColumnID for one column.
        File.Delete(Path.Combine(site.Dir, "index.html"));
        Assert.Contains("首页生成完毕", await site.Get("/admin/Info/InfoIndex.aspx?cindex=1", client));
        Assert.True(Exists("/index.html"));
        File.Delete(Path.Combine(site.Dir, listUrl.TrimStart('/')));
        Assert.Contains("所选栏目生成完毕", await site.Get("/admin/Info/InfoIndex.aspx?cColumnID=" + column, client));
        Assert.Contains("概览文章", Generated(listUrl));
    }

    // ---- jobs 14-17: articles and single pages

    [Fact]
    public async Task ListsAColumnsArticlesByPagesRecommendsAndDeletesOne()
    {
        var client = await LoggedIn();
        long column = await AddColumn(client, "l" + U());
        // Twelve inserted rows plus one added through the form make 13 articles, which the list
        // splits into two pages. 旧文章0 has the earliest publish time and shows only on page 2,
        // while the form-added article is on page 1 with a view count of 0.
        InsertInfos(column, "旧文章", 12);
        long info = await AddInfo(client, column, "列表文章", "<p>内容</p>");
        var list = await site.Get("/admin/Info/InfoShow.aspx?ColumnID=" + column, client);
        Assert.Contains(">列表文章</a>&nbsp;<span style=\"color: #999999;\">(点击：0次)</span>", list);
        Assert.Contains("共2页", list);
        Assert.DoesNotContain("旧文章0<", list);
        Assert.Contains("旧文章0<", await site.Get("/admin/Info/InfoShow.aspx?ColumnID=" + column + "&Page=2", client));

        // IsElite=1 on the list URL marks the article as recommended: it is stored as 1 and shown
        // with a red 荐 tag.
        await site.Get("/admin/Info/InfoShow.aspx?ColumnID=" + column + "&Page=1&InfoID=" + info + "&IsElite=1", client);
        Assert.Equal(1L, Num("select IsElite from Lorvobex_Info where InfoID=" + info));
        Assert.Contains("<font color=\"#ff0000\">荐</font>", await site.Get("/admin/Info/InfoShow.aspx?ColumnID=" + column, client));

        // The column's generated list page holds the article until it is deleted from the list,
        // which regenerates the page without it. Repeating the same delete after the row is gone
        // still returns the list.
        var listUrl = Text("select VisitUrl from Lorvobex_Column where ColumnID=" + column);
        Assert.Contains("列表文章", Generated(listUrl));
        await site.Get("/admin/Info/InfoShow.aspx?ColumnID=" + column + "&Page=1&delID=" + info, client);
        Assert.Equal(0L, Num("select count(*) from Lorvobex_Info where InfoID=" + info));
        Assert.DoesNotContain("列表文章", Generated(listUrl));
        Assert.Contains("旧文章", await site.Get("/admin/Info/InfoShow.aspx?ColumnID=" + column + "&Page=1&delID=" + info, client));
    }

    [Fact]
    public async Task PublishesAnArticleWithColourAliasPictureAndAutomaticIntroKeywordsDescription()
    {
        var client = await LoggedIn();
        long column = await AddColumn(client, "n" + U());
        string alias = "p" + U();
        var page = "/admin/Info/InfoAdd.aspx?ColumnID=" + column;
        var form = await site.Get(page, client);
        Assert.Contains("添加信息<a href=\"javascript:igoto();\" onclick=\"javascript:iurl('InfoShow.aspx?ColumnID=" + column + "');return false;\">返回栏目", form);
        // The form is posted as multipart so that a file can go with it. Every hidden input of the
        // fetched form is copied over, HTML-decoded, so the page's own state fields travel with
        // the post.
        var fields = new MultipartFormDataContent();
        foreach (Match m in Regex.Matches(form, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            fields.Add(new StringContent(WebUtility.HtmlDecode(m.Groups[2].Value)), m.Groups[1].Value);
        // Intro, description and keywords are left out, so the values checked below have to come
        // from the content.
        foreach (var f in new Dictionary<string, string>
        {
            ["Title"] = "新产品发布", ["iFontColor"] = "#ff0000", ["VisitFile"] = alias, ["Author"] = "张三", ["CopyFrom"] = "本站",
            ["Content"] = "<p>公司发布了新产品，产品面向企业。</p>", ["PubTime"] = "2026-03-04 05:06:07", ["Button1"] = "提交"
        }) fields.Add(new StringContent(f.Value), f.Key);
        // A GIF from the site's template images is sent under the file name photo.gif.
        fields.Add(new ByteArrayContent(File.ReadAllBytes(Path.Combine(site.Dir, "Template/images/logo.gif"))), "FileUpload1", "photo.gif");
        var r = await client.PostAsync(site.Url(page), fields);
        Assert.Contains("信息添加成功", await r.Content.ReadAsStringAsync());

        long info = Num("select InfoID from Lorvobex_Info where VisitFile='" + alias + "'");
        Assert.Equal("#ff0000", Text("select FontColor from Lorvobex_Info where InfoID=" + info));
        // Intro and Description both equal the content's text with its <p> tags removed. The
        // keywords '产品,公司,企业' are likewise derived from the content.
        Assert.Equal("公司发布了新产品，产品面向企业。", Text("select Intro from Lorvobex_Info where InfoID=" + info));
        Assert.Equal("公司发布了新产品，产品面向企业。", Text("select Description from Lorvobex_Info where InfoID=" + info));
        Assert.Equal("产品,公司,企业", Text("select Keywords from Lorvobex_Info where InfoID=" + info));
        var pic = Text("select InfoPic from Lorvobex_Info where InfoID=" + info);
        // The picture lands under /upfile/syspic/ in a six-digit folder, with a numeric file name
        // and its .gif extension kept, and IsPic is set to 1.
        Assert.Matches("^/upfile/syspic/\\d{6}/\\d+\\.gif$", pic);
        Assert.True(Exists(pic));
        Assert.Equal(1L, Num("select IsPic from Lorvobex_Info where InfoID=" + info));

        var url = Url(info);
        // The VisitFile alias becomes the page's file name, so the URL ends with "/" + alias +
        // ".html".
        Assert.EndsWith("/" + alias + ".html", url);
        var article = Generated(url);
        // The article page must carry the colour on its heading; the given publish time, author
        // and source; the picture with the title as alt text; and the derived keywords. The column
        // list links the article in the same colour.
        Assert.Contains("<h1><font color=\"#ff0000\">新产品发布</font></h1>", article);
        Assert.Contains("时间：2026-03-04 05:06:07　作者：张三　来源：本站", article);
        Assert.Contains("<img src=\"" + pic + "\" alt=\"新产品发布\" />", article);
        Assert.Contains("<meta name=\"keywords\" content=\"产品,公司,企业\" />", article);
        Assert.Contains("<a href=\"" + url + "\"><font color=\"#ff0000\">新产品发布</font></a>",
            Generated(Text("select VisitUrl from Lorvobex_Column where ColumnID=" + column)));

        // A .txt upload is refused with the picture-format message, and no row with its title is
        // stored.
        Assert.Contains("图片格式错误", await site.Upload(page, "Button1", new() { ["Title"] = "说明文档", ["Content"] = "x" },
            new() { ["FileUpload1"] = ("notes.txt", "说明"u8.ToArray()) }, client));
        Assert.Equal(0L, Num("select count(*) from Lorvobex_Info where Title='说明文档'"));
    }

    [Fact]
    public async Task PublishingOrEditingRefusesAnAliasAlreadyTaken()
    {
        var client = await LoggedIn();
        long column = await AddColumn(client, "r" + U());
        string alias = "q" + U();
        // The alias is checked against all articles, both on add and on modify. The refused posts
        // leave only the first owner of the alias.
        Assert.Contains("信息添加成功", await site.Postback("/admin/Info/InfoAdd.aspx?ColumnID=" + column, "Button1",
            new() { ["Title"] = "别名一", ["Content"] = "x", ["VisitFile"] = alias }, client));
        Assert.Contains("别名重复，请重新输入别名", await site.Postback("/admin/Info/InfoAdd.aspx?ColumnID=" + column, "Button1",
            new() { ["Title"] = "别名二", ["Content"] = "x", ["VisitFile"] = alias }, client));
        long other = await AddInfo(client, column, "别名三", "x");
        Assert.Contains("别名重复，请重新输入别名", await site.Postback("/admin/Info/InfoModify.aspx?InfoID=" + other, "Button1",
            new() { ["Title"] = "别名三", ["Content"] = "x", ["VisitFile"] = alias }, client));
        Assert.Equal(1L, Num("select count(*) from Lorvobex_Info where VisitFile='" + alias + "'"));
    }

    [Fact]
    public async Task EditsAnArticleAndRegeneratesItsPage()
    {
        var client = await LoggedIn();
        long column = await AddColumn(client, "m" + U());
        long info = await AddInfo(client, column, "修改前", "<p>旧内容</p>");
        // The colour is set directly in the database, so the edit form is seen to load it both
        // inline on the Title input and in the hidden iFontColor.
        site.Query("update Lorvobex_Info set FontColor='#009900' where InfoID=" + info);
        var page = "/admin/Info/InfoModify.aspx?InfoID=" + info;
        var form = await site.Get(page, client);
        Assert.Contains("value=\"修改前\" size=\"50\" name=\"Title\" id=\"Title\" style=\"color:#009900;\"", form);
        Assert.Contains("<input name=\"iFontColor\" id=\"iFontColor\" type=\"hidden\" value=\"#009900\" />", form);
        // Saving regenerates the article page with the new colour, body, author and time.
        Assert.Contains("信息修改成功", await site.Postback(page, "Button1", new()
        {
            ["Title"] = "修改后", ["iFontColor"] = "#0000ff", ["Content"] = "<p>新内容</p>", ["Author"] = "李四", ["PubTime"] = "2026-05-06 07:08:09"
        }, client));
        var article = Generated(Url(info));
        Assert.Contains("<h1><font color=\"#0000ff\">修改后</font></h1>", article);
        Assert.Contains("<div class=\"content\"><p>新内容</p></div>", article);
        Assert.Contains("时间：2026-05-06 07:08:09　作者：李四", article);

        // A text file sent on edit is refused and the earlier save stands: the title is unchanged
        // and InfoPic is still empty, since no picture was ever accepted.
        Assert.Contains("图片格式错误", await site.Upload(page, "Button1", new() { ["Title"] = "再修改", ["Content"] = "x" },
            new() { ["FileUpload1"] = ("notes.txt", "说明"u8.ToArray()) }, client));
        Assert.Equal("修改后", Text("select Title from Lorvobex_Info where InfoID=" + info));
        Assert.Equal("", Text("select InfoPic from Lorvobex_Info where InfoID=" + info));
    }

    [Fact]
    public async Task EditsASinglePageColumnFirstInsertingThenUpdatingItsText()
    {
        var client = await LoggedIn();
        await AddColumn(client, "w" + U());
        string dir = "v" + U();
        long column = await AddColumn(client, dir, type: 3);
        var page = "/admin/Info/InfoPage.aspx?ColumnID=" + column;
        // For a single page with no text yet, the form shows the column name as the title and a
        // hidden InfoID of 0.
        var form = await site.Get(page, client);
        Assert.Contains("value=\"栏目" + dir + "\" size=\"50\" name=\"Title\"", form);
        Assert.Contains("<span id=\"InfoID\" class=\"hide\">0</span>", form);
        // The first save inserts the article and generates the column's own index page. The result
        // reports success and ends with the completion script pointing back to the overview.
        var saved = await site.Postback(page, "Button1", new() { ["Title"] = "关于我们", ["Content"] = "<p>第一版</p>", ["Keywords"] = "公司", ["Description"] = "简介" }, client);
        Assert.Contains("SetCompleted('InfoIndex.aspx')", saved);
        Assert.Contains("单页更新成功", saved);
        // The single page lives at /html/<dir>/index.html, and the column's VisitUrl is set to
        // exactly that path.
        var url = "/html/" + dir + "/index.html";
        Assert.Equal(url, Text("select VisitUrl from Lorvobex_Column where ColumnID=" + column));
        Assert.Contains("<div class=\"content\"><p>第一版</p></div>", Generated(url));

        // Once saved, the form carries the new InfoID, so the second save updates that row. The
        // column still has one article, and the page shows the second title and text.
        long info = Num("select InfoID from Lorvobex_Info where ColumnID=" + column);
        Assert.Contains("<span id=\"InfoID\" class=\"hide\">" + info + "</span>", await site.Get(page, client));
        await site.Postback(page, "Button1", new() { ["Title"] = "关于本站", ["Content"] = "<p>第二版</p>", ["Keywords"] = "公司", ["Description"] = "简介" }, client);
        Assert.Equal(1L, Num("select count(*) from Lorvobex_Info where ColumnID=" + column));
        Assert.Contains("<h1>关于本站</h1>", Generated(url));
        Assert.Contains("<div class=\"content\"><p>第二版</p></div>", Generated(url));
    }

    // ---- jobs 18-20: templates

    [Fact]
    public async Task ListsCopiesAndDeletesTemplates()
    {
        var client = await LoggedIn();
        var list = await site.Get("/admin/Info/TemplateShow.aspx", client);
        // The list shows the four stock HTML templates in srow cells and the style sheet in an
        // srow2 cell.
        foreach (var t in new[] { "index.html", "qwx_list.html", "qwx_end.html", "search.html" })
            Assert.Contains("<td class=\"srow\"><a href=\"/Template/" + t + "\" target=\"_blank\">/Template/" + t + "</a></td>", list);
        Assert.Contains("<td class=\"srow2\"><a href=\"/Template/css/style.css\" target=\"_blank\">/Template/css/style.css</a></td>", list);

        string name = "c" + U();
        Assert.Contains("模板添加成功", await TemplateAdd(client, "/Template/" + name + ".html", "<p>模板</p>"));
        // Copying name.html writes name_copy.html beside it with the same content, and delFile
        // then removes the copy.
        Assert.Contains("模板复制成功", await site.Get("/admin/Info/TemplateShow.aspx?copyFile=/Template/" + name + ".html", client));
        Assert.Equal("<p>模板</p>", Generated("/Template/" + name + "_copy.html"));
        await site.Get("/admin/Info/TemplateShow.aspx?delFile=/Template/" + name + "_copy.html", client);
        Assert.False(Exists("/Template/" + name + "_copy.html"));
    }

    [Fact]
    public async Task CreatesATemplateOrAStyleSheetUnderTheTemplateFolder()
    {
        var client = await LoggedIn();
        string name = "t" + U();
        // The body is written as given: the {site:name} placeholder is not expanded in the
        // template file. The new HTML template becomes a choice on the column form, and the style
        // sheet under css appears in the template list.
        Assert.Contains("模板添加成功", await TemplateAdd(client, "/Template/" + name + ".html", "<h1>{site:name}</h1>"));
        Assert.Equal("<h1>{site:name}</h1>", Generated("/Template/" + name + ".html"));
        Assert.Contains("模板添加成功", await TemplateAdd(client, "/Template/css/" + name + ".css", "h1{color:red}"));
        Assert.Contains("<option value=\"/Template/" + name + ".html\">" + name + ".html</option>", await site.Get("/admin/Info/ColumnAdd.aspx", client));
        Assert.Contains("/Template/css/" + name + ".css", await site.Get("/admin/Info/TemplateShow.aspx", client));
    }

    [Fact]
    public async Task TemplateNamesMustBeNewHtmlOrCssFilesUnderTheTemplateFolder()
    {
        var client = await LoggedIn();
        // Four paths are refused with the name-error label: an .aspx, an .html outside /Template,
        // a .txt, and a name with no extension.
        foreach (var bad in new[] { "/Template/x.aspx", "/x" + U() + ".html", "/Template/x.txt", "/Template/noext" })
            Assert.Contains("<span id=\"Label1\" class=\"err\">模板名称错误</span>", await TemplateAdd(client, bad, "x"));
        // An existing name is refused, and the existing file keeps its own content, checked by a
        // loop tag it contains.
        Assert.Contains("<span id=\"Label1\" class=\"err\">模板名称已经存在</span>", await TemplateAdd(client, "/Template/index.html", "x"));
        Assert.Contains("{func:loop(", Generated("/Template/index.html"));

        string name = "u" + U();
        await TemplateAdd(client, "/Template/" + name + ".html", "x");
        // The modify form refuses a rename to .asp and a rename onto search.html, and the template
        // keeps its file.
        var page = "/admin/Info/TemplateModify.aspx?tPath=/Template/" + name + ".html";
        Assert.Contains("模板名称错误", await site.Postback(page, "Button1", new() { ["TemplatePath"] = "/Template/" + name + ".asp", ["TemplateContent"] = "x" }, client));
        Assert.Contains("模板名称已经存在", await site.Postback(page, "Button1", new() { ["TemplatePath"] = "/Template/search.html", ["TemplateContent"] = "x" }, client));
        Assert.True(Exists("/Template/" + name + ".html"));
    }

    [Fact]
    public async Task EditsAndRenamesATemplateAndOpensStyleSheetsInTheCodeEditor()
    {
        var client = await LoggedIn();
        string name = "y" + U();
        await TemplateAdd(client, "/Template/" + name + ".html", "<p>旧</p>");
        var page = "/admin/Info/TemplateModify.aspx?tPath=/Template/" + name + ".html";
        var form = await site.Get(page, client);
        // The body appears in the textarea with < escaped. &gt; is turned back into > before
        // comparing, so either way of writing > passes.
        Assert.Contains("&lt;p>旧&lt;/p></textarea><span id=\"scode\"></span>", form.Replace("&gt;", ">"));
        Assert.Contains("模板修改成功", await site.Postback(page, "Button1", new() { ["TemplatePath"] = "/Template/" + name + ".html", ["TemplateContent"] = "<p>新</p>" }, client));
        Assert.Equal("<p>新</p>", Generated("/Template/" + name + ".html"));
        // Saving under a new path renames the template: the old file is gone and the new one holds
        // the new body.
        Assert.Contains("模板修改成功", await site.Postback(page, "Button1", new() { ["TemplatePath"] = "/Template/" + name + "2.html", ["TemplateContent"] = "<p>改名</p>" }, client));
        Assert.False(Exists("/Template/" + name + ".html"));
        Assert.Equal("<p>改名</p>", Generated("/Template/" + name + "2.html"));

        // The style sheet opens in the code editor. codemirror.js loads before its css mode, the
        // editor's style sheet is linked, and the textarea is converted; all three files must be
        // served.
        var css = await site.Get("/admin/Info/TemplateModify.aspx?tPath=/Template/css/style.css", client);
        int lib = css.IndexOf("src=\"../tcode/codemirror.js\""), mode = css.IndexOf("src=\"../tcode/css.js\"");
        Assert.True(lib > 0 && mode > lib);
        Assert.Contains("href=\"../tcode/codemirror.css\"", css);
        Assert.Contains("CodeMirror.fromTextArea(document.getElementById(\"TemplateContent\")", css);
        foreach (var f in new[] { "codemirror.js", "codemirror.css", "css.js" })
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync(site.Url("/admin/tcode/" + f))).StatusCode);
    }

    // ---- jobs 21-23: labels

    [Fact]
    public async Task ListsAndDeletesLabels()
    {
        var client = await LoggedIn();
        string name = "k" + U();
        await site.Postback("/admin/Info/LabelAdd.aspx", "Button1", new() { ["LabelTitle"] = "待删标签", ["LabelName"] = name, ["LabelContent"] = "x" }, client);
        long id = Num("select LabelID from Lorvobex_Label where LabelName='" + name + "'");
        var list = await site.Get("/admin/Info/LabelShow.aspx", client);
        // The list shows the label as a user label with its title and its {label_name} tag, plus a
        // delete prompt carrying its id.
        Assert.Contains("<td class=\"srow\" >用户</td><td class=\"srow\" >待删标签</td><td class=\"srow\" >{label_" + name + "}</td>", list);
        Assert.Contains("itip('确定要删除该标签吗？','?delID=" + id + "')", list);
        await site.Get("/admin/Info/LabelShow.aspx?delID=" + id, client);
        Assert.Equal(0L, Num("select count(*) from Lorvobex_Label where LabelID=" + id));
    }

    [Fact]
    public async Task AddsALabelThatGeneratedPagesShow()
    {
        var client = await LoggedIn();
        string name = "L" + U();
        Assert.Contains("\"标签创建\"操作成功", await site.Postback("/admin/Info/LabelAdd.aspx", "Button1",
            new() { ["LabelTitle"] = "版权", ["LabelName"] = name, ["LabelContent"] = "<p>版权所有</p>" }, client));
        // The name starts with a capital L, but the row is found by the lower-cased name, so names
        // are stored in lower case. Labels made from this form get IsSystem 0.
        Assert.Equal(1L, Num("select count(*) from Lorvobex_Label where LabelName='" + name.ToLower() + "' and IsSystem=0"));
        string t = "/Template/l" + U() + ".html";
        // The list template repeats up to ten titles and then shows the label tag. The column's
        // generated list page must therefore hold the article title followed by the label's HTML.
        await TemplateAdd(client, t, "<ul>{func:list(10)}<li>{info:title}</li>{/func:list}</ul><div>{label_" + name.ToLower() + "}</div>");
        long column = await AddColumn(client, "b" + U(), list: t);
        await AddInfo(client, column, "标签文章", "x");
        Assert.Contains("<li>标签文章</li></ul><div><p>版权所有</p></div>", Generated(Text("select VisitUrl from Lorvobex_Column where ColumnID=" + column)));
    }

    [Fact]
    public async Task EditsALabelAndRefusesANameAlreadyTaken()
    {
        var client = await LoggedIn();
        string a = "x" + U(), b = "z" + U();
        foreach (var n in new[] { a, b })
            await site.Postback("/admin/Info/LabelAdd.aspx", "Button1", new() { ["LabelTitle"] = "标签" + n, ["LabelName"] = n, ["LabelContent"] = "x" }, client);
        // The duplicate check ignores case: a's name in capitals is refused.
        Assert.Contains("标签重复，请重新输入标签名称", await site.Postback("/admin/Info/LabelAdd.aspx", "Button1",
            new() { ["LabelTitle"] = "重复", ["LabelName"] = a.ToUpper(), ["LabelContent"] = "x" }, client));
        long id = Num("select LabelID from Lorvobex_Label where LabelName='" + a + "'");
        var page = "/admin/Info/LabelModify.aspx?LabelID=" + id;
        Assert.Contains("value=\"" + a + "\"", await site.Get(page, client));
        // Renaming a onto b's name is refused; a new unique name saves together with the new title
        // and content.
        Assert.Contains("标签重复，请重新输入标签名称", await site.Postback(page, "Button1", new() { ["LabelTitle"] = "t", ["LabelName"] = b, ["LabelContent"] = "x" }, client));
        Assert.Contains("\"修改标签\"操作成功", await site.Postback(page, "Button1", new() { ["LabelTitle"] = "新标题", ["LabelName"] = a + "n", ["LabelContent"] = "新内容" }, client));
        Assert.Equal(1L, Num("select count(*) from Lorvobex_Label where LabelID=" + id + " and LabelTitle='新标题' and LabelName='" + a + "n' and LabelContent='新内容'"));
    }

    // ---- jobs 24-26: keyword links

    Task<string> ALink(HttpClient client, string page, string name, string url) =>
        site.Postback(page, "Button1", new() { ["LinkName"] = name, ["LinkDes"] = name + "说明", ["LinkUrl"] = url }, client);

    /// <summary>
    /// alinks.config holds the link words separated by '|'. A leading byte-order mark is removed
    /// first, so the first word compares equal.
    /// </summary>
    string[] Words() => File.ReadAllText(Path.Combine(site.Dir, "xml/alinks.config")).TrimStart('\uFEFF').Split('|');

    [Fact]
    public async Task ListsAndDeletesKeywordLinksAndRewritesTheWordList()
    {
        var client = await LoggedIn();
        string word = "词" + U();
        // Adding the link puts its word into alinks.config, and deleting the link from the list
        // takes the word out again.
        await ALink(client, "/admin/Info/ALinkAdd.aspx", word, "http://example.com/" + word);
        long id = Num("select LinkID from Lorvobex_ALinks where LinkName='" + word + "'");
        var list = await site.Get("/admin/Info/ALinkShow.aspx", client);
        Assert.Contains("<td class=\"srow\"><a href=\"http://example.com/" + word + "\" target=\"_blank\">" + word + "</a></td><td class=\"srow\">" + word + "说明</td>", list);
        Assert.Contains("<td colspan=\"3\" class=\"spage\">共", list);
        Assert.Contains(word, Words());
        await site.Get("/admin/Info/ALinkShow.aspx?Page=1&delID=" + id, client);
        Assert.Equal(0L, Num("select count(*) from Lorvobex_ALinks where LinkID=" + id));
        Assert.DoesNotContain(word, Words());
    }

    [Fact]
    public async Task AddsAKeywordLinkThatArticlesLinkOnceAndRefusesADuplicate()
    {
        var client = await LoggedIn();
        string word = "链" + U();
        Assert.Contains("\"外链添加\"操作成功", await ALink(client, "/admin/Info/ALinkAdd.aspx", word, "http://example.com/a"));
        // A second link with the same name is refused whatever its URL.
        Assert.Contains("<span id=\"Label1\" class=\"err\">名称已经存在！</span>", await ALink(client, "/admin/Info/ALinkAdd.aspx", word, "http://example.com/b"));
        Assert.Equal(1L, Num("select count(*) from Lorvobex_ALinks where LinkName='" + word + "'"));
        long column = await AddColumn(client, "j" + U());
        // The word appears three times: at the start, inside an existing anchor, and near the end.
        // Only the first occurrence becomes a link to the keyword URL, with the description as its
        // title; the anchored one and the last are left as they are.
        long info = await AddInfo(client, column, "外链文章", "<p>" + word + "开头，<a href=\"/x\">" + word + "</a>，再说" + word + "。</p>");
        Assert.Contains("<p><a href=\"http://example.com/a\" target=\"_blank\" title=\"" + word + "说明\">" + word + "</a>开头，<a href=\"/x\">" + word + "</a>，再说" + word + "。</p>",
            Generated(Url(info)));
    }

    [Fact]
    public async Task EditsAKeywordLink()
    {
        var client = await LoggedIn();
        string a = "甲" + U(), b = "乙" + U();
        await ALink(client, "/admin/Info/ALinkAdd.aspx", a, "http://example.com/a");
        await ALink(client, "/admin/Info/ALinkAdd.aspx", b, "http://example.com/b");
        long id = Num("select LinkID from Lorvobex_ALinks where LinkName='" + a + "'");
        var page = "/admin/Info/ALinkModify.aspx?LinkID=" + id;
        Assert.Contains("value=\"http://example.com/a\"", await site.Get(page, client));
        // Renaming a onto b is refused. Renaming to a + "新" with a new URL saves, and the word
        // list swaps the old word for the new one.
        Assert.Contains("名称已经存在！", await ALink(client, page, b, "http://example.com/c"));
        Assert.Contains("\"外链修改\"操作成功", await ALink(client, page, a + "新", "http://example.com/new"));
        Assert.Equal("http://example.com/new", Text("select LinkUrl from Lorvobex_ALinks where LinkID=" + id));
        Assert.Contains(a + "新", Words());
        Assert.DoesNotContain(a, Words());
    }

    // ---- jobs 28-30: the visitor's site

    [Fact]
    public async Task VisitorBrowsesHomeColumnPagesArticlesWithNeighboursAndRelatedAndTheSitemap()
    {
        var client = await LoggedIn();
        long column = await AddColumn(client, "a" + U());
        // Twenty-one inserted rows plus two added make 23 articles, enough for the list to run to
        // an index_2.html page. Both added articles share the keyword 行业, which makes them
        // related. create=1 generates everything before the visitor arrives.
        InsertInfos(column, "分页文章", 21);
        long first = await AddInfo(client, column, "第一篇行业新闻", "<p>一</p>", "行业");
        long second = await AddInfo(client, column, "第二篇行业新闻", "<p>二</p>", "行业");
        await site.Get("/admin/Info/InfoIndex.aspx?create=1", client);
        var visitor = Site.NewClient();

        var home = await site.Get("/", visitor);
        Assert.Contains("<link href=\"/Template/css/style.css\"", home);
        Assert.Contains("<img src=\"/Template/images/logo.gif\"", home);
        Assert.Contains("<a href=\"" + Url(second) + "\">第二篇行业新闻</a>", home);
        var listUrl = Text("select VisitUrl from Lorvobex_Column where ColumnID=" + column);
        Assert.Contains("<a href=\"" + listUrl + "\">栏目a", home);

        // Page 1 links to index_2.html as next, page 2 links back to index.html as previous, and
        // the oldest inserted row, 分页文章0, appears on page 2.
        var list = await site.Get(listUrl, visitor);
        Assert.Contains("<title>栏目a", list);
        Assert.Contains("<a href=\"" + listUrl.Replace("index.html", "index_2.html") + "\">下一页</a>", list);
        var page2 = await site.Get(listUrl.Replace("index.html", "index_2.html"), visitor);
        Assert.Contains("<a href=\"" + listUrl + "\">上一页</a>", page2);
        Assert.Contains("分页文章0<", page2);

        // The second article is the newest, so it has no previous article and its next is the
        // first. Related items match by keyword, so the first article is listed as related.
        var article = await site.Get(Url(second), visitor);
        Assert.Contains("<title>第二篇行业新闻 - 栏目a", article);
        Assert.Contains("上一篇：<a href=\"#\">没有了</a>", article);
        Assert.Contains("下一篇：<a href=\"" + Url(first) + "\">第一篇行业新闻</a>", article);
        Assert.Matches("相关信息</h3>\\s*<ul><li><span>[^<]*</span><a href=\"" + Url(first) + "\">第一篇行业新闻</a></li>", article);

        // The sitemap lists absolute addresses, built from the host prefix the assertions spell
        // out, for both articles and list pages.
        var sitemap = await site.Get("/sitemap.xml", visitor);
        Assert.Contains("<loc>http://127.0.0.1:8083" + Url(second) + "</loc>", sitemap);
        Assert.Contains("<loc>http://127.0.0.1:8083" + listUrl + "</loc>", sitemap);
    }

    [Fact]
    public async Task ArticlePagesShowAndCountTheirViews()
    {
        var client = await LoggedIn();
        long column = await AddColumn(client, "c" + U());
        long info = await AddInfo(client, column, "计数文章", "x");
        // The article page embeds a script from ViewCount.aspx with tj=true. Without tj the
        // handler writes the current count unchanged; with tj it adds one and writes the new
        // count. The calls below therefore read 0, 1, 2, 2, and the column ends at 2.
        Assert.Contains("<script type=\"text/javascript\" src=\"/common/ViewCount.aspx?ID=" + info + "&tj=true\"></script>", Generated(Url(info)));
        var visitor = Site.NewClient();
        Assert.Equal("document.write(\"0\");", await site.Get("/common/ViewCount.aspx?ID=" + info, visitor));
        Assert.Equal("document.write(\"1\");", await site.Get("/common/ViewCount.aspx?ID=" + info + "&tj=true", visitor));
        Assert.Equal("document.write(\"2\");", await site.Get("/common/ViewCount.aspx?ID=" + info + "&tj=true", visitor));
        Assert.Equal("document.write(\"2\");", await site.Get("/common/ViewCount.aspx?ID=" + info, visitor));
        Assert.Equal(2L, Num("select ViewCount from Lorvobex_Info where InfoID=" + info));
    }

    [Fact]
    public async Task VisitorSearchesTitlesIntrosAndKeywordsPageByPage()
    {
        var client = await LoggedIn();
        long column = await AddColumn(client, "s" + U());
        // The key contains "or" exactly once, since U() gives only hex digits, and the rows store
        // it with ┱ on each side. A search for the plain key must still find them and show the
        // plain key back. For example, 搜for followed by the suffix is stored as 搜f┱or┱ followed by
        // the suffix.
        string key = "搜for" + U(), stored = key.Replace("or", "┱or┱");
        // The data holds eleven title matches, one intro match and one keyword match on an
        // IsAudit=1 row. The count must be 12 because that row is left out.
        InsertInfos(column, stored + "标题", 11);
        site.Query("insert into Lorvobex_Info(ColumnID,Title,Intro,Keywords,PubTime,AddTime) values(" + column + ",'简介命中','" + stored + "简介','','2026-02-01 10:00:00','2026-02-01 10:00:00')");
        site.Query("insert into Lorvobex_Info(ColumnID,Title,Keywords,IsAudit,PubTime,AddTime) values(" + column + ",'未审核','" + stored + "',1,'2026-02-01 10:00:00','2026-02-01 10:00:00')");
        var visitor = Site.NewClient();
        var page1 = await site.Get("/search.aspx?wd=" + Uri.EscapeDataString(key), visitor);
        Assert.Contains("搜索“" + key + "”，共找到 12 条信息", page1);
        Assert.Contains("value=\"" + key + "\"", page1);
        Assert.Contains(">简介命中</a><br />" + key + "简介</li>", page1);
        // Counting <li> assumes the page has no other list items: 10 on page 1 and the remaining 2
        // on page 2.
        Assert.Equal(10, Regex.Matches(page1, "<li>").Count);
        // Both sides are lower-cased so the percent-escapes match whatever letter case the page
        // uses for hex.
        Assert.Contains(("<a href=\"search.aspx?wd=" + Uri.EscapeDataString(key) + "&pn=2\">下一页</a>").ToLowerInvariant(), page1.ToLowerInvariant());
        var page2 = await site.Get("/search.aspx?wd=" + Uri.EscapeDataString(key) + "&pn=2", visitor);
        Assert.Equal(2, Regex.Matches(page2, "<li>").Count);
        Assert.DoesNotContain("未审核", page1 + page2);
        Assert.Contains("<span>2</span>", page2);
    }

    [Fact]
    public async Task SearchWithAPictureFilterPagesOnlyTheFilteredArticles()
    {
        var client = await LoggedIn();
        long column = await AddColumn(client, "x" + U());
        string key = "图" + U(), t = "/Template/s" + U() + ".html";
        // Twelve rows without pictures are inserted on day 1 and nine with pictures on day 2, so
        // the picture rows are newer and would lead an unfiltered list.
        InsertInfos(column, key + "无图", 12, isPic: 0, day: 1);
        InsertInfos(column, key + "有图", 9, isPic: 1, day: 2);
        // The search template lists with a second argument of 2 and a pager. The assertions expect
        // only the picture-less rows, paged 10 then 2, with no title on both pages, so paging runs
        // over the filtered rows rather than all 21 matches.
        await TemplateAdd(client, t, "<ul>{func:list(10,2)}<li>{info:title}</li>{/func:list}</ul>{func:paging}");
        var config = Path.Combine(site.Dir, "xml/webconfig.config");
        var original = File.ReadAllText(config);
        try
        {
            // The site's settings file is pointed at this template for search, and finally
            // restores it, so later tests see the original search template even when an assertion
            // fails.
            File.WriteAllText(config, original.Replace("<SearchTemplate>/Template/search.html</SearchTemplate>", "<SearchTemplate>" + t + "</SearchTemplate>"));
            var visitor = Site.NewClient();
            var page1 = await site.Get("/search.aspx?wd=" + Uri.EscapeDataString(key), visitor);
            var page2 = await site.Get("/search.aspx?wd=" + Uri.EscapeDataString(key) + "&pn=2", visitor);
            var titles1 = Regex.Matches(page1, "<li>([^<]*)</li>").Select(m => m.Groups[1].Value).ToList();
            var titles2 = Regex.Matches(page2, "<li>([^<]*)</li>").Select(m => m.Groups[1].Value).ToList();
            Assert.Equal(10, titles1.Count);
            Assert.Equal(2, titles2.Count);
            Assert.All(titles1.Concat(titles2), title => Assert.Contains("无图", title));
            Assert.Empty(titles1.Intersect(titles2));
        }
        finally
        {
            File.WriteAllText(config, original);
        }
    }
}
