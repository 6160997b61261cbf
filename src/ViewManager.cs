#region IncsOnly
using System;
using GridFramework;
using GridFramework.Rendering;
using GridFramework.Renderers;
using GridFramework.Renderers.Rectangular;
#endregion

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// This class creates the triPlanar grids, and manages the camera.
/// </summary>
public partial class ViewManager : SingletonMonoBehaviour<ViewManager>
{
	#region Exposed variales

	/// <summary>
	/// The rotation speed of the camera.
	/// </summary>
	[SerializeField]
	private float _turnSpeed = 50f;

	/// <summary>
	/// The size of the grid plane.
	/// Determines the distance from its centre to each corner, and thus its initial size.
	/// </summary>
	[SerializeField]
	private float _gridSize = 10f;
	/// <summary>
	/// The minimum size of the orthographic camera, when zooming in.
	/// </summary>
	[SerializeField]
	private float _minimumOrthographicSize = 1f;
	
	/// <summary>
	/// The maximum size of the orthographic camera, when zooming out.
	/// </summary>
	[SerializeField]
	private float _maximumOrthographicSize = 20f;

	/// <summary>
	/// Seconds allowed between two stationary clicks for the second one to count as a double-click;
	/// it is not serialized, so it keeps this value.
	/// </summary>
	private float _doubleClickSpeed = 0.5f;

	/// <summary>
	/// The line resolution. Determines how many subdivisions are in the line.
	/// </summary>
	[SerializeField]
	private float _lineResolution = 1f/60f;

	/// <summary>
	/// The time to spend on drawing the line per frame, in seconds.
	/// </summary>
	[SerializeField]
	private float _timeToSpendOnLineUpdates = 1f/60f;

	#endregion Exposed variables

	#region UI variables

	/// <summary>
	/// The outermost retina scaler above the view panel.
	/// </summary>
	[HideInInspector]
	public RetinaScaler RetinaScaler;

	/// <summary>
	/// The RectTransform object of the panel housing the view.
	/// </summary>
	[SerializeField]
	private RectTransform _viewRectTransform;

	/// <summary>
	/// The UI button for resetting the active camera.
	/// </summary>
	[SerializeField]
	private Button _resetCurrentCameraButton;

	#endregion UI variables

	#region Private variables

	/// <summary>
	/// A copy of the reference to the document model.
	/// </summary>
	private DocumentModel _currentDocument;

	/// <summary>
	/// A copy of the reference to the sequence model.
	/// </summary>
	private SequenceModel _currentSequence;

	/// <summary>
	/// The camera dropdown.
	/// </summary>
	[SerializeField]
	private FXUIDropdown _cameraDropdown;

	/// <summary>
	/// The plane for rendering the XY perspective.
	/// </summary>
	private Parallelepiped _xyPlane;
	/// <summary>
	/// The plane for rendering the YZ perspective.
	/// </summary>
	private Parallelepiped _yzPlane;
	/// <summary>
	/// The plane for rendering the XZ perspective.
	/// </summary>
	private Parallelepiped _xzPlane;

	/// <summary>
	/// Has a single-click occurred?, for use in double-click arbitration.
	/// </summary>
	bool _oneClick;
	/// <summary>
	/// Is the double-click timer running?, for use in double-click arbitration.
	/// </summary>
	bool _isTimerRunning;
	/// <summary>
	/// The double-click timer, for use in double-click arbitration.
	/// </summary>
	float _timerForDoubleClick;

	/// <summary>
	/// The solid line renderer object.
	/// </summary>
	SolidLineRenderer _solidLineRenderer;

	

	#endregion Private variables

	#region Line refresh variables

	/// <summary>
	/// Has the line render already been initialized? if it is false, the line render will be initialized in the next Update.
	/// </summary>
	private bool _lineNeedsRefresh = false;

	/// <summary>
	/// Shader for the line material, created once in CreateSolidLineRenderer.
	/// </summary>
	[SerializeField]
	Shader _shader;

