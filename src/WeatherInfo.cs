/*
 * Downloads the local forecast from a URL that ends in the unit string and parses the JSON list.
 * For each entry it keeps the main condition and the rounded temperature in two parallel public
 * arrays. SetWeather then passes the timestamps and weekday names to the forecast controls, lets
 * them take input and asks SetVisuals to show entry 0 from the arrays just filled. Changing the
 * units starts a fresh download.
 */
using System;
using System.Collections;
using UnityEngine;
using SimpleJSON;

public class WeatherInfo : MonoBehaviour
{
    private static WeatherInfo instance;
    [SerializeField]
    private ForecastControls forecastControls;
    [SerializeField]
    private string localWeatherURL;
    /// <summary>
    /// Appended directly to localWeatherURL. Only "imperial" gives °F; any other value is labelled
    /// °C.
    /// </summary>
    private string unitString = "metric";
    // Of each entry; entry 0 is the current weather.
    [HideInInspector]
    public string[] conditions = new string[0], temperatures = new string[0];

    private void Awake()
    {
        instance = this;
    }

    public static WeatherInfo GetInstance()
    {
        return instance;
    }

    public void ShowLocal()
    {
        StartCoroutine(DownloadLocalWeather());
    }

    public void SetUnitString(string units)
    {
        unitString = units;
        ShowLocal();
    }

    IEnumerator DownloadLocalWeather()
    {
        WWW w = new WWW(localWeatherURL + unitString);

        yield return w;

        SetWeather(JSON.Parse(w.text));
    }

    public void SetWeather(JSONNode N)
    {
        JSONNode list = N["list"];
        string unitSymbol = unitString == "imperial" ? "°F" : "°C";
        // The timestamps and weekday names go only to the forecast controls and are not kept here.
        string[] dateTimeStamps = new string[list.Count], days = new string[list.Count];
        // The arrays are replaced rather than resized, so an entry count that differs from the
        // last download leaves no stale entries.
        conditions = new string[list.Count];
        temperatures = new string[list.Count];
        for (int i = 0; i < list.Count; i++)
        {
            dateTimeStamps[i] = list[i]["dt_txt"];
            days[i] = DateTime.Parse(dateTimeStamps[i]).DayOfWeek.ToString();
            conditions[i] = list[i]["weather"][0]["main"];
            // Rounded to the nearest whole degree before the symbol is added, for example 20.4
            // gives "20°C" and -1.6 gives "-2°C".
            temperatures[i] = Mathf.RoundToInt(list[i]["main"]["temp"].AsFloat) + unitSymbol;
        }
        forecastControls.SetForecastList(dateTimeStamps, days);
        forecastControls.SetForecastToTop();
        forecastControls.canInteract = true;
        // This must come after the arrays are filled, because ChangeForecastShowing(0) reads them
        // straight away.
        SetVisuals.GetInstance().ActivateCurrentWeatherVisuals();
    }
}
