/*
 * Polls a web service for remote commands keyed by a device ID, which it keeps in PlayerPrefs and
 * prompts for on screen when none is stored. Start hides the entry UI (children 1 to 3 of this
 * object) and then either shows the prompt or starts polling; an entered ID passes through a
 * confirm panel before it is saved. Each nonempty reply is parsed as JSON, dispatched to
 * WeatherInfo or SetVisuals, and then cleared on the server. On the first quit request the app
 * fades a cover, reports itself inactive, and only then quits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ServerListener : MonoBehaviour
{
    private string deviceID;
    private string tempDeviceID;
    private string appName = "HoloWeather";
    private bool triedQuit = false;
    [SerializeField]
    KeyCode reenterDeviceIDKeyCode = KeyCode.BackQuote;
    private bool enteringPrompt = false;
    private GameObject instructionsText;
    private InputField inputField;
    private GameObject confirmObject;
    private Button confirmButton;

    private void Start()
    {
        instructionsText = transform.GetChild(1).gameObject;
        inputField = transform.GetChild(2).GetComponent<InputField>();
        confirmObject = transform.GetChild(3).gameObject;
        InputField.SubmitEvent se = new InputField.SubmitEvent();
        se.AddListener(FinishedEnteringID);
        // Ending an edit, by submitting or by losing focus, opens the confirm panel through
        // FinishedEnteringID.
        inputField.onEndEdit = se;
        inputField.gameObject.SetActive(false);
        confirmButton = confirmObject.transform.GetChild(0).GetComponent<Button>();
        confirmObject.SetActive(false);
        instructionsText.SetActive(false);
        LaunchDeviceID();
    }

    void Update()
    {
        ReenterDeviceID();
    }

    #region DEVICE ID ENTERING

    private void LaunchDeviceID()
    {
        deviceID = PlayerPrefs.GetString("deviceID");

        // An empty stored ID means no ID is known yet, so the prompt is shown and focused instead
        // of polling.
        if (deviceID == string.Empty || deviceID == null)
        {
            enteringPrompt = true;
            instructionsText.SetActive(true);
            inputField.gameObject.SetActive(true);
            EventSystem.current.SetSelectedGameObject(inputField.gameObject);
        }
        else
        {
            StartCoroutine(DownloadWebService());
        }
    }

    private void ReenterDeviceID()
    {
        // The key toggles the prompt; both branches stop all coroutines, which ends the polling
        // loop, and closing the prompt restarts polling only if an ID is stored.
        if (Input.GetKeyDown(reenterDeviceIDKeyCode))
        {
            if (!enteringPrompt)
            {
                StopAllCoroutines();
                instructionsText.SetActive(true);
                inputField.gameObject.SetActive(true);
                inputField.interactable = true;
                EventSystem.current.SetSelectedGameObject(inputField.gameObject);
                enteringPrompt = true;
            }
            else
            {
                StopAllCoroutines();
                instructionsText.SetActive(false);
                inputField.gameObject.SetActive(false);
                enteringPrompt = false;
                confirmObject.SetActive(false);
                if (deviceID != string.Empty)
                {
                    StartCoroutine(DownloadWebService());
                }
            }
        }
    }

    private void FinishedEnteringID(string inputString)
    {
        tempDeviceID = inputString;
        LaunchConfirmObject(inputString);
    }

    private void LaunchConfirmObject(string deviceNum)
    {
        confirmObject.SetActive(true);
        EventSystem.current.SetSelectedGameObject(confirmButton.gameObject);
        confirmObject.transform.GetChild(2).GetComponent<Text>().text = "App ID: " + deviceNum;
        // The field stays locked while the confirm panel is up; SubmitDeviceID or CancelDeviceID
        // unlocks it.
        inputField.interactable = false;
    }

    public void SubmitDeviceID()
    {
        deviceID = tempDeviceID;
        PlayerPrefs.SetString("deviceID", deviceID);
        inputField.text = string.Empty;
        confirmObject.SetActive(false);
        inputField.gameObject.SetActive(false);
        instructionsText.SetActive(false);
        inputField.interactable = true;
        enteringPrompt = false;
        StartCoroutine(DownloadWebService());
    }

    public void CancelDeviceID()
    {
        // Cancelling keeps the prompt open and refocuses the empty field for another try.
        tempDeviceID = string.Empty;
        inputField.text = string.Empty;
        confirmObject.SetActive(false);
        inputField.interactable = true;
        EventSystem.current.SetSelectedGameObject(inputField.gameObject);
    }

    #endregion

    #region SERVER COMMUNICATION

    IEnumerator DownloadWebService()
    {
        // Runs until stopped: each request is awaited and then followed by a 0.2 s wait, so
        // requests from one loop don't overlap.
        while (true)
        {
            WWW w = new WWW("http://commands.holoweather.example/getLatestCommand/" + deviceID + "/" + appName + "/");

            yield return w;

            // An empty object or an empty body means no pending command.
            if (w.text != "{}" && w.text != string.Empty)
            {
                ExtractCommand(w.text);
            }

            yield return new WaitForSeconds(0.2f);
        }
    }

    private void ExtractCommand(string json)
    {
        var N = JSON.Parse(json);

        string firstCommand = N["command"];
        Debug.Log(firstCommand);

        // Known keywords are handled by name; any other command value is itself JSON text and is
        // parsed a second time as weather data.
        if (firstCommand == "Local")
        {
            WeatherInfo.GetInstance().ShowLocal();
        }
        else if (firstCommand == "metric" || firstCommand == "imperial")
        {
            WeatherInfo.GetInstance().SetUnitString(firstCommand);
        }
        else if (firstCommand == "forecast")
        {
            SetVisuals.GetInstance().ChangeToForecastView();
        }
        else if (firstCommand == "normalview")
        {
            SetVisuals.GetInstance().ChangeToNormalView();
        }
        else
        {
            var doubleDecode = JSON.Parse(firstCommand);
            WeatherInfo.GetInstance().SetWeather(doubleDecode);
        }
        // Each handled command triggers a clear request, which runs alongside the polling loop.
        StartCoroutine(CleanWebService());
    }

    IEnumerator CleanWebService()
    {
        WWW w = new WWW("http://commands.holoweather.example/clearLatestCommand/" + deviceID + "/" + appName + "/");

        yield return w;
    }

    IEnumerator ShutDown()
    {
        WWW w = new WWW("http://commands.holoweather.example/setInactive/" + deviceID + "/" + appName + "/");

        yield return w;
        // Quit is called only after the inactive request finishes.
        Application.Quit();
    }

    void OnApplicationQuit()
    {
        // The first quit is cancelled so the cover fade and the inactive report can run; the later
        // Quit from ShutDown goes through because triedQuit is now set.
        if (!triedQuit)
        {
            SetVisuals.GetInstance().FadeInCover();
            triedQuit = true;
            Application.CancelQuit();
            StartCoroutine(ShutDown());
        }
    }
    #endregion
}