	/// <summary>
	/// Sequence time of the next line sample, and of the next bounds sample while bounds are being
	/// scanned; 0 means the first point has not been drawn yet.
	/// </summary>
	private float _currentRenderIncrement;
	/// <summary>
	/// Wall-clock seconds spent on the current line so far, across frames, reported in milliseconds
	/// when the line is finished.
	/// </summary>
	private float _lastRenderTotalTime;

	/// <summary>
	/// Position and rotation marker; hidden until a sequence exists, and scaled to a tenth of the
	/// path's largest extent.
	/// </summary>
	[SerializeField]
	GameObject _gizmo;

	#endregion Line refresh variables

	#region Monobehaviour functions

	/// <summary>
	/// Awake is called when the script instance is being loaded.
	/// </summary>
	public override void Awake()
	{
		// Parent lookup returns the nearest scaler first, so the last element is the outermost
		// one.
		RetinaScaler[] scalers = _viewRectTransform.gameObject.GetComponentsInParent<RetinaScaler>();

		// If no scaler is found, RetinaScaler stays null and OnPointerUp will throw on its first
		// call.
		if (scalers.Length > 0)
		{
			RetinaScaler = scalers[scalers.Length - 1];
		}
	}

	/// <summary>
	/// Start is called on the frame when a script is enabled just before any of the Update methods is called the first time.
	/// </summary>
	private void Start()
	{
		//For the aspect ratio to remain accurate, while it is cached, the view manager rect transform parent CanvasScaler
		//has to have the "Match Width or Height" property set to "Width"

		if (_resetCurrentCameraButton != null)
		{
			_resetCurrentCameraButton.onClick.AddListener(() =>
			{
				ResetCurrentCameraButton_onClick();
			});
		}

		// Hidden until RedrawIndicator finds a sequence.
		_gizmo.SetActive(false);

		// The renderer must exist before a document event triggers InitializeLineRefresh.
		CreateSolidLineRenderer();
		// Grids must exist before SwitchCamera enables one of them.
		CreateGrids();
		BuildCameraDropdown();

		// Delayed so that the UI layout has positioned the view panel before its corners are read.
		Invoke("UpdateCameraPixelRect", 0.01f);
	}

	/// <summary>
	/// Update is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	private void Update()
	{
		if (_lineNeedsRefresh)
		{
			// The first sample is always drawn so the line has a starting point, even when later
			// samples repeat it.
			if (_currentRenderIncrement == 0f)
			{
				//First point
				this._lastInterpolatedPosition = Interpolate.GetSequenceAtTime(_currentSequence, _currentRenderIncrement).Position;
				_solidLineRenderer.UpdateLine(_lastInterpolatedPosition);
				_currentRenderIncrement += _lineResolution;
			}
			float timeStart = Time.realtimeSinceStartup;
			float timeCovered = 0f;
			// Samples until the per-frame time budget runs out, so a long sequence is drawn over
			// several frames. Time is read before each sample, so one sample may run past the
			// budget. With the default 1/60 s resolution, a 10 s sequence gives about 600 samples.
			while (timeCovered < _timeToSpendOnLineUpdates)
			{
				//Set time
				timeCovered = Time.realtimeSinceStartup - timeStart;
				if (_currentRenderIncrement < _currentSequence.Duration)
				{
					Vector3 newValue = Interpolate.GetSequenceAtTime(_currentSequence, _currentRenderIncrement).Position;
					// Repeated positions (the object standing still) add no vertices.
					if (newValue != this._lastInterpolatedPosition)
					{
						_solidLineRenderer.UpdateLine(newValue);
						this._lastInterpolatedPosition = newValue;
					}

					_currentRenderIncrement += _lineResolution;
				}
				else
				{
					// Cleared first so the finished line is not redrawn on the next frame.
					_lineNeedsRefresh = false;
					_solidLineRenderer.FinishLine();
					//The last step before GPU updates. At the end of an update, SetVerticesDirty gets called for both shape and texture.
					int totalTime = (int)(_lastRenderTotalTime * 1000f);

					MessageManager.Instance.New(MessagePriority.Information, "Line geometry creation and rendering took " + totalTime.ToString() + " ms");
					break;
				}
			}
			// Adds this frame's time after the finishing branch has built its message, so the last
			// frame is left out of the reported total.
			_lastRenderTotalTime += timeCovered;
		}
	}

