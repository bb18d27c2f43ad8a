/*
 * Drives the installed group site over HTTP as a browser would, seeding groups and topics straight
 * into its SQLite database through site.Query and then checking the rendered HTML and the stored
 * rows. AddGroup and AddTopic insert rows. RegM switches the registration mode by rewriting
 * webconfig.config. Post, Register and Login send forms with a client's cookies. Member makes a
 * fresh logged-in member, and MailLink pulls the link out of the newest mail the SMTP receiver
 * logged. All tests share one InstalledGroup fixture, so each test makes uniquely named rows and
 * checks them by its own ids, and any test that depends on a registration mode sets it first.
 */
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Lorvobex.Tests;

/// <summary>The group's public site: home, groups, topics and replies, tags and search, members, mail, rewritten links.</summary>
public class GroupPublicTests : IClassFixture<InstalledGroup>
{
    /// <summary>
    /// Password every registered member gets; Login defaults to it, so tests pass another one only
    /// to check wrong or changed passwords.
    /// </summary>
    const string Pass = "pass1234";
    readonly InstalledGroup site;
    public GroupPublicTests(InstalledGroup site) => this.site = site;

    /// <summary>
    /// Appends the first six hex digits of a new GUID (format N has no dashes), so Unique("m")
    /// gives something like m3fa9c1 and names and emails don't collide across tests sharing the
    /// fixture.
    /// </summary>
    static string Unique(string s) => s + Guid.NewGuid().ToString("N")[..6];
    /// <summary>
    /// Runs the insert and last_insert_rowid() in one call, hence on one connection: Query opens a
    /// new connection each time, and SQLite keeps the last rowid per connection.
    /// </summary>
    long Id(string sql) => (long)site.Query(sql + "; select last_insert_rowid()");
    /// <summary>
    /// Inserts a group with fixed timestamps. With the default limits of 1, posts go through
    /// without review in these tests; the policy tests show that 2 holds posts for audit and 3
    /// refuses them. tags is written raw into GroupTags.
    /// </summary>
    long AddGroup(int topicLimit = 1, int postLimit = 1, string tags = "") =>
        Id($"insert into Lorvobex_Groups(GroupName,TopicLimit,PostLimit,GroupTags,AddTime,UpdateTime) values('{Unique("小组")}',{topicLimit},{postLimit},'{tags}','2026-01-02 03:04:05','2026-01-02 03:04:05')");
    /// <summary>
    /// Inserts a topic by user 1, with its title also used as content; audit 1 keeps it off the
    /// group list and top 1 pins it. Title and keywords go into the SQL as they are, so they must
    /// not contain a quote.
    /// </summary>
    long AddTopic(long gid, string title, string time = "2026-01-02 03:04:05", int audit = 0, int top = 0, string keywords = "") =>
        Id($"insert into Lorvobex_Topics(IsAudit,IsTop,GroupID,UserID,NickName,Title,Content,PubTime,UpdateTime,Keywords) values({audit},{top},{gid},1,'创始人','{title}','<p>{title}</p>','{time}','{time}','{keywords}')");

    /// <summary>
    /// Sets the registration mode by replacing the one digit inside RegM. The registration tests
    /// show 0 registers at once, 1 waits for admin approval and 2 needs mail activation. The
    /// setting stays in the shared config for later tests.
    /// </summary>
    void RegM(int mode)
    {
        var file = Path.Combine(site.Dir, "xml/webconfig.config");
        File.WriteAllText(file, Regex.Replace(File.ReadAllText(file), "<RegM>\\d</RegM>", $"<RegM>{mode}</RegM>"));
    }

    /// <summary>
    /// Fields come in name, value pairs and are sent URL-encoded with the client's cookies; the
    /// body is returned whatever the status code.
    /// </summary>
    async Task<string> Post(HttpClient client, string path, params string[] fields)
    {
        var form = new Dictionary<string, string>();
        // A repeated name keeps its last value; an odd number of arguments throws on the last
        // index.
        for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
        var r = await client.PostAsync(site.Url(path), new FormUrlEncodedContent(form));
        return await r.Content.ReadAsStringAsync();
    }

