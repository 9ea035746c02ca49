using System;
using System.Collections;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Sends xAPI learning-record statements about play (levels started, completed, abandoned and
/// reset, settings toggled, buttons pressed, the about page) to the record store set in
/// GameConfig: one statement per call, posted as JSON. With no record store set nothing is sent.
/// Level time is timed per slot (Constants.GBLXAPI_SLOT_*); the time spent on a level that is
/// not yet completed is kept in PlayerGameState.GBLXAPI_SavedDuration until it is completed.
/// </summary>
public static class GBLXAPIInterface
{
    private const string ACTIVITY_ID_PREFIX = "urn:game:";

    private static readonly float[] slotStartTimes = { -1f, -1f };
    private static GBLXAPIRunner runner;

    /// <summary>
    /// Starts timing the level in the slot and sends a "started" statement.
    /// </summary>
    public static void SendLevelStartedStatement(int slot, string level)
    {
        slotStartTimes[slot] = Time.realtimeSinceStartup;
        SendStatement("http://activitystrea.ms/schema/1.0/start", "started", "level", level, null);
    }

    /// <summary>
    /// Sends a "completed" statement with the time spent on the level, then clears that time.
    /// </summary>
    public static void SendLevelCompletedStatement(int slot, string level)
    {
        SendStatement("http://adlnet.gov/expapi/verbs/completed", "completed", "level", level, LevelResult(slot, true));
        PlayerGameState.GBLXAPI_SavedDuration = 0;
    }

    /// <summary>
    /// Sends an "abandoned" statement with the time spent on the level so far.
    /// </summary>
    public static void SendLevelAbandonedStatement(int slot, string level)
    {
        SendStatement("https://w3id.org/xapi/adl/verbs/abandoned", "abandoned", "level", level, LevelResult(slot, false));
    }

    /// <summary>
    /// Sends a "reset" statement (level restarted) with the time spent on the level so far.
    /// </summary>
    public static void SendResetStatement(int slot, string level)
    {
        SendStatement("http://vocab.xapi.fr/verbs/reset", "reset", "level", level, LevelResult(slot, false));
    }

    /// <summary>
    /// Sends an "interacted" statement for a settings toggle, with "on" or "off" as the response.
    /// </summary>
    public static void SendToggleStatement(string toggle, bool isOn)
    {
        JsonData result = new JsonData();
        result["response"] = isOn ? "on" : "off";
        SendStatement("http://adlnet.gov/expapi/verbs/interacted", "interacted", "setting", toggle, result);
    }

    /// <summary>
    /// Sends a "pressed" statement for a game button.
    /// </summary>
    public static void SendGameButtonStatement(string button)
    {
        SendStatement("http://future-learning.info/xAPI/verb/pressed", "pressed", "button", button, null);
    }

    /// <summary>
    /// Sends a "viewed" statement for the about page.
    /// </summary>
    public static void SendAboutStatement()
    {
        SendStatement("http://id.tincanapi.com/verb/viewed", "viewed", "page", "About", null);
    }

    /// <summary>
    /// Stops the slot's timer, adds its time to the level's saved duration and gives the result
    /// with that duration (ISO 8601, whole seconds).
    /// </summary>
    private static JsonData LevelResult(int slot, bool completed)
    {
        if (slotStartTimes[slot] >= 0f)
        {
            PlayerGameState.GBLXAPI_SavedDuration += Mathf.RoundToInt(Time.realtimeSinceStartup - slotStartTimes[slot]);
            slotStartTimes[slot] = -1f;
        }

        JsonData result = new JsonData();
        result["completion"] = completed;
        result["duration"] = "PT" + PlayerGameState.GBLXAPI_SavedDuration + "S";
        return result;
    }

    private static void SendStatement(string verbID, string verbDisplay, string activityType, string activityName, JsonData result)
    {
        string endpoint = GameConfig.GetXAPIEndpoint();
        if (string.IsNullOrEmpty(endpoint))
        {
            return;
        }

        if (string.IsNullOrEmpty(PlayerGameState.GBLXAPI_UUID))
        {
            PlayerGameState.GBLXAPI_UUID = Guid.NewGuid().ToString();
        }

        JsonData statement = new JsonData();
        statement["actor"] = new JsonData();
        statement["actor"]["objectType"] = "Agent";
        statement["actor"]["account"] = new JsonData();
        statement["actor"]["account"]["homePage"] = new Uri(endpoint).GetLeftPart(UriPartial.Authority);
        statement["actor"]["account"]["name"] = PlayerGameState.GBLXAPI_UUID;
        statement["verb"] = new JsonData();
        statement["verb"]["id"] = verbID;
        statement["verb"]["display"] = new JsonData();
        statement["verb"]["display"]["en-US"] = verbDisplay;
        statement["object"] = new JsonData();
        statement["object"]["objectType"] = "Activity";
        statement["object"]["id"] = ACTIVITY_ID_PREFIX + activityType + ":" + Uri.EscapeDataString(activityName);
        statement["object"]["definition"] = new JsonData();
        statement["object"]["definition"]["name"] = new JsonData();
        statement["object"]["definition"]["name"]["en-US"] = activityName;
        if (result != null)
        {
            statement["result"] = result;
        }
        statement["timestamp"] = DateTime.UtcNow.ToString("o");

        if (runner == null)
        {
            runner = new GameObject("GBLXAPIRunner").AddComponent<GBLXAPIRunner>();
            UnityEngine.Object.DontDestroyOnLoad(runner.gameObject);
        }
        runner.StartCoroutine(PostStatement(endpoint, JsonMapper.ToJson(statement)));
    }

    private static IEnumerator PostStatement(string url, string json)
    {
        UnityWebRequest request = new UnityWebRequest(url, "POST");
        request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(json));
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");
        request.SetRequestHeader("X-Experience-API-Version", "1.0.3");
        yield return request.Send();

        if (request.isError)
        {
            Debug.LogWarning("GBLXAPIInterface: Unable to send statement: " + request.error);
        }
    }
}
