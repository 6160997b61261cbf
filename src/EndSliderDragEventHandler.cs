/// <summary>
/// Callback that receives a float value when a slider drag ends.
/// </summary>
public delegate void EndSliderDragEventHandler(float value);