	#endregion Monobehaviour functions

	/// <summary>
	/// Clears the line, avoiding time spent on removal by resetting the position count.
	/// </summary>
	public void InitializeLineRefresh()
	{
		// Stops Update from drawing while the bounds are recomputed; a refresh already under
		// way is abandoned, also when there is no sequence left to draw.
		_lineNeedsRefresh = false;
		_solidLineRenderer.ClearLine();
		if (_currentSequence != null)
		{
			_lastRenderTotalTime = 0f;
			float start = Time.realtimeSinceStartup;
			_currentRenderIncrement = 0f;

			//We use a coarse estimate of bounds by testing every fourth position. This means our bounds might not be accurate,
			//but should only become too large, not undersized, which only affects performance.
			Vector3 maxBounds = Interpolate.GetSequenceAtTime(_currentSequence, _currentRenderIncrement).Position;

			Vector3 minBounds = maxBounds;
			Vector3 position = maxBounds;

			//Points to test per increment. We use 4x _lineResolution because it is sufficiently accurate.
			float testIncrement = this._lineResolution * 4f; 

			// Bounds are sampled at 4x the drawing step: a quarter of the work, at the cost of
			// possibly missing short peaks between samples.
			_currentRenderIncrement += testIncrement;

			while (_currentRenderIncrement < _currentSequence.Duration)
			{
				position = Interpolate.GetSequenceAtTime(_currentSequence, _currentRenderIncrement).Position;
				//Get max and min bounds for x, y, z components:
				maxBounds.x = Mathf.Max(maxBounds.x, position.x);
				maxBounds.y = Mathf.Max(maxBounds.y, position.y);
				maxBounds.z = Mathf.Max(maxBounds.z, position.z);

				minBounds.x = Mathf.Min(minBounds.x, position.x);
				minBounds.y = Mathf.Min(minBounds.y, position.y);
				minBounds.z = Mathf.Min(minBounds.z, position.z);

				_currentRenderIncrement += testIncrement;
			}

			Vector3 size = maxBounds - minBounds;

			// The largest extent on any axis sets the scale. For example, a path spanning 40 units
			// gives a line width of 0.2 and a marker size of 4. A static path gives 0, so both the
			// line and the marker become zero-sized.
			float maxBound = Math.Max(size.x, Math.Max(size.y, size.z));

			_solidLineRenderer.LineSize = maxBound / 200f;
			float gizmoSize = maxBound / 10f;
			_gizmo.transform.localScale = new Vector3(gizmoSize, gizmoSize, gizmoSize);

			// Reset so that Update draws its first point at time zero.
			_currentRenderIncrement = 0f;

			_lastRenderTotalTime += Time.realtimeSinceStartup - start;

			// Set last, once the bounds and sizes are ready; drawing starts on the next Update.
			_lineNeedsRefresh = true;
		}
	}

	/// <summary>
	/// Moves the marker to the sequence's current time index and shows it, or hides it when there
	/// is no sequence.
	/// </summary>
	private void RedrawIndicator()
	{
		if (_currentSequence != null)
		{
			TransformObject transformObject = Interpolate.GetSequenceAtTime(_currentSequence, _currentSequence.CurrentTimeIndex);

			_gizmo.transform.position = transformObject.Position;
			_gizmo.transform.eulerAngles = transformObject.Rotation;

			_gizmo.SetActive(true);
		}
		else
		{
			_gizmo.SetActive(false);
		}
	}

	/// <summary>
	/// Creates the solid line renderer object.
	/// </summary>
	private void CreateSolidLineRenderer()
	{
		GameObject renderObject = new GameObject();
		renderObject.name = "SolidLineRenderer";

		this._solidLineRenderer = renderObject.AddComponent<SolidLineRenderer>();

		var material = new Material(_shader);
		material.color = FXUIStyle.GetColor(FXColor.Selection);
		this._solidLineRenderer.Material = material;
		
	}

	#region UI functions

