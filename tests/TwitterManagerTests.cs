/*
 * Runs TwitterManager's static calls against one in-process TwitterApi stub server shared by the
 * class, covering date parsing, login testing, posting and profile lookup. The constructor points
 * ApiUrl at the stub before each test, and tests check what reached the server through the stub's
 * Statuses list. Username and Password carry over between tests, so each test sets what it needs.
 */
using System;
using System.IO;
using System.Linq;
using Velvetia.Threeter;
using Xunit;

// TwitterManager is static, so every test that touches it stays in this one class.
public class TwitterManagerTests
{
    /// <summary>
    /// Port 0 lets the system pick a free port, which is read back through Api.Port.
    /// </summary>
    private static readonly TwitterApi Api = new TwitterApi(0, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users.xml"));

    public TwitterManagerTests()
    {
        TwitterManager.ApiUrl = "http://127.0.0.1:" + Api.Port + "/";
    }

    [Fact]
    public void ParseDateTimeUsesBothOffsetsOfTheDate()
    {
        // .ci/run sets a zone with half hours and daylight saving, so March and July differ.
        Assert.Equal(new DateTime(2010, 3, 15, 11, 48, 2, DateTimeKind.Utc).ToLocalTime(), TwitterManager.ParseDateTime("Mon Mar 15 11:48:02 +0000 2010"));
        // At -03:30, 11:48:02 local time is 15:18:02 UTC, because the offset is added back: 11:48
        // + 3:30.
        Assert.Equal(new DateTime(2010, 7, 15, 15, 18, 2, DateTimeKind.Utc).ToLocalTime(), TwitterManager.ParseDateTime("Thu Jul 15 11:48:02 -0330 2010"));
        // A string with too few space-separated fields throws IndexOutOfRangeException.
        Assert.Throws<IndexOutOfRangeException>(() => TwitterManager.ParseDateTime("Mar 15 2010"));
    }

    [Fact]
    public void TestLoginPostsTheTestMessageAndRestoresTheCredentials()
    {
        TwitterManager.Username = "bruno";
        TwitterManager.Password = "segredo";

        Assert.Equal(String.Empty, TwitterManager.TestLogin("ana", "senha123"));
        Assert.Equal(Messages.TestingMessage, (String)Api.Statuses.Last().Element("text"));
        Assert.Equal("ana", (String)Api.Statuses.Last().Element("user").Element("screen_name"));
        // A wrong password returns an error text holding the HTTP status 401.
        Assert.Contains("401", TwitterManager.TestLogin("ana", "errada"));
        Assert.Equal("bruno", TwitterManager.Username);
        Assert.Equal("segredo", TwitterManager.Password);
    }

    [Fact]
    public void UpdateStatusSendsTheWholeTextAndNeedsCredentials()
    {
        TwitterManager.Username = "ana";
        TwitterManager.Password = "senha123";
        // The & and the accents must be encoded on the way out, because a raw & would split the
        // stub's query and cut the text to "Olá ".
        Assert.Equal(String.Empty, TwitterManager.UpdateStatus("Olá & até já"));
        Assert.Equal("Olá & até já", (String)Api.Statuses.Last().Element("text"));

        TwitterManager.Username = null;
        TwitterManager.Password = null;
        Assert.Contains("401", TwitterManager.UpdateStatus("sem login"));
    }

    [Fact]
    public void GetUserInfoReadsTheProfile()
    {
        TwitterManager.UserInfo ana = TwitterManager.GetUserInfo("ana");
        Assert.Equal(new[] { "ana", "Ana Souza", "São Paulo", "http://ana.example.com/", "http://example.com/ana.png" },
            new[] { ana.ScreenName, ana.Name, ana.Location, ana.Url, ana.ProfileImageUrl });

        TwitterManager.UserInfo bruno = TwitterManager.GetUserInfo("bruno");
        // bruno has no location or url, and these come back as empty strings, not null.
        Assert.Equal(String.Empty, bruno.Location);
        Assert.Equal(String.Empty, bruno.Url);

        // The stub answers an unknown name with 404, which gives null.
        Assert.Null(TwitterManager.GetUserInfo("ninguem"));
    }

    [Fact]
    public void UpdateLoggedUserInfoKeepsThePreviousProfileOnFailure()
    {
        TwitterManager.Username = "bruno";
        TwitterManager.UpdateLoggedUserInfo();
        Assert.Equal("Bruno Lima", TwitterManager.LoggedUserInfo.Name);

        TwitterManager.Username = "ninguem";
        TwitterManager.UpdateLoggedUserInfo();
        // The failed lookup leaves LoggedUserInfo unchanged.
        Assert.Equal("Bruno Lima", TwitterManager.LoggedUserInfo.Name);
    }
}
