/*
 * Drives a forecast view: a home-button press or a public call moves the scene object aside and
 * fades in a vertical carousel of forecast entries, and the reverse action returns it. A
 * four-state machine (Normal, MoveToSide, Forecast, MoveBack) advances in Update, and only while
 * canInteract is set. In the Forecast state, buttons step the carousel one entry at a time, while
 * a tracked hand position flings it with a velocity that FixedUpdate damps. Once slow, the
 * carousel snaps to an entry and reports the index to SetVisuals. SetForecastList builds or reuses
 * one text child per entry.
 */
using UnityEngine;
using HoloPlaySDK;
using UnityEngine.UI;


public class ForecastControls : MonoBehaviour
{
    [SerializeField]
    private float sceneMovementTime = 1.5f;
    private enum SceneState { MoveToSide, Forecast, MoveBack, Normal };
    private CanvasGroup canvasGroup;
    private SceneState currentState;
    private RectTransform rTrans;
    private float startYOffset = 0f;
    private float lastY = 0f;

    [SerializeField]
    private GameObject textPrefab;

    [HideInInspector]
    public float yJump = 8f;
    [HideInInspector]
    public float zForwardPos = -5f;

    Vector3 scenePos = new Vector3(-2.4f, -1.4f, 0f);
    Quaternion sceneRot = Quaternion.Euler(new Vector3(0f, -45f, 0f));
    Vector3 sceneScale = new Vector3(0.8f, 0.8f, 0.8f);
    private bool thereIsInput, inputBegan;
    [SerializeField]
    private GameObject sceneObj;
    [SerializeField]
    private AnimationCurve sceneMovementCurve;
    /// <summary>
    /// Elapsed time of the current scene move; SetState mirrors it when a move reverses midway.
    /// </summary>
    private float sceneMovementTimer;

    [SerializeField]
    private float moveTime = 0.5f, scrollSpeed = 10f;
    private int viewIndex = 0;
    private float moveTimer;

    [SerializeField]
    [Range(0f, 1f)]
    private float drag = 0.95f;

    [SerializeField]
    private float forecastMoveThreshold = 2f;