	/// <summary>
	/// Builds the camera dropdown.
	/// </summary>
	private void BuildCameraDropdown()
	{
		// With no document open, the dropdown is hidden and left unbuilt.
		if (_currentDocument == null)
		{
			_cameraDropdown.gameObject.SetActive(false);
			return;
		}

		_cameraDropdown.Reset();

		foreach (var cameraModel in _currentDocument.CameraModelList)
		{
			string orientationString = Enum.GetName(typeof(CameraOrientation), cameraModel.CameraOrientation);
			string title = orientationString;

			_cameraDropdown.AddDropdownOption(title, orientationString);

			// Selects the active camera's entry without firing the callback, so building the list
			// does not change the active camera.
			if (cameraModel == _currentDocument.ActiveCamera)
			{
				_cameraDropdown.SilentlySetByCallbackString(orientationString);
			}
		}

		// Registered only after the options and the selection are in place.
		_cameraDropdown.SetCallback(CameraCallback);
		_cameraDropdown.gameObject.SetActive(true);
	}

	/// <summary>
	/// A list of dropdown values and function callbacks relating to changing camera.
	/// </summary>
	/// <param name="callbackString">Callback string.</param>
	public void CameraCallback(string callbackString)
	{
		foreach (var camera in _currentDocument.CameraModelList)
		{
			// Dropdown entries are keyed by orientation name, so if two cameras share an
			// orientation, only the first is reachable.
			if ((Enum.GetName(typeof(CameraOrientation), camera.CameraOrientation)) == (callbackString))
			{
				_currentDocument.ActiveCamera = camera;
				break;
			}
		}
	}

	/// <summary>
	/// Resets the current orthographic camera.
	/// </summary>
	private void ResetCurrentCameraButton_onClick()
	{
		if (_currentDocument == null)
		{
			return;
		}

		var cameraModel = _currentDocument.ActiveCamera;
		// Resetting the model alone does not move the scene camera; SwitchCamera applies the
		// restored values.
		cameraModel.Reset();
		SwitchCamera(cameraModel);
	}

	/// <summary>
	/// Converts 3d space world corners to a screen point for orthographic camera AR correctness.
	/// </summary>
	public void UpdateCameraPixelRect()
	{
		Vector3[] worldCorners = new Vector3[4];
		this._viewRectTransform.GetWorldCorners(worldCorners);

		if (Camera.main != null)
		{
			// Restricts the main camera's rendering to the view panel's screen area. This assumes
			// the panel's world corners are in screen pixels, as with a screen-space overlay
			// canvas.
			Camera.main.pixelRect = new Rect(worldCorners[0].x, worldCorners[0].y, worldCorners[2].x - worldCorners[0].x, worldCorners[2].y - worldCorners[0].y);
		}

		//Corner order:
		//0: bottom left
		//1: top left
		//2: top right
		//3: bottom right
	}

	#endregion UI functions

	#region GridManager functions

	/// <summary>
	/// Build the grid rectangular objects.
	/// </summary>
	private void CreateGrids()
	{
		GameObject gridObject = new GameObject();
		gridObject.name = "GridObject";

		//XY plane
		_xyPlane = gridObject.AddComponent<Parallelepiped>();
		// Each grid is a flat box spanning -_gridSize..+_gridSize on its two axes, with zero
		// thickness on the third. The default gives 20x20 units.
		_xyPlane.From = new Vector3(-this._gridSize, -this._gridSize, 0f);
		_xyPlane.To = new Vector3(this._gridSize, this._gridSize, 0f);
		Color color = new Color(1f, 0.5f, 0.5f, 0.5f);
		_xyPlane.ColorX = _xyPlane.ColorY = _xyPlane.ColorZ = color;
		// All grids start disabled; SwitchCamera enables the one that matches the orientation.
		_xyPlane.enabled = false;

		//YZ plane
		_yzPlane = gridObject.AddComponent<Parallelepiped>();
		_yzPlane.From = new Vector3(0f, -this._gridSize, -this._gridSize);
		_yzPlane.To = new Vector3(0f, this._gridSize, this._gridSize);
		color = new Color(0.5f, 1f, 0.5f, 0.5f);
		_yzPlane.ColorX = _yzPlane.ColorY = _yzPlane.ColorZ = color;
		_yzPlane.enabled = false;

		//XZ plane
		_xzPlane = gridObject.AddComponent<Parallelepiped>();
		_xzPlane.From = new Vector3(-this._gridSize, 0f, -this._gridSize);
		_xzPlane.To = new Vector3(this._gridSize, 0f, this._gridSize);
		color = new Color(0.5f, 0.5f, 1f, 0.5f);
		_xzPlane.ColorX = _xzPlane.ColorY = _xzPlane.ColorZ = color;
		_xzPlane.enabled = false;

		// Without a GridCamera component on the camera, the grids are not drawn.
		Camera.main.gameObject.AddComponent<GridCamera>();
	}

