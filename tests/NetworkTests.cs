/*
 * Drives the version check, the feedback form and the xAPI statements against a local TestServer,
 * one per test instance since xUnit builds a new instance for each test. Each test sets what the
 * server answers or holds, builds or loads a scene through UnityHost, then calls TestServer.Pump
 * until a request has arrived or a condition holds, and reads the posted bodies back from the
 * server by path. Every test ends by asserting that UnityHost recorded no exceptions, and Dispose
 * closes the server before the rest of the world is torn down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J25-J27: the version check, the feedback form and the xAPI statements, against an HTTP listener on 127.0.0.1.
/// </summary>
public class NetworkTests : TestWorld, IDisposable
{
    readonly TestServer server = new TestServer();

    /// <summary>
    /// The server is disposed before the class's own Dispose runs; the unreachable J25 case has
    /// already disposed it once by this point.
    /// </summary>
    void IDisposable.Dispose()
    {
        server.Dispose();
        Dispose();
    }

    /// <summary>
    /// Builds a bare popup whose VersionChecker reads serverURL, runs one frame, and returns the
    /// CanvasGroup whose alpha, interactable and blocksRaycasts the tests poll.
    /// </summary>
    CanvasGroup VersionPopup(string serverURL)
    {
        var popup = GameScenes.Make("Version Popup", null, typeof(CanvasGroup), typeof(VersionChecker));
        GameScenes.SetField(popup.GetComponent<VersionChecker>(), "serverURL", serverURL);
        UnityHost.Frame();
        return popup.GetComponent<CanvasGroup>();
    }

    [Fact]
    public void J25_NewerVersionOnTheServerFadesThePopupInAndDismissFadesItOut()
    {
        // One past the installed build (e.g. 41 installed, "42" served) counts as a newer version.
        server.answer = (VersionBuild.build + 1).ToString();
        CanvasGroup popup = VersionPopup(server.url + "version.txt");

        // Interactable while alpha is still below 1 shows the popup is enabled at the start of a
        // fade, not after it.
        Assert.True(TestServer.Pump(() => popup.interactable && popup.blocksRaycasts));
        Assert.True(popup.alpha < 1f);
        Assert.True(TestServer.Pump(() => popup.alpha == 1f));
        popup.GetComponent<VersionChecker>().Dismiss();
        Assert.True(TestServer.Pump(() => popup.alpha == 0f));
        Assert.False(popup.interactable || popup.blocksRaycasts);
        Assert.Empty(UnityHost.Exceptions);
    }

    [Theory]
    [InlineData("equal", "INFO: Verified Installed version:")]
    [InlineData("1.2beta", "Warning: ERROR: Unable to parse latest version number:1.2beta")]
    [InlineData("unreachable", "Warning: ERROR: Unable to check for latest version:")]
    public void J25_EqualVersionUnparsableTextOrUnreachableServerOnlyLogs(string served, string logged)
    {
        // "equal" is swapped for the installed build number; any other value is served exactly as
        // given.
        server.answer = served == "equal" ? VersionBuild.build.ToString() : served;
        if (served == "unreachable")
        {
            // Closing the listener before the popup asks makes the request fail, which is the
            // unreachable case.
            server.Dispose();
        }
        CanvasGroup popup = VersionPopup(server.url + "version.txt");

        // The expected text is a prefix, because each log line continues with the version or error
        // detail.
        Assert.True(TestServer.Pump(() => UnityHost.Log.Any(l => l.StartsWith(logged))));
        // 90 more frames show that the popup stays hidden and inert after the log, rather than
        // just not having faded in yet.
        UnityHost.Frames(90);
        Assert.Equal(0f, popup.alpha);
        Assert.False(popup.interactable);
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void J26_SubmittedFeedbackArrivesAsACardTitledFromReportTitleWithItsFieldsAsSections()
    {
        // Description is created after Steps but has the lower SortOrder, so the desc assertion
        // checks that sections are ordered by SortOrder, not by creation.
        var feedback = LoadFeedbackForm(form =>
        {
            GameScenes.Make("Title", form.transform, typeof(RectTransform), typeof(InputField), typeof(EasyFeedback.ReportTitle));
            var steps = GameScenes.Make("Steps", form.transform, typeof(RectTransform), typeof(InputField), typeof(EasyFeedback.ReportField));
            steps.GetComponent<EasyFeedback.ReportField>().SectionTitle = "Steps";
            steps.GetComponent<EasyFeedback.ReportField>().SortOrder = 2;
            var description = GameScenes.Make("Description", form.transform, typeof(RectTransform), typeof(InputField), typeof(EasyFeedback.ReportField));
            description.GetComponent<EasyFeedback.ReportField>().SectionTitle = "Description";
            description.GetComponent<EasyFeedback.ReportField>().SortOrder = 1;
        });
        Assert.True(feedback.gameObject.activeInHierarchy);
        feedback.Show();
        GameObject.Find("Title").GetComponent<InputField>().text = "Cube stuck & spinning";
        GameObject.Find("Steps").GetComponent<InputField>().text = "Swipe twice";
        GameObject.Find("Description").GetComponent<InputField>().text = "It spins";
        feedback.Submit();

        Assert.True(TestServer.Pump(() => server.Bodies("/board/cards").Length == 1));
        // ParseQueryString decodes the form body, so the "&" in the title has to come back intact.
        var card = System.Web.HttpUtility.ParseQueryString(server.Bodies("/board/cards")[0]);
        Assert.Equal("Cube stuck & spinning", card["name"]);
        // Carriage returns are stripped so the check does not depend on the line endings the form
        // writes.
        Assert.Equal("### Description\nIt spins\n### Steps\nSwipe twice\n", card["desc"].Replace("\r", ""));

        feedback.Show();
        // An emptied field still produces its heading, followed by an empty line.
        GameObject.Find("Steps").GetComponent<InputField>().text = "";
        feedback.Submit();
        Assert.True(TestServer.Pump(() => server.Bodies("/board/cards").Length == 2));
        Assert.EndsWith("### Steps\n\n", System.Web.HttpUtility.ParseQueryString(server.Bodies("/board/cards")[1])["desc"].Replace("\r", ""));
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void J26_AReportWhosePostGetsNoAnswerIsPostedAgainOnceItTimesOut()
    {
        var feedback = LoadFeedbackForm(form => { });
        // Holding one request leaves the first POST unanswered, so only a timeout can start the
        // second post.
        server.held = 1;
        feedback.Show();
        feedback.Submit();
        Assert.True(TestServer.Pump(() => server.Bodies("/board/cards").Length == 1));
        // 900 frames give the unanswered post time to time out before the retry is awaited.
        UnityHost.Frames(15 * 60);

        // No request left in flight means the held first post has also finished, not only that the
        // retry went out.
        Assert.True(TestServer.Pump(() => server.Bodies("/board/cards").Length == 2 && UnityHost.WebRequestsInFlight == 0));
        Assert.DoesNotContain(UnityHost.Log, l => l.Contains("Unable to post the report"));
        Assert.Empty(UnityHost.Exceptions);
    }

    /// <summary>Loads LevelMaster with the feedback form enabled and posting to the test server, the given fields under it.</summary>
    EasyFeedback.FeedbackForm LoadFeedbackForm(Action<GameObject> addFields)
    {
        // LevelMaster is re-registered with a builder that points the form at the test server
        // before the caller adds its fields; two frames let the scene load.
        TestServer.UseConfig("", true);
        UnityHost.RegisterScene(Constants.SCENE_LEVEL_MASTER, () =>
        {
            GameScenes.BuildLevelMaster();
            var form = GameObject.Find("Feedback");
            GameScenes.SetField(form.GetComponent<EasyFeedback.FeedbackForm>(), "boardURL", server.url + "board/cards");
            addFields(form);
        });
        SceneManager.LoadScene(Constants.SCENE_LEVEL_MASTER);
        UnityHost.Frames(2);
        return UnityEngine.Object.FindObjectOfType<EasyFeedback.FeedbackForm>();
    }

    [Fact]
    public void J26_ShippedConfigHidesTheFeedbackForm()
    {
        // The plain LevelMaster builder, with no UseConfig call, leaves the Feedback object
        // inactive.
        UnityHost.RegisterScene(Constants.SCENE_LEVEL_MASTER, GameScenes.BuildLevelMaster);
        SceneManager.LoadScene(Constants.SCENE_LEVEL_MASTER);
        UnityHost.Frames(2);

        Assert.False(GameObject.Find("UI").transform.Find("Feedback").gameObject.activeSelf);
        Assert.Empty(UnityHost.Exceptions);
    }

    JsonNode Statement(string verb)
    {
        // Returns the first posted statement whose en-US verb text matches; First throws if no
        // such statement was posted.
        return server.Bodies("/xapi/statements").Select(b => JsonNode.Parse(b)).First(s => (string)s["verb"]["display"]["en-US"] == verb);
    }

    [Fact]
    public void J27_PlayingALevelSendsStartedAndCompletedStatementsWithPlayerAndDuration()
    {
        TestServer.UseConfig(server.url + "xapi/statements", false);
        LevelConfigData level = GameScenes.RegisterLevel("XapiLevel", 3);
        SceneLoader.Instance.LoadLevel(level);
        Assert.True(TestServer.Pump(() => server.Got("started")));
        // 120 frames pass before the tap on Tile 2, so the completed duration must land between
        // PT2S and PT9S.
        UnityHost.Frames(120);

        GameScenes.Tap(GameObject.Find("Tile 2").transform.Find("TouchColliders/Collider").position);
        Assert.True(TestServer.Pump(() => server.Got("completed")));

        string player = PlayerGameState.GBLXAPI_UUID;
        Assert.NotEmpty(player);
        Assert.Equal(player, (string)Statement("started")["actor"]["account"]["name"]);
        Assert.Equal(player, (string)Statement("completed")["actor"]["account"]["name"]);
        Assert.Equal("XapiLevel", (string)Statement("completed")["object"]["definition"]["name"]["en-US"]);
        Assert.Matches("^PT[2-9]S$", (string)Statement("completed")["result"]["duration"]);
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void J27_EachCallSendsOneStatementAndLevelTimeAddsUpUntilCompleted()
    {
        TestServer.UseConfig(server.url + "xapi/statements", false);
        // Traced by the asserts: 120 frames give PT2S at reset, the restart adds 60 frames so
        // abandoned reads PT3S, completed still reads PT3S, and only completion clears the saved
        // duration to 0.
        GBLXAPIInterface.SendLevelStartedStatement(Constants.GBLXAPI_SLOT_APP, "L1");
        UnityHost.Frames(120);
        GBLXAPIInterface.SendResetStatement(Constants.GBLXAPI_SLOT_APP, "L1");
        GBLXAPIInterface.SendLevelStartedStatement(Constants.GBLXAPI_SLOT_APP, "L1");
        UnityHost.Frames(60);
        GBLXAPIInterface.SendLevelAbandonedStatement(Constants.GBLXAPI_SLOT_APP, "L1");
        GBLXAPIInterface.SendToggleStatement("Music", false);
        GBLXAPIInterface.SendGameButtonStatement("Settings");
        GBLXAPIInterface.SendAboutStatement();
        GBLXAPIInterface.SendLevelCompletedStatement(Constants.GBLXAPI_SLOT_APP, "L1");

        // Eight bodies: two started, reset, abandoned, toggle, button, about and completed.
        Assert.True(TestServer.Pump(() => server.Bodies("/xapi/statements").Length == 8));
        // All eight statements must carry one and the same actor account name.
        Assert.Single(server.Bodies("/xapi/statements").Select(b => (string)JsonNode.Parse(b)["actor"]["account"]["name"]).Distinct());
        Assert.Equal("PT2S", (string)Statement("reset")["result"]["duration"]);
        Assert.Equal("PT3S", (string)Statement("abandoned")["result"]["duration"]);
        Assert.Equal("PT3S", (string)Statement("completed")["result"]["duration"]);
        // The Music toggle sent with false is reported as the response "off".
        Assert.Equal("off", (string)Statement("interacted")["result"]["response"]);
        Assert.Equal("Settings", (string)Statement("pressed")["object"]["definition"]["name"]["en-US"]);
        Assert.Equal("About", (string)Statement("viewed")["object"]["definition"]["name"]["en-US"]);
        Assert.Equal(0, PlayerGameState.GBLXAPI_SavedDuration);
        Assert.Empty(UnityHost.Exceptions);
    }
}
