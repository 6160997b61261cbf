/*
 * Draws the pen stroke of the current recording as a UI line and fades it out when the recording
 * stops. It listens to the same recording-state and sample events as the recorder, from both
 * CanvasManager and FXServer. A Start event claims the line for its sender, and only samples from
 * that sender add points. UpdateLine turns each normalized sample back into a point relative to
 * the line renderer's rect, reversing the conversion in CanvasManager.Update. Stop begins a
 * one-second fade to transparent, Cancel hides the line at once, and the next Start clears the
 * points and restores full opacity.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

public class CanvasLineManager : SingletonMonoBehaviour<CanvasLineManager>
{
    /// <summary>
    /// The sender that owns the current stroke, or null when no stroke is being drawn; a Start from
    /// another sender is ignored until Stop or Cancel clears it.
    /// </summary>
    object _sender;

    [HideInInspector]
    public RetinaScaler RetinaScaler;
    public UILineRenderer UiLineRenderer;
    /// <summary>
    /// True from Start until Stop or Cancel; UpdateLine adds no points while it is false.
    /// </summary>
    bool _isUpdating;
    /// <summary>
    /// The fade enumerator, kept so that a new Start can halt a fade that is still running.
    /// </summary>
    System.Collections.IEnumerator _fader;

    #region Initialization

    /// <summary>
    /// Takes the last RetinaScaler that GetComponentsInParent returns; with none found,
    /// RetinaScaler stays null.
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
        // The fade is prepared here but not started; only StopDrawingLine starts a fade.
        _fader = FadeTo(0.0f, 1.0f); // Transparent over 1 second
    }

    #endregion

    #region Line Drawing

    public void StartDrawingLine(object sender)
    {
        if (_sender == null)
        {
            _sender = sender;
            // Clears the previous stroke by giving the renderer an empty point array.
            var listPoint = new System.Collections.Generic.List<Vector2>();
            UiLineRenderer.Points = listPoint.ToArray();
            // Halts a fade left over from the last stroke so it cannot lower the alpha that is
            // reset below.
            StopCoroutine(_fader);
            var col = UiLineRenderer.color;
            col.a = 1;
            UiLineRenderer.color = col;
            _isUpdating = true;
        }
    }
    
    public void UpdateLine(Vector3 position)
    {
        if (_isUpdating)
        {
            // Example with a rect 800 wide and 600 high, ScaleFactor 2, position (100, 1300) and
            // CanvasScale 10: the canvas is 1600 by 1200 and centerCorner is (900, 700). Sample
            // (5, 0) becomes (0.5, 0), then (400, 0), then (1300, 700), then (1200, -600) from the
            // corner, and finally the point (600, -300).
            Vector3 corner = UiLineRenderer.rectTransform.position;
            float canvasWidth = UiLineRenderer.rectTransform.rect.width * RetinaScaler.ScaleFactor;
            float canvasHeight = UiLineRenderer.rectTransform.rect.height * RetinaScaler.ScaleFactor;
            Vector3 centerCorner = corner + new Vector3(canvasWidth / 2, -(canvasHeight / 2), 0);
            // Dividing by CanvasScale gives a position in units of half the canvas width from its
            // center.
            Vector3 isolatedCenterMousePosition = position / SingletonMonoBehaviour<CanvasManager>.Instance.CanvasScale;
            Vector3 mousePositionScaled = isolatedCenterMousePosition * (canvasWidth / 2);
            Vector3 mousePositionScaledCenter = mousePositionScaled + centerCorner;
            Vector3 position2D = mousePositionScaledCenter - corner;
            Vector2 position2DScaled = position2D / RetinaScaler.ScaleFactor;

            // Copies the current points, appends the new one and assigns the whole array back, so
            // each sample copies the stroke so far.
            var list = new System.Collections.Generic.List<Vector2>(UiLineRenderer.Points);
            list.Add(position2DScaled);

            UiLineRenderer.Points = list.ToArray();
        }        
    }

    public void StopDrawingLine(object sender)
    {
        _sender = null;
        _isUpdating = false;
        // A new enumerator is needed for each fade, and it reads the line's alpha only when it
        // first runs.
        _fader = FadeTo(0.0f, 1.0f); // Transparent over 1 second
        StartCoroutine(_fader);
    }

    /// <summary>
    /// Hides the stroke at once instead of fading it; the points stay until the next Start clears
    /// them.
    /// </summary>
    public void CancelDrawingLine(object sender)
    {
        _sender = null;
        _isUpdating = false;
        var col = UiLineRenderer.color;
        col.a = 0;
        UiLineRenderer.color = col;
    }

    /// <summary>
    /// Each frame t grows by deltaTime divided by fadeLenght, and alpha is lerped from the value
    /// read on the first step toward endAlpha.
    /// </summary>
    System.Collections.IEnumerator FadeTo(float endAlpha, float fadeLenght)
    {
        // Cache the current alpha
        float currentAlpha = UiLineRenderer.color.a;

        // Iterate over the time we have
        for (float t = 0.0f; t < 1.0f; t += Time.deltaTime / fadeLenght)
        {
            // Create a color with a modified alpha (to avoid allocating a new one every frame
            Color fadedColor = UiLineRenderer.color;
            fadedColor.a = Mathf.Lerp(currentAlpha, endAlpha, t);

            // The loop exits before t reaches 1, so an alpha below 0.1 is snapped to 0; a fade
            // from 1 to 0 therefore ends fully transparent.
            if (fadedColor.a < 0.1f)
            {
                fadedColor.a = 0.0f;
            }

            // Set the color 
            UiLineRenderer.color = fadedColor;

            // Await the next frame
            yield return null;
        }
    }

    #endregion

    #region Events

    /// <summary>
    /// Mouse strokes and FXServer strokes go to the same handlers, and OnDisable removes each of
    /// these handlers again.
    /// </summary>
    public void OnEnable()
    {
        // Add listeners to world-based events
        CanvasManager.OnRecordingStateChangeReceived += CanvasManager_OnRecordingStateChangeReceived;
        CanvasManager.OnPositionSampleReceived += CanvasManager_OnPositionSampleReceived;
        CanvasManager.OnWorldSpaceSampleReceived += CanvasManager_OnWorldSpaceSampleReceived;

        // Add listeners to Hydra-based events
        FXServer.OnScaleChangeReceived += FXServer_OnScaleChangeReceived;
        FXServer.OnRecordingStateChangeReceived += CanvasManager_OnRecordingStateChangeReceived;
        FXServer.OnPositionSampleReceived += CanvasManager_OnPositionSampleReceived;
        FXServer.OnWorldSpaceSampleReceived += CanvasManager_OnWorldSpaceSampleReceived;
    }

    private void FXServer_OnScaleChangeReceived(object sender, ScaleChange scaleChange)
    {
        // Passes FXServer's scale to CanvasManager, whose setter also updates the scale dropdown.
        SingletonMonoBehaviour<CanvasManager>.Instance.CanvasScale = scaleChange.Scale;
    }

    private void CanvasManager_OnRecordingStateChangeReceived(object sender, RecordingStateChange recordingStateChange)
    {
        // Any RecordingState without a case here is ignored.
        switch (recordingStateChange.RecordingState)
        {
            case RecordingState.Start:
                {
                    StartDrawingLine(sender);
                    break;
                }

            case RecordingState.Stop:
                {
                    StopDrawingLine(sender);
                    break;
                }

            case RecordingState.Cancel:
                {
                    CancelDrawingLine(sender);
                    break;
                }
        }
    }

    private void CanvasManager_OnPositionSampleReceived(object sender, RecordingPositionSample position2DSample)
    {
        // Reference comparison: a sample from any sender other than the one that started the
        // stroke is dropped.
        if (sender == _sender)
        {
            UpdateLine(position2DSample.Position);
        }
    }

    private void CanvasManager_OnWorldSpaceSampleReceived(object sender, RecordingWorldSpaceSample position3DSample)
    {
        if (sender == _sender)
        {
            UpdateLine(position3DSample.Position);
        }
    }

    public void OnDisable()
    {
        // Remove listeners from world-based events
        CanvasManager.OnRecordingStateChangeReceived -= CanvasManager_OnRecordingStateChangeReceived;
        CanvasManager.OnPositionSampleReceived -= CanvasManager_OnPositionSampleReceived;
        CanvasManager.OnWorldSpaceSampleReceived -= CanvasManager_OnWorldSpaceSampleReceived;

        // Remove listeners from Hydra-based events
        FXServer.OnScaleChangeReceived -= FXServer_OnScaleChangeReceived;
        FXServer.OnRecordingStateChangeReceived -= CanvasManager_OnRecordingStateChangeReceived;
        FXServer.OnPositionSampleReceived -= CanvasManager_OnPositionSampleReceived;
        FXServer.OnWorldSpaceSampleReceived -= CanvasManager_OnWorldSpaceSampleReceived;
    }

    #endregion
}