	private void SwitchCamera(CameraModel activeCamera)
	{
		if (activeCamera == null)
		{
			return;
		}

		Camera.main.transform.position = activeCamera.Position;
		Camera.main.transform.eulerAngles = activeCamera.Rotation;

		Camera.main.orthographic = activeCamera.IsOrthographic;
		Camera.main.orthographicSize = activeCamera.OrthographicSize;

		// Disables all grids before enabling one, so exactly one grid shows for each known
		// orientation.
		_xyPlane.enabled = false;
		_yzPlane.enabled = false;
		_xzPlane.enabled = false;

		switch (activeCamera.CameraOrientation)
		{
			// The free camera uses the XZ grid as a ground plane.
			case CameraOrientation.Free:
				_xzPlane.enabled = true;
				break;

			case CameraOrientation.Right:
				_yzPlane.enabled = true;
				break;

			case CameraOrientation.Top:
				_xzPlane.enabled = true;
				break;

			case CameraOrientation.Front:
				_xyPlane.enabled = true;
				break;

			case CameraOrientation.Left:
				_yzPlane.enabled = true;
				break;

			case CameraOrientation.Bottom:
				_xzPlane.enabled = true;
				break;

			case CameraOrientation.Back:
				_xyPlane.enabled = true;
				break;
		}
	}


	#endregion GridManager functions

	#region Camera interaction functions

	/// <summary>
	/// Kept empty; these handlers are targets for UI event bindings.
	/// </summary>
	public void OnPointerEnter(BaseEventData baseEventData)
	{}

	public void OnPointerExit(BaseEventData baseEventData)
	{}

	public void OnPointerDown(BaseEventData baseEventData)
	{
		_pointerDownPosition = Input.mousePosition;
	}

	public void OnPointerUp(BaseEventData baseEventData)
	{
		PointerEventData pointerEventData = (PointerEventData)baseEventData;

		float distance = Vector3.Distance(_pointerDownPosition, Input.mousePosition);

		//If the mouse has been stationary during the drag
		if (distance < 2f * RetinaScaler.ScaleFactor)
		{
			if (!_oneClick)
			{
				_oneClick = true;
				_timerForDoubleClick = Time.time;
				SingleClick(pointerEventData);
			}
			else
			{
				_oneClick = false;

				// A second click arriving later than _doubleClickSpeed counts as a new single
				// click, and the pair state is reset.
				if (Time.time - _timerForDoubleClick < _doubleClickSpeed)
				{
					DoubleClick(pointerEventData);
				}
				else
				{
					SingleClick(pointerEventData);
				}                              
			}
		}
	}

	private void SingleClick(PointerEventData eventData)
	{}

	private void DoubleClick(PointerEventData eventData)
	{}

	/// <summary>
	/// http://unity3d.com/support/documentation/ScriptReference/MonoBehaviour.OnMouseDrag.html
	/// </summary>
	public void OnBeginDrag(BaseEventData baseEventData)
	{
		lastMousePosition = Input.mousePosition;
	}


