/*
 * Turns mouse presses on the canvas into recordings and broadcasts them as static events. A
 * pointer down resets the stopwatch and raises a Start state change. While the button stays down,
 * Update samples the mouse each frame, normalizes it against the line renderer's rect, multiplies
 * it by CanvasScale and raises a position sample. Pointer up raises Stop. CanvasScale is shared
 * with the scale dropdown: choosing an option sets the scale, and setting the scale selects the
 * matching option. Listeners receive every event with this instance as sender.
 */
using System.Diagnostics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class CanvasManager : SingletonMonoBehaviour<CanvasManager>
{
    [HideInInspector]
    public RetinaScaler RetinaScaler;
    public UILineRenderer UiLineRenderer;
    [SerializeField]
    private Dropdown _scaleDropdown;

    private bool _isMouseDown;
    /// <summary>
    /// The line renderer taken from CanvasLineManager; Update looks it up again whenever this is
    /// null.
    /// </summary>
    private UILineRenderer _uiLineRenderer;
    /// <summary>
    /// Measures the time since pointer down and supplies each sample's timestamp.
    /// </summary>
    private Stopwatch _timer = new Stopwatch();
    /// <summary>
    /// Multiplier for normalized positions; the dropdown shows it through labels such as "1 m".
    /// </summary>
    private float _canvasScale = 1;

    public float CanvasScale
    {
        get
        {
            return _canvasScale;
        }
        set
        {
            // Only a changed value refreshes the dropdown, so a change that came from the dropdown
            // does not reselect the option that caused it.
            if (_canvasScale != value)
            {
                _canvasScale = value;
                SilentlySetScaleDropdown();
            }
        }
    }

    #region Initialization

    /// <summary>
    /// Same lookup as CanvasLineManager.Awake, using the UiLineRenderer set on this component.
    /// </summary>
    public override void Awake()
    {
        RetinaScaler[] retinaScalers = UiLineRenderer.gameObject.GetComponentsInParent<RetinaScaler>();

        if (retinaScalers.Length > 0)
        {
            RetinaScaler = retinaScalers[retinaScalers.Length - 1];
        }
    }

    void Start()
    {
        SilentlySetScaleDropdown();
        // The listener ignores the index argument and rereads the selected option's text instead.
        _scaleDropdown.onValueChanged.AddListener((int value) => { ScaleDropdown_onValueChanged(); });
    }

    void SilentlySetScaleDropdown()
    {
        // Selects the first option whose text matches the label for CanvasScale; if no option
        // matches, the selection is left unchanged.
        for (int i = 0; i < _scaleDropdown.options.Count; i++)
        {
            if (_scaleDropdown.options[i].text == GetStringFromCanvasScale(CanvasScale))
            {
                _scaleDropdown.SetSilently(i);
                break;
            }
        }
    }

    #endregion

    #region Scale

    public float GetCanvasScaleFromString(string canvasString)
    {
        // Unknown labels give 1, the same scale as "1 m".
        if (canvasString == "10 cm") return 0.1f;
        if (canvasString == "1 m") return 1.0f;
        if (canvasString == "10 m") return 10.0f;
        if (canvasString == "100 m") return 100.0f;

        return 1;
    }

    public string GetStringFromCanvasScale(float canvasScale)
    {
        // These are exact float comparisons, so only these four values get their own label; any
        // other scale, such as one set from FXServer, shows as "1 m" while CanvasScale keeps its
        // value.
        if (canvasScale == 0.1f) return "10 cm";
        if (canvasScale == 1.0f) return "1 m";
        if (canvasScale == 10.0f) return "10 m";
        if (canvasScale == 100.0f) return "100 m";

        return "1 m";
    }

    public void ScaleDropdown_onValueChanged()
    {
        string dropdownString = _scaleDropdown.options[_scaleDropdown.value].text;
        float scale = GetCanvasScaleFromString(dropdownString);
        CanvasScale = scale;
    }

    #endregion

    #region Pencil

    private void Update()
    {
        // Samples once per frame for as long as the button stays down, whether or not the pointer
        // is still over the canvas.
        if (_isMouseDown)
        {
            // The line renderer may have been destroyed since it was last used,
            // so look it up again if needed.
            if (_uiLineRenderer == null)
            {
                _uiLineRenderer = CanvasLineManager.Instance.UiLineRenderer;
            }

            if (_uiLineRenderer != null)
            {
                // TimeSpan ticks are 100 ns long, so dividing by 10,000,000 gives seconds;
                // 25,000,000 ticks become 2.5.
                float time = _timer.Elapsed.Ticks;
                time /= 10000000.0f;

                // Example with a rect 800 by 600, ScaleFactor 2 and position (100, 1300):
                // canvasWidth is 1600 and centerCorner is (900, 700). Mouse (1300, 700) gives
                // (400, 0), then (0.5, 0) after dividing by the half width of 800, then (5, 0) at
                // CanvasScale 10. Both axes are divided by half the width, so the aspect ratio is
                // kept.
                Vector3 corner = _uiLineRenderer.rectTransform.position;
                float canvasWidth = _uiLineRenderer.rectTransform.rect.width * RetinaScaler.ScaleFactor;
                float canvasHeight = _uiLineRenderer.rectTransform.rect.height * RetinaScaler.ScaleFactor;
                Vector3 centerCorner = corner + new Vector3(canvasWidth / 2, -(canvasHeight / 2), 0);
                Vector3 mousePosition = UnityEngine.Input.mousePosition;
                Vector3 position2D = mousePosition - centerCorner;
                Vector3 isolatedCenterMousePosition = position2D / (canvasWidth / 2);
                Vector3 mousePositionScaled = isolatedCenterMousePosition * CanvasScale;

                // Listeners that compare senders accept this sample only if they took this
                // instance as sender when Start was raised.
                Position2DSampleReceived(new RecordingPositionSample(mousePositionScaled, time));
            }
        }
    }

    public void OnPointerEnter(BaseEventData baseEventData)
    {
        CursorManager.Instance.SetCursor(CursorShape.Cross);
    }

    public void OnPointerExit(BaseEventData baseEventData)
    {
        CursorManager.Instance.SetCursor(CursorShape.Default);
    }

    public void OnPointerDown(BaseEventData baseEventData)
    {
        // CreatePencil runs before the flag is set, so the Start event reaches listeners before
        // Update can send the first sample.
        CreatePencil();
        _isMouseDown = true;
    }

    public void OnPointerUp(BaseEventData baseEventData)
    {
        // Stop is raised before the flag clears, and Update does not run in between, so no sample
        // follows the Stop.
        DestroyPencil();
        _isMouseDown = false;
    }

    private void CreatePencil()
    {
        _timer.Reset();
        _timer.Start();
        RecordingStateChangeReceived(new RecordingStateChange(RecordingState.Start));
    }

    private void DestroyPencil()
    {
        // The Stop broadcast runs its handlers, including the one that saves the recording, before
        // the timer stops.
        RecordingStateChangeReceived(new RecordingStateChange(RecordingState.Stop));
        _timer.Stop();
    }

    #endregion

    #region Event Handlers

    public delegate void RecordingStateChangeEvent(object sender, RecordingStateChange recordingStateChange);
    public static event RecordingStateChangeEvent OnRecordingStateChangeReceived;
    public void RecordingStateChangeReceived(RecordingStateChange recordingStateChange)
    {
        // The null check keeps an event with no subscribers from being invoked, which would throw;
        // each raiser below does the same.
        if (OnRecordingStateChangeReceived != null)
        {
            // Broadcast to all listeners that a recording state change has been received
            OnRecordingStateChangeReceived(this, recordingStateChange);
        }
    }

    public delegate void MessageStringEvent(object sender, MessageString messageString);
    public static event MessageStringEvent OnMessageStringReceived;
    public void MessageStringReceived(MessageString messageString)
    {
        if (OnMessageStringReceived != null)
        {
            // Broadcast to all listeners that a message string has been received
            OnMessageStringReceived(this, messageString);
        }
    }

    public delegate void ValueSampleEvent(object sender, RecordingValueSample valueSample);
    public static event ValueSampleEvent OnValueSampleReceived;
    public void ValueSampleReceived(RecordingValueSample valueSample)
    {
        if (OnValueSampleReceived != null)
        {
            // Broadcast to all listeners that a value sample has been sent
            OnValueSampleReceived(this, valueSample);
        }
    }

    public delegate void PositionSampleEvent(object sender, RecordingPositionSample position2DSample);
    public static event PositionSampleEvent OnPositionSampleReceived;
    public void Position2DSampleReceived(RecordingPositionSample position2DSample)
    {
        if (OnPositionSampleReceived != null)
        {
            // Broadcast to all listeners that a 2D position sample has been sent
            OnPositionSampleReceived(this, position2DSample);
        }
    }

    public delegate void WorldSpaceSampleEvent(object sender, RecordingWorldSpaceSample position3DSample);
    public static event WorldSpaceSampleEvent OnWorldSpaceSampleReceived;
    public void Position3DSampleReceived(RecordingWorldSpaceSample position3DSample)
    {
        if (OnWorldSpaceSampleReceived != null)
        {
            // Broadcast to all listeners that a 3D position sample has been sent
            OnWorldSpaceSampleReceived(this, position3DSample);
        }
    }

    #endregion

}
