/*
 * Highlights a forecast entry by its vertical distance from a fixed world height of 0.4. Within
 * one unit it blends from the full colour toward a half-transparent one and moves forward by up to
 * the parent's zForwardPos; beyond that it stays dimmed and flat. Awake needs a ForecastControls
 * parent, a Text and an Outline, and copies zForwardPos once.
 */
using UnityEngine;
using UnityEngine.UI;

public class ForecastText : MonoBehaviour
{
    private ForecastControls controlsScript;
    private float lerpPos, zForwardPos;
    private RectTransform rTrans;
    private Text uiText;
    private Color mainColor, inactiveColor;
    private Outline textOutline;
    private Color outlineMainCol, outlineInactiveCol;
    private float canvasCenterInWorldCoords = 0.4f;

    private void Awake()
    {
        controlsScript = GetComponentInParent<ForecastControls>();
        lerpPos = 1f;
        rTrans = GetComponent<RectTransform>();
        zForwardPos = controlsScript.zForwardPos;
        uiText = GetComponent<Text>();
        mainColor = uiText.color;
        inactiveColor = mainColor;
        inactiveColor.a = 0.5f;
        uiText.color = inactiveColor;
        textOutline = GetComponent<Outline>();
        outlineMainCol = textOutline.effectColor;
        outlineInactiveCol = outlineMainCol;
        outlineInactiveCol.a = 0.5f;
        textOutline.effectColor = outlineInactiveCol;
    }

    void Update()
    {
        float length = Mathf.Abs(transform.position.y - canvasCenterInWorldCoords);
        if (length < lerpPos)
        {
            // At 0.25 units away, progress is 0.25, the colours are a quarter of the way to
            // inactive, and z is at 0.75 of zForwardPos.
            float progress = Mathf.Clamp01(length / lerpPos);
            uiText.color = Color.Lerp(mainColor, inactiveColor, progress);
            textOutline.effectColor = Color.Lerp(outlineMainCol, outlineInactiveCol, progress);
            float zPos = Mathf.Lerp(0, zForwardPos, 1 - progress);
            rTrans.anchoredPosition3D = new Vector3(0, rTrans.anchoredPosition3D.y, zPos);
        }
        else
        {
            rTrans.anchoredPosition3D = new Vector3(0, rTrans.anchoredPosition3D.y, 0);
            uiText.color = inactiveColor;
            textOutline.effectColor = outlineInactiveCol;
        }
    }
}
