// The scene, built in code as the engine would load it.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// Each name is both a weather visual's object name, matched against downloaded condition
    /// strings, and the prefix of its hand implement. The order ties each visual to its implement.
    /// </summary>
    public static readonly string[] Conditions = { "Clear", "Clouds", "Rain", "Snow" };

    public static void Build()
    {
        // Without this, a rebuild would keep the earlier scene's behaviours running, and Find
        // could return its objects.
        Engine.Clear();

        GameObject deviceIDCanvas = new("DeviceIDCanvas");
        ServerListener listener = deviceIDCanvas.AddComponent<ServerListener>();
        Child("Panel", deviceIDCanvas);
        Child("Instructions", deviceIDCanvas).AddComponent<Text>().text = "Type the app ID, then Enter";
        Child("InputField", deviceIDCanvas).AddComponent<InputField>();
        GameObject confirm = Child("Confirm", deviceIDCanvas);
        Child("ConfirmButton", confirm).AddComponent<Button>().onClick.AddListener(listener.SubmitDeviceID);
        Child("CancelButton", confirm).AddComponent<Button>().onClick.AddListener(listener.CancelDeviceID);
        Child("ConfirmText", confirm).AddComponent<Text>();

        GameObject sceneObj = new("Scene");
        GameObject hand = Child("Hand", sceneObj);
        hand.AddComponent<AnimationFunctions>();
        // Visual i and implement i come from the same condition, which is the index pairing
        // SetVisuals relies on.
        GameObject[] visuals = new GameObject[Conditions.Length], implements = new GameObject[Conditions.Length];
        for (int i = 0; i < Conditions.Length; i++)
        {
            (visuals[i] = Child(Conditions[i], sceneObj)).SetActive(false);
            (implements[i] = Child(Conditions[i] + "Implement", hand)).SetActive(false);
        }

        // Entries lie 2 apart in the world, the centre one at y 0.4.
        GameObject forecastCanvas = new("ForecastCanvas");
        forecastCanvas.transform.localPosition = new(0f, 0.4f, 0f);
        forecastCanvas.transform.localScale = new(0.25f, 0.25f, 0.25f);
        GameObject forecast = Child("Forecast", forecastCanvas);
        forecast.AddComponent<CanvasGroup>();
        ForecastControls controls = forecast.AddComponent<ForecastControls>();
        GameObject prefabHolder = new("Prefabs");
        // The holder is inactive, so the template's ForecastText gets no Awake or Update. Copies
        // placed under an active parent keep the template's own active flag and do run.
        prefabHolder.SetActive(false);
        GameObject textPrefab = Child("ForecastEntry", prefabHolder);
        textPrefab.AddComponent<Text>().color = new(1f, 1f, 1f, 1f);
        textPrefab.AddComponent<Outline>().effectColor = new(0f, 0f, 0f, 1f);
        textPrefab.AddComponent<ForecastText>();
        // This fills the private fields an inspector would set. The linear curve maps 0 to 0 and 1
        // to 1.
        Serialize(controls, ("textPrefab", textPrefab), ("sceneObj", sceneObj), ("sceneMovementCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f)));

        GameObject weather = new("Weather");
        SetVisuals setVisuals = weather.AddComponent<SetVisuals>();
        Serialize(setVisuals, ("forecastControls", controls), ("weatherVisuals", visuals), ("handImplements", implements),
            ("currentTimeDisplay", Child("CurrentTime", sceneObj)), ("temperatureText", Child("Temperature", sceneObj).AddComponent<Text>()),
            ("cover", new GameObject("Cover").AddComponent<CanvasGroup>()));
        // The URL ends in "units=", so WeatherInfo's appended unit string becomes the query value.
        Serialize(weather.AddComponent<WeatherInfo>(), ("forecastControls", controls), ("localWeatherURL", "http://weather.example/forecast?units="));
    }

    private static GameObject Child(string name, GameObject parent)
    {
        GameObject child = new(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    /// <summary>
    /// Only non-public instance fields declared on the component's own type are found. A public
    /// field, a base-class field or a misspelt name gives null, and SetValue then throws a
    /// NullReferenceException.
    /// </summary>
    private static void Serialize(Component component, params (string field, object value)[] fields)
    {
        foreach ((string field, object value) in fields)
        {
            component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);
        }
    }
}