	/// <summary>
	/// http://unity3d.com/support/documentation/ScriptReference/MonoBehaviour.OnMouseDrag.html
	/// </summary>
	public void OnDrag(BaseEventData baseEventData)
	{
		PointerEventData pointerEventData = (PointerEventData)baseEventData;

		if (pointerEventData.button == PointerEventData.InputButton.Right)
		{
			Vector3 mousePosition = Input.mousePosition;

			// Orthographic views pan with the right button; the free view rotates or moves
			// instead.
			if (_currentDocument.ActiveCamera.CameraOrientation != CameraOrientation.Free)
			{
				// Converted to world space so that the pan follows the pointer at the current
				// zoom.
				Vector3 difference = Camera.main.ScreenToWorldPoint(mousePosition) - Camera.main.ScreenToWorldPoint(lastMousePosition);

				switch (_currentDocument.ActiveCamera.CameraOrientation)
				{
					case CameraOrientation.Free:
						break;
					case CameraOrientation.Right:
						// Maps the world-space delta onto the camera's local axes for this view.
						// Signs are flipped so the scene moves with the pointer.
						difference.x = difference.z * -1;
						difference.y *= -1;
						difference.z = 0;
						break;

					case CameraOrientation.Top:
						difference.x *= -1;
						difference.y = difference.z * -1;
						difference.z = 0;
						break;
					case CameraOrientation.Front:
						difference.x *= -1;
						difference.y *= -1;
						break;
					case CameraOrientation.Left:
						difference.x = difference.z;
						difference.y *= -1;
						difference.z = 0;
						break;

					case CameraOrientation.Bottom:
						difference.x *= -1;
						difference.y = difference.z;
						difference.z = 0;
						break;

					case CameraOrientation.Back:
						difference.y *= -1;
						break;

				}

				Camera.main.transform.Translate(difference);
			}
			else//Rotate
			{
				// Viewport units (0..1) keep the rotate and move speed independent of the panel's
				// pixel size.
				Vector3 difference = Camera.main.ScreenToViewportPoint(mousePosition) - Camera.main.ScreenToViewportPoint(lastMousePosition);

				// With the modifier held, the camera pitches about its own right axis and yaws
				// about world up, which keeps the horizon level.
				if (SingletonMonoBehaviour<KeyboardManager>.Instance.IsUngroupedSelectPressed())
				{
					Camera.main.transform.RotateAround(Camera.main.transform.position, Camera.main.transform.right, -1 * difference.y * _turnSpeed);
					Camera.main.transform.RotateAround(Camera.main.transform.position, Vector3.up, +1 * difference.x * _turnSpeed);
				}
				else
				{
					// Moves opposite to the pointer, at three world units per full viewport width.
					Camera.main.transform.Translate(difference * -3f);
				}
			}

			// Updated only for right-button drags; other buttons leave the drag start point stale.
			lastMousePosition = mousePosition;
		}
	}

	/// <summary>
	/// http://unity3d.com/support/documentation/ScriptComponentManual/12_Event_Reference.html
	/// </summary>
	public void OnEndDrag(BaseEventData baseEventData)
	{
		// The final camera pose is written back to the model so that it survives a camera switch.
		_currentDocument.ActiveCamera.Position = Camera.main.transform.position;
		_currentDocument.ActiveCamera.Rotation = Camera.main.transform.eulerAngles;
	}

	/// <summary>
	/// Checks input events for Scrollwheel usage to translate the Camera along the Z axis to get a zoom effect for the
	/// perspective or orthographic views
	/// </summary>
	/// <param name="baseEventData">derived from an InputEvent type base class and derived from mouse input</param>
	public void OnScroll(BaseEventData baseEventData)
	{
		PointerEventData pointerEventData = (PointerEventData)baseEventData;

		if (_currentDocument.ActiveCamera.CameraOrientation != CameraOrientation.Free)
		{
			var scrollDelta = pointerEventData.scrollDelta;
			float difference = scrollDelta.y * -1f;

			float newOrthographicSize = Camera.main.orthographicSize;
			newOrthographicSize += difference;
			// Clamped to [_minimumOrthographicSize, _maximumOrthographicSize]; with the defaults,
			// 20 + 1 stays 20. One scroll notch changes the size by one unit.
			newOrthographicSize = Math.Min(newOrthographicSize, this._maximumOrthographicSize);
			newOrthographicSize = Math.Max(newOrthographicSize, this._minimumOrthographicSize);

			Camera.main.orthographicSize = newOrthographicSize;
			_currentDocument.ActiveCamera.OrthographicSize = newOrthographicSize;
		}
		else
		{
			var scrollDelta = pointerEventData.scrollDelta;
			float amount = scrollDelta.y * 0.5f;

			// Moves half a unit along the view direction per notch; this is not clamped, so the
			// camera can pass through the target.
			Camera.main.transform.position += Camera.main.transform.forward.normalized * amount;
			_currentDocument.ActiveCamera.Position = Camera.main.transform.position;
		}
	}