    /// <summary>
    /// Registration sends the password once as iUserPass1; backurl is where the success answer
    /// redirects, which a later test checks for escaping.
    /// </summary>
    Task<string> Register(HttpClient client, string email, string nick, string backurl = "/") =>
        Post(client, "/register.aspx", "act", "save", "iUserName", email, "iUserPass1", Pass, "iNickName", nick, "backurl", backurl);

    Task<string> Login(HttpClient client, string email, string pass = Pass) =>
        Post(client, "/login.aspx", "act", "login", "iUserName", email, "iUserPass", pass, "backurl", "/");

    /// <summary>A member registered in the open mode and logged in.</summary>
    async Task<(HttpClient Client, long Id, string Email)> Member()
    {
        // Forces open mode first, because earlier tests may have left RegM at 1 or 2 in the shared
        // config.
        RegM(0);
        var client = Site.NewClient();
        var nick = Unique("m");
        // Registering in open mode also logs this client in, so the same client serves as the
        // member's browser.
        Assert.Contains("新注册会员成功", await Register(client, nick + "@example.com", nick));
        // The id is looked up by the unique nickname.
        return (client, (long)site.Query($"select UserID from Lorvobex_Users where NickName='{nick}'"), nick + "@example.com");
    }

    /// <summary>
    /// Each call logs a new browser into the admin area as the installed founder.
    /// </summary>
    Task<HttpClient> Admin() => site.AdminLogin(InstalledGroup.Founder, InstalledGroup.FounderPass);

