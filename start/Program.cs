// The start: runs the frames, with the player's input from the console, a line a frame.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using HoloPlaySDK;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        Scene.Build();
        // ReadLine runs on a worker task, so frames keep running while the console waits for
        // input.
        Task<string> line = Task.Run(Console.ReadLine);
        do
        {
            // At end of input ReadLine gives null. No new read is then started, and frames go on
            // without input until quit.
            if (line.IsCompleted && line.Result != null)
            {
                ReadInput(line.Result);
                line = Task.Run(Console.ReadLine);
            }
            // Paired with the fixed 1/60 step, this paces the loop at roughly 60 frames a second.
            Thread.Sleep(16);
        }
        while (Engine.Frame(1f / 60f));
    }

    public static void ReadInput(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Rejoining the words collapses extra spaces, so "  hand   off " matches "hand off".
        switch (string.Join(" ", words))
        {
            case "`":
                Input.Press(KeyCode.BackQuote);
                break;
            case "home" or "one" or "two" or "three" or "four":
                // The parse ignores case, so "home" selects HP_Button.HOME.
                HoloPlayButton.Press(Enum.Parse<HP_Button>(words[0], true));
                break;
            case "hand off":
                // A zero position stands for no tracked hand.
                RealsenseCalibrator.Instance.handPosition = Vector3.zero;
                break;
            case "ok" or "cancel":
                // Find skips inactive objects, so "ok" or "cancel" does nothing while the confirm
                // buttons are hidden.
                GameObject.Find(words[0] == "ok" ? "ConfirmButton" : "CancelButton")?.GetComponent<Button>().onClick.Invoke();
                break;
            case "animate":
                GameObject.Find("Hand").GetComponent<AnimationFunctions>().ActivateHandObject();
                break;
            case "quit":
                Application.Quit();
                break;
            // For example "hand 3 -0.5 1" gives the position (3, -0.5, 1). A word that does not
            // parse becomes 0.
            case var _ when words.Length == 4 && words[0] == "hand":
                float[] p = Array.ConvertAll(words[1..], w => float.TryParse(w, CultureInfo.InvariantCulture, out float f) ? f : 0f);
                RealsenseCalibrator.Instance.handPosition = new Vector3(p[0], p[1], p[2]);
                break;
            default:
                // Any other line is entered into the selected input field, but only if one is
                // selected, interactable and active. The raw line is used, so its spacing is kept.
                InputField field = EventSystem.current.currentSelectedGameObject?.GetComponent<InputField>();
                if (field?.interactable == true && field.gameObject.activeInHierarchy)
                {
                    field.text = line;
                    field.onEndEdit.Invoke(line);
                }
                break;
        }
    }
}
