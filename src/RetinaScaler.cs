using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Retina scaler.
/// 
///  Sets the scaling properties of the canvas to match the physical DPI of the
///  device, based on default DPI values for the platform.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(CanvasScaler))]
public class RetinaScaler : MonoBehaviour {

    /// <summary>
    /// Set in Awake. The conversion methods below divide or multiply by it.
    /// </summary>
    [HideInInspector]
    public float ScaleFactor;

    /// <summary>
    /// ExecuteInEditMode makes this run in the editor as well, so the edit-time canvas uses the
    /// same scale.
    /// </summary>
    private void Awake() {
        float defaultDPI = 96f;

        // On macOS the baseline is 135 dpi and the factor never drops below 1: 270 dpi gives 2,
        // and 110 dpi gives 1. Elsewhere the baseline is 96 with no floor: 144 dpi gives 1.5, and
        // 72 dpi gives 0.75.
        if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor) {
            defaultDPI = 135f;

            // To keep from up-scaling on monitors greater than 135dpi
            if (Screen.dpi > defaultDPI) {
                ScaleFactor = Screen.dpi / defaultDPI;
            }
            else {
                ScaleFactor = 1f;
            }
        }
        else {
            // Thus scale factor becomes the difference of the defaultDpi from the screen's dpi; an
            // unknown dpi, reported as 0, keeps the factor at 1.
            ScaleFactor = Screen.dpi > 0 ? Screen.dpi / defaultDPI : 1f;
        }
        var canvasScaler = GetComponent<CanvasScaler>();
        canvasScaler.scaleFactor = ScaleFactor;

        // Ensure that 100 unity units is 100 pixels wide
        canvasScaler.referencePixelsPerUnit = 100f;

        Debug.Log("Updated the scale factor to " + ScaleFactor + " based on the current DPI of " + Screen.dpi);
    }

    /// <summary>
    /// Returns the unity value to the retina display unit
    /// </summary>
    /// <param name="value">Value.</param>
    public float RetinaToScreen(float value) {
        // With a factor of 1.5, 30 becomes 20, and ScreenToRetina turns 20 back into 30.
        return value / ScaleFactor;
    }

    /// <summary>
    /// Returns the unity vector to the retina display unit
    /// </summary>
    /// <param name="value">Value.</param>
    public Vector3 RetinaToScreen(Vector3 value) {
        return value / ScaleFactor;
    }

    /// <summary>
    /// Returns the retina display unit to the unity value
    /// </summary>
    /// <param name="value">Value.</param>
    public float ScreenToRetina(float value) {
        return value * ScaleFactor;
    }
}