    /// <summary>The link in the newest mail to the address, as the SMTP receiver printed it (base64 HTML body).</summary>
    string MailLink(string to)
    {
        // Polls the log up to 50 times, 100 ms apart (about five seconds), because the mail may be
        // written after the page has answered.
        for (int i = 0; i < 50; i++, Thread.Sleep(100))
        {
            // Takes the last message whose To header is exactly this address (the newline stops a
            // prefix match), so a second mail to the same member yields its newest link.
            var mail = File.ReadAllText(Path.Combine(site.Run, "smtp.log")).Split("---------- MESSAGE FOLLOWS ----------").LastOrDefault(m => m.Contains("To: " + to + "\n"));
            // A message still being written lacks the end marker and is tried again.
            if (mail == null || !mail.Contains("END MESSAGE")) continue;
            // The body starts after the first blank line, which ends the headers, and stops at the
            // end marker.
            var body = mail.Split("\n\n", 2)[1].Split("------------ END MESSAGE")[0];
            // Whitespace is removed because the base64 text is wrapped over several lines.
            var html = Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Replace(body, "\\s", "")));
            // Only the first href is used, cut down to path and query so it can be requested
            // through site.Get on the test port.
            return new Uri(Regex.Match(html, "href=\"([^\"]+)\"").Groups[1].Value).PathAndQuery;
        }
        throw new Exception("no mail to " + to);
    }

    // Job 19
    [Fact]
    public async Task HomeDiscoverAndRankingsShowGroupsTopicsTagsAndMembers()
    {
        // Relies on the sample data present after install: group 1, topics 1 and 2 and tag 1. The
        // shared anonymous client is used, so the header shows the login link.
        var home = await site.Get("/");
        Assert.Contains("<a href=\"/group/1.aspx\"><img src=\"/theme/default/images/group.png\"", home);
        Assert.Contains("<a href=\"/topic/1.aspx\">欢迎来到玩转点点通社区</a> <em>顶</em> <em>荐</em>", home);
        Assert.Contains("<a href=\"/tag/1.aspx\">社区</a>", home);
        Assert.Contains("<a href=\"/explore.aspx\">", home);
        Assert.Contains("<a href=\"/login.aspx\">登录</a>", home);
        Assert.Contains("<link href=\"/theme/default/template/css/style.css\"", home);
        Assert.Contains("<a href=\"/topic/2.aspx\">小组使用说明</a>", await site.Get("/explore.aspx"));
        Assert.Contains("<a href=\"/user/1.aspx\"><img src=\"/theme/default/images/face.png\" width=\"48\" height=\"48\" alt=\"\" />创始人</a>", await site.Get("/rank.aspx"));
    }

    // Job 20
    [Fact]
    public async Task GroupPageListsItsTopicsTwentyAPagePinnedFirstAndCountsTheVisit()
    {
        var gid = AddGroup();
        // Seconds 01 to 21 make topic 1 the oldest. With the pinned topic taking one slot, page 1
        // shows it and topics 21 down to 3, and page 2 holds topics 2 and 1.
        for (int i = 1; i <= 21; i++) AddTopic(gid, "话题" + i, $"2026-01-02 03:04:{i:00}");
        // Older than every other topic, yet it must be listed first.
        var pinned = AddTopic(gid, "置顶话题", "2026-01-01 00:00:00", top: 1);
        // Newest of all, but unaudited, so it must neither show nor take a page slot.
        AddTopic(gid, "待审话题", "2026-01-03 00:00:00", audit: 1);
        var page = await site.Get($"/group/{gid}.aspx");
        // Counts every topic link on page 1; exactly 20 is the page size.
        Assert.Equal(20, Regex.Matches(page, "<a href=\"/topic/\\d+\\.aspx\">").Count);
        Assert.Contains($"<ul class=\"topics\"><li><a href=\"/topic/{pinned}.aspx\">置顶话题</a> <em>顶</em>", page);
        Assert.DoesNotContain("待审话题", page);
        Assert.Contains($"<a href=\"/group/{gid}.aspx?Page=2\">下一页</a>", page);
        Assert.Contains($"<a href=\"/topic_add.aspx?gid={gid}\">", page);
        var second = await site.Get($"/group/{gid}.aspx?Page=2");
        // The pattern only matches titles of a single digit 1 or 2, since the title must end right
        // after it.
        Assert.Equal(2, Regex.Matches(second, "<a href=\"/topic/\\d+\\.aspx\">话题[12]</a>").Count);
        // Two requests, page 1 and page 2, each add one view to the new group.
        Assert.Equal(2L, site.Query($"select ViewCount from Lorvobex_Groups where GroupID={gid}"));
        Assert.Contains("小组不存在!", await site.Get("/group/99999.aspx"));
    }

    // Job 21
    [Fact]
    public async Task MemberRepliesToATopicAndVisitorsAreAskedToLogIn()
    {
        var gid = AddGroup();
        var tid = AddTopic(gid, "可回复的话题");
        var m = await Member();
        Assert.Contains($"<form action=\"/topic/{tid}.aspx\" method=\"post\">", await site.Get($"/topic/{tid}.aspx", m.Client));
        // The reply is long enough here; the short one below is refused.
        Assert.Contains("评论发表成功", await Post(m.Client, $"/topic/{tid}.aspx", "act", "save", "iContent", "<p>这是一条足够长的回复内容</p>"));
        var page = await site.Get($"/topic/{tid}.aspx");
        Assert.Contains("<p>这是一条足够长的回复内容</p>", page);
        Assert.Contains($"<a href=\"/user/{m.Id}.aspx\">", page);
        // PostCount follows accepted replies only.
        Assert.Equal(1L, site.Query($"select PostCount from Lorvobex_Topics where TopicID={tid}"));
        Assert.Contains("请填写你要回复的内容", await Post(m.Client, $"/topic/{tid}.aspx", "act", "save", "iContent", "太短"));
        // A fresh client has no session, so the reply is refused with a request to log in.
        Assert.Contains("发表话题，请先登录", await Post(Site.NewClient(), $"/topic/{tid}.aspx", "act", "save", "iContent", "<p>游客的回复内容足够长</p>"));
        // The too-short and anonymous replies left no row; only the first reply exists.
        Assert.Equal(1L, site.Query($"select count(*) from Lorvobex_Posts where TopicID={tid}"));
    }

    [Fact]
    public async Task RepliesFollowTheGroupsReplyPolicy()
    {
        var m = await Member();
        // postLimit 2 stores the reply with IsAudit 1 and keeps it off the topic page.
        var audited = AddTopic(AddGroup(postLimit: 2), "先审后发");
        Assert.Contains("审核通过后才可以正常显示", await Post(m.Client, $"/topic/{audited}.aspx", "act", "save", "iContent", "<p>等待审核的回复内容</p>"));
        Assert.Equal(1L, site.Query($"select IsAudit from Lorvobex_Posts where TopicID={audited}"));
        Assert.DoesNotContain("等待审核的回复内容", await site.Get($"/topic/{audited}.aspx"));

        // postLimit 3 refuses member replies outright and stores nothing.
        var closed = AddTopic(AddGroup(postLimit: 3), "禁言小组");
        Assert.Contains("禁止任何评论", await Post(m.Client, $"/topic/{closed}.aspx", "act", "save", "iContent", "<p>被禁止的回复内容</p>"));
        Assert.Equal(0L, site.Query($"select count(*) from Lorvobex_Posts where TopicID={closed}"));
        // The founder logs in through the public login and may still reply in the closed group.
        var founder = Site.NewClient();
        Assert.Contains("登录成功", await Login(founder, InstalledGroup.Founder, InstalledGroup.FounderPass));
        Assert.Contains("评论发表成功", await Post(founder, $"/topic/{closed}.aspx", "act", "save", "iContent", "<p>管理员仍可回复</p>"));

        // Locks the topic in the database; the member's view of it then shows the lock notice.
        site.Query($"update Lorvobex_Topics set IsLock=1 where TopicID={audited}");
        Assert.Contains("话题已锁定，不能回复。", await site.Get($"/topic/{audited}.aspx", m.Client));
    }

    // Job 22
    [Fact]
    public async Task MemberPostsATopicAndEditsOnlyTheirOwn()
    {
        var gid = AddGroup();
        var m = await Member();
        Assert.Contains($"<form action=\"/topic_add.aspx?gid={gid}\" method=\"post\">", await site.Get($"/topic_add.aspx?gid={gid}", m.Client));
        Assert.Contains("帖子发布成功", await Post(m.Client, $"/topic_add.aspx?gid={gid}", "act", "save", "iTitle", "新话题", "iContent", "<p>小组里的新话题内容</p>"));
        // The only topic this member has in this fresh group.
        var tid = (long)site.Query($"select TopicID from Lorvobex_Topics where GroupID={gid} and UserID={m.Id}");
        Assert.Contains($"<a href=\"/topic/{tid}.aspx\">新话题</a>", await site.Get($"/group/{gid}.aspx"));
        Assert.Contains($"<a href=\"/topic_edit.aspx?id={tid}\">编辑</a>", await site.Get($"/topic/{tid}.aspx", m.Client));
        Assert.Contains("value=\"新话题\"", await site.Get($"/topic_edit.aspx?id={tid}", m.Client));
        Assert.Contains("话题编辑成功", await Post(m.Client, $"/topic_edit.aspx?id={tid}", "act", "save", "iTitle", "改过的话题", "iContent", "<p>改过的内容</p>"));
        Assert.Equal("改过的话题", site.Query($"select Title from Lorvobex_Topics where TopicID={tid}"));
        // An empty title is refused, and the edited title stays as it was.
        Assert.Contains("标题必须填写", await Post(m.Client, $"/topic_add.aspx?gid={gid}", "act", "save", "iTitle", "", "iContent", "<p>内容</p>"));

        // A second member sees no edit link and is refused when posting the edit directly; the
        // final title check proves nothing changed.
        var other = await Member();
        Assert.DoesNotContain("topic_edit.aspx", await site.Get($"/topic/{tid}.aspx", other.Client));
        Assert.Contains("没有权限", await Post(other.Client, $"/topic_edit.aspx?id={tid}", "act", "save", "iTitle", "别人的", "iContent", "<p>别人的</p>"));
        // Anonymous visitors are asked to log in before they post.
        Assert.Contains("发表帖子，请先登录", await site.Get($"/topic_add.aspx?gid={gid}"));
        Assert.Equal("改过的话题", site.Query($"select Title from Lorvobex_Topics where TopicID={tid}"));
    }

    [Fact]
    public async Task TopicsFollowTheGroupsTopicPolicy()
    {
        var m = await Member();
        // topicLimit 2 still answers with success, but stores the topic with IsAudit 1 and keeps
        // it off the group page.
        var audited = AddGroup(topicLimit: 2);
        Assert.Contains("帖子发布成功", await Post(m.Client, $"/topic_add.aspx?gid={audited}", "act", "save", "iTitle", "待审核的话题", "iContent", "<p>内容</p>"));
        Assert.Equal(1L, site.Query($"select IsAudit from Lorvobex_Topics where GroupID={audited}"));
        Assert.DoesNotContain("待审核的话题", await site.Get($"/group/{audited}.aspx"));
        // topicLimit 3 refuses the topic and stores nothing.
        var closed = AddGroup(topicLimit: 3);
        Assert.Contains("禁止发布帖子", await Post(m.Client, $"/topic_add.aspx?gid={closed}", "act", "save", "iTitle", "被禁止", "iContent", "<p>内容</p>"));
        Assert.Equal(0L, site.Query($"select count(*) from Lorvobex_Topics where GroupID={closed}"));
    }

    // Job 23
    [Fact]
    public async Task MemberDeletesTheirOwnTopicAndReplyButNotOthers()
    {
        var gid = AddGroup();
        var tid = AddTopic(gid, "别人的话题");
        var m = await Member();
        // The member replies to a topic that belongs to user 1.
        await Post(m.Client, $"/topic/{tid}.aspx", "act", "save", "iContent", "<p>我自己的回复内容</p>");
        var pid = (long)site.Query($"select PostID from Lorvobex_Posts where TopicID={tid}");
        Assert.Contains($"<a href=\"/common/del.aspx?act=p&delid={pid}\"", await site.Get($"/topic/{tid}.aspx", m.Client));
        // Deleting someone else's topic is attempted and must leave the row in place.
        await site.Get($"/common/del.aspx?act=t&delid={tid}", m.Client);
        Assert.Equal(1L, site.Query($"select count(*) from Lorvobex_Topics where TopicID={tid}"));
        // Deleting their own reply answers with a page without its text and removes the row.
        Assert.DoesNotContain("我自己的回复内容", await site.Get($"/common/del.aspx?act=p&delid={pid}", m.Client));
        Assert.Equal(0L, site.Query($"select count(*) from Lorvobex_Posts where PostID={pid}"));

        await Post(m.Client, $"/topic_add.aspx?gid={gid}", "act", "save", "iTitle", "要删除的话题", "iContent", "<p>内容</p>");
        var own = (long)site.Query($"select TopicID from Lorvobex_Topics where UserID={m.Id}");
        Assert.DoesNotContain("要删除的话题", await site.Get($"/common/del.aspx?act=t&delid={own}", m.Client));
        Assert.Equal(0L, site.Query($"select count(*) from Lorvobex_Topics where TopicID={own}"));
        Assert.Equal(1L, site.Query($"select TopicCount from Lorvobex_Groups where GroupID={gid}"));
    }

    // Job 24
    [Fact]
    public async Task TagPageAndSearchFindGroupsAndTopics()
    {
        // Unique tag name; it is read back to build the expected HTML.
        var tag = Id($"insert into Lorvobex_Tags(TagName,Keywords,Description) values('{Unique("标签")}','k','d')");
        var name = (string)site.Query($"select TagName from Lorvobex_Tags where TagID={tag}");
        // The doubled braces in the interpolated string write the id in braces, e.g. {7} for tag
        // 7.
        var gid = AddGroup(tags: $"{{{tag}}}");
        // The tag name goes into both the title and the comma-separated keywords.
        var tid = AddTopic(gid, "带标签的话题" + name, keywords: name + ",其他");
        var page = await site.Get($"/tag/{tag}.aspx");
        Assert.Contains($"<h2>标签：{name}</h2>", page);
        Assert.Contains($"<a href=\"/group/{gid}.aspx\">", page);
        Assert.Contains($"<a href=\"/topic/{tid}.aspx\">", page);
        Assert.Contains($"<a href=\"/tag/{tag}.aspx\">{name}</a>", await site.Get($"/group/{gid}.aspx"));

        var found = await site.Get("/search.aspx?wd=" + Uri.EscapeDataString(name));
        // Only this topic holds the unique name, so there is exactly one result.
        Assert.Contains("共找到 1 个话题", found);
        Assert.Contains($"<a href=\"/topic/{tid}.aspx\">", found);
        Assert.Contains("共找到 0 个话题", await site.Get("/search.aspx?wd=" + Uri.EscapeDataString(Unique("没有"))));
        // Twenty more matching topics push the results past one page, so a link to pn=2 appears.
        for (int i = 0; i < 20; i++) AddTopic(gid, "分页搜索" + name);
        // Both sides are lowercased, so the comparison ignores the letter case of the percent
        // escapes.
        Assert.Contains($"<a href=\"/search.aspx?wd={Uri.EscapeDataString(name).ToLowerInvariant()}&pn=2\">2</a>", (await site.Get("/search.aspx?wd=" + Uri.EscapeDataString(name))).ToLowerInvariant());
    }

    // Job 25
    [Fact]
    public async Task RegistrationByMailActivationUnlocksTheAccount()
    {
        // Mode 2 sends an activation mail and leaves the new account disabled until the link is
        // used.
        RegM(2);
        var client = Site.NewClient();
        var nick = Unique("a");
        var email = nick + "@example.com";
        Assert.Contains("<img src=\"/common/SecurityCode.aspx\"", await site.Get("/register.aspx", client));
        Assert.Contains("请登录邮箱激活", await Register(client, email, nick));
        Assert.Contains("帐号处于禁用状态", await Login(client, email));
        var link = MailLink(email);
        // The link path must point at the activation page.
        Assert.StartsWith("/active.aspx?id=", link);
        Assert.Contains("帐号激活成功", await site.Get(link));
        // Using the same link again is refused, so it works only once.
        Assert.Contains("激活链接无效或已过期", await site.Get(link));
        Assert.Contains("登录成功", await Login(client, email));
    }

    [Fact]
    public async Task RegistrationIsInstantOrAwaitsApprovalAndRefusesATakenEmail()
    {
        var m = await Member();
        Assert.Contains($"<a href=\"/user/{m.Id}.aspx\">", await site.Get("/", m.Client));
        // The member's email is refused when given again under another nickname.
        Assert.Contains("邮箱已注册过", await Register(Site.NewClient(), m.Email, Unique("n")));
        var back = Unique("b");
        Assert.Contains("window.location.href='/search.aspx?wd=it\\u0027s'", await Register(Site.NewClient(), back + "@example.com", back, "/search.aspx?wd=it's"));

        // Mode 1 stores the new user with IsLocked 1, and login is refused until an admin
        // approves.
        RegM(1);
        var nick = Unique("w");
        var client = Site.NewClient();
        Assert.Contains("管理员审核后即可使用", await Register(client, nick + "@example.com", nick));
        Assert.Equal(1L, site.Query($"select IsLocked from Lorvobex_Users where NickName='{nick}'"));
        Assert.Contains("帐号处于禁用状态", await Login(client, nick + "@example.com"));
        // The refused login leaves the client anonymous.
        Assert.Contains("/login.aspx", await site.Get("/", client));
        var waiting = Unique("w");
        // The redirect is escaped the same way in approval mode.
        Assert.Contains("window.location.href='/search.aspx?wd=it\\u0027s'", await Register(Site.NewClient(), waiting + "@example.com", waiting, "/search.aspx?wd=it's"));

        // The captcha endpoint answers a client without a session with a GIF image.
        var captcha = await Site.NewClient().GetAsync(site.Url("/common/SecurityCode.aspx"));
        Assert.Equal("image/gif", captcha.Content.Headers.ContentType.MediaType);
    }

    [Fact]
    public async Task MembersRegisteringAtOnceAreEachLoggedInAsThemselves()
    {
        RegM(0);
        // Eight registrations run at once, each on its own client. Each client must then see its
        // own user link, which fails if sessions or new ids get mixed between concurrent requests.
        var nicks = Enumerable.Range(0, 8).Select(_ => Unique("c")).ToArray();
        var clients = nicks.Select(_ => Site.NewClient()).ToArray();
        await Task.WhenAll(nicks.Select((nick, i) => Register(clients[i], nick + "@example.com", nick)));
        for (int i = 0; i < nicks.Length; i++)
            Assert.Contains($"<a href=\"/user/{site.Query($"select UserID from Lorvobex_Users where NickName='{nicks[i]}'")}.aspx\">", await site.Get("/", clients[i]));
    }

    // Job 26
    [Fact]
    public async Task MemberLogsInRememberingTheEmailAndLogsOut()
    {
        var m = await Member();
        var client = Site.NewClient();
        // A wrong password is refused before the correct login.
        Assert.Contains("帐号/密码不正确", await Login(client, m.Email, "wrong123"));
        // remEmail 1 asks the site to remember the address; the login form below must show it
        // prefilled.
        Assert.Contains("登录成功", await Post(client, "/login.aspx", "act", "login", "iUserName", m.Email, "iUserPass", Pass, "remEmail", "1", "backurl", "/"));
        Assert.Contains("<a href=\"/quit.aspx\">退出</a>", await site.Get("/", client));
        Assert.Contains($"value=\"{m.Email}\"", await site.Get("/login.aspx", client));
        // Logging out ends the session, so the header shows the login link again.
        await site.Get("/quit.aspx", client);
        Assert.Contains("<a href=\"/login.aspx\">登录</a>", await site.Get("/", client));
    }

    // Job 27
    [Fact]
    public async Task ForgottenPasswordMailLinkSetsANewOne()
    {
        var m = await Member();
        // An address with no account gets the mail error and no mail.
        Assert.Contains("邮件错误", await Post(Site.NewClient(), "/getpass.aspx", "act", "save", "iUserName", Unique("x") + "@example.com"));
        Assert.Contains("我们已将重设密码邮件的链接发到你的邮箱", await Post(Site.NewClient(), "/getpass.aspx", "act", "save", "iUserName", m.Email));
        var link = MailLink(m.Email);
        Assert.StartsWith("/setpass.aspx?id=", link);
        Assert.Contains($"<form action=\"{link}\" method=\"post\">", await site.Get(link));
        // A three-character password is refused; the same link is then used successfully.
        Assert.Contains("密码格式错误", await Post(Site.NewClient(), link, "act", "save", "iUserPass1", "123"));
        Assert.Contains("重设密码已经生效", await Post(Site.NewClient(), link, "act", "save", "iUserPass1", "newpass99"));
        Assert.Contains("登录成功", await Login(Site.NewClient(), m.Email, "newpass99"));
        // No Lorvobex_Svcs row is left for the member once the reset has succeeded.
        Assert.Equal(0L, site.Query($"select count(*) from Lorvobex_Svcs where UserID={m.Id}"));
    }

    // Job 28
    [Fact]
    public async Task MemberChangesAvatarSignatureAndPassword()
    {
        var m = await Member();
        // Multipart form with the signature and a file named face.gif as the avatar, sent as a
        // browser file upload would be.
        var form = new MultipartFormDataContent
        {
            { new StringContent("save"), "act" },
            { new StringContent("爱好摄影"), "iUserSign" },
            { new ByteArrayContent(Convert.FromBase64String("R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAICRAEAOw==")), "iUserFace", "face.gif" }
        };
        var r = await m.Client.PostAsync(site.Url("/user/profile.aspx"), form);
        Assert.Contains("修改个人信息成功", await r.Content.ReadAsStringAsync());
        // The stored path is site-relative; TrimStart drops the leading slash so Path.Combine
        // doesn't treat it as rooted.
        var face = (string)site.Query($"select UserFace from Lorvobex_Users where UserID={m.Id}");
        Assert.StartsWith("/upfile/userface/", face);
        Assert.True(File.Exists(Path.Combine(site.Dir, face.TrimStart('/'))));
        var profile = await site.Get("/user/profile.aspx", m.Client);
        Assert.Contains($"<img src=\"{face}\"", profile);
        Assert.Contains(">爱好摄影</textarea>", profile);

        // With the wrong old password the change fails, and the original password stays valid for
        // the next attempt.
        Assert.Contains("修改密码失败", await Post(m.Client, "/user/password.aspx", "act", "save", "iOldUserPass", "wrong123", "iUserPass1", "changed1"));
        Assert.Contains("修改密码成功", await Post(m.Client, "/user/password.aspx", "act", "save", "iOldUserPass", Pass, "iUserPass1", "changed1"));
        // Changing the password ends the member's current session.
        Assert.Contains("<a href=\"/login.aspx\">登录</a>", await site.Get("/", m.Client));
        Assert.Contains("登录成功", await Login(Site.NewClient(), m.Email, "changed1"));
        // The profile page asks anonymous visitors to log in.
        Assert.Contains("请先登录", await site.Get("/user/profile.aspx"));
    }

    // Job 29
    [Fact]
    public async Task MemberPageShowsProfileAndTopicsAndCountsTheVisit()
    {
        var m = await Member();
        site.Query($"update Lorvobex_Users set UserSign='喜欢读书' where UserID={m.Id}");
        // The member's one topic goes into a fresh group.
        await Post(m.Client, $"/topic_add.aspx?gid={AddGroup()}", "act", "save", "iTitle", "我的话题", "iContent", "<p>内容</p>");
        var page = await site.Get($"/user/{m.Id}.aspx");
        Assert.Contains("<p>喜欢读书</p>", page);
        Assert.Contains("<img src=\"/theme/default/images/face.png\"", page);
        // One topic and no replies are counted for the member.
        Assert.Contains("话题 1 回复 0", page);
        Assert.Contains("我的话题</a>", page);
        // The one anonymous visit above is the only view counted.
        Assert.Equal(1L, site.Query($"select ViewCount from Lorvobex_Users where UserID={m.Id}"));
    }

    // Job 30
    [Fact]
    public async Task ApplicationToCreateAGroupIsSeenInApplyShow()
    {
        var call = Unique("申请人");
        // A malformed email is refused before anything is stored.
        Assert.Contains("请输入正确的邮箱格式", await Post(Site.NewClient(), "/apply.aspx", "act", "save", "iAppCall", call, "iAppEmail", "bad", "iAppIntro", "摄影小组"));
        Assert.Contains("申请创建小组提交成功", await Post(Site.NewClient(), "/apply.aspx", "act", "save", "iAppCall", call, "iAppEmail", "li@example.com", "iAppIntro", "摄影小组：分享照片"));
        Assert.Equal("li@example.com", site.Query($"select AppEmail from Lorvobex_Applys where AppCall='{call}'"));
        // The founder's admin page lists the application by its unique caller name.
        Assert.Contains(call, await site.Get("/admin/Group/ApplyShow.aspx", await Admin()));
    }

    // SysConfig's suffix
    [Fact]
    public async Task SuffixChangeRewritesTheRulesAndTheLinksFollow()
    {
        var admin = await Admin();
        // Submits the full settings form with only RwSuffix varying, so the other settings keep
        // the values the tests expect.
        Task<string> Save(string suffix) => site.Postback("/admin/System/SysConfig.aspx", "Button1", new()
        {
            ["SiteUrl"] = site.Url(""), ["SiteName"] = "玩转点点通社区", ["ServerSmtp"] = "127.0.0.1:" + site.SmtpPort,
            ["ServerUserName"] = "noreply@localhost", ["RwSuffix"] = suffix, ["RegM"] = "RadioButton1"
        }, admin);
        var rules = Path.Combine(site.Dir, "xml/rewriter.config");
        // The finally block restores aspx even when an assertion fails, since later tests share
        // this fixture and expect .aspx links.
        try
        {
            Assert.Contains("网站设置更新成功", await Save("html"));
            // Saving rewrites rewriter.config with rules for the new suffix.
            Assert.Contains("<rule><lookfor>^/user/(profile|password)\\.html$</lookfor><sendto>/user/$1.aspx</sendto></rule>", File.ReadAllText(rules));
            var home = await site.Get("/index.html");
            Assert.Contains("<a href=\"/topic/1.html\">", home);
            Assert.Contains("<a href=\"/explore.html\">", home);
            Assert.Contains("<h2>欢迎来到玩转点点通社区</h2>", await site.Get("/topic/1.html"));
            Assert.Contains("<a href=\"/topic/2.html\">", await site.Get("/group/1.html?Page=1"));
            Assert.Contains("action=\"/login.html\"", await site.Get("/login.html"));
        }
        finally
        {
            await Save("aspx");
        }
        // Once switched back, the rules hold no explore rule, and topic rules use .aspx again.
        Assert.DoesNotContain("explore", File.ReadAllText(rules));
        Assert.Contains("<lookfor>^/topic/(\\d+)\\.aspx$</lookfor>", File.ReadAllText(rules));
        Assert.Contains("<a href=\"/topic/1.aspx\">", await site.Get("/"));
    }
}
