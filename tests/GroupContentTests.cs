/*
 * Drives the group site's admin content pages over HTTP as the founder and checks both the HTML
 * each page returns and the database rows it leaves behind. Each test seeds its own rows, either
 * with raw SQL through the fixture's Query or through the real add forms. Names get a random
 * suffix so that tests sharing the one installed site and database do not clash. Flags and deletes
 * are set by GET query strings such as IsElite=1 or delID=n, and saves by postbacks or multipart
 * uploads on Button1. Several tests rely on seeded rows: group 1, topic 1, user 1 with the founder
 * nickname, and tags 1 and 2.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Lorvobex.Tests;

/// <summary>The group admin's content pages under /admin/Group/: groups, topics, replies, tags, members, pages, attachments, applications.</summary>
public class GroupContentTests : IClassFixture<InstalledGroup>
{
    /// <summary>
    /// Bytes posted as icon content; the same bytes are refused later when sent under a .txt name,
    /// so the icon check looks at the file name.
    /// </summary>
    static readonly byte[] Gif = Convert.FromBase64String("R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAICRAEAOw==");
    readonly InstalledGroup site;
    readonly HttpClient admin;

    public GroupContentTests(InstalledGroup site)
    {
        this.site = site;
        // xUnit builds a new instance of this class for each test, so this logs in once per test
        // against the shared fixture; .Result blocks because a constructor cannot await.
        admin = site.AdminLogin(InstalledGroup.Founder, InstalledGroup.FounderPass).Result;
    }

    /// <summary>
    /// Every page fetch goes through the founder's client, whose cookies the admin pages require,
    /// as the visitor test at the end shows.
    /// </summary>
    Task<string> Get(string path) => site.Get(path, admin);
    object Query(string sql) => site.Query(sql);
    /// <summary>
    /// Appends SQLite's last_insert_rowid() to the insert so the new row's key comes back from the
    /// same call; the cast expects that key as a long.
    /// </summary>
    long Id(string sql) => (long)Query(sql + "; select last_insert_rowid()");
    /// <summary>
    /// Adds the first six hex digits of a fresh GUID, so "m" becomes something like "m3fa9c1" and
    /// repeated runs against the same database do not trip duplicate-name checks.
    /// </summary>
    static string Unique(string s) => s + Guid.NewGuid().ToString("N")[..6];

    /// <summary>
    /// Values are spliced straight into the SQL text, so names passed here must not contain a
    /// single quote; rows inserted this way skip the admin pages entirely.
    /// </summary>
    long AddGroup(string name) => Id($"insert into Lorvobex_Groups(GroupName,AddTime,UpdateTime) values('{name}','2026-01-02 03:04:05','2026-01-02 03:04:05')");
    /// <summary>
    /// uid defaults to 1, the founder, and the content is the title wrapped in a paragraph. Like
    /// AddPost, it sets no counter columns, which lets later assertions show whether a page
    /// recounts from the rows that remain.
    /// </summary>
    long AddTopic(long gid, string title, long uid = 1) => Id($"insert into Lorvobex_Topics(GroupID,UserID,NickName,Title,Content,PubTime,UpdateTime) values({gid},{uid},'创始人','{title}','<p>{title}</p>','2026-01-02 03:04:05','2026-01-02 03:04:05')");
    long AddPost(long gid, long tid, string text, long uid = 1) => Id($"insert into Lorvobex_Posts(GroupID,TopicID,UserID,NickName,Title,Content,PubTime) values({gid},{tid},{uid},'创始人','{text}','<p>{text}</p>','2026-01-02 03:04:05')");
    /// <summary>
    /// Passing locked: 1 creates a member that UserShow lists with its lock marker.
    /// </summary>
    long AddUser(string name, int locked = 0) => Id($"insert into Lorvobex_Users(IsLocked,UserType,UserName,UserPass,NickName,AddTime,LoginIP,LoginTime) values({locked},0,'{name}','x','{name}','2026-01-02 03:04:05','127.0.0.1','2026-01-02 03:04:05')");

    /// <summary>
    /// Submits the real add form as a multipart upload with an icon file and a fixed intro,
    /// keywords and description. The page returns HTML rather than the new ID, so callers look the
    /// group up by its unique name.
    /// </summary>
    Task<string> AddGroupPage(string name, string tags, string topicLimit = "1", string postLimit = "1") =>
        site.Upload("/admin/Group/GroupAdd.aspx", "Button1", new()
        {
            ["GroupName"] = name, ["TopicLimit"] = topicLimit, ["PostLimit"] = postLimit, ["GroupTags"] = tags,
            ["GroupIntro"] = "<b>简介</b>", ["Keywords"] = "关键字", ["Description"] = "描述"
        }, new() { ["FileUpload1"] = ("icon.gif", Gif) }, admin);

    // Job 5
    [Fact]
    public async Task GroupShowListsRecommendsAndDeletesGroups()
    {
        var name = Unique("列表小组");
        var gid = AddGroup(name);
        var list = await Get("/admin/Group/GroupShow.aspx");
        // The group name links to its public page in a new window.
        Assert.Contains($"<a href=\"/group/{gid}.aspx\" target=\"_blank\">{name}</a>", list);
        Assert.Contains($"GroupModify.aspx?GroupID={gid}", list);
        // The list offers a toggle link carrying the opposite of the current IsElite value;
        // following it sets the flag, and the link flips to the other value.
        Assert.Contains($"?Page=1&GroupID={gid}&IsElite=1", list);

        list = await Get($"/admin/Group/GroupShow.aspx?Page=1&GroupID={gid}&IsElite=1");
        Assert.Equal(1L, Query($"select IsElite from Lorvobex_Groups where GroupID={gid}"));
        Assert.Contains($"?Page=1&GroupID={gid}&IsElite=0", list);
        await Get($"/admin/Group/GroupShow.aspx?Page=1&GroupID={gid}&IsElite=0");
        Assert.Equal(0L, Query($"select IsElite from Lorvobex_Groups where GroupID={gid}"));

        // Deleting is also a plain GET with delID, and the page answers with the refreshed list.
        list = await Get($"/admin/Group/GroupShow.aspx?Page=1&delID={gid}");
        Assert.Equal(0L, Query($"select count(*) from Lorvobex_Groups where GroupID={gid}"));
        Assert.DoesNotContain(name, list);
    }

    [Fact]
    public async Task DeletingAGroupRemovesItsIconTopicsAndRepliesAndRecountsTheMembers()
    {
        var name = Unique("删除小组");
        // Created through the form rather than by SQL so that a real icon file exists on disk for
        // the delete to remove.
        await AddGroupPage(name, "");
        var gid = (long)Query($"select GroupID from Lorvobex_Groups where GroupName='{name}'");
        var icon = (string)Query($"select GroupIcon from Lorvobex_Groups where GroupID={gid}");
        var uid = AddUser(Unique("m") + "@example.com");
        var tid = AddTopic(gid, "将被删除", uid);
        AddPost(gid, tid, "回复", uid);
        // The helpers set no user counters, so both are set to 1 by hand here; after the delete
        // they must total 0, since the one topic and the one reply are gone.
        Query($"update Lorvobex_Users set TopicCount=1,PostCount=1 where UserID={uid}");

        await Get($"/admin/Group/GroupShow.aspx?Page=1&delID={gid}");
        Assert.False(File.Exists(Path.Combine(site.Dir, icon.TrimStart('/'))));
        Assert.Equal(0L, Query($"select count(*) from Lorvobex_Topics where GroupID={gid}"));
        Assert.Equal(0L, Query($"select count(*) from Lorvobex_Posts where GroupID={gid}"));
        Assert.Equal(0L, Query($"select TopicCount+PostCount from Lorvobex_Users where UserID={uid}"));
        // Deleting another group must leave the seeded group 1 in place.
        Assert.Equal(1L, Query("select count(*) from Lorvobex_Groups where GroupID=1"));
    }

    // Job 6
    [Fact]
    public async Task GroupAddCreatesAGroupWithIconPoliciesAndTagsAndGroupModifyReplacesTheIcon()
    {
        var name = Unique("摄影小组");
        var tag = Unique("摄影");
        // The tags field joins the seeded tag 社区 (TagID 1) and a new tag with a full-width comma;
        // limits 2 and 3 are sent as strings, as a form would send them.
        var page = await AddGroupPage(name, "社区，" + tag, "2", "3");
        Assert.Contains("\"新组添加\"操作成功", page);
        var gid = (long)Query($"select GroupID from Lorvobex_Groups where GroupName='{name}'");
        var tagId = (long)Query($"select TagID from Lorvobex_Tags where TagName='{tag}'");
        Assert.Equal("2/3", Query($"select TopicLimit||'/'||PostLimit from Lorvobex_Groups where GroupID={gid}"));
        // GroupTags stores each tag ID in braces, comma separated and in the order typed, here
        // {1},{new id}.
        Assert.Equal($"{{1}},{{{tagId}}}", Query($"select GroupTags from Lorvobex_Groups where GroupID={gid}"));
        Assert.Equal("<b>简介</b>|关键字|描述", Query($"select GroupIntro||'|'||Keywords||'|'||Description from Lorvobex_Groups where GroupID={gid}"));
        var icon = (string)Query($"select GroupIcon from Lorvobex_Groups where GroupID={gid}");
        Assert.StartsWith("/upfile/group/", icon);
        // The stored icon path is site-relative with a leading slash, which is trimmed before it
        // is combined with the site folder.
        Assert.True(File.Exists(Path.Combine(site.Dir, icon.TrimStart('/'))));

        var form = await Get($"/admin/Group/GroupModify.aspx?GroupID={gid}");
        // The edit form lists the tags by name, joined with a plain comma whatever separator was
        // typed.
        Assert.Contains($"value=\"社区,{tag}\"", form);
        Assert.Contains(icon, form);
        // TopicLimit 2 comes back as the checked radio option.
        Assert.Contains("value=\"2\" checked=\"checked\"", form);
        // an icon that is no image is refused, and the group keeps its icon
        Assert.Contains("图标只能是图片", await site.Upload($"/admin/Group/GroupModify.aspx?GroupID={gid}", "Button1", new() { ["GroupName"] = name }, new() { ["FileUpload1"] = ("new.txt", Gif) }, admin));
        Assert.Equal(icon, Query($"select GroupIcon from Lorvobex_Groups where GroupID={gid}"));
        // The add page refuses the same way, and no group row is created.
        Assert.Contains("图标只能是图片", await site.Upload("/admin/Group/GroupAdd.aspx", "Button1", new() { ["GroupName"] = name + "二" }, new() { ["FileUpload1"] = ("icon.txt", Gif) }, admin));
        Assert.Equal(0L, Query($"select count(*) from Lorvobex_Groups where GroupName='{name}二'"));

        page = await site.Upload($"/admin/Group/GroupModify.aspx?GroupID={gid}", "Button1", new()
        {
            ["GroupName"] = name + "改", ["TopicLimit"] = "1", ["PostLimit"] = "2", ["GroupTags"] = tag, ["GroupIntro"] = "新简介", ["Keywords"] = "", ["Description"] = ""
        }, new() { ["FileUpload1"] = ("new.gif", Gif) }, admin);
        // Saving with a new icon stores a new path and deletes the old file.
        Assert.Contains("\"编辑小组\"操作成功", page);
        var newIcon = (string)Query($"select GroupIcon from Lorvobex_Groups where GroupID={gid}");
        Assert.NotEqual(icon, newIcon);
        Assert.False(File.Exists(Path.Combine(site.Dir, icon.TrimStart('/'))));
        Assert.True(File.Exists(Path.Combine(site.Dir, newIcon.TrimStart('/'))));
        // The tag list is replaced as a whole, so only the new tag's ID remains.
        Assert.Equal($"{name}改|1/2|{{{tagId}}}|新简介", Query($"select GroupName||'|'||TopicLimit||'/'||PostLimit||'|'||GroupTags||'|'||GroupIntro from Lorvobex_Groups where GroupID={gid}"));
    }

    [Fact]
    public async Task GroupAddAndGroupModifyRefuseADuplicateName()
    {
        // 测试小组 already exists in the installed site, so the add must fail and the count stays at
        // 1.
        var page = await AddGroupPage("测试小组", "");
        Assert.Contains("<span id=\"Label1\" style=\"color:Red;\">名称重复</span>", page);
        Assert.Equal(1L, Query("select count(*) from Lorvobex_Groups where GroupName='测试小组'"));

        var gid = AddGroup(Unique("改名小组"));
        // A postback with no file; renaming another group onto the taken name is refused the same
        // way.
        page = await site.Postback($"/admin/Group/GroupModify.aspx?GroupID={gid}", "Button1", new() { ["GroupName"] = "测试小组" }, admin);
        Assert.Contains("名称重复", page);
        Assert.Equal(1L, Query("select count(*) from Lorvobex_Groups where GroupName='测试小组'"));
    }

    [Fact]
    public async Task GroupTagsReuseKnownTagsAddNewOnesAndSkipOneCharacterNames()
    {
        var name = Unique("标签小组");
        var tag = Unique("旅行");
        // The separators are an ideographic comma, a plain comma, and a comma followed by a space
        // whose space is dropped; "x" has one character, so it is skipped and never created.
        await AddGroupPage(name, $"测试、{tag},x, 社区");
        var tagId = (long)Query($"select TagID from Lorvobex_Tags where TagName='{tag}'");
        // Input order is kept: 测试 is the seeded TagID 2, then the new tag, then 社区 as TagID 1,
        // with x absent.
        Assert.Equal($"{{2}},{{{tagId}}},{{1}}", Query($"select GroupTags from Lorvobex_Groups where GroupName='{name}'"));
        Assert.Equal(0L, Query("select count(*) from Lorvobex_Tags where TagName='x'"));
        Assert.Equal(1L, Query("select count(*) from Lorvobex_Tags where TagName='社区'"));
        // A tag created from a group form starts with TagCount 0 and copies its name into both
        // Keywords and Description.
        Assert.Equal($"0|{tag}|{tag}", Query($"select TagCount||'|'||Keywords||'|'||Description from Lorvobex_Tags where TagID={tagId}"));
        await AddGroupPage(Unique("标签小组"), tag);
        // Reusing the tag for a second group raises its TagCount to 1.
        Assert.Equal(1L, Query($"select TagCount from Lorvobex_Tags where TagID={tagId}"));
    }

    // Job 7
    [Fact]
    public async Task TopicShowTogglesEachFlagAndDeletesATopicKeepingTheCountsRight()
    {
        var gid = AddGroup(Unique("话题小组"));
        var uid = AddUser(Unique("t") + "@example.com");
        var title = Unique("话题");
        var tid = AddTopic(gid, title, uid);
        var other = AddTopic(gid, Unique("留下"), uid);
        AddPost(gid, tid, "回复一", uid);
        AddPost(gid, other, "回复二", uid);

        var list = await Get("/admin/Group/TopicShow.aspx");
        Assert.Contains($"<a href=\"/topic/{tid}.aspx\" target=\"_blank\" title=\"{title}\">{title}</a>", list);
        Assert.Contains($"TopicModify.aspx?Page=1&TopicID={tid}", list);
        // Each pair is a flag column and the marker the list prints inside a font tag once that
        // flag is set; the list returned by each toggle feeds the next check.
        foreach (var (flag, mark) in new[] { ("IsTop", "顶"), ("IsElite", "荐"), ("IsDigest", "精"), ("IsFlag", "标"), ("IsLock", "锁"), ("IsAudit", "[待审]") })
        {
            Assert.Contains($"?Page=1&TopicID={tid}&{flag}=1", list);
            // Setting the flag is a GET whose reply is the refreshed list.
            list = await Get($"/admin/Group/TopicShow.aspx?Page=1&TopicID={tid}&{flag}=1");
            Assert.Equal(1L, Query($"select {flag} from Lorvobex_Topics where TopicID={tid}"));
            Assert.Contains($"?Page=1&TopicID={tid}&{flag}=0", list);
            Assert.Contains(mark + "</font>", list);
        }
        // IsAudit is set last, and once it is set the topic is listed without its link to the
        // public topic page.
        Assert.DoesNotContain($"href=\"/topic/{tid}.aspx\"", list);
        // IsAudit is cleared again so the topic is in a normal state before the delete.
        await Get($"/admin/Group/TopicShow.aspx?Page=1&TopicID={tid}&IsAudit=0");
        Assert.Equal(0L, Query($"select IsAudit from Lorvobex_Topics where TopicID={tid}"));

        await Get($"/admin/Group/TopicShow.aspx?Page=1&delID={tid}");
        Assert.Equal(0L, Query($"select count(*) from Lorvobex_Topics where TopicID={tid}"));
        Assert.Equal(0L, Query($"select count(*) from Lorvobex_Posts where TopicID={tid}"));
        // The helpers set no counters, so 1/1 can only come from recounting what is left: the
        // other topic and its one reply. The same holds for the user's counts and for the other
        // topic's PostCount.
        Assert.Equal("1/1", Query($"select TopicCount||'/'||PostCount from Lorvobex_Groups where GroupID={gid}"));
        Assert.Equal("1/1", Query($"select TopicCount||'/'||PostCount from Lorvobex_Users where UserID={uid}"));
        Assert.Equal(1L, Query($"select PostCount from Lorvobex_Topics where TopicID={other}"));
    }

    [Fact]
    public async Task TopicModifyEditsATopicAndTakesKeywordsFromTheContentWhenLeftEmpty()
    {
        // Overwrites the site's pipe-separated word list that keyword extraction draws from; the
        // file is left changed for later tests.
        File.WriteAllText(Path.Combine(site.Dir, "xml/ext_tags.config"), "社区|小组|摄影|旅行|交流|分享");
        var tid = AddTopic(AddGroup(Unique("编辑小组")), "旧标题");
        var form = await Get($"/admin/Group/TopicModify.aspx?Page=2&TopicID={tid}");
        Assert.Contains("value=\"旧标题\"", form);
        // Keywords and Description are sent empty, so the page must fill them from the content.
        var page = await site.Postback($"/admin/Group/TopicModify.aspx?Page=2&TopicID={tid}", "Button1", new()
        {
            ["Title"] = "新标题", ["Content"] = "<p>摄影小组：摄影交流，旅行分享，摄影！</p>", ["Keywords"] = "", ["Description"] = ""
        }, admin);
        Assert.Contains("帖子修改成功", page);
        // The success page links back to the list page given by Page=2.
        Assert.Contains("TopicShow.aspx?page=2", page);
        // Intro and Description get the content with its tags stripped. The keywords fit a ranking
        // by count with ties in list order: 摄影 occurs three times and the other four words once
        // each, while 社区 does not occur and is left out.
        Assert.Equal("新标题|摄影小组：摄影交流，旅行分享，摄影！|摄影,小组,旅行,交流,分享",
            Query($"select Title||'|'||Intro||'|'||Keywords from Lorvobex_Topics where TopicID={tid}"));
        Assert.Equal("摄影小组：摄影交流，旅行分享，摄影！", Query($"select Description from Lorvobex_Topics where TopicID={tid}"));

        // The trailing pipe leaves an empty last entry. 小组 comes before 摄影 in the list and each
        // occurs once, so the expected keywords are 小组,摄影, and the empty entry adds nothing.
        File.WriteAllText(Path.Combine(site.Dir, "xml/ext_tags.config"), "社区|小组|摄影|");
        page = await site.Postback($"/admin/Group/TopicModify.aspx?Page=2&TopicID={tid}", "Button1", new()
        {
            ["Title"] = "新标题", ["Content"] = "<p>摄影小组</p>", ["Keywords"] = "", ["Description"] = ""
        }, admin);
        Assert.Contains("帖子修改成功", page);
        Assert.Equal("小组,摄影", Query($"select Keywords from Lorvobex_Topics where TopicID={tid}"));
    }

    // Job 8
    [Fact]
    public async Task PostShowListsRepliesRejectsApprovesAndDeletesThem()
    {
        var gid = AddGroup(Unique("回复小组"));
        var tid = AddTopic(gid, Unique("回复话题"));
        var text = Unique("一条回复");
        var pid = AddPost(gid, tid, text);
        AddPost(gid, tid, "另一条");

        var list = await Get("/admin/Group/PostShow.aspx");
        // The reply's title gets its own cell, next to a link to its topic.
        Assert.Contains($"<td class=\"srow\">{text}</td>", list);
        Assert.Contains($"<a href=\"/topic/{tid}.aspx\"", list);
        Assert.Contains($"PostModify.aspx?Page=1&PostID={pid}", list);

        list = await Get($"/admin/Group/PostShow.aspx?Page=1&PostID={pid}&IsAudit=1");
        Assert.Equal(1L, Query($"select IsAudit from Lorvobex_Posts where PostID={pid}"));
        // A marked reply carries the red marker directly before its text.
        Assert.Contains($"<font color=\"#FF0000\">[审]</font>{text}", list);
        Assert.Contains($"?Page=1&PostID={pid}&IsAudit=0", list);
        await Get($"/admin/Group/PostShow.aspx?Page=1&PostID={pid}&IsAudit=0");
        Assert.Equal(0L, Query($"select IsAudit from Lorvobex_Posts where PostID={pid}"));

        await Get($"/admin/Group/PostShow.aspx?Page=1&delID={pid}");
        Assert.Equal(0L, Query($"select count(*) from Lorvobex_Posts where PostID={pid}"));
        // Both counts must fall to the one reply left, again a recount, since the helper sets
        // none.
        Assert.Equal(1L, Query($"select PostCount from Lorvobex_Topics where TopicID={tid}"));
        Assert.Equal(1L, Query($"select PostCount from Lorvobex_Groups where GroupID={gid}"));
    }

    [Fact]
    public async Task PostModifyEditsAReply()
    {
        // Uses seeded group 1 and topic 1; Label1 shows the nickname the helper writes.
        var pid = AddPost(1, 1, "待修改的回复");
        Assert.Contains("<span id=\"Label1\" style=\"color:Red;\">创始人</span>", await Get($"/admin/Group/PostModify.aspx?Page=1&PostID={pid}"));
        var page = await site.Postback($"/admin/Group/PostModify.aspx?Page=1&PostID={pid}", "Button1", new() { ["Content"] = "<p>改过的回复</p>" }, admin);
        Assert.Contains("评论修改成功", page);
        // Title is the new content with its tags stripped, while Content keeps the markup.
        Assert.Equal("改过的回复|<p>改过的回复</p>", Query($"select Title||'|'||Content from Lorvobex_Posts where PostID={pid}"));
    }

    // Job 9
    [Fact]
    public async Task TagsAreAddedListedRecommendedEditedAndDeleted()
    {
        var name = Unique("美食");
        // Keywords are typed with a full-width comma.
        var page = await site.Postback("/admin/Group/TagAdd.aspx", "Button1", new() { ["TagName"] = name, ["Keywords"] = "吃，喝", ["Description"] = "好吃" }, admin);
        Assert.Contains("\"添加标签\"操作成功", page);
        var id = (long)Query($"select TagID from Lorvobex_Tags where TagName='{name}'");
        // The keywords are stored with a plain comma, and IsElite starts at 0.
        Assert.Equal("吃,喝|好吃|0", Query($"select Keywords||'|'||Description||'|'||IsElite from Lorvobex_Tags where TagID={id}"));

        var list = await Get("/admin/Group/TagShow.aspx");
        Assert.Contains($"<td class=\"srow\">{name}</td>", list);
        Assert.Contains($"TagModify.aspx?Page=1&TagID={id}", list);
        list = await Get($"/admin/Group/TagShow.aspx?Page=1&TagID={id}&IsElite=1");
        Assert.Equal(1L, Query($"select IsElite from Lorvobex_Tags where TagID={id}"));
        // A recommended tag shows its marker after two non-breaking spaces.
        Assert.Contains($"{name}&nbsp;&nbsp;<font color=\"#9900FF\">荐</font>", list);
        Assert.Contains($"?Page=1&TagID={id}&IsElite=0", list);

        Assert.Contains("value=\"" + name + "\"", await Get($"/admin/Group/TagModify.aspx?Page=1&TagID={id}"));
        page = await site.Postback($"/admin/Group/TagModify.aspx?Page=1&TagID={id}", "Button1", new() { ["TagName"] = name + "天地", ["Keywords"] = "k", ["Description"] = "d" }, admin);
        Assert.Contains("\"编辑标签\"操作成功", page);
        Assert.Equal(name + "天地|k|d", Query($"select TagName||'|'||Keywords||'|'||Description from Lorvobex_Tags where TagID={id}"));

        await Get($"/admin/Group/TagShow.aspx?Page=1&delID={id}");
        Assert.Equal(0L, Query($"select count(*) from Lorvobex_Tags where TagID={id}"));
    }

    [Fact]
    public async Task TagAddAndTagModifyRefuseDuplicateAndTooShortNames()
    {
        // The count is taken first so the two refused adds can be shown to create nothing.
        var count = Query("select count(*) from Lorvobex_Tags");
        var page = await site.Postback("/admin/Group/TagAdd.aspx", "Button1", new() { ["TagName"] = "社区" }, admin);
        Assert.Contains("<span id=\"Label1\" style=\"color:Red;\">名称已经存在！</span>", page);
        // A one-character name is refused with its own message.
        page = await site.Postback("/admin/Group/TagAdd.aspx", "Button1", new() { ["TagName"] = "x" }, admin);
        Assert.Contains("<span id=\"Label1\" style=\"color:Red;\">标签不复合要求！</span>", page);
        Assert.Equal(count, Query("select count(*) from Lorvobex_Tags"));

        // TagID 2 is the seeded 测试; renaming it to the existing 社区 is refused and the name stays.
        page = await site.Postback("/admin/Group/TagModify.aspx?Page=1&TagID=2", "Button1", new() { ["TagName"] = "社区" }, admin);
        Assert.Contains("名称已经存在！", page);
        Assert.Equal("测试", Query("select TagName from Lorvobex_Tags where TagID=2"));
    }

    [Fact]
    public async Task ListsShowFifteenRowsAPageNewestFirst()
    {
        // Sixteen extra tags guarantee at least two pages, whatever else is already in the table.
        for (int i = 0; i < 16; i++) Query($"insert into Lorvobex_Tags(TagName) values('{Unique("分页")}')");
        var count = (long)Query("select count(*) from Lorvobex_Tags");
        // Ceiling division for 15 rows a page: with 37 tags, (37 + 14) / 15 = 3 pages.
        var pages = (count + 14) / 15;
        var first = await Get("/admin/Group/TagShow.aspx");
        Assert.Contains($"共{pages}页", first);
        // Each row has exactly one TagModify link, so counting the links counts the rows.
        Assert.Equal(15, Regex.Matches(first, "TagModify.aspx").Count);
        // TagID 1 is the oldest tag; it is absent from page 1 and present on the last page, which
        // shows newest-first order.
        Assert.DoesNotContain("?Page=1&TagID=1&", first);
        var last = await Get($"/admin/Group/TagShow.aspx?Page={pages}");
        Assert.Contains($"?Page={pages}&TagID=1&IsElite=0", last);
        // The last page holds the remainder: with 37 tags, 37 − 15 × 2 = 7 rows.
        Assert.Equal((int)(count - 15 * (pages - 1)), Regex.Matches(last, "TagModify.aspx").Count);
    }

    // Job 10
    [Fact]
    public async Task UserShowApprovesPromotesMarksExpertsAndDeletesMembersButNotTheFounder()
    {
        var name = Unique("pending") + "@example.com";
        var uid = AddUser(name, locked: 1);
        var list = await Get("/admin/Group/UserShow.aspx");
        Assert.Contains($"<font color=\"#ff9900\">锁</font>{name}", list);
        Assert.Contains($"<a href=\"/user/{uid}.aspx\" target=\"_blank\">{name}</a>", list);

        // Each step sets one field through its list link and checks the stored value; the list
        // from each step feeds the next.
        foreach (var (field, value) in new[] { ("IsLocked", 0), ("UserType", 8), ("IsExpert", 1) })
        {
            Assert.Contains($"?Page=1&UserID={uid}&{field}={value}", list);
            list = await Get($"/admin/Group/UserShow.aspx?Page=1&UserID={uid}&{field}={value}");
            Assert.Equal((long)value, Query($"select {field} from Lorvobex_Users where UserID={uid}"));
        }
        // After the three steps, the links offer the reverse values.
        Assert.Contains($"?Page=1&UserID={uid}&IsLocked=1", list);
        Assert.Contains($"?Page=1&UserID={uid}&UserType=0", list);
        Assert.Contains($"<font color=\"#ff0000\">达</font>{name}", list);

        // The founder's row gets no delete link, and requesting its delete anyway leaves user 1 in
        // place.
        Assert.DoesNotContain("delID=1'", list);
        await Get("/admin/Group/UserShow.aspx?Page=1&delID=1");
        Assert.Equal(1L, Query("select count(*) from Lorvobex_Users where UserID=1"));
        await Get($"/admin/Group/UserShow.aspx?Page=1&delID={uid}");
        Assert.Equal(0L, Query($"select count(*) from Lorvobex_Users where UserID={uid}"));
    }

    // Job 11
    [Fact]
    public async Task PagesAreAddedListedAndEditedAndPublishedAsStaticFiles()
    {
        var alias = Unique("about");
        var page = await site.Postback("/admin/Group/PageAdd.aspx", "Button1", new()
        {
            ["PageTitle"] = "关于我们", ["VisitFile"] = alias + "!", ["PageContent"] = "<p>简介</p>", ["Keywords"] = "关于，社区", ["Description"] = "描述"
        }, admin);
        Assert.Contains("\"页面添加\"操作成功", page);
        // The trailing "!" in the submitted alias is dropped, so the row is found by the bare
        // alias.
        var id = (long)Query($"select PageID from Lorvobex_Pages where VisitFile='{alias}'");
        // The full-width comma in Keywords is stored as a plain one, and VisitUrl is built as
        // /page/alias.html.
        Assert.Equal($"关于我们|<p>简介</p>|关于,社区|/page/{alias}.html", Query($"select PageTitle||'|'||PageContent||'|'||Keywords||'|'||VisitUrl from Lorvobex_Pages where PageID={id}"));
        // Saving also writes a static HTML file under the site's page folder.
        Assert.True(File.Exists(Path.Combine(site.Dir, "page", alias + ".html")));

        var list = await Get("/admin/Group/PageShow.aspx");
        Assert.Contains($"<a href=\"/page/{alias}.html\" target=\"_blank\">关于我们</a>", list);
        Assert.Contains($"PageModify.aspx?PageID={id}", list);

        Assert.Contains($"value=\"{alias}\"", await Get($"/admin/Group/PageModify.aspx?PageID={id}"));
        page = await site.Postback($"/admin/Group/PageModify.aspx?PageID={id}", "Button1", new()
        {
            ["PageTitle"] = "关于本站", ["VisitFile"] = alias + "-us", ["PageContent"] = "<p>新内容</p>", ["Keywords"] = "", ["Description"] = ""
        }, admin);
        Assert.Contains("\"页面修改\"操作成功", page);
        Assert.Equal($"关于本站|<p>新内容</p>|/page/{alias}-us.html", Query($"select PageTitle||'|'||PageContent||'|'||VisitUrl from Lorvobex_Pages where PageID={id}"));
        // Saving with the new alias writes a file under the new name.
        Assert.True(File.Exists(Path.Combine(site.Dir, "page", alias + "-us.html")));
    }

    [Fact]
    public async Task PageAddAndPageModifyRefuseAnAliasInUse()
    {
        var alias = Unique("help");
        await site.Postback("/admin/Group/PageAdd.aspx", "Button1", new() { ["PageTitle"] = "帮助", ["VisitFile"] = alias }, admin);
        var page = await site.Postback("/admin/Group/PageAdd.aspx", "Button1", new() { ["PageTitle"] = "重复", ["VisitFile"] = alias }, admin);
        Assert.Contains("<span id=\"Label1\" style=\"color:Red;\">别名已存在</span>", page);
        Assert.Equal(1L, Query($"select count(*) from Lorvobex_Pages where VisitFile='{alias}'"));

        // A second page with an alias of its own; moving it onto the taken alias is refused, and
        // that alias keeps one row.
        var other = Id("insert into Lorvobex_Pages(OrderID,PageTitle,VisitFile) values(9,'其他','" + Unique("other") + "')");
        page = await site.Postback($"/admin/Group/PageModify.aspx?PageID={other}", "Button1", new() { ["PageTitle"] = "其他", ["VisitFile"] = alias }, admin);
        Assert.Contains("别名已存在", page);
        Assert.Equal(1L, Query($"select count(*) from Lorvobex_Pages where VisitFile='{alias}'"));
    }

    // Job 12
    [Fact]
    public async Task AttShowListsAttachmentsAndDeletesOneWithItsFile()
    {
        // Creates the attachment folder and a real file so the delete can be shown to remove it.
        Directory.CreateDirectory(Path.Combine(site.Dir, "upfile/att"));
        var file = Unique("f") + ".zip";
        File.WriteAllText(Path.Combine(site.Dir, "upfile/att", file), "zip");
        var id = Id($"insert into Lorvobex_Attachments(UserID,TopicID,AttName,AttPath,AttSize,AddTime) values(1,0,'资料.zip','/upfile/att/{file}',2048,'2026-01-02 03:04:05')");
        var list = await Get("/admin/Group/AttShow.aspx");
        // The list picks the icon from the .zip extension.
        Assert.Contains("<img src=\"../skin/fileico/zip.png\" width=\"16\" height=\"16\" />&nbsp;&nbsp;资料.zip", list);
        // 2048 bytes / 1024 = 2, shown with two decimals.
        Assert.Contains("2.00 KB", list);
        Assert.Contains($"?Page=1&delID={id}", list);

        await Get($"/admin/Group/AttShow.aspx?Page=1&delID={id}");
        Assert.Equal(0L, Query($"select count(*) from Lorvobex_Attachments where AttID={id}"));
        Assert.False(File.Exists(Path.Combine(site.Dir, "upfile/att", file)));
    }

    // Job 13
    [Fact]
    public async Task ApplyShowListsGuestAndMemberApplicationsAndDeletesOne()
    {
        var guest = Unique("读书小组");
        // UserID 0 marks an application from a guest; gid here holds the application's ID, not a
        // group's.
        var gid = Id($"insert into Lorvobex_Applys(UserID,AppCall,AppEmail,AppIntro,AddTime) values(0,'张三','zs@example.com','{guest}','2026-01-02 03:04:05')");
        var mid = Id($"insert into Lorvobex_Applys(UserID,AppCall,AppEmail,AppIntro,AddTime) values(1,'李四','ls@example.com','{Unique("音乐小组")}','2026-01-02 03:04:05')");
        var list = await Get("/admin/Group/ApplyShow.aspx");
        // A guest row shows the name, mail and intro, followed by the guest label, in four cells.
        Assert.Contains($"<td class=\"srow\">张三</td><td class=\"srow\">zs@example.com</td><td class=\"srow\">{guest}</td><td class=\"srow\">游客</td>", list);
        // A member row links to that user's page under the user's nickname.
        Assert.Contains("<a href=\"/user/1.aspx\" target=\"_blank\">创始人</a>", list);

        await Get($"/admin/Group/ApplyShow.aspx?Page=1&delID={gid}");
        Assert.Equal(0L, Query($"select count(*) from Lorvobex_Applys where AppID={gid}"));
        // Only the requested application is removed.
        Assert.Equal(1L, Query($"select count(*) from Lorvobex_Applys where AppID={mid}"));
    }

    [Fact]
    public async Task ContentPagesRefuseAVisitorWithoutTheAdminCookies()
    {
        // A fresh client carries none of the admin cookies.
        var visitor = Site.NewClient();
        // Covers a delete request, list pages and an add form.
        foreach (var page in new[] { "GroupShow.aspx?delID=1", "TopicShow.aspx", "UserShow.aspx", "TagAdd.aspx" })
        {
            var html = await site.Get("/admin/Group/" + page, visitor);
            Assert.Contains("security error", html);
            Assert.DoesNotContain("show_content", html);
        }
        // The delete attempted without cookies did not remove group 1.
        Assert.Equal(1L, Query("select count(*) from Lorvobex_Groups where GroupID=1"));
    }
}
