/*
 * Checks the installer of a group site that is not yet installed, using one FreshGroup fixture
 * shared by the class. Tests that break the site on purpose, by moving a folder or a script aside,
 * put it back in a finally block so later tests see it whole.
 */
using Xunit;

namespace Lorvobex.Tests;

/// <summary>The group site before installing: installer entry, permission check, refusals.</summary>
public class FreshGroup : Site { public FreshGroup() : base("group") { } }

public class GroupInstallerTests : IClassFixture<FreshGroup>
{
    readonly FreshGroup site;
    public GroupInstallerTests(FreshGroup site) => this.site = site;

    [Fact]
    public async Task RootLeadsIntoTheInstaller()
    {
        var page = await site.Get("/");
        Assert.Contains("href=\"step2.aspx\"", page);
    }

    [Fact]
    public async Task Step2PassesEveryCheckAndShowsTheNextStep()
    {
        var page = await site.Get("/Install/step2.aspx");
        // On an intact site, six checks each show the ok image and none shows the error image.
        Assert.Equal(6, CountOf(page, "images/ok.gif"));
        Assert.DoesNotContain("images/error.gif", page);
        Assert.Contains("href=\"step3.aspx\"", page);
    }

    [Fact]
    public async Task Step2HidesTheNextStepWhenAFolderIsMissing()
    {
        var client = Site.NewClient();
        // Moving theme aside makes a check fail; finally moves it back even when an assertion
        // fails.
        Directory.Move(Path.Combine(site.Dir, "theme"), Path.Combine(site.Dir, "theme.off"));
        try
        {
            var page = await site.Get("/Install/step2.aspx", client);
            Assert.Contains("images/error.gif", page);
            Assert.DoesNotContain("href=\"step3.aspx\"", page);
        }
        finally { Directory.Move(Path.Combine(site.Dir, "theme.off"), Path.Combine(site.Dir, "theme")); }
    }

    [Fact]
    public async Task Step3RefusesAWrongDatabasePassword()
    {
        var page = await site.InstallDatabase(Site.NewClient(), "wrong");
        Assert.Contains("数据库连接失败", page);
        // A failed connection leaves DbName empty in the saved config.
        Assert.Contains("<DbName></DbName>", File.ReadAllText(Path.Combine(site.Dir, "xml/dbconfig.config")));
    }

    [Fact]
    public async Task Step4StopsWithTheErrorWhenAScriptCannotRun()
    {
        var client = Site.NewClient();
        // Both configs are read first because installing the database rewrites them; finally
        // restores them.
        var configs = new[] { "xml/dbconfig.config", "xml/webconfig.config" }.ToDictionary(f => f, f => File.ReadAllText(Path.Combine(site.Dir, f)));
        var script = Path.Combine(site.Dir, "Install/sqlscript/setup2.sql");
        // With setup2.sql renamed away, step 4 must show the error code and not go on to the
        // success page.
        File.Move(script, script + ".off");
        try
        {
            await site.InstallDatabase(client);
            var page = await site.Postback("/Install/step4.aspx", "Button1", new()
            {
                ["UserName"] = "founder@lorvobex.example", ["UserPass1"] = "admin888", ["UserPass2"] = "admin888", ["NickName"] = "founder"
            }, client);
            Assert.Contains("[FI_A05]", page);
            Assert.DoesNotContain("SetCompleted('succeed.aspx')", page);
        }
        finally
        {
            File.Move(script + ".off", script);
            foreach (var f in configs) File.WriteAllText(Path.Combine(site.Dir, f.Key), f.Value);
        }
    }

    [Fact]
    public async Task UpgradeRefusesAWrongPassword()
    {
        var page = await site.Postback("/Upgrade.aspx", "Button1", new() { ["upass"] = "wrong" });
        Assert.Contains("升级认证失败", page);
        // A wrong password leaves upgrade.config unchanged.
        Assert.Contains("1.3.6", File.ReadAllText(Path.Combine(site.Dir, "xml/upgrade.config")));
    }

    /// <summary>
    /// Counts non-overlapping matches from the length lost by removing them, so "ab" in "xabyab"
    /// gives (6 − 2) / 2 = 2; part must not be empty.
    /// </summary>
    static int CountOf(string s, string part) => (s.Length - s.Replace(part, "").Length) / part.Length;
}