    public bool canInteract = false;
    private string[] storedDateTimes;
    /// <summary>
    /// buttonMove keeps viewIndex fixed for the next snap instead of deriving it from position;
    /// startLerp marks a snap in progress; movedCarousel records that hand motion occurred.
    /// </summary>
    private bool buttonMove, startLerp, movedCarousel;
    private Vector3 lerpStartPos, lerpTarget;
    /// <summary>
    /// Per-frame scroll in local units, built up by hand motion in TrackInput and multiplied by
    /// drag every physics step.
    /// </summary>
    private float yVelocity;

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        rTrans = GetComponent<RectTransform>();
        startYOffset = rTrans.anchoredPosition3D.y;
        // yJump becomes the entry spacing in parent space, and SetForecastList divides the scale
        // back out for child offsets; for example, 8 with scale 0.01 gives 0.08.
        yJump *= transform.localScale.x;
        SetState(SceneState.Normal);
    }

    private void SetState(SceneState newState)
    {
        // currentState is assigned before the equality check, so a repeated state returns without
        // rerunning its setup.
        SceneState oldState = currentState;
        currentState = newState;

        if (oldState == newState)
            return;

        switch (newState)
        {
            // Switching between MoveToSide and MoveBack mirrors the elapsed time: with
            // sceneMovementTime 1.5 and 0.5 s elapsed, the reverse move starts at 1.0 s instead of
            // at zero.
            case SceneState.MoveToSide:
                if (oldState == SceneState.MoveBack)
                {
                    sceneMovementTimer = sceneMovementTime - sceneMovementTimer;
                }
                break;
            case SceneState.Forecast:
                // Input flags are cleared so the hand must be seen entering range again before it
                // can scroll.
                sceneMovementTimer = 0f;
                inputBegan = false;
                thereIsInput = false;
                break;
            case SceneState.MoveBack:
                if (oldState == SceneState.MoveToSide)
                {
                    sceneMovementTimer = sceneMovementTime - sceneMovementTimer;
                }
                break;
            case SceneState.Normal:
                // Resets the carousel to its first entry at the starting offset and hides it for
                // the next entry into Forecast.
                viewIndex = 0;
                rTrans.anchoredPosition3D = new Vector3(0, startYOffset, 0);
                sceneMovementTimer = 0f;
                canvasGroup.alpha = 0f;
                break;
        }
    }

    void Update()
    {
        if (!canInteract)
        {
            return;
        }

        CheckHomeButtonPress();

        if (currentState == SceneState.MoveToSide)
        {
            // The timer is normalized and shaped by the curve; the state ends only once the
            // clamped curve value reaches 1, and the timer advances after this frame's pose is
            // applied.
            float progress = Mathf.Clamp01(sceneMovementCurve.Evaluate(sceneMovementTimer / sceneMovementTime));
            sceneObj.transform.position = Vector3.Lerp(Vector3.zero, scenePos, progress);
            sceneObj.transform.rotation = Quaternion.Lerp(Quaternion.identity, sceneRot, progress);
            sceneObj.transform.localScale = Vector3.Lerp(Vector3.one, sceneScale, progress);
            canvasGroup.alpha = progress;

            sceneMovementTimer += Time.deltaTime;

            if (progress >= 1f)
            {
                SetState(SceneState.Forecast);
            }
        }
        else if (currentState == SceneState.Forecast)
        {
            // Range detection runs before TrackInput so the input flags it reads are current for
            // this frame.
            HandleRangeDetection(RealsenseCalibrator.Instance.GetWorldPos(0));
            TrackInput();
        }
        else if (currentState == SceneState.MoveBack)
        {
            float progress = Mathf.Clamp01(sceneMovementCurve.Evaluate(sceneMovementTimer / sceneMovementTime));
            sceneObj.transform.position = Vector3.Lerp(scenePos, Vector3.zero, progress);
            sceneObj.transform.rotation = Quaternion.Lerp(sceneRot, Quaternion.identity, progress);
            sceneObj.transform.localScale = Vector3.Lerp(sceneScale, Vector3.one, progress);
            canvasGroup.alpha = 1f - progress;

            sceneMovementTimer += Time.deltaTime;

            if (progress >= 1f)
            {
                SetState(SceneState.Normal);
            }
        }
    }

    public void SetToNormal()
    {
        SetState(SceneState.MoveBack);
    }

    public void SetToForecast()
    {
        // Ignored while already moving aside or in Forecast.
        if (currentState == SceneState.Normal || currentState == SceneState.MoveBack)
        {
            SetState(SceneState.MoveToSide);
        }
    }

    private void CheckHomeButtonPress()
    {
        if (HoloPlayButton.GetButtonDown(HP_Button.HOME))
        {
            // The home button toggles: during Forecast or MoveToSide it restores the current
            // weather visuals and moves back; otherwise it starts the move aside and hides the
            // current time display.
            if (currentState == SceneState.Forecast || currentState == SceneState.MoveToSide)
            {
                SetVisuals.GetInstance().ActivateCurrentWeatherVisuals();
                SetToNormal();
            }
            else
            {
                SetToForecast();
                SetVisuals.GetInstance().DeactiveCurrentTimeDisplayForForecast();
            }
        }
    }

    public void SetForecastList(string[] dateTimeStamps, string[] days)
    {
        // Each entry reuses the child at the same index when one exists and instantiates one
        // otherwise, so repeated calls don't duplicate children; days needs at least as many
        // elements as dateTimeStamps, and children past the new length keep their old text.
        storedDateTimes = new string[dateTimeStamps.Length];
        for (int i = 0; i < dateTimeStamps.Length; i++)
        {
            storedDateTimes[i] = "<size=2>" + days[i] + "</size>\n" + dateTimeStamps[i];
            GameObject child;
            if (transform.childCount <= i)
            {
                child = Instantiate(textPrefab, transform);
                // New children stack downward one yJump apart, divided by the scale to get local
                // units; with yJump 0.08 and scale 0.01, child 2 sits at -16.
                child.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, -yJump * i / transform.localScale.x, 0f);
            }
            else
            {
                child = transform.GetChild(i).gameObject;
            }
            child.GetComponent<Text>().text = storedDateTimes[i];
        }
    }

    private void TrackInput()
    {
        // Buttons one and three step toward index 0, and two and four step toward the last child;
        // buttonMove makes the snap keep this index.
        if (HoloPlayButton.GetButtonDown(HP_Button.ONE) || HoloPlayButton.GetButtonDown(HP_Button.THREE))
        {
            if (viewIndex > 0)
            {
                --viewIndex;
                buttonMove = true;
                StartForecastLerp();
            }
        }
        else if (HoloPlayButton.GetButtonDown(HP_Button.TWO) || HoloPlayButton.GetButtonDown(HP_Button.FOUR))
        {
            if (viewIndex < transform.childCount - 1)
            {
                buttonMove = true;
                ++viewIndex;
                StartForecastLerp();
            }
        }

        // On the first in-range frame only the hand height is recorded, so the next difference
        // doesn't include the jump from an earlier hand position.
        if (inputBegan)
        {
            lastY = RealsenseCalibrator.Instance.GetWorldPos(0).y;
            return;
        }
        else if (thereIsInput)
        {
            float currentY = RealsenseCalibrator.Instance.GetWorldPos(0).y;
            float diffY = currentY - lastY;
            lastY = currentY;

            movedCarousel = true;

            // Motion below the threshold per second counts as still: with threshold 2 at 60 fps,
            // changes under about 0.033 units per frame are discarded and don't mark the carousel
            // as moved.
            if (Mathf.Abs(diffY) < (forecastMoveThreshold * Time.deltaTime))
            {
                diffY = 0f;
                movedCarousel = false;
            }

            // With drag 0.95, about 36% of this velocity remains after 20 physics steps.
            yVelocity += diffY * scrollSpeed * Time.deltaTime;
        }

        // While fast, the carousel moves freely; once speed is 0.1 or below it snaps, but only
        // after hand motion with the hand now out of range, or after a button step.
        if (Mathf.Abs(yVelocity) > 0.1f)
        {
            transform.localPosition += new Vector3(0f, yVelocity, 0f);
        }
        else if ((movedCarousel && !thereIsInput) || buttonMove)
        {
            // The first slow frame captures the start and target positions; later frames advance
            // the lerp over moveTime.
            if (!startLerp)
            {
                StartForecastLerp();
            }
            else
            {
                moveTimer += Time.deltaTime;
                float progress = Mathf.Clamp01(moveTimer / moveTime);
                rTrans.anchoredPosition3D = Vector3.Lerp(lerpStartPos, lerpTarget, progress);

                // Clamp01 makes progress exactly 1 at the end, so this equality test is reached.
                if (progress == 1f)
                {
                    movedCarousel = false;
                    startLerp = false;
                    buttonMove = false;
                    moveTimer = 0;

                    SetVisuals.GetInstance().ChangeForecastShowing(viewIndex);

                    // Re-reading the hand height keeps the snap's own movement out of the next
                    // difference.
                    if (thereIsInput)
                    {
                        lastY = RealsenseCalibrator.Instance.GetWorldPos(0).y;
                    }
                }
            }
        }
    }

    private void HandleRangeDetection(Vector3 pos)
    {
        // The first in-range frame sets inputBegan and each later one sets thereIsInput; leaving
        // range clears both.
        if (RealsenseCalibrator.Instance.InRange(pos, new Vector3(3, -0.4f, 1), new Vector3(3, 4, 2.5f)))
        {
            if (!inputBegan && !thereIsInput)
            {
                inputBegan = true;
            }
            else
            {
                thereIsInput = true;
                inputBegan = false;
            }
        }
        else
        {
            inputBegan = false;
            thereIsInput = false;
        }
    }

    /// <summary>
    /// Queues a snap to the first entry, which starts once TrackInput sees low velocity.
    /// </summary>
    public void SetForecastToTop()
    {
        viewIndex = 0;
        buttonMove = true;
    }

    private void StartForecastLerp()
    {
        if (!buttonMove)
        {
            // Hand-driven snaps pick the nearest entry from the current height, clamped to the
            // child range: with startYOffset 0 and yJump 0.08, a height of 0.13 gives 1.625, which
            // rounds to 2.
            viewIndex = Mathf.Clamp(Mathf.RoundToInt((rTrans.anchoredPosition3D.y - startYOffset) / yJump), 0, transform.childCount - 1);
        }
        moveTimer = 0f;
        lerpStartPos = rTrans.anchoredPosition3D;
        // Raising the carousel by one spacing per index brings entry i, placed i spacings down, to
        // the starting offset.
        lerpTarget = new Vector3(0f, yJump * viewIndex + startYOffset, 0f);
        startLerp = true;
    }

    private void FixedUpdate()
    {
        // Damping runs at the fixed physics rate, not once per rendered frame.
        yVelocity *= drag;
    }
}
