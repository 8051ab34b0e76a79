/*
 * Drives the built scene frame by frame through the console input handler and a command server
 * running in process. The tests check which objects are active, text contents and fade alphas. One
 * server, one HTTP client and the running app are shared by all tests. Each scene test rebuilds
 * the scene and wipes stored preferences, but the server's stored forecast and commands carry over
 * between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One test a job, through the scene that the start builds.
public class JobTests
{
    /// <summary>
    /// The data has two entries. Entry 0 is Clear at 20.4, shown as "20°C". Entry 1 is Rain at
    /// -1.6, shown as "-2°C". In imperial, 20.4 * 9 / 5 + 32 = 68.72, shown as "69°F".
    /// </summary>
    private const string Forecast = """{"list":[{"dt_txt":"2026-12-14 12:00:00","main":{"temp":20.4},"weather":[{"main":"Clear"}]},{"dt_txt":"2026-12-15 15:00:00","main":{"temp":-1.6},"weather":[{"main":"Rain"}]}]}""";
    private static readonly CommandServer server = new();
    private static readonly HttpClient phone = new();
    /// <summary>
    /// Port 0 lets the system choose a free port, and the static constructor then reads the address
    /// it was given.
    /// </summary>
    private static WebApplication app = server.Start("http://127.0.0.1:0");

    static JobTests()
    {
        string url = app.Urls.First();
        // This routes the WWW stub's requests through the command server, so the host in
        // localWeatherURL is never contacted.
        Environment.SetEnvironmentVariable("HTTP_PROXY", url);
        phone.BaseAddress = new Uri(url);
    }

    private static void Start(string deviceID)
    {
        // Clearing the stored device ID and the hand makes each scene test start from first launch
        // with no hand tracked.
        PlayerPrefs.DeleteAll();
        RealsenseCalibrator.Instance.handPosition = Vector3.zero;
        if (deviceID != null)
        {
            PlayerPrefs.SetString("deviceID", deviceID);
            // The forecast is stored on the server as this device's command before the scene
            // exists, with no frames run.
            Send(deviceID, Forecast, 0);
        }
        Scene.Build();
        // Three frames let every active behaviour get Awake, Start and a couple of updates.
        Frames(3);
    }

    private static void Send(string deviceID, string command, int frames = 120)
    {
        phone.PostAsync("/setLatestCommand/" + deviceID + "/", new StringContent(command)).Wait();
        // The default of 120 frames is two seconds of scene time at 1/60 a frame.
        Frames(frames);
    }

    private static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame(1f / 60f);
        }
    }

    private static void Type(string input, int frames = 1)
    {
        Program.ReadInput(input);
        Frames(frames);
    }

    /// <summary>
    /// Find returns only objects active in the hierarchy, so this means "visible".
    /// </summary>
    private static bool Shown(string name) => GameObject.Find(name) != null;
    private static Text TextOf(string name) => GameObject.Find(name).GetComponent<Text>();
    private static Transform Entry(int index) => GameObject.Find("Forecast").transform.GetChild(index);
    private static float ForecastAlpha => GameObject.Find("Forecast").GetComponent<CanvasGroup>().alpha;

    private static void AssertShowing(string condition, string temperature)
    {
        // Exactly one condition visual may be active, and it must be this one.
        Assert.Equal(new[] { condition }, Scene.Conditions.Where(Shown));
        Assert.Equal(temperature, TextOf("Temperature").text);
    }

    [Fact]
    public void BezierCurveRunsFromAToD()
    {
        List<Vector3> points = new() { Vector3.one };
        // The list starts with an extra point, so Count 11 and a first point of zero show that
        // earlier contents are replaced. At t 0.5 a cubic Bezier weighs the points 1/8, 3/8, 3/8,
        // 1/8, so y = (0 + 6 + 6 + 0) / 8 = 1.5, which should be point 5 of 11.
        BezierCurve.GetBezierCurve(Vector3.zero, new(1f, 2f, 0f), new(3f, 2f, 0f), new(4f, 0f, 0f), points);
        Assert.Equal(11, points.Count);
        Assert.Equal(Vector3.zero, points[0]);
        Assert.Equal(new(4f, 0f, 0f), points[10]);
        Assert.Equal(1.5f, points[5].y, 4);
    }

    [Fact]
    public void DeviceIDIsAskedConfirmedAndStored()
    {
        Start(null);
        Type("12");
        Assert.Equal("App ID: 12", TextOf("ConfirmText").text);
        Type("cancel");
        Assert.False(Shown("Confirm"));
        Type("34");
        Type("ok");
        Assert.Equal("34", PlayerPrefs.GetString("deviceID"));
        Assert.False(Shown("InputField"));
        Type("`");
        Assert.True(Shown("Instructions") && Shown("InputField"));
        Type("`");
        Assert.False(Shown("Instructions") || Shown("InputField"));
        Send("34", Forecast);
        AssertShowing("Clear", "20°C");
    }

    [Fact]
    public void CommandsFromThePhoneAreAppliedAndCleared()
    {
        Start("commands");
        Assert.Equal("<size=2>Tuesday</size>\n2026-12-15 15:00:00", Entry(1).GetComponent<Text>().text);
        AssertShowing("Clear", "20°C");
        Assert.Equal("{}", phone.GetStringAsync("/getLatestCommand/commands/HoloWeather/").Result);
        // The server is stopped for 15 frames while the scene keeps running with failing requests.
        // It is then restarted on the same address, which later tests also use.
        app.StopAsync().Wait();
        Frames(15);
        app = server.Start(app.Urls.First());
        Send("commands", "forecast");
        Assert.Equal(1f, ForecastAlpha);
        Assert.False(Shown("CurrentTime"));
        Send("commands", "normalview");
        Assert.Equal(0f, ForecastAlpha);
        // This replaces the server's local forecast, so the next download reads Snow where Clear
        // was.
        phone.PostAsync("/forecast", new StringContent(Forecast.Replace("Clear", "Snow"))).Wait();
        Send("commands", "Local");
        AssertShowing("Snow", "20°C");
        Send("commands", "imperial");
        // This is the same 20.4 °C, converted by the server to 68.72 °F and rounded to 69.
        AssertShowing("Snow", "69°F");
    }

    [Fact]
    public void DisplayButtonsOpenAndBrowseTheForecast()
    {
        Start("buttons");
        // 130 frames give the forecast fade time to finish before its alpha is checked.
        Type("home", 130);
        Assert.Equal(1f, ForecastAlpha);
        Type("two", 40);
        AssertShowing("Rain", "-2°C");
        Type("one", 40);
        AssertShowing("Clear", "20°C");
        Type("home", 100);
        Assert.Equal(0f, ForecastAlpha);
    }

    [Fact]
    public void HandSweepScrollsAndSettlesOnAnEntry()
    {
        Start("hand");
        Type("home", 130);
        // The hand sweeps y from -2.3 to 1.4 in 0.1 steps, one frame each, with x 3 and z 1.
        for (int y = -23; y < 15; y++)
        {
            Type("hand 3 " + y / 10f + " 1");
        }
        Type("hand off", 90);
        AssertShowing("Rain", "-2°C");
    }

    [Fact]
    public void CentreEntryIsHighlightedAndForward()
    {
        Start("highlight");
        Func<int, (float, float, float)> look = i => (Entry(i).GetComponent<Text>().color.a, Entry(i).GetComponent<Outline>().effectColor.a, Entry(i).localPosition.z);
        // Entry 0 starts at the centre, so it is fully opaque and brought forward to z -5. Entry 1
        // is half transparent at z 0.
        Assert.Equal((1f, 1f, -5f), look(0));
        Assert.Equal((0.5f, 0.5f, 0f), look(1));
    }

    [Fact]
    public void HandAnimationShowsTheImplementOfTheWeather()
    {
        Start("animation");
        Type("animate");
        Assert.Equal(new[] { "ClearImplement" }, Scene.Conditions.Select(c => c + "Implement").Where(Shown));
    }

    [Fact]
    public void QuittingFadesTheCoverAndTellsTheServer()
    {
        Start("quitter");
        Program.ReadInput("quit");
        // Frame returns quitCancelled, so true means an OnApplicationQuit called CancelQuit during
        // this frame.
        Assert.True(Engine.Frame(1f / 60f));
        // After one frame the cover has started fading but has not finished.
        Assert.InRange(GameObject.Find("Cover").GetComponent<CanvasGroup>().alpha, 0.01f, 0.99f);
        Assert.Contains("quitter", server.inactiveDevices);
        // False means a quit was requested again during this frame and was not cancelled.
        Assert.False(Engine.Frame(1f / 60f));
    }
}
