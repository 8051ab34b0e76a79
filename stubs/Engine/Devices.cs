// Stand-ins for the holographic display's SDK (its buttons) and the depth camera's calibrator (the hand), set by the start.
using System.Collections.Generic;
using UnityEngine;

namespace HoloPlaySDK
{
    public enum HP_Button { ONE, TWO, THREE, FOUR, HOME }

    public static class HoloPlayButton
    {
        private static readonly Dictionary<HP_Button, int> pressed = new();

        public static void Press(HP_Button button) => pressed[button] = Time.frameCount + 1;
        public static bool GetButtonDown(HP_Button button) => pressed.GetValueOrDefault(button) == Time.frameCount;
    }
}

public class RealsenseCalibrator
{
    public static RealsenseCalibrator Instance { get; } = new();
    // Vector3.zero, out of the scripts' range, while no hand is tracked.
    public Vector3 handPosition;

    public Vector3 GetWorldPos(int index) => handPosition;

    public bool InRange(Vector3 pos, Vector3 center, Vector3 size)
    {
        return Mathf.Abs(pos.x - center.x) <= size.x / 2 && Mathf.Abs(pos.y - center.y) <= size.y / 2 && Mathf.Abs(pos.z - center.z) <= size.z / 2;
    }
}