	#endregion Camera interaction functions

	#region Event subscriptions

	/// <summary>
	/// OnEnable is called just after the object is enabled.
	/// This happens when an object is created, or is made active.
	/// http://unity3d.com/support/documentation/ScriptReference/MonoBehaviour.OnEnable.html
	/// </summary>
	private void OnEnable()
	{
		// Static events; they must be removed in OnDisable, or the static delegates keep a
		// destroyed view alive.
		DocumentModel.OnDocumentOpened += DocumentModel_OnDocumentOpened;
		DocumentModel.OnActiveSequenceChanged += DocumentModel_OnActiveSequenceChanged;
		DocumentModel.OnActiveCameraChanged += DocumentModel_OnActiveCameraChanged;

		SequenceModel.OnCurrentTimeIndexChanged += SequenceModel_OnCurrentTimeIndexChanged;
		SequenceModel.OnTrackChanged += SequenceModel_OnTrackChanged;
		SequenceModel.OnFormatChanged += SequenceModel_OnFormatChanged;
	}

	private void DocumentModel_OnDocumentOpened(object sender, EventArgs e)
	{
		// The document comes from ApplicationManager, not from the sender.
		_currentDocument = ApplicationManager.Instance.CurrentDocument;
		if (_currentDocument == null)
			return;

		_currentSequence = _currentDocument.ActiveSequence;
		BuildCameraDropdown();
		// Applies the new document's camera and rebuilds the line, since no separate change events
		// are raised for these.
		DocumentModel_OnActiveCameraChanged(sender, e);
		SequenceModel_OnTrackChanged(sender, e);
	}

	private void DocumentModel_OnActiveSequenceChanged(object sender, EventArgs e)
	{
		if (_currentDocument != null)
		{
			if (_currentDocument.ActiveSequence != null)
			{
				this._currentSequence = _currentDocument.ActiveSequence;
			}
			else
			{
				this._currentSequence = null;
			}

			SequenceModel_OnTrackChanged(sender, e);
		}
	}

	private void DocumentModel_OnActiveCameraChanged(object sender, EventArgs e)
	{
		if (_currentDocument != null)
		{
			SwitchCamera(_currentDocument.ActiveCamera);
		}
	}

	private void SequenceModel_OnCurrentTimeIndexChanged(object sender, EventArgs e)
	{
		if (_currentDocument != null && _currentSequence != null)
		{
			RedrawIndicator();
		}
	}

	private void SequenceModel_OnTrackChanged(object sender, EventArgs e)
	{
		if (_currentDocument != null)
		{
			InitializeLineRefresh();
			RedrawIndicator();
		}
	}

	private void SequenceModel_OnFormatChanged(object sender, EventArgs e)
	{
		if (_currentDocument != null)
		{
			InitializeLineRefresh();
			RedrawIndicator();
		}
	}

	/// <summary>
	/// This function is called when the behaviour becomes disabled or inactive.
	/// http://unity3d.com/support/documentation/ScriptReference/MonoBehaviour.OnDisable.html
	/// </summary>
	private void OnDisable()
	{
		DocumentModel.OnActiveCameraChanged -= DocumentModel_OnActiveCameraChanged;
		DocumentModel.OnDocumentOpened -= DocumentModel_OnDocumentOpened;
		DocumentModel.OnActiveSequenceChanged -= DocumentModel_OnActiveSequenceChanged;

		SequenceModel.OnCurrentTimeIndexChanged -= SequenceModel_OnCurrentTimeIndexChanged;
		SequenceModel.OnTrackChanged -= SequenceModel_OnTrackChanged;
		SequenceModel.OnFormatChanged -= SequenceModel_OnFormatChanged;
	}

	#endregion Event subscriptions
}
