/*
 * Switches the scene between the current weather and the forecast views. For a chosen entry it
 * shows the one weather visual whose object name equals that entry's condition, hides the others
 * and writes the entry's temperature. The entry data comes from the WeatherInfo singleton's
 * parallel condition and temperature arrays. The chosen index is kept so the matching hand
 * implement can be shown later. View changes also toggle the current-time display and set the
 * forecast controls' mode, and a coroutine raises a cover group to full alpha.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SetVisuals : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so GetInstance returns null until Awake has run; a second instance would
    /// replace the first.
    /// </summary>
    private static SetVisuals instance;
    [SerializeField]
    private ForecastControls forecastControls;
    // Named after their conditions; the hand implements in the same order.
    [SerializeField]
    private GameObject[] weatherVisuals, handImplements;
    [SerializeField]
    private GameObject currentTimeDisplay;
    [SerializeField]
    private Text temperatureText;
    [SerializeField]
    private CanvasGroup cover;
    [SerializeField]
    private float coverFadeTime = 1f;
    /// <summary>
    /// Index into weatherVisuals of the condition on show, and also into handImplements. It stays
    /// -1 before any entry is shown, and FindIndex sets it to -1 when no visual's name matches.
    /// With -1, ShowOnly hides every object.
    /// </summary>
    private int shownVisual = -1;

    private void Awake()
    {
        instance = this;
    }

    public static SetVisuals GetInstance()
    {
        return instance;
    }

    public void ActivateCurrentWeatherVisuals()
    {
        // Entry 0 holds the current weather, so returning to the normal view always shows the
        // present conditions.
        ChangeForecastShowing(0);
        currentTimeDisplay.SetActive(true);
    }

    public void DeactiveCurrentTimeDisplayForForecast()
    {
        currentTimeDisplay.SetActive(false);
    }

    public void ChangeToForecastView()
    {
        forecastControls.SetToForecast();
        DeactiveCurrentTimeDisplayForForecast();
    }

    public void ChangeToNormalView()
    {
        ActivateCurrentWeatherVisuals();
        forecastControls.SetToNormal();
    }

    public void ActivateProperHandImplement()
    {
        // This uses the index left by the last ChangeForecastShowing call, so it picks the
        // implement of whichever entry is showing, not necessarily the current weather.
        ShowOnly(handImplements, shownVisual);
    }

    public void FadeInCover()
    {
        StartCoroutine(FadeCover());
    }

    IEnumerator FadeCover()
    {
        // The fade starts from whatever alpha the cover already has. Clamp01 caps the last step at
        // exactly 1, which ends the loop. With coverFadeTime 1 and 1/60 steps it takes about 60
        // frames.
        while (cover.alpha < 1f)
        {
            cover.alpha = Mathf.Clamp01(cover.alpha + Time.deltaTime / coverFadeTime);
            yield return null;
        }
    }

    public void ChangeForecastShowing(int index)
    {
        WeatherInfo weather = WeatherInfo.GetInstance();
        // This also covers an empty forecast: before any data arrives, ChangeForecastShowing(0)
        // changes nothing, and only the time display is switched on.
        if (index >= weather.conditions.Length)
        {
            return;
        }
        // The match is by GameObject name, for example condition "Rain" finds the visual named
        // "Rain". Its position in weatherVisuals becomes the index shared with handImplements.
        shownVisual = Array.FindIndex(weatherVisuals, visual => visual.name == weather.conditions[index]);
        ShowOnly(weatherVisuals, shownVisual);
        temperatureText.text = weather.temperatures[index];
    }

    private static void ShowOnly(GameObject[] objects, int shown)
    {
        for (int i = 0; i < objects.Length; i++)
        {
            objects[i].SetActive(i == shown);
        }
    }
}
