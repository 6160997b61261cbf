/*
 * Drives a timeline editor for the active sequence. It builds title rows, track rows and item
 * blocks from the SequenceModel using four object pools, keeps their stripes and selection state
 * current, and turns pointer, keyboard and model events into edits. Model and keyboard events
 * mostly lead to Rebuild, which sizes the content through RefreshScale, hands every row back to
 * its pool in RemoveUI and recreates the rows in AddUI. Item drags go through BeginDrag, Drag and
 * EndDrag: these fill a list of ModifiedItem copies, move or stretch them with optional snapping,
 * test them with ValidateDrop and issue a ModifyItems command only when the result is valid. All
 * pixel and second conversions share PixelsPerSecond, which RefreshScale and the magnification
 * handles set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public partial class SequenceManager : SingletonMonoBehaviour<SequenceManager>
{
	/// <summary>
	/// Signature of the static OnTrackSelected and OnItemSelected events; the SequenceEventArgs
	/// carry the current sequence and the chosen track or item.
	/// </summary>
	public delegate void SequenceEvent(object sender, SequenceEventArgs e);
	
	/// <summary>
	/// Set in Awake to the outermost RetinaScaler above _trackContent. Layout, pointer and drag
	/// code use it to convert between screen pixels and scaled UI units, so it must be assigned
	/// before any of those methods run.
	/// </summary>
	[HideInInspector]
	public RetinaScaler RetinaScaler;
	
	/// <summary>
	/// Parent of one SequenceTrack row per track. Its own parent is treated as the viewport, and
	/// its offsetMin.x and offsetMax.x carry the horizontal scroll and the zoomed width.
	/// </summary>
	[SerializeField]
	private GameObject						_trackContent = null;
	/// <summary>
	/// Holds the track titles. AddUI adds titles in the same order as the tracks, so title row i
	/// sits beside track row i and gets the same stripe colour.
	/// </summary>
	[SerializeField]
	private GameObject						_trackTitleContent = null;
	
	/// <summary>
	/// Each prefab in this group is handed to its own pool in CreateAssetPools.
	/// </summary>
	[SerializeField]
	private GameObject						_itemPrefab = null;
	[SerializeField]
	private GameObject						_dropItemPrefab = null;
	[SerializeField]
	private GameObject						_trackPrefab = null;
	[SerializeField]
	private GameObject						_trackTitlePrefab = null;
	[SerializeField]
	private GameObject						_poolPrefab = null;
	/// <summary>
	/// Created in Awake by CreateAssetPools. RemoveUI decides which pool gets an object back from
	/// the name AddUI gave it ("Item", "DropItem", "Track" or "Title").
	/// </summary>
	private ObjectPool						_itemPool;
	private ObjectPool						_dropItemPool;
	private ObjectPool						_trackPool;
	private ObjectPool						_trackTitlePool;

	/// <summary>
	/// Assigned only when a document is opened; the active-sequence handler does nothing while it
	/// is null.
	/// </summary>
	private DocumentModel					_currentDocument;
	/// <summary>
	/// Null when no sequence is active; most layout and input methods then return early or hide
	/// their controls.
	/// </summary>
	private SequenceModel					_currentSequence;
	
	[SerializeField]
	private Button							_sequenceSettingsButton = null;
	
	[SerializeField]
	private FXUIDropdown					_newTrackDropdown = null;

	/// <summary>
	/// Candidate dimension and axis pairs for new tracks; BuildNewTrackDropdown offers only the
	/// pairs no existing track uses.
	/// </summary>
	[SerializeField]
	private List<TrackOption>				_trackOptionList = new List<TrackOption>();

	[SerializeField]
	private ToggleGroup						_toolToggleGroup = null;
	
	/// <summary>
	/// Chosen in Toggle_onValueChanged from the names of the toggles; it decides what item clicks,
	/// track clicks and item drags do.
	/// </summary>
	[HideInInspector]
	public SequenceTool						SequenceTool;
	
	/// <summary>
	/// This line and the overlay line below are positioned and shown or hidden together by
	/// RefreshTemporalSlider.
	/// </summary>
	[SerializeField]
	private Image							_temporalLineImage = null;
	
	[SerializeField]
	private Image							_temporalOverlayLineImage = null; 
	
	[SerializeField]
	private ScrollRect						_temporalScrollRect = null;
	
	[SerializeField]
	private Toggle							_snappingToggle = null;
	/// <summary>
	/// Mirrors the snapping toggle; read by Slice and by every drag method before snapping a time.
	/// </summary>
	[HideInInspector]
	public bool								IsSnapping;
	
	[SerializeField]
	private Text							_nameText;

	/// <summary>
	/// In seconds. A computed time moves to the nearest snap time only when it lies closer than
	/// this: with 0.1, a time of 3.95 snaps to a snap point at 4, while 3.85 does not.
	/// </summary>
	[SerializeField]
	private float							_snappingLength = 0.1f;
	/// <summary>
	/// Smallest edit length, in seconds, that In and Out drags leave on an item.
	/// </summary>
	[SerializeField]
	private float							_minimumItemLength = 0.001f;

	/// <summary>
	/// Content width divided by viewport width. At 1 the whole duration fits the viewport;
	/// GenericMagnificationDrag keeps it at 1 or more.
	/// </summary>
	[SerializeField]
	private float							_magnification = 1;

	[SerializeField]
	private RectTransform					_leftHandle = null;

	[SerializeField]
	private RectTransform					_rightHandle = null;

	/// <summary>
	/// Handle positions measured from the viewport's left edge, captured in
	/// OnMagnificationScrollBeginDrag. GenericMagnificationDrag works from these start values
	/// instead of the handles' current positions, so each drag step is measured from where the drag
	/// began.
	/// </summary>
	private float							_scrollbarLeftBeginInPixels;

	private float							_scrollbarRightBeginInPixels;

	/// <summary>
	/// Result of the latest ValidateDrop. EndPointerAndStretchDrag reads it to decide whether the
	/// edit is committed.
	/// </summary>
	private DropValidation					_dragValidation;

	/// <summary>
	/// One ModifiedItem per selected item that has a visible SequenceItem. Old keeps the values
	/// from the start of the drag and New receives the dragged values.
	/// </summary>
	private List<ModifiedItem>				_itemBeingEditedList = new List<ModifiedItem>();
	/// <summary>
	/// Set by BeginPointerAndStretchDrag and cleared on end of drag or Escape; PointerDrag,
	/// StretchDrag and EndPointerAndStretchDrag do nothing while it is false.
	/// </summary>
	private bool							_isDragging;
	/// <summary>
	/// Snap times cached when a drag or slice starts, so the list does not change while the items
	/// being moved change.
	/// </summary>
	private List<float>						_snappingTimeList;

	/// <summary>
	/// Refresh and AddUI read this list to mark item blocks as selected or not after every rebuild.
	/// </summary>
	[HideInInspector]
	public List<ItemModel>					SelectedItemList = new List<ItemModel>();
	
	[HideInInspector]
	public List<TrackModel>					SelectedTrackList = new List<TrackModel>();
	
	/// <summary>
	/// Preview of a recording being dragged onto a track. DragDropOnDrag keeps at most one entry,
	/// and AddUI creates a pooled drop block for it.
	/// </summary>
	[HideInInspector]
	public List<ModifiedItem>				DropItemList = new List<ModifiedItem>();

	/// <summary>
	/// Double-click state shared by item and track clicks, so a click on an item followed within
	/// _doubleClickSpeed by a click on a track counts as a double click on the track.
	/// </summary>
	private bool							_oneClick = false;
	private bool							_isTimerRunning = false;
	private float							_timerForDoubleClick ;
	private float							_doubleClickSpeed = 0.5f;
	


	/// <summary>
	/// Set by RefreshScale and GenericMagnificationDrag; it stays at its default until one of them
	/// has run.
	/// </summary>
	public float PixelsPerSecond
	{
		get; set;
	}

	/// <summary>
	/// Divides by the current scale: at 40 pixels per second, 100 pixels is 2.5 seconds.
	/// </summary>
	public float PixelsToSeconds (float pixels)
	{
		return pixels / PixelsPerSecond;
	}

	public float SecondsToPixels (float seconds)
	{
		return seconds * PixelsPerSecond;
	}
	
	
	
	/// <summary>
	/// Subscribes to the static model and keyboard events. OnDisable removes exactly the same
	/// handlers, so the two lists must stay paired or a disabled manager keeps receiving events.
	/// </summary>
	private void OnEnable()
	{
		DocumentModel.OnDocumentOpened += this.DocumentModel_OnDocumentOpened;
		DocumentModel.OnActiveSequenceChanged += this.DocumentModel_OnActiveSequenceChanged;
		AssetModel.OnModified += this.AssetModel_OnModified;
		
		KeyboardManager.OnDeleteSequenceItems += KeyboardManager_OnDeleteSequenceItems;
		KeyboardManager.OnDeleteSequenceTracks += KeyboardManager_OnDeleteSequenceTracks;
		
		KeyboardManager.OnEscapePressed += KeyboardManager_OnEscapePressed;

		SequenceModel.OnTrackChanged += SequenceModel_OnTrackChanged;
		SequenceModel.OnCurrentTimeIndexChanged += SequenceModel_OnCurrentTimeIndexChanged;
		
		AssetModel.OnModified += this.SequenceModel_OnModified;
	}
	
	private void DocumentModel_OnDocumentOpened(object sender, System.EventArgs e)
	{
		// The sequence is not taken from the document here; Rebuild uses whatever _currentSequence
		// already holds, and with none it only hides the name and resets the content width.
		_currentDocument = ApplicationManager.Instance.CurrentDocument;
		if (_currentDocument != null)
		{
			Rebuild( SequenceRebuild.SequenceItems );
			BuildNewTrackDropdown();
		}
	}
	
	private void DocumentModel_OnActiveSequenceChanged(object sender, System.EventArgs e)
	{
		if (_currentDocument != null)
		{
			if (_currentDocument.ActiveSequence != null)
			{
				// The sequence is swapped before the delayed rebuild, so every handler that fires
				// in the meantime already sees the new sequence.
				_currentSequence = _currentDocument.ActiveSequence;
				MessageManager.Instance.New( MessagePriority.Information, "Sequence Opened:  + " + _currentSequence.Name );
			}
			else
				_currentSequence = null;

			// The rebuild runs about 0.01 seconds later through Unity's Invoke, which looks the
			// method up by name, so renaming ActiveSequenceChangedRebuild would silently stop it.
			Invoke( "ActiveSequenceChangedRebuild", .01f );
		}
	}

	private void ActiveSequenceChangedRebuild()
	{
		Rebuild( SequenceRebuild.SequenceItems );
		BuildNewTrackDropdown();
	}
	
	/// <summary>
	/// Any asset change rebuilds every row, because items show data from the recordings they use.
	/// </summary>
	private void AssetModel_OnModified(object sender, AssetEventArgs e)
	{
		if( _currentSequence == null )
		{
			return;
		}
		
		Rebuild( SequenceRebuild.SequenceItems );
	}
	
	private void KeyboardManager_OnDeleteSequenceItems(object sender, EventArgs e)
	{
		if ( SelectedItemList.Count > 0 )
		{
			// After the removal command runs, the selection is cleared because the selected items
			// no longer exist in the sequence.
			CommandManager.Instance.ExecuteCommand( new RemoveItems( _currentSequence, SelectedItemList ) );
			
			SelectedItemList.Clear();
		}
	}
	
	private void KeyboardManager_OnDeleteSequenceTracks( object sender, EventArgs e )
	{
		if ( SelectedTrackList.Count > 0 )
		{	
			bool okToDelete = true;
			// The whole deletion is refused if any selected track is the Master track; the other
			// selected tracks are not deleted either.
			foreach( TrackModel trackModel in SelectedTrackList )
			{
				if( trackModel.DestinationDimension == DestinationDimension.Master )
				{
					okToDelete = false;
				}
			}
			
			if( okToDelete )
			{
				CommandManager.Instance.ExecuteCommand( new RemoveTracks( _currentSequence, SelectedTrackList ) );
			
				SelectedTrackList.Clear();
			}
			else
				MessageManager.Instance.New( MessagePriority.Warning, "You are not able to delete the Master track" );
		}
	}
	
	private void KeyboardManager_OnEscapePressed(object sender, EventArgs e)
	{
		// Clearing the flag makes the next Drag and EndDrag calls do nothing, so the half-finished
		// edit is dropped without a command, and Refresh redraws the blocks.
		_isDragging = false;
		Refresh();
	}

	private void SequenceModel_OnTrackChanged( object sender, EventArgs e )
	{
		Rebuild( SequenceRebuild.SequenceItems );
		
		BuildNewTrackDropdown();
	}
	
	private void SequenceModel_OnCurrentTimeIndexChanged( object sender, EventArgs e )
	{
		// Moving the play time only moves the time line; rows are not rebuilt.
		RefreshTemporalSlider();
	}

	private void SequenceModel_OnModified(object sender, AssetEventArgs e)
	{
		
	}
	
	private void OnDisable()
	{
		// Mirrors OnEnable handler for handler.
		DocumentModel.OnDocumentOpened -= this.DocumentModel_OnDocumentOpened;
		DocumentModel.OnActiveSequenceChanged -= this.DocumentModel_OnActiveSequenceChanged;
		AssetModel.OnModified -= this.AssetModel_OnModified;
		
		KeyboardManager.OnDeleteSequenceItems -= KeyboardManager_OnDeleteSequenceItems;
		KeyboardManager.OnDeleteSequenceTracks -= KeyboardManager_OnDeleteSequenceTracks;
		
		KeyboardManager.OnEscapePressed -= KeyboardManager_OnEscapePressed;

		SequenceModel.OnTrackChanged -= SequenceModel_OnTrackChanged;
		
		SequenceModel.OnCurrentTimeIndexChanged -= SequenceModel_OnCurrentTimeIndexChanged;
		
		AssetModel.OnModified -= this.SequenceModel_OnModified;
	}

	/// <summary>
	/// With no sequence the dropdown and settings button are hidden. Otherwise each configured
	/// option whose dimension and axis pair already belongs to a track is left out, so one sequence
	/// cannot be offered a second track for the same pair.
	/// </summary>
	public void BuildNewTrackDropdown()
	{
		if( _currentSequence == null )
		{
			_newTrackDropdown.gameObject.SetActive( false );
			_sequenceSettingsButton.gameObject.SetActive( false );
			return;
		}
			
		List<TrackOption> newTrackOptionList = new List<TrackOption>();
		
		foreach( TrackOption trackOption in _trackOptionList )
		{
			bool doesNewTrackExist = true;

			foreach( TrackModel trackModel in _currentSequence.TrackModelList )
			{
				if( trackModel.DestinationDimension == trackOption.DestinationDimension && trackModel.DestinationAxis == trackOption.Axis )
				{
					doesNewTrackExist = false;
				}
			}

			if( doesNewTrackExist )
			{
				newTrackOptionList.Add( trackOption );
			}
		}
		
		// The dropdown is emptied first so options from an earlier sequence do not remain.
		_newTrackDropdown.Reset();
		
		foreach( TrackOption trackOption in newTrackOptionList )
		{
			// The option value is the dimension name plus the axis name, such as "Rotation Y";
			// FieldOfView gets no axis and is shown as "Field Of View" while its value stays
			// "FieldOfView".
			string option = Enum.GetName( typeof( DestinationDimension ), trackOption.DestinationDimension );
			if( trackOption.DestinationDimension != DestinationDimension.FieldOfView )
				option += " " + Enum.GetName( typeof( Axis ), trackOption.Axis );
			
			string label = option;
			if( option == "FieldOfView" )
				label = "Field Of View";
			
			_newTrackDropdown.AddDropdownOption( label, option );
		}

		// NewTrackDropdownCallback receives the value string, not the label.
		_newTrackDropdown.SetCallback( NewTrackDropdownCallback );

		_newTrackDropdown.gameObject.SetActive( true );
		_sequenceSettingsButton.gameObject.SetActive( true );
	}
	
	/// <summary>
	/// Parses the value built by BuildNewTrackDropdown. The dimension comes from a substring test
	/// and the axis from the last letter, so "Scale Z" gives Scale and Z, and "FieldOfView" gives
	/// FieldOfView and Axis.None. A string that matches nothing gives Position with Axis.None.
	/// </summary>
	public void NewTrackDropdownCallback( string callbackString )
	{
		DestinationDimension destinationDimension 	= DestinationDimension.Position;
		Axis destinationAxis						= Axis.None;
		
		if( callbackString.Contains( "Position" ) )
			destinationDimension = DestinationDimension.Position;
		if( callbackString.Contains( "Rotation" ) )
			destinationDimension = DestinationDimension.Rotation;
		if( callbackString.Contains( "Scale" ) )
			destinationDimension = DestinationDimension.Scale;
		if( callbackString.Contains( "Field" ) )
			destinationDimension = DestinationDimension.FieldOfView;
		if( callbackString.Contains( "Master" ) )
			destinationDimension = DestinationDimension.Master;
		
		// Only the final character is tested, so names whose last letter is not X, Y or Z keep
		// Axis.None.
		if( callbackString.EndsWith( "X" ) )
			destinationAxis = Axis.X;
		if( callbackString.EndsWith( "Y" ) )
			destinationAxis = Axis.Y;
		if( callbackString.EndsWith( "Z" ) )
			destinationAxis = Axis.Z;
		
		_currentSequence.AddTrack( destinationDimension, destinationAxis );
	}

	public override void Awake()
	{
		// GetComponentsInParent lists the object first and its ancestors after it, so the last
		// element is the RetinaScaler highest in the hierarchy.
		RetinaScaler[] retinaScalerArray = _trackContent.GetComponentsInParent<RetinaScaler>();
		if( retinaScalerArray.Length > 0 )
		{
			RetinaScaler = retinaScalerArray[ retinaScalerArray.Length - 1 ];
		}

		if( _toolToggleGroup != null )
		{
			// Called once before listeners are added so SequenceTool matches the toggle that is on
			// when the scene starts.
			Toggle_onValueChanged();

			foreach (Transform t in _toolToggleGroup.transform)
            {
                Toggle toggle = t.GetComponent<Toggle>();
                if (toggle != null)
                {
                    // Every toggle under the group calls the same handler; it works out the tool
                    // again from whichever toggle is on.
                    toggle.onValueChanged.AddListener( ( a ) =>
					{
						Toggle_onValueChanged();
					} );
                }
            }
		}
		
		if( _snappingToggle != null )
		{
			// Reads the toggle's initial state; later changes arrive through
			// SnappingToggle_onValueChanged.
			IsSnapping = _snappingToggle.isOn;
			
			_snappingToggle.onValueChanged.AddListener( ( a ) =>
			{
				SnappingToggle_onValueChanged();
			} );
		}

        if (_temporalScrollRect != null)
        {
			_temporalScrollRect.onValueChanged.AddListener( ( a ) =>
			{
				// Scrolling changes where the content sits in the viewport, so the time line is
				// moved again.
				TemporalScrollRect_onValueChanged();
			} );
        }

		if( _sequenceSettingsButton != null )
		{
			_sequenceSettingsButton.onClick.AddListener( () =>
			{
				SequenceSettingsButton_onClick();
			} );
		}

		// Pools are created last. No Rebuild can run before Awake ends, and RemoveUI and AddUI
		// need all four pools.
		CreateAssetPools();
	}

	private void TemporalScrollRect_onValueChanged()
	{
		RefreshTemporalSlider();
	}

	public void SnappingToggle_onValueChanged()
	{
		IsSnapping = _snappingToggle.isOn;
	}
	
	/// <summary>
	/// Opens the settings dialog for the current sequence with Cancel and Apply buttons; it does
	/// nothing when no sequence is active or no settings manager exists.
	/// </summary>
	public void SequenceSettingsButton_onClick()
	{
		if( _currentSequence != null )
		{
			SequenceSettingsManager sequenceSettingsManager = SequenceSettingsManager.Instance;
			if( sequenceSettingsManager != null )
			{
				sequenceSettingsManager.SetSequenceModel( _currentSequence );
				sequenceSettingsManager.AddMiddleButton( "Cancel", null, ButtonRole.Escape );
				sequenceSettingsManager.AddRightButton( "Apply", null, ButtonRole.Execute );
				sequenceSettingsManager.Show();
			}
		}
	}
	
	/// <summary>
	/// Maps the active toggle's object name to a tool. A toggle whose name is not one of the four
	/// leaves the previous tool in place, and a message is posted only when the tool actually
	/// changes.
	/// </summary>
	public void Toggle_onValueChanged()
	{
		SequenceTool oldSequenceTool = SequenceTool;
		
		foreach( Toggle toggle in _toolToggleGroup.ActiveToggles() )
		{
			if( toggle.isOn == true )
			{
				if( toggle.name == "Pointer - Toggle" )
					SequenceTool = SequenceTool.Pointer;
				if( toggle.name == "Hand - Toggle" )
					SequenceTool = SequenceTool.Hand;
				if( toggle.name == "Slice - Toggle" )
					SequenceTool = SequenceTool.Slice;
				if( toggle.name == "Stretch - Toggle" )
					SequenceTool = SequenceTool.Stretch;
			}
		}
		
		if( oldSequenceTool != SequenceTool )
		{
			MessageManager.Instance.New( MessagePriority.Information, "Sequence tool changed to " + Enum.GetName( typeof( SequenceTool ), SequenceTool ) );
		}
	}
	
	/// <summary>
	/// Each pool is a separate copy of the same pool prefab with its own item prefab, and is named
	/// so it can be told apart in the hierarchy.
	/// </summary>
	private void CreateAssetPools()
	{
		//Create Tracks
		GameObject trackPoolGO = Instantiate( _poolPrefab );
		trackPoolGO.name = "SequenceTrack - ObjectPool";
		_trackPool = trackPoolGO.GetComponent<ObjectPool>();
		if( _trackPool != null )
		{
			_trackPool.Prefab = _trackPrefab;
		}
		
		GameObject trackTitlePoolGO = Instantiate( _poolPrefab );
		trackTitlePoolGO.name = "SequenceTrackTitle - ObjectPool";
		_trackTitlePool = trackTitlePoolGO.GetComponent<ObjectPool>();
		if( _trackTitlePool != null )
		{
			_trackTitlePool.Prefab = _trackTitlePrefab;
		}
		
		GameObject itemPoolGO = Instantiate( _poolPrefab );
		itemPoolGO.name = "SequenceItem - ObjectPool";
		_itemPool = itemPoolGO.GetComponent<ObjectPool>();
		if( _itemPool != null )
		{
			_itemPool.Prefab = _itemPrefab;
		}
				
		GameObject dropItemPoolGO = Instantiate( _poolPrefab );
		dropItemPoolGO.name = "SequenceDropItem - ObjectPool";
		_dropItemPool = dropItemPoolGO.GetComponent<ObjectPool>();
		if( _dropItemPool != null )
		{
			_dropItemPool.Prefab = _dropItemPrefab;
		}
	}
	
	/// <summary>
	/// Places the playback line over the tracks. The time is turned into a position inside the
	/// viewport; the lines are hidden when that position falls outside the visible width and moved
	/// there otherwise.
	/// </summary>
	public void RefreshTemporalSlider()
	{
		if( _currentSequence != null )
		{
			RectTransform viewportRectTransform = _trackContent.transform.parent.transform as RectTransform;
			float viewportPositionX = RetinaScaler.RetinaToScreen( viewportRectTransform.position.x );
			float viewportWidth = viewportRectTransform.rect.width;
			// The left edge is taken as the viewport's centre minus half its width, which matches
			// the viewport's position only when its pivot is centred horizontally.
			float viewportBeginX = viewportPositionX - viewportWidth / 2f;
			
			RectTransform trackContentRectTransform = _trackContent.transform as RectTransform;
			float totalPixelWidth = trackContentRectTransform.rect.width;
			// With content 1600 pixels wide for a 20 second sequence this is 80 pixels per second;
			// a time of 5 seconds is at 400 pixels and, with offsetMin.x at -240 after scrolling,
			// at 160 pixels inside the viewport.
			float totalSecondsToPixels = totalPixelWidth / _currentSequence.Duration;
			float currentTimeIndexInPixels = _currentSequence.CurrentTimeIndex * totalSecondsToPixels;
			float fullXPosition = currentTimeIndexInPixels + trackContentRectTransform.offsetMin.x;
			// Positions below 0 or past the viewport width would draw the line outside the visible
			// tracks.
			if( fullXPosition < 0 || fullXPosition > viewportWidth )
			{
				_temporalOverlayLineImage.gameObject.SetActive( false );
				_temporalLineImage.gameObject.SetActive( false );
			}
			else
			{
				RectTransform temporalLineRectTransform = _temporalOverlayLineImage.gameObject.transform as RectTransform;
				// The screen position is converted back to scaled units and shifted one pixel
				// left; both lines get the same x.
				temporalLineRectTransform.position = new Vector3( RetinaScaler.ScreenToRetina( fullXPosition + viewportBeginX - 1 ), temporalLineRectTransform.position.y );
				_temporalOverlayLineImage.gameObject.SetActive( true );
			
				temporalLineRectTransform = _temporalLineImage.gameObject.transform as RectTransform;
				temporalLineRectTransform.position = new Vector3( RetinaScaler.ScreenToRetina( fullXPosition + viewportBeginX - 1 ), temporalLineRectTransform.position.y );
				_temporalLineImage.gameObject.SetActive( true );
			}
		}
	}
	
	/// <summary>
	/// Updates the existing rows in place without adding or removing any: it updates the name,
	/// stripes each row by index, and restores selection on titles and item blocks from the
	/// selected lists.
	/// </summary>
	public void Refresh()
	{
		if( _currentSequence != null )
		{
			if (_nameText.text != _currentSequence.Name)
			{
				_nameText.text = _currentSequence.Name;
			}

			int trackCount = 0;
			foreach (Transform trackTransform in _trackContent.transform)
			{
				GameObject trackGameObject = trackTransform.gameObject;
				SequenceTrack sequenceTrack = trackGameObject.GetComponent<SequenceTrack>();
				if (sequenceTrack != null)
				{
					// Odd rows get the darker fill and even rows stay clear; AddUI uses the same
					// rule, so the stripes match after a rebuild.
					if( FXUI.IsOdd( trackCount ) )
					{
						sequenceTrack.SetBackgroundColor( FXColor.FillDarken );
					}
					else
					{
						sequenceTrack.SetBackgroundColor( FXColor.Transparent );
					}
					sequenceTrack.Refresh();

					foreach( Transform itemTransform in sequenceTrack.Content.transform )
					{
						GameObject itemGameObject = itemTransform.gameObject; 
						SequenceItem sequenceItem = itemGameObject.GetComponent<SequenceItem>();
						if( sequenceItem != null )
					    {
							sequenceItem.SetBackgroundColor( FXColor.SequenceItem );
							
							if( SelectedItemList.Contains( sequenceItem.ItemModel ) )
								sequenceItem.Select();
							else
								sequenceItem.Deselect();
					
							sequenceItem.Refresh();
					    }
					}
				}
				// The counter grows for every child, even one without a SequenceTrack, so stripes
				// follow child position.
				trackCount++;
			}
			
			trackCount = 0;
			foreach (Transform trackTransform in _trackTitleContent.transform)
			{
				GameObject trackGameObject = trackTransform.gameObject;
				SequenceTrackTitle sequenceTrackTitle = trackGameObject.GetComponent<SequenceTrackTitle>();
				if (sequenceTrackTitle != null)
				{
					if( FXUI.IsOdd( trackCount ) )
					{
						sequenceTrackTitle.SetBackgroundColor( FXColor.FillDarken );
					}
					else
					{
						sequenceTrackTitle.SetBackgroundColor( FXColor.Transparent );
					}
			
					if( SelectedTrackList.Contains( sequenceTrackTitle.TrackModel ) )
						sequenceTrackTitle.Select();
					else
						sequenceTrackTitle.Deselect();
					
					sequenceTrackTitle.Refresh();
				}
				trackCount++;
			}
		}
	}

	/// <summary>
	/// Sets the content width from duration and magnification. With an 800 pixel viewport, a 20
	/// second sequence and magnification 2, PixelsPerSecond becomes 80 and the content 1600 pixels
	/// wide, starting at the current offsetMin.x.
	/// </summary>
	public void RefreshScale()
	{
		RectTransform viewportRectTransform = _trackContent.transform.parent.transform as RectTransform;
		float viewportWidth = viewportRectTransform.rect.width;

		RectTransform trackContentRectTransform = _trackContent.transform as RectTransform;
		Vector2 anchorMin = trackContentRectTransform.offsetMin;
		Vector2 anchorMax = trackContentRectTransform.offsetMax;

		if( _currentSequence != null )
		{
			float duration = _currentSequence.Duration;
			PixelsPerSecond = viewportWidth / duration * _magnification;
			float pixelWidth = duration * PixelsPerSecond;
			// Keeps the content at least as wide as the viewport.
			if( pixelWidth < viewportWidth )
				pixelWidth = viewportWidth;

			anchorMax.x = anchorMin.x + pixelWidth;
			trackContentRectTransform.offsetMax = anchorMax;
		}
		else
		{
			// With no sequence the content is reset to exactly the viewport, with no scroll.
			anchorMin.x = 0;
			anchorMax.x = viewportWidth;
			trackContentRectTransform.offsetMin = anchorMin;
			trackContentRectTransform.offsetMax = anchorMax;
		}
			
		Refresh();
		RefreshTemporalSlider();
	}

	/// <summary>
	/// The scale is set before rows are rebuilt, so new rows are laid out with the current
	/// PixelsPerSecond. Rows are removed before any are added so pooled objects just returned can
	/// be reused.
	/// </summary>
	public void Rebuild( SequenceRebuild sequenceRebuild )
	{    
		if ( _currentSequence == null )
		{
			_nameText.gameObject.SetActive( false );
		}
		else 
		{
			if( _nameText.gameObject.activeSelf == false || _nameText.text != _currentSequence.Name )
			{
				_nameText.text = _currentSequence.Name;
				_nameText.gameObject.SetActive( true );
			}
		}

		RefreshScale();

		RemoveUI( sequenceRebuild );
		AddUI( sequenceRebuild );
	}

	/// <summary>
	/// SequenceItems and AllItems return every title, track and item block; DropItems and AllItems
	/// return only preview blocks.
	/// </summary>
	private void RemoveUI( SequenceRebuild sequenceRebuild )
	{
		if ( sequenceRebuild == SequenceRebuild.SequenceItems || sequenceRebuild == SequenceRebuild.AllItems )
		{
			// Each pass reads child 0, so the loop moves on only if the pool's ReturnObject takes
			// that child out of this parent; child items are emptied before their track row is
			// returned.
			while( _trackContent.transform.childCount > 0 )
			{
				GameObject trackGameObject = _trackContent.transform.GetChild( 0 ).gameObject;
				SequenceTrack sequenceTrack = trackGameObject.GetComponent<SequenceTrack>();
				if ( sequenceTrack != null )
				{
					if( sequenceTrack.Content != null )
					{	
						while( sequenceTrack.Content.transform.childCount > 0 )
						{
							GameObject itemGameObject = sequenceTrack.Content.transform.GetChild( 0 ).gameObject;
							// The pool is chosen by the name AddUI gave the object.
							if( itemGameObject.name == "Item" )
								_itemPool.ReturnObject( itemGameObject );
							if( itemGameObject.name == "DropItem" )
								_dropItemPool.ReturnObject( itemGameObject );
						}
					}

					if( trackGameObject.name == "Track" )
					{
						_trackPool.ReturnObject( trackGameObject );
					}
				}
			}
		
			while( _trackTitleContent.transform.childCount > 0 )
			{	
				GameObject trackTitleGameObject = _trackTitleContent.transform.GetChild( 0 ).gameObject;
				SequenceTrackTitle sequenceTrack = trackTitleGameObject.GetComponent<SequenceTrackTitle>();
				if ( sequenceTrack != null )
				{
					if( trackTitleGameObject.name == "Title" )
					{
						_trackTitlePool.ReturnObject( trackTitleGameObject );
					}
				}
			}
		}

		if ( sequenceRebuild == SequenceRebuild.DropItems || sequenceRebuild == SequenceRebuild.AllItems )
		{
			// Walks children from the last index down, so returning a child does not shift the
			// index of children not yet visited.
			for( int trackCount = _trackContent.transform.childCount - 1; trackCount > -1; trackCount-- )
			{
				GameObject trackGameObject = _trackContent.transform.GetChild( trackCount ).gameObject;
				SequenceTrack sequenceTrack = trackGameObject.GetComponent<SequenceTrack>();
				if ( sequenceTrack != null )
				{
					if( sequenceTrack.Content != null )
					{	
						for( int itemCount = sequenceTrack.Content.transform.childCount - 1; itemCount > -1; itemCount-- )
						{
							GameObject itemGameObject = sequenceTrack.Content.transform.GetChild( itemCount ).gameObject;
							if( itemGameObject.name == "DropItem" )
								_dropItemPool.ReturnObject( itemGameObject );
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Recreates the rows for the current sequence. For each TrackModel, in list order, it adds a
	/// title, a track and one block per item, applying the same stripe and selection rules as
	/// Refresh. Preview blocks are then added to the tracks whose model matches a DropItemList
	/// entry.
	/// </summary>
	private void AddUI( SequenceRebuild sequenceRebuild )
	{
		if ( _currentSequence != null )
		{
			if ( sequenceRebuild == SequenceRebuild.SequenceItems || sequenceRebuild == SequenceRebuild.AllItems )
			{
				int trackCount = 0;
				foreach( TrackModel trackModel in _currentSequence.TrackModelList )
				{
					GameObject trackTitleGameObject = _trackTitlePool.GetObject();
					// Passing false keeps the pooled object's local layout instead of its world
					// position when it is parented.
					trackTitleGameObject.transform.SetParent( _trackTitleContent.transform, false );
					trackTitleGameObject.name = "Title";
					SequenceTrackTitle sequenceTrackTitle = trackTitleGameObject.GetComponent<SequenceTrackTitle>();
					if( sequenceTrackTitle != null )
					{
						sequenceTrackTitle.Setup( trackModel, this );
						

						if( FXUI.IsOdd( trackCount ) )
						{
							sequenceTrackTitle.SetBackgroundColor( FXColor.FillDarken );
						}
						else
						{
							sequenceTrackTitle.SetBackgroundColor( FXColor.Transparent );
						}
				
						// Selection is kept by model reference, so it survives the rebuild.
						if( SelectedTrackList.Contains( trackModel ) )
							sequenceTrackTitle.Select();
						else
							sequenceTrackTitle.Deselect();

						sequenceTrackTitle.Refresh();
					}

					GameObject trackGameObject = _trackPool.GetObject();
					trackGameObject.transform.SetParent( _trackContent.transform, false );
					trackGameObject.name = "Track";
					SequenceTrack sequenceTrack = trackGameObject.GetComponent<SequenceTrack>();
					if( sequenceTrack != null )
					{
						sequenceTrack.Setup( trackModel, this );

						if( FXUI.IsOdd( trackCount ) )
						{
							sequenceTrack.SetBackgroundColor( FXColor.FillDarken );
						}
						else
						{
							sequenceTrack.SetBackgroundColor( FXColor.Transparent );
						}
						sequenceTrack.Refresh();

						foreach( ItemModel itemModel in trackModel.ItemModelList )
						{
							GameObject itemGameObject = _itemPool.GetObject();
							itemGameObject.transform.SetParent( sequenceTrack.Content.transform, false );
							itemGameObject.name = "Item";
							SequenceItem sequenceItem = itemGameObject.GetComponent<SequenceItem>();
							if( sequenceItem != null )
							{
								sequenceItem.Setup( itemModel, this );
								sequenceItem.SetBackgroundColor( FXColor.SequenceItem );
					
								if( SelectedItemList.Contains( itemModel ) )
									sequenceItem.Select();
								else
									sequenceItem.Deselect();
					
								sequenceItem.Refresh();
							}
						}
					}
					trackCount++;
				}
			}
		
			if ( sequenceRebuild == SequenceRebuild.DropItems || sequenceRebuild == SequenceRebuild.AllItems )
			{	
				// Runs over the track rows already present, so it relies on the track rows
				// existing before preview blocks are added.
				foreach( Transform trackTransform in _trackContent.transform )
				{
					SequenceTrack sequenceTrack = trackTransform.GetComponent<SequenceTrack>();
					foreach( ModifiedItem modifiedItem in DropItemList )
					{
						if( modifiedItem.TrackModel == sequenceTrack.TrackModel )
						{
							GameObject dropItemGameObject = _dropItemPool.GetObject();
							dropItemGameObject.transform.SetParent( sequenceTrack.Content.transform, false );
							dropItemGameObject.name = "DropItem";
							SequenceDropItem dropItemSequenceItem = dropItemGameObject.GetComponent<SequenceDropItem>();
							// The block is stored on the ModifiedItem so DragDropOnDrag can colour
							// it and show its icons right after the rebuild.
							modifiedItem.SequenceDropItem = dropItemSequenceItem;
							if( dropItemSequenceItem != null )
							{
								dropItemSequenceItem.Setup( modifiedItem.ItemModel, this );
								dropItemSequenceItem.SetBackgroundColor( FXColor.SequenceItem );
								dropItemSequenceItem.Refresh();
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Clears both selections and raises both selection events with null, so listeners learn that
	/// nothing is selected.
	/// </summary>
	public void ResetSelection()
	{
		SelectedTrackList.Clear();
		TrackSelected( null );

		SelectedItemList.Clear();
		ItemSelected( null );
		
		Refresh();
	}
	
	/// <summary>
	/// Toggles one item in the selection. When items remain, the event reports the most recently
	/// added one; when the list becomes empty no event is raised.
	/// </summary>
	public void AddRemoveItemSelection( ItemModel itemModel )
	{
		if( SelectedItemList.Contains( itemModel ) == false )
			SelectedItemList.Add( itemModel );
		else
			SelectedItemList.Remove( itemModel );
			
		if( SelectedItemList.Count > 0 )
			ItemSelected( SelectedItemList[ SelectedItemList.Count - 1 ] );
			
		Refresh();
	}
	
	public void AddRemoveTrackSelection( TrackModel trackModel )
	{
		if( SelectedTrackList.Contains( trackModel ) == false )
			SelectedTrackList.Add( trackModel );
		else
			SelectedTrackList.Remove( trackModel );
		
		// Same toggle rule as for items, applied to tracks.
		if( SelectedTrackList.Count > 0 )
			TrackSelected( SelectedTrackList[ SelectedTrackList.Count - 1 ] );
			
		Refresh();
	}

	/// <summary>
	/// Picks which part of a recording should feed a track. It starts from the first source
	/// dimension the recording reports, prefers Value if present, then prefers the dimension that
	/// matches the track. The recording must report at least one dimension, since element 0 is read
	/// without a check.
	/// </summary>
	public SourceDimension FindSuitableSourceDimension( RecordingModel recordingModel, TrackModel trackModel )
	{
		List<SourceDimension> sourceDimensionList = recordingModel.GetSourceDimensionList();
		SourceDimension sourceDimension = sourceDimensionList[ 0 ];

		if( sourceDimensionList.Contains( SourceDimension.Value ) )
			sourceDimension = SourceDimension.Value;
		
		switch( trackModel.DestinationDimension )
		{
			case DestinationDimension.Position:
				// The 3D test comes second, so a recording with both 2D and 3D position data gives
				// Position3D.
				if( sourceDimensionList.Contains( SourceDimension.Position2D ) )
					sourceDimension = SourceDimension.Position2D;
				if( sourceDimensionList.Contains( SourceDimension.Position3D ) )
					sourceDimension = SourceDimension.Position3D;
				break;
			case DestinationDimension.Rotation:
				if( sourceDimensionList.Contains( SourceDimension.Rotation3D ) )
					sourceDimension = SourceDimension.Rotation3D;
				break;
			case DestinationDimension.Scale:
				if( sourceDimensionList.Contains( SourceDimension.Scale3D ) )
					sourceDimension = SourceDimension.Scale3D;
				break;
			case DestinationDimension.FieldOfView:
				if( sourceDimensionList.Contains( SourceDimension.FieldOfView ) )
					sourceDimension = SourceDimension.FieldOfView;
				break;
		}
		
		return sourceDimension;
	}

	/// <summary>
	/// Builds the axes the chosen source dimension offers and keeps the track's own axis when it is
	/// among them. A Position2D source on a Z track offers X and Y, so the result is X; Value and
	/// FieldOfView sources give Axis.None.
	/// </summary>
	public Axis FindSuitableRecordingAxis( RecordingModel recordingModel, TrackModel trackModel, SourceDimension sourceDimension )
	{
		List<Axis> axisList = new List<Axis>();
		
		switch( sourceDimension )
		{
			case SourceDimension.Value:
				axisList.Add( Axis.None );
				break;
			case SourceDimension.Position2D:
				axisList.Add( Axis.X );
				axisList.Add( Axis.Y );
				break;
			case SourceDimension.Position3D:
				axisList.Add( Axis.X );
				axisList.Add( Axis.Y );
				axisList.Add( Axis.Z );
				break;
			case SourceDimension.Rotation3D:
				axisList.Add( Axis.X );
				axisList.Add( Axis.Y );
				axisList.Add( Axis.Z );
				break;
			case SourceDimension.Scale3D:
				axisList.Add( Axis.X );
				axisList.Add( Axis.Y );
				axisList.Add( Axis.Z );
				break;
			case SourceDimension.FieldOfView:
				axisList.Add( Axis.None );
				break;
		}
			
		if( axisList.Contains( trackModel.DestinationAxis ) )
		{
			return trackModel.DestinationAxis;
		}
		return axisList[ 0 ];
	}
	
	/// <summary>
	/// Returns Invalid when any edited item's New times overlap an item on its track that takes no
	/// part in the edit; the check uses the overlap classes of CheckForOverlay.
	/// </summary>
	public DropValidation ValidateDrop( List<ModifiedItem> itemBeingEditedList, MoveType moveType )
	{
		DropValidation dropValidation = DropValidation.Valid;
		
		List<ItemModel> itemsBeingEditedOriginal = new List<ItemModel>();

		// In a translate all edited items move together, so none of them is compared with the
		// others' old positions; in In and Out drags only the item itself is skipped.
		if( moveType == MoveType.Translate )
		{
			foreach( ModifiedItem modifiedItem in itemBeingEditedList )
			{
				itemsBeingEditedOriginal.Add( modifiedItem.ItemModel );
			}
		}
		
		foreach( ModifiedItem modifiedItemBeingEdited in itemBeingEditedList )
		{
			TrackModel editingTrackModel = modifiedItemBeingEdited.TrackModel;
			
			foreach( ItemModel itemModel in editingTrackModel.ItemModelList )
			{
				if( itemsBeingEditedOriginal.Contains( itemModel ) == false && modifiedItemBeingEdited.ItemModel != itemModel )
				{
					OverlayType overlayType = CheckForOverlay( modifiedItemBeingEdited.New, itemModel );
					if( overlayType != OverlayType.None )
					{
						dropValidation = DropValidation.Invalid;
						
						// Leaves only the inner loop; the outer loop still runs, but the result
						// stays Invalid.
						break;
					}
				}
			}
		}

		return dropValidation;
	}
	
	public OverlayType CheckForOverlay( ItemModel movingItem, ItemModel staticItem )
	{
		ModifiedItemProperties movingItemModifiedProperties = new ModifiedItemProperties( movingItem );
		return CheckForOverlay( movingItemModifiedProperties, staticItem );
	}

	/// <summary>
	/// Classifies how the edited range meets a fixed item. With the fixed item at 2–5: 0–2 and 5–7
	/// give None (touching ends do not count), 1–3 gives Start, 1–6 gives Cover, 3–4 gives Split
	/// and 3–6 gives End.
	/// </summary>
	private OverlayType CheckForOverlay( ModifiedItemProperties itemBeingEditedTimes, ItemModel staticItem )
	{
		OverlayType overlayType = OverlayType.None;
		
		if( itemBeingEditedTimes.EditEndTime <= staticItem.EditStartTime )
		{
			overlayType = OverlayType.None;
		}
		else if( itemBeingEditedTimes.EditStartTime >= staticItem.EditEndTime ) 
		{
			overlayType = OverlayType.None;
		}
		else if( itemBeingEditedTimes.EditStartTime <= staticItem.EditStartTime )
		{
			if( itemBeingEditedTimes.EditEndTime <= staticItem.EditEndTime )
			{
				overlayType = OverlayType.Start;
			}
			else
			{
				overlayType = OverlayType.Cover;
			}
		}
		else if( itemBeingEditedTimes.EditEndTime <= staticItem.EditEndTime )
		{
			overlayType = OverlayType.Split;
		}
		else
		{
			overlayType = OverlayType.End;
		}
		
		return overlayType;
	}

	/// <summary>
	/// Both bounds are exclusive, so a time exactly on an item's start or end is not inside it.
	/// </summary>
	private bool IsTimeWithinItem( float seconds, ItemModel itemModel )
	{
		if( seconds > itemModel.EditStartTime && seconds < itemModel.EditEndTime )
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Collects every distinct start and end time of all items on all tracks, plus the sequence
	/// duration and zero, sorted ascending. Items at 1–3 and 3–6 in a 10 second sequence give 0, 1,
	/// 3, 6, 10. The itemModel argument does not affect the result.
	/// </summary>
	public List<float> GetSnappingTimes( ItemModel itemModel )
	{
		List<float> snappingTimeList = new List<float>();
		
		if( _currentSequence != null )
		{
			foreach( TrackModel trackModel in _currentSequence.TrackModelList )
			{
				foreach( ItemModel snappingItemModel in trackModel.ItemModelList )
				{
					if( !snappingTimeList.Contains( snappingItemModel.EditStartTime ) )
					{
						snappingTimeList.Add( snappingItemModel.EditStartTime );
					}
					
					if( !snappingTimeList.Contains( snappingItemModel.EditEndTime ) )
					{
						snappingTimeList.Add( snappingItemModel.EditEndTime );
					}
				}
			}
			if( !snappingTimeList.Contains( _currentSequence.Duration ) )
			{
				snappingTimeList.Add( _currentSequence.Duration );
			}
		}
		// Zero is added even without a sequence, so the list always has at least one entry for
		// GetNearestSnappingTime.
		if( !snappingTimeList.Contains( 0f ) )
		{
			snappingTimeList.Add( 0f );
		}
		// GetNearestSnappingTime depends on ascending order.
		snappingTimeList.Sort();
		
		return snappingTimeList;
	}
	
	/// <summary>
	/// Walks the sorted list while the distance keeps shrinking and returns the previous entry at
	/// the first one that is no closer. For times 0, 1, 2, 5 and a time of 1.8 the distances are
	/// 1.8, 0.8, 0.2, 3.2, so 2 is returned; on a tie, 0.5 between 0 and 1, the earlier time wins.
	/// </summary>
	public float GetNearestSnappingTime( List<float> snappingTimes, float time )
	{
		float oldDifference = System.Single.MaxValue;
		float difference = 0;
		for( int i = 0; i < snappingTimes.Count; i++ )
		{
			difference = Mathf.Abs ( snappingTimes[ i ] - time );
			if( difference >= oldDifference )
			{
				if( i - 1 >= 0 )
				{
					return snappingTimes[ i - 1 ];
				}
				else
				{
					return snappingTimes[ i ];
				}
			}
			else
			{
				oldDifference = difference;
			}
		}
		// Reached when every entry was closer than the one before it, meaning the time lies past
		// the last snap time, which is then returned.
		return snappingTimes[ snappingTimes.Count - 1 ];
	}
	
	/// <summary>
	/// Linear search over all tracks by reference; it returns null when no sequence is active, the
	/// item is null or no track holds the item.
	/// </summary>
	public TrackModel FindTrackModelOfItemModel ( ItemModel itemModel )
	{
		if ( _currentSequence != null && itemModel != null )
		{
			foreach ( TrackModel trackModel in _currentSequence.TrackModelList )
			{
				foreach ( ItemModel itemModelLoop in trackModel.ItemModelList )
				{
					if ( itemModelLoop == itemModel )
					{
						return trackModel;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first item whose range strictly contains the time, or null; a time on an item
	/// boundary matches nothing.
	/// </summary>
	public ItemModel FindItemModelAtTime( TrackModel trackModel, float time )
	{
		if ( trackModel != null )
		{
			foreach ( ItemModel itemModel in trackModel.ItemModelList )
			{
				if ( IsTimeWithinItem( time, itemModel ) )
				{
					return itemModel;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Searches the live UI rather than the models, so it only finds items that currently have a
	/// pooled block.
	/// </summary>
	public SequenceItem FindSequenceItemOfItemModel( ItemModel itemModel )
	{
		foreach( Transform trackTransform in _trackContent.transform )
		{
			GameObject trackGameObject = trackTransform.gameObject;
			SequenceTrack sequenceTrack = trackGameObject.GetComponent<SequenceTrack>();
			if( sequenceTrack != null )
			{
				foreach( Transform itemTransform in sequenceTrack.Content.transform )
				{
					GameObject itemGameObject = itemTransform.gameObject; 
					SequenceItem sequenceItem = itemGameObject.GetComponent<SequenceItem>();
					if( sequenceItem.ItemModel == itemModel )
				    {
						return sequenceItem;
				    }
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns the recording behind a dragged asset object, or null when the object has no
	/// RecordingAsset or that asset has no model.
	/// </summary>
	public RecordingModel FindRecordingModelOfGameObject ( GameObject gameObject )
	{
		RecordingAsset recordingAsset = gameObject.GetComponent<RecordingAsset>();
		if ( recordingAsset == null )
		{
			return null;
		}

		RecordingModel recordingModel = (RecordingModel)recordingAsset.AssetModel;
		if ( recordingModel == null )
		{
			return null;
		}
		return recordingModel;
	}

	public TrackModel FindTrackModelOfGameObject ( GameObject gameObject )
	{
		SequenceTrack sequenceTrack = gameObject.GetComponent<SequenceTrack>();
		if ( sequenceTrack == null )
		{
			return null;
		}
		
		TrackModel trackModel = sequenceTrack.TrackModel;
		if ( trackModel == null )
		{
			return null;
		}
		return trackModel;
	}
	
	/// <summary>
	/// Converts a screen position to seconds relative to the track content's transform position,
	/// using the scale factor and then PixelsPerSecond.
	/// </summary>
	public float MouseToSeconds( Vector3 position )
	{
		Vector3 timeBeginPoint = _trackContent.transform.position / RetinaScaler.ScaleFactor;
		Vector3 mousePosition = position / RetinaScaler.ScaleFactor;
		float offsetInPixels = mousePosition.x - timeBeginPoint.x;
		return PixelsToSeconds( offsetInPixels );
	}

	/// <summary>
	/// Parses labels made by GetStringFromDimensionAxis, ignoring case. The keywords are tested in
	/// the order value, position, rotation, scale, field, and the first match wins; null is
	/// returned when none match.
	/// </summary>
	public static SourceDimensionAxis GetDimensionAxisFromString( string dimensionAxisString, List<SourceDimension> sourceDimensionList )
	{
		SourceDimension sourceDimension = SourceDimension.Value;
		Axis axis = Axis.None;
			
		if ( dimensionAxisString.ToUpper().Contains( "value".ToUpper() ) )
		{
			sourceDimension = SourceDimension.Value;
			axis = Axis.None;
			return new SourceDimensionAxis( sourceDimension, axis );
		}
		
		if ( dimensionAxisString.ToUpper().Contains( "position".ToUpper() ) )
		{	
			// Position labels do not say 2D or 3D, so the recording's own list decides: 2D if it
			// offers that, otherwise 3D.
			if( sourceDimensionList.Contains( SourceDimension.Position2D ) )
				sourceDimension = SourceDimension.Position2D;
			else
				sourceDimension = SourceDimension.Position3D;

			// The axis is the first of X or Y found anywhere in the label, and Z when neither
			// appears: "Position Y" gives Y and "Rotation Z" gives Z.
			if ( dimensionAxisString.ToUpper().Contains( "x".ToUpper() ) )
			{
				axis = Axis.X;
			}
			else if ( dimensionAxisString.ToUpper().Contains( "y".ToUpper() ) )
			{
				axis = Axis.Y;
			}
			else
			{
				axis = Axis.Z;
			}
			return new SourceDimensionAxis( sourceDimension, axis );
		}
		
		if ( dimensionAxisString.ToUpper().Contains( "rotation".ToUpper() ) )
		{
			sourceDimension = SourceDimension.Rotation3D;
			if ( dimensionAxisString.ToUpper().Contains( "x".ToUpper() ) )
			{
				axis = Axis.X;
			}
			else if ( dimensionAxisString.ToUpper().Contains( "y".ToUpper() ) )
			{
				axis = Axis.Y;
			}
			else
			{
				axis = Axis.Z;
			}
			return new SourceDimensionAxis( sourceDimension, axis );
		}
		
		if ( dimensionAxisString.ToUpper().Contains( "scale".ToUpper() ) )
		{
			sourceDimension = SourceDimension.Scale3D;
			if ( dimensionAxisString.ToUpper().Contains( "x".ToUpper() ) )
			{
				axis = Axis.X;
			}
			else if ( dimensionAxisString.ToUpper().Contains( "y".ToUpper() ) )
			{
				axis = Axis.Y;
			}
			else
			{
				axis = Axis.Z;
			}
			return new SourceDimensionAxis( sourceDimension, axis );
		}
		
		if ( dimensionAxisString.ToUpper().Contains( "field".ToUpper() ) )
		{	
			sourceDimension = SourceDimension.FieldOfView;
			axis = Axis.None;
			return new SourceDimensionAxis( sourceDimension, axis );
		}
		
		
		return null;
	}
	
	/// <summary>
	/// Builds menu labels such as "Position X", "Scale Z", "Value" or "Field-of-view". Both
	/// position kinds give "Position", and GetDimensionAxisFromString later tells them apart from
	/// the recording's dimension list.
	/// </summary>
	public static string GetStringFromDimensionAxis( SourceDimensionAxis dimensionAxis )
	{
		string dimensionAxisString = string.Empty;
		
		switch( dimensionAxis.SourceDimension )
		{
			case SourceDimension.Value:
				dimensionAxisString += "Value";
				break;
			case SourceDimension.Position2D:
				dimensionAxisString += "Position";
				break;
			case SourceDimension.Position3D:
				dimensionAxisString += "Position";
				break;
			case SourceDimension.Rotation3D:
				dimensionAxisString += "Rotation";
				break;
			case SourceDimension.Scale3D:
				dimensionAxisString += "Scale";
				break;
			case SourceDimension.FieldOfView:
				dimensionAxisString += "Field-of-view";
				break;
		}
		
		// Value and field of view have no axis, so no suffix is appended.
		if( dimensionAxis.SourceDimension != SourceDimension.FieldOfView && dimensionAxis.SourceDimension != SourceDimension.Value )
		{
			if( dimensionAxisString != string.Empty )
			{
				dimensionAxisString += " ";
			}
			switch( dimensionAxis.Axis )
			{
				case Axis.X:
					dimensionAxisString += "X";
					break;
				case Axis.Y:
					dimensionAxisString += "Y";
					break;
				case Axis.Z:
					dimensionAxisString += "Z";
					break;
				case Axis.None:
					//Do Nothing
					break;
			}
		}
		
		return dimensionAxisString;
	}

	public static event SequenceEvent OnTrackSelected;

	/// <summary>
	/// Raised with a null track by ResetSelection to mean that no track is selected.
	/// </summary>
	public void TrackSelected( TrackModel trackModel )
	{
		if ( OnTrackSelected != null )
		{
			SequenceEventArgs sequenceEventArgs = new SequenceEventArgs();
			sequenceEventArgs.SequenceModel = _currentSequence;
			sequenceEventArgs.TrackModel = trackModel;
			OnTrackSelected( this, sequenceEventArgs );
		}
	}

	public static event SequenceEvent OnItemSelected;

	/// <summary>
	/// Looks up the item's track before raising, so listeners get sequence, track and item
	/// together; a null item gives a null track.
	/// </summary>
	public void ItemSelected( ItemModel itemModel )
	{
		if ( OnItemSelected != null )
		{
			TrackModel trackModel =	FindTrackModelOfItemModel( itemModel );
			
			SequenceEventArgs sequenceEventArgs = new SequenceEventArgs();
			sequenceEventArgs.SequenceModel = _currentSequence;
			sequenceEventArgs.TrackModel = trackModel;
			sequenceEventArgs.ItemModel = itemModel;
			OnItemSelected( this, sequenceEventArgs );
		}
	}
	
	/// <summary>
	/// Pauses playback and moves the play time to the clicked point, using the same viewport and
	/// content arithmetic as RefreshTemporalSlider in reverse. No clamp is applied here, unlike
	/// OnTemporalDrag.
	/// </summary>
	public void OnTemporalPointerDown( UnityEngine.EventSystems.BaseEventData eventData )
	{
		if ( _currentSequence == null )
		{
			return;
		}
		
		TemporalManager.Instance.PauseButton_onClick();
		
		RectTransform viewportRectTransform = _trackContent.transform.parent.transform as RectTransform;
		float viewportPositionX = RetinaScaler.RetinaToScreen( viewportRectTransform.position.x );
		float viewportWidth = viewportRectTransform.rect.width;
		float viewportBeginX = viewportPositionX - viewportWidth / 2f;
		
		RectTransform trackContentRectTransform = _trackContent.transform as RectTransform;
		float totalPixelWidth = trackContentRectTransform.rect.width;
		float totalSecondsToPixels = totalPixelWidth / _currentSequence.Duration;

		Vector3 mousePosition = Input.mousePosition / RetinaScaler.ScaleFactor;

		// Pointer x measured from the viewport's left edge and then from the scrolled content
		// start; dividing by pixels per second gives the time.
		float mouse = mousePosition.x - viewportBeginX - trackContentRectTransform.offsetMin.x;
		float seconds = mouse / totalSecondsToPixels;

		_currentSequence.CurrentTimeIndex = seconds;
	}
	
	public void OnBeginTemporalDrag( UnityEngine.EventSystems.BaseEventData eventData )
	{	
	}
	
	public void OnTemporalDrag( UnityEngine.EventSystems.BaseEventData eventData )
	{
		if ( _currentSequence == null )
		{
			return;
		}
		
		RectTransform viewportRectTransform = _trackContent.transform.parent.transform as RectTransform;
		float viewportPositionX = RetinaScaler.RetinaToScreen( viewportRectTransform.position.x );
		float viewportWidth = viewportRectTransform.rect.width;
		float viewportBeginX = viewportPositionX - viewportWidth / 2f;
		
		RectTransform trackContentRectTransform = _trackContent.transform as RectTransform;
		float totalPixelWidth = trackContentRectTransform.rect.width;
		float totalSecondsToPixels = totalPixelWidth / _currentSequence.Duration;

		Vector3 mousePosition = Input.mousePosition / RetinaScaler.ScaleFactor;

		float mouse = mousePosition.x - viewportBeginX - trackContentRectTransform.offsetMin.x;
		float seconds = mouse / totalSecondsToPixels;
		
		// While dragging, the time is held between 0 and the sequence duration.
		if( seconds < 0 )
		{
			seconds = 0;
		}
		if( seconds > _currentSequence.Duration )
		{
			seconds = _currentSequence.Duration;
		}
		_currentSequence.CurrentTimeIndex = seconds;
	}
	
	public void OnSequenceItemPointerDown( UnityEngine.EventSystems.PointerEventData eventData, SequenceItem sequenceItem )
	{
		_pointerDownPosition = Input.mousePosition;
	}
	
	public void OnSequenceItemPointerUp( UnityEngine.EventSystems.PointerEventData eventData, SequenceItem sequenceItem )
	{
		// The release counts as a click only if the pointer moved less than two scaled pixels
		// since it went down; a longer move is left to the drag handlers.
		var dist = Vector3.Distance( _pointerDownPosition, Input.mousePosition );
        if ( dist < ( 2.0f * RetinaScaler.ScaleFactor ) )
        {
			// The first click is handled at once as a single click and starts the timer. A second
			// one within _doubleClickSpeed, 0.5 seconds by default, becomes a double click; a
			// later one is another single click. Either way the state resets, so a third click
			// starts a new pair.
			if ( !_oneClick )
			{
				_oneClick = true;
				_timerForDoubleClick = Time.time;
				SequenceItemSingleClick( eventData, sequenceItem );
			}
			else
			{
				_oneClick = false;
				if ( Time.time - _timerForDoubleClick < _doubleClickSpeed )
				{
					SequenceItemDoubleClick( eventData, sequenceItem );
				}
				else
				{
					SequenceItemSingleClick( eventData, sequenceItem );
				}
			}
		}
	}
	
	/// <summary>
	/// A right click opens a menu of the recording's dimension and axis choices plus a Reversed
	/// toggle, but only when there is more than one choice. Any other button selects the item and,
	/// with the Slice tool, cuts the item's track at the pointer.
	/// </summary>
	public virtual void SequenceItemSingleClick( UnityEngine.EventSystems.PointerEventData eventData, SequenceItem sequenceItem )
	{
		if( eventData.button == PointerEventData.InputButton.Right )
		{
			List<SourceDimensionAxis> dimensionAxisList = sequenceItem.GetDimensionAxisList( false );
			if( dimensionAxisList.Count > 1 )
			{
				ContextualMenu contextualMenu = ContextualMenuManager.Instance.CreateContextualMenu();
				
				foreach( SourceDimensionAxis dimensionAxis in dimensionAxisList )
				{
					// The choice the item already uses is added as checked.
					if( dimensionAxis.SourceDimension == sequenceItem.ItemModel.SourceDimension && dimensionAxis.Axis == sequenceItem.ItemModel.RecordingAxis )
					{
						contextualMenu.AddOption( sequenceItem, true, GetStringFromDimensionAxis( dimensionAxis ), SequenceItemSingleClick_contextualMenu );
					}
					else
					{
						contextualMenu.AddOption( sequenceItem, GetStringFromDimensionAxis( dimensionAxis ), SequenceItemSingleClick_contextualMenu );
					}
				}
				
				contextualMenu.AddDivider();
				contextualMenu.AddOption( sequenceItem, sequenceItem.ItemModel.IsReversed, "Reversed", SequenceItemSingleClick_reversed );
				contextualMenu.Show();
			}
		}
		else
		{
			// Without the ungrouped-select key the click replaces the selection; with it the item
			// is toggled into or out of the current selection.
			if( KeyboardManager.Instance.IsUngroupedSelectPressed() == false )
			{
				ResetSelection();
			}
			
			AddRemoveItemSelection( sequenceItem.ItemModel );
			
			switch( SequenceTool )
			{
				case SequenceTool.Pointer:
					//Do Nothing
					break;
				case SequenceTool.Hand:
					//Do Nothing
					break;
				case SequenceTool.Slice:
					TrackModel trackModel = FindTrackModelOfItemModel( sequenceItem.ItemModel );
					if ( trackModel != null )
					{
						Slice( trackModel );
					}
					break;
				case SequenceTool.Stretch:
					//Do Nothing
					break;
			}
		}
	}
	
	/// <summary>
	/// Applies the chosen menu entry by parsing its label back into a dimension and axis and
	/// issuing a ModifyItems command for that one item.
	/// </summary>
	public void SequenceItemSingleClick_contextualMenu( ContextualMenuOption contextualMenuOption )
	{
		if( contextualMenuOption.Sender.GetType() == typeof( SequenceItem ) )
		{
			SequenceItem sequenceItem = (SequenceItem)contextualMenuOption.Sender;
			
			ItemModel itemModel = sequenceItem.ItemModel;
			TrackModel trackModel = FindTrackModelOfItemModel( itemModel );

			if( itemModel != null && trackModel != null )
			{
				// Relies on the label round trip with GetStringFromDimensionAxis; a label the
				// parser does not recognise gives null here.
				SourceDimensionAxis dimensionAxis = GetDimensionAxisFromString( contextualMenuOption.Label, itemModel.SourceRecording.GetSourceDimensionList() );

				ModifiedItem modifiedItem = new ModifiedItem( trackModel, itemModel );
				modifiedItem.New.SourceDimension = dimensionAxis.SourceDimension;
				modifiedItem.New.RecordingAxis = dimensionAxis.Axis;

				List<ModifiedItem> modifiedItemList = new List<ModifiedItem>();
				modifiedItemList.Add( modifiedItem );
				CommandManager.Instance.ExecuteCommand( new ModifyItems( _currentSequence, modifiedItemList ) );
			}
		}
	}
	
	public void SequenceItemSingleClick_reversed( ContextualMenuOption contextualMenuOption )
	{
		if( contextualMenuOption.Sender.GetType() == typeof( SequenceItem ) )
		{
			SequenceItem sequenceItem = (SequenceItem)contextualMenuOption.Sender;
			
			ItemModel itemModel = sequenceItem.ItemModel;
			TrackModel trackModel = FindTrackModelOfItemModel( itemModel );
	
			ModifiedItem modifiedItem = new ModifiedItem( trackModel, itemModel );
			// The command stores the inverted flag, so choosing the entry again turns reversing
			// back.
			modifiedItem.New.IsReversed = !itemModel.IsReversed;
			
			List<ModifiedItem> modifiedItemList = new List<ModifiedItem>();
			modifiedItemList.Add( modifiedItem );
			CommandManager.Instance.ExecuteCommand( new ModifyItems( _currentSequence, modifiedItemList ) );
		}
	}


	public virtual void SequenceItemDoubleClick( UnityEngine.EventSystems.PointerEventData eventData, SequenceItem sequenceItem )
	{
	}

	public void OnSequenceTrackPointerDown( UnityEngine.EventSystems.PointerEventData eventData, SequenceTrack sequenceTrack )
	{
		_pointerDownPosition = Input.mousePosition;
	}

	/// <summary>
	/// Same click and double-click rules as for items, sharing the same timer state.
	/// </summary>
	public void OnSequenceTrackPointerUp( UnityEngine.EventSystems.PointerEventData eventData, SequenceTrack sequenceTrack )
	{
		var dist = Vector3.Distance( _pointerDownPosition, Input.mousePosition );
        if ( dist < ( 2.0f * RetinaScaler.ScaleFactor ) )
        {
			if ( !_oneClick )
			{
				_oneClick = true;
				_timerForDoubleClick = Time.time;
				OnSequenceTrackSingleClick( eventData, sequenceTrack );
			}
			else
			{
				_oneClick = false;
				if ( Time.time - _timerForDoubleClick < _doubleClickSpeed )
				{
					OnSequenceTrackDoubleClick( eventData, sequenceTrack );
				}
				else
				{
					OnSequenceTrackSingleClick( eventData, sequenceTrack );
				}
			}
		}
	}

	/// <summary>
	/// With the Pointer tool a click on empty track space clears the selection; with Slice it cuts
	/// the clicked track at the pointer.
	/// </summary>
	public void OnSequenceTrackSingleClick( UnityEngine.EventSystems.PointerEventData eventData, SequenceTrack sequenceTrack )
	{
		switch( SequenceTool )
		{
			case SequenceTool.Pointer:
				ResetSelection();
				break;
			case SequenceTool.Hand:
				break;
			case SequenceTool.Slice:
				Slice( sequenceTrack.TrackModel );
				break;
			case SequenceTool.Stretch:
				//Do Nothing
				break;
		}
	}

	public void OnSequenceTrackDoubleClick( UnityEngine.EventSystems.PointerEventData eventData, SequenceTrack sequenceTrack )
	{
	}

	/// <summary>
	/// Cuts items at the pointer time, snapped when snapping is on. For an item at 2–6 cut at 4, a
	/// ModifyItems command shortens the original to 2–4 and an AddItem command adds a clone at 4–6.
	/// Because IsTimeWithinItem excludes boundaries, a cut exactly on an item edge does nothing.
	/// </summary>
	public void Slice( TrackModel trackModel )
	{
		_snappingTimeList = GetSnappingTimes( null );
		
		Vector3 trackContent = _trackContent.transform.position / RetinaScaler.ScaleFactor;
		Vector3 mouse = Input.mousePosition / RetinaScaler.ScaleFactor;
		
		float x = mouse.x - trackContent.x;
		float seconds = PixelsToSeconds( x );

		if ( IsSnapping )
		{
			float snappingTime = GetNearestSnappingTime( _snappingTimeList, seconds );
			if ( Mathf.Abs ( snappingTime - seconds ) < _snappingLength )
			{
				seconds = snappingTime;
			}
		}
		
		List<Command> commandList = new List<Command>();
		
		// With the ungrouped-select key held, every track is cut at the same time; otherwise only
		// the given track.
		if( KeyboardManager.Instance.IsUngroupedSelectPressed() )
		{
			foreach( TrackModel otherTrackModel in _currentSequence.TrackModelList )
			{
				ItemModel itemModel = FindItemModelAtTime( otherTrackModel, seconds );
				if ( itemModel != null )
				{
					// The clone keeps every other value of the original and starts at the cut.
					ItemModel newItemModel = itemModel.Clone();
					newItemModel.EditStartTime = seconds;

					ModifiedItem modifiedItem = new ModifiedItem( otherTrackModel, itemModel );
					modifiedItem.New.EditEndTime = seconds;
					
					List<ModifiedItem> modifiedItemList = new List<ModifiedItem>();
					modifiedItemList.Add( modifiedItem );
					
					Command modifyItems = new ModifyItems( _currentSequence, modifiedItemList );
					commandList.Add( modifyItems );
					Command addItem = new AddItem( _currentSequence, otherTrackModel, newItemModel );
					commandList.Add( addItem );
					
				}
			}
		}
		else
		{
			TrackModel otherTrackModel = trackModel;
			ItemModel itemModel = FindItemModelAtTime( otherTrackModel, seconds );
			if ( itemModel != null )
			{
				ItemModel newItemModel = itemModel.Clone();
				newItemModel.EditStartTime = seconds;

				ModifiedItem modifiedItem = new ModifiedItem( otherTrackModel, itemModel );
				modifiedItem.New.EditEndTime = seconds;
				
				List<ModifiedItem> modifiedItemList = new List<ModifiedItem>();
				modifiedItemList.Add( modifiedItem );
				
				Command modifyItems = new ModifyItems( _currentSequence, modifiedItemList );
				commandList.Add( modifyItems );
				Command addItem = new AddItem( _currentSequence, otherTrackModel, newItemModel );
				commandList.Add( addItem );
			}
		}
		
		if( commandList.Count > 0 )
		{
			// All cuts go out as one MultiCommand, and nothing is issued when no item lay under
			// the pointer.
			CommandManager.Instance.ExecuteCommand( new MultiCommand( commandList ) );
		}
	}
	
	/// <summary>
	/// Pointer and Stretch tools share the same start and end of drag and differ only in how each
	/// step moves the items; Hand and Slice ignore drags.
	/// </summary>
	public void BeginDrag( SequenceItem sequenceItem, MoveType moveType )
	{
		switch( SequenceTool )
		{
			case SequenceTool.Pointer:
				BeginPointerAndStretchDrag( sequenceItem, moveType );
				break;
			case SequenceTool.Hand:
				//Do Nothing
				break;
			case SequenceTool.Slice:
				//Do Nothing
				break;
			case SequenceTool.Stretch:
				BeginPointerAndStretchDrag( sequenceItem, moveType );
				break;
		}
	}
	
	public void Drag( SequenceItem sequenceItem, MoveType moveType )
	{
		switch( SequenceTool )
		{
			case SequenceTool.Pointer:
				PointerDrag( sequenceItem, moveType );
				break;
			case SequenceTool.Hand:
				//Do Nothing
				break;
			case SequenceTool.Slice:
				//Do Nothing
				break;
			case SequenceTool.Stretch:
				StretchDrag( sequenceItem, moveType );
				break;
		}
	}
	
	public void EndDrag( SequenceItem sequenceItem, MoveType moveType )
	{
		switch( SequenceTool )
		{
			case SequenceTool.Pointer:
				EndPointerAndStretchDrag( sequenceItem, moveType );
				break;
			case SequenceTool.Hand:
				//Do Nothing
				break;
			case SequenceTool.Slice:
				//Do Nothing
				break;
			case SequenceTool.Stretch:
				EndPointerAndStretchDrag( sequenceItem, moveType );
				break;
		}
	}
	
	/// <summary>
	/// Starts a Pointer or Stretch drag: records the grab offset, caches the snap times and builds
	/// a ModifiedItem for each selected item that has a visible block. Only selected items move, so
	/// an item that is not selected can be grabbed without moving.
	/// </summary>
	public void BeginPointerAndStretchDrag( SequenceItem sequenceItem, MoveType moveType )
	{
		Vector3 itemPoint = sequenceItem.transform.position / RetinaScaler.ScaleFactor;
		Vector3 mousePosition = Input.mousePosition / RetinaScaler.ScaleFactor;

		// Offset from the pointer to the item's transform position, added back in translate steps
		// so the item keeps the point where it was grabbed under the pointer.
		_dragOffset = itemPoint - mousePosition;
		
		_snappingTimeList = GetSnappingTimes( sequenceItem.ItemModel );

		// Entries from the previous drag are dropped.
		_itemBeingEditedList.Clear();
		foreach ( ItemModel itemModel in SelectedItemList )
		{
			SequenceItem selectedSequenceItem = FindSequenceItemOfItemModel( itemModel );
			if ( selectedSequenceItem != null )
			{
				ModifiedItem modifiedItem = new ModifiedItem( FindTrackModelOfItemModel( itemModel ), itemModel, selectedSequenceItem );
				_itemBeingEditedList.Add( modifiedItem );
			}
		}

		_isDragging = true;	
	}
	
	/// <summary>
	/// Moves every edited item by the same change in time that the pointer gives the grabbed item,
	/// then validates the result and colours the blocks. The change is measured against the grabbed
	/// item's model, which does not change until the command runs, so each step is relative to the
	/// drag start.
	/// </summary>
	public void PointerDrag( SequenceItem sequenceItem, MoveType moveType )
	{
		if ( _isDragging )
		{
			_dragValidation = DropValidation.Valid;

			bool snapping = false;
			
			bool snappingRight = false;
			
			Vector3 trackContent = _trackContent.transform.position / RetinaScaler.ScaleFactor;
			Vector3 mousePosition = Input.mousePosition / RetinaScaler.ScaleFactor;
			
			float x = mousePosition.x - trackContent.x;
			float seconds = 0f;
			// Edge drags use the raw pointer time; translates add the grab offset so the item's
			// start follows the pointer.
			if( moveType != MoveType.Translate )
				seconds = PixelsToSeconds( x );
			else
				seconds = PixelsToSeconds( x + _dragOffset.x );

			if ( IsSnapping )
			{
				float snappingTime = GetNearestSnappingTime( _snappingTimeList, seconds );
				if ( Mathf.Abs ( snappingTime - seconds ) < _snappingLength )
				{
					seconds = snappingTime;

					// An Out drag snaps the right edge, so the right-hand indicator is lit; In and
					// Translate light the left one.
					if ( moveType == MoveType.Out )
					{
						snappingRight = true;
					}
					else
					{
						snapping = true;
					}
				}
			}

			foreach ( ModifiedItem modifiedItem in _itemBeingEditedList )
			{
				// Edited blocks are moved to the end of their parents so they draw above the other
				// items.
				modifiedItem.SequenceItem.gameObject.transform.SetAsLastSibling();
			}

			foreach ( ModifiedItem modifiedItem in _itemBeingEditedList )
			{
				// The new start may not go before the source start or within the minimum length of
				// the end. With edit 3–8 and source 1–10, a pointer at 0.5 gives 1 and a pointer
				// at 7.9995 gives 7.999 with the default minimum.
				if ( moveType == MoveType.In )
				{
					float translate = seconds - sequenceItem.ItemModel.EditStartTime;
					float inPoint = modifiedItem.Old.EditStartTime + translate;
					if ( inPoint <= modifiedItem.New.SourceStartTime )
					{
						modifiedItem.New.EditStartTime = modifiedItem.New.SourceStartTime;
					}
					else if( inPoint > ( modifiedItem.New.EditEndTime - _minimumItemLength ) )
					{
						modifiedItem.New.EditStartTime = modifiedItem.New.EditEndTime - _minimumItemLength;
					}
					else
					{
						modifiedItem.New.EditStartTime = inPoint;
					}
				}

				if ( moveType == MoveType.Out )
				{
					// Mirror of the In rule for the end: capped at the source end and kept at
					// least the minimum length after the start.
					float translate = seconds - sequenceItem.ItemModel.EditEndTime;
					float outPoint = modifiedItem.Old.EditEndTime + translate;
					if ( outPoint >= modifiedItem.New.SourceEndTime ) 
					{
						modifiedItem.New.EditEndTime = modifiedItem.New.SourceEndTime;
					}
					else if ( outPoint < modifiedItem.New.EditStartTime + _minimumItemLength ) 
					{
						modifiedItem.New.EditEndTime = modifiedItem.New.EditStartTime + _minimumItemLength;
					}
					else
					{
						modifiedItem.New.EditEndTime = outPoint;
					}
				}

				// A translate shifts source and edit ranges by the same amount, so the item shows
				// the same part of the recording at a new time.
				if( moveType == MoveType.Translate )
				{
					float translate = seconds - sequenceItem.ItemModel.EditStartTime;
					modifiedItem.New.SourceStartTime = modifiedItem.Old.SourceStartTime + translate;
					modifiedItem.New.SourceEndTime = modifiedItem.Old.SourceEndTime + translate;
					modifiedItem.New.EditStartTime = modifiedItem.Old.EditStartTime + translate;
					modifiedItem.New.EditEndTime = modifiedItem.Old.EditEndTime + translate;
				}
				
				// Only the block is redrawn during the drag; the models change when
				// EndPointerAndStretchDrag issues the command.
				modifiedItem.SequenceItem.TransformRefresh( modifiedItem.New.EditStartTime, modifiedItem.New.EditEndTime );
			}
			// Validation sees all New values at once, after every item has been moved.
			_dragValidation = ValidateDrop( _itemBeingEditedList, moveType );
			foreach ( ModifiedItem modifiedItem in _itemBeingEditedList )
			{
				// A valid drop restores normal or selected colouring and shows the snap
				// indicators; an invalid one turns every edited block to the failure colour.
				switch ( _dragValidation )
				{
					case DropValidation.Valid:
						if ( SelectedItemList.Contains( modifiedItem.ItemModel ) )
						{
							modifiedItem.SequenceItem.SetBackgroundColor( FXColor.Selection );
						}
						else
						{
							modifiedItem.SequenceItem.SetBackgroundColor( FXColor.SequenceItem );
						}
						
						if( snapping )
						{
							modifiedItem.SequenceItem.LeftIndicatorVisible( true );
						}
						else
						{
							modifiedItem.SequenceItem.LeftIndicatorVisible( false );
						}
						
						if( snappingRight )
						{
							modifiedItem.SequenceItem.RightIndicatorVisible( true );
						}
						else
						{
							modifiedItem.SequenceItem.RightIndicatorVisible( false );
						}
						break;
					case DropValidation.Invalid:
						modifiedItem.SequenceItem.SetBackgroundColor( FXColor.Failure );
						break;
				}
			}
		} 
	}
	
	/// <summary>
	/// Like PointerDrag, except that edge drags change playback speed: the item keeps the content
	/// it shows, its LengthMultiplier is set to new edit length over content length, and its source
	/// range is scaled by the same factor about the edge that does not move.
	/// </summary>
	public void StretchDrag( SequenceItem sequenceItem, MoveType moveType )
	{
		if ( _isDragging )
		{
			_dragValidation = DropValidation.Valid;
			
			bool snapping = false;
			bool snappingRight = false;
			
			Vector3 trackContent = _trackContent.transform.position / RetinaScaler.ScaleFactor;
			Vector3 mousePosition = Input.mousePosition / RetinaScaler.ScaleFactor;
			
			float x = mousePosition.x - trackContent.x;
			float seconds = 0f;
			if( moveType != MoveType.Translate )
				seconds = PixelsToSeconds( x );
			else
				seconds = PixelsToSeconds( x + _dragOffset.x );

			if ( IsSnapping )
			{
				float snappingTime = GetNearestSnappingTime( _snappingTimeList, seconds );
				if ( Mathf.Abs ( snappingTime - seconds ) < _snappingLength )
				{
					seconds = snappingTime;

					if ( moveType == MoveType.Out )
					{
						snappingRight = true;
					}
					else
					{
						snapping = true;
					}
				}
			}

			foreach ( ModifiedItem modifiedItem in _itemBeingEditedList )
			{
				modifiedItem.SequenceItem.gameObject.transform.SetAsLastSibling();
			}
			
			foreach ( ModifiedItem modifiedItem in _itemBeingEditedList )
			{			
				// Example with edit 4–8, source 2–10 and multiplier 1, dragged to a start of 6:
				// content length 4, new length 2, multiplier 0.5, so source becomes 5–9 and edit
				// 6–8, with the end unchanged.
				if ( moveType == MoveType.In )
				{
					float translate = seconds - sequenceItem.ItemModel.EditStartTime;
					float editStartTime = modifiedItem.Old.EditStartTime + translate;
					// Only the minimum length is enforced; unlike PointerDrag the start may go
					// before the original source start.
					if ( editStartTime > modifiedItem.New.EditEndTime - _minimumItemLength ) 
					{
						editStartTime = modifiedItem.New.EditEndTime - _minimumItemLength;
					}
					
					// Dividing by the old multiplier turns scaled durations back into recording
					// time before the new multiplier is applied.
					float oldLength = ( modifiedItem.Old.EditEndTime - modifiedItem.Old.EditStartTime ) / modifiedItem.Old.LengthMultiplier;
					float newLength = modifiedItem.Old.EditEndTime - editStartTime;
					float newMultiplier = newLength / oldLength;
					
					float leftLength = ( modifiedItem.Old.EditStartTime - modifiedItem.Old.SourceStartTime ) / modifiedItem.Old.LengthMultiplier;
					
					float newEditLength = oldLength;
					
					float oldRightLength = ( modifiedItem.Old.SourceEndTime - modifiedItem.Old.EditStartTime ) / modifiedItem.Old.LengthMultiplier;
					
					modifiedItem.New.SourceStartTime = editStartTime - leftLength * newMultiplier;
					modifiedItem.New.EditStartTime = editStartTime;
					modifiedItem.New.EditEndTime = editStartTime + newEditLength * newMultiplier;
					modifiedItem.New.SourceEndTime = editStartTime + oldRightLength * newMultiplier;
					modifiedItem.New.LengthMultiplier = newMultiplier;
				}
				
				// Example with edit 4–8, source 2–10 and multiplier 1, dragged to an end of 12:
				// multiplier 2, edit 4–12 and source 0–16, so the start stays at 4.
				if( moveType == MoveType.Out )
				{
					float translate = seconds - sequenceItem.ItemModel.EditEndTime;
					float editEndTime = modifiedItem.Old.EditEndTime + translate;
					if ( editEndTime < modifiedItem.New.EditStartTime + _minimumItemLength ) 
					{
						editEndTime = modifiedItem.New.EditStartTime + _minimumItemLength;
					}
					
					float oldLength = ( modifiedItem.Old.EditEndTime - modifiedItem.Old.EditStartTime ) / modifiedItem.Old.LengthMultiplier;
					float newLength = editEndTime - modifiedItem.Old.EditStartTime;
					float newMultiplier = newLength / oldLength;
					
					float leftLength = ( modifiedItem.Old.EditEndTime - modifiedItem.Old.SourceStartTime ) / modifiedItem.Old.LengthMultiplier;
					
					float newEditLength = oldLength;
					
					float oldRightLength = ( modifiedItem.Old.SourceEndTime - modifiedItem.Old.EditEndTime ) / modifiedItem.Old.LengthMultiplier;
					
					modifiedItem.New.SourceStartTime = editEndTime - leftLength * newMultiplier;
					modifiedItem.New.EditStartTime = editEndTime - newEditLength * newMultiplier;
					modifiedItem.New.EditEndTime = editEndTime;
					modifiedItem.New.SourceEndTime = editEndTime + oldRightLength * newMultiplier;
					modifiedItem.New.LengthMultiplier = newMultiplier;
				}
				
				if( moveType == MoveType.Translate )
				{
					float translate = seconds - sequenceItem.ItemModel.EditStartTime;
					modifiedItem.New.SourceStartTime = modifiedItem.Old.SourceStartTime + translate;
					modifiedItem.New.SourceEndTime = modifiedItem.Old.SourceEndTime + translate;
					modifiedItem.New.EditStartTime = modifiedItem.Old.EditStartTime + translate;
					modifiedItem.New.EditEndTime = modifiedItem.Old.EditEndTime + translate;
				}
				
				modifiedItem.SequenceItem.TransformRefresh( modifiedItem.New.EditStartTime, modifiedItem.New.EditEndTime );
			}
			_dragValidation = ValidateDrop( _itemBeingEditedList, moveType );
			foreach ( ModifiedItem modifiedItem in _itemBeingEditedList )
			{
				switch ( _dragValidation )
				{
					case DropValidation.Valid:
						if ( SelectedItemList.Contains( modifiedItem.ItemModel ) )
						{
							modifiedItem.SequenceItem.SetBackgroundColor( FXColor.Selection );
						}
						else
						{
							modifiedItem.SequenceItem.SetBackgroundColor( FXColor.SequenceItem );
						}
						
						if( snapping )
						{
							modifiedItem.SequenceItem.LeftIndicatorVisible( true );
						}
						else
						{
							modifiedItem.SequenceItem.LeftIndicatorVisible( false );
						}
						
						if( snappingRight )
						{
							modifiedItem.SequenceItem.RightIndicatorVisible( true );
						}
						else
						{
							modifiedItem.SequenceItem.RightIndicatorVisible( false );
						}
						
						break;
					case DropValidation.Invalid:
						modifiedItem.SequenceItem.SetBackgroundColor( FXColor.Failure );
						break;
				}
			}
		}
	}
	
	/// <summary>
	/// Ends a drag: hides the snap indicators, issues one ModifyItems command for all edited items
	/// when the last validation passed, and otherwise leaves the models untouched. Refresh then
	/// redraws all rows from the current state.
	/// </summary>
	public void EndPointerAndStretchDrag( SequenceItem sequenceItem, MoveType moveType )
	{
		if ( _isDragging )
		{
			_isDragging = false;
			foreach ( ModifiedItem modifiedItem in _itemBeingEditedList )
			{
				modifiedItem.SequenceItem.LeftIndicatorVisible( false );
				modifiedItem.SequenceItem.RightIndicatorVisible( false );
			}
			switch ( _dragValidation )
			{
				case DropValidation.Valid:
					CommandManager.Instance.ExecuteCommand( new ModifyItems( _currentSequence, _itemBeingEditedList ) );
					break;
				case DropValidation.Invalid:
					//Do Nothing
					break;
			}
			Refresh();
		}
	}
	
	/// <summary>
	/// Snap times are cached once when dragging a recording begins.
	/// </summary>
	public void DragDropOnBeginDrag( UnityEngine.EventSystems.PointerEventData eventData )
	{
		_snappingTimeList = GetSnappingTimes( null );
	}
	
	/// <summary>
	/// Shows a preview block while a recording is dragged over a track. The block starts at the
	/// snapped pointer time, spans the recording's duration and uses the best matching dimension
	/// and axis. When either argument is null, the preview is removed.
	/// </summary>
	public void DragDropOnDrag( UnityEngine.EventSystems.PointerEventData eventData, RecordingModel recordingModel, TrackModel trackModel )
	{
		MoveType moveType = MoveType.Translate;
		
		_dragValidation = DropValidation.Valid;
		
		bool snapping = false;
		bool snappingRight = false;
		
		if ( recordingModel != null && trackModel != null )
		{
			float seconds = MouseToSeconds( eventData.position );
			
			if ( IsSnapping )
			{
				float snappingTime = GetNearestSnappingTime( _snappingTimeList, seconds );
				if ( Mathf.Abs ( snappingTime - seconds ) < _snappingLength )
				{
					seconds = snappingTime;

					if ( moveType == MoveType.Out )
					{
						snappingRight = true;
					}
					else
					{
						snapping = true;
					}
				}
			}

			SourceDimension sourceDimension = FindSuitableSourceDimension( recordingModel, trackModel );
			Axis axis = FindSuitableRecordingAxis( recordingModel, trackModel, sourceDimension );
			ItemModel itemModel = new ItemModel( recordingModel, sourceDimension, axis, seconds, seconds, seconds + recordingModel.Duration );
			ModifiedItem modifiedItem = new ModifiedItem( trackModel, itemModel );
			
			// At most one preview entry is kept, replaced on every drag step.
			DropItemList.Clear();
			DropItemList.Add( modifiedItem );
		}
		else
		{
			DropItemList.Clear();
		}

		// Only preview blocks are rebuilt, which also attaches the new pooled block to the entry.
		Rebuild( SequenceRebuild.DropItems );
		// The preview is checked as a translate against every item already on the target track.
		_dragValidation = ValidateDrop( DropItemList, moveType );
		foreach ( ModifiedItem modifiedItem in DropItemList )
		{
			// Whether the drop is valid is shown by the insert or overlay icon rather than the
			// background colour.
			modifiedItem.SequenceDropItem.SetBackgroundColor( FXColor.Selection );
			
			if( snapping )
			{
				modifiedItem.SequenceDropItem.LeftIndicatorVisible( true );
			}
			else
			{
				modifiedItem.SequenceDropItem.LeftIndicatorVisible( false );
			}
			
			if( snappingRight )
			{
				modifiedItem.SequenceDropItem.RightIndicatorVisible( true );
			}
			else
			{
				modifiedItem.SequenceDropItem.RightIndicatorVisible( false );
			}
			
			switch ( _dragValidation )
			{
				case DropValidation.Valid:
					modifiedItem.SequenceDropItem.ShowInsertIcon();
					break;
				case DropValidation.Invalid:
					modifiedItem.SequenceDropItem.ShowOverlayIcon();
					break;
			}
		}
	}
	
	/// <summary>
	/// Drops the recording onto the track at the snapped pointer time via the track model's
	/// OverlayItem, using the same dimension and axis rules as the preview, then clears the preview
	/// list.
	/// </summary>
	public void DragDropOnEndDrag( UnityEngine.EventSystems.PointerEventData eventData, RecordingModel recordingModel, TrackModel trackModel )
	{
		float seconds = MouseToSeconds( eventData.position );
		
		if ( IsSnapping )
		{
			float snappingTime = GetNearestSnappingTime( _snappingTimeList, seconds );
			if ( Mathf.Abs ( snappingTime - seconds ) < _snappingLength )
			{
				seconds = snappingTime;
			}
		}
		
		SourceDimension sourceDimension = FindSuitableSourceDimension( recordingModel, trackModel );
		Axis axis = FindSuitableRecordingAxis( recordingModel, trackModel, sourceDimension );
		
		trackModel.OverlayItem( SingletonMonoBehaviour<ApplicationManager>.Instance.CurrentDocument.ActiveSequence, recordingModel, sourceDimension, axis, seconds, seconds, seconds + recordingModel.Duration );
		
		DropItemList.Clear();
	}
	
	/// <summary>
	/// Records both handle positions relative to the viewport's left edge at the start of a
	/// magnification drag; the drag methods below measure from these.
	/// </summary>
	public void OnMagnificationScrollBeginDrag( BaseEventData baseEventData )
	{
		if( _currentSequence != null )
		{
			RectTransform viewportRectTransform = _trackContent.transform.parent.transform as RectTransform;
			float viewportPositionX = RetinaScaler.RetinaToScreen( viewportRectTransform.position.x );
			float viewportWidth = viewportRectTransform.rect.width;
			float viewportBeginX = viewportPositionX - viewportWidth / 2f;
			
			_scrollbarLeftBeginInPixels =  RetinaScaler.RetinaToScreen( _leftHandle.position.x ) - viewportBeginX;
			_scrollbarRightBeginInPixels = RetinaScaler.RetinaToScreen( _rightHandle.position.x ) - viewportBeginX;
		}
	}
	
	public void OnMagnificationScrollLeftDrag( BaseEventData baseEventData )
	{
		if( _currentSequence != null )
		{
			PointerEventData pointerEventData = (PointerEventData)baseEventData;
			
			RectTransform viewportRectTransform = _trackContent.transform.parent.transform as RectTransform;
			float viewportPositionX = RetinaScaler.RetinaToScreen( viewportRectTransform.position.x );
			float viewportWidth = viewportRectTransform.rect.width;
			float viewportBeginX = viewportPositionX - viewportWidth / 2f;
			
			// Distance the left handle has been dragged to the right since the drag began; a
			// positive value zooms in.
			float differenceInPixels = RetinaScaler.RetinaToScreen( pointerEventData.position.x ) - viewportBeginX - _scrollbarLeftBeginInPixels;

			GenericMagnificationDrag( differenceInPixels, MagnificationHandle.Left );
		}
	}

	public void OnMagnificationScrollRightDrag( BaseEventData baseEventData )
	{
		if( _currentSequence != null )
		{
			PointerEventData pointerEventData = (PointerEventData)baseEventData;
			RectTransform viewportRectTransform = _trackContent.transform.parent.transform as RectTransform;

			
			float viewportPositionX = RetinaScaler.RetinaToScreen( viewportRectTransform.position.x );
			float viewportWidth = viewportRectTransform.rect.width;
			float viewportBeginX = viewportPositionX - viewportWidth / 2f;
			
			// Distance the right handle has been dragged to the left since the drag began; a
			// positive value zooms in, so both handles use the same sign.
			float differenceInPixels = _scrollbarRightBeginInPixels - ( RetinaScaler.RetinaToScreen( pointerEventData.position.x ) - viewportBeginX );

			GenericMagnificationDrag( differenceInPixels, MagnificationHandle.Right );
		}
	}

	/// <summary>
	/// Handles move symmetrically: the left one by the difference and the right one by its
	/// negative. The visible span between them sets the magnification, and the left handle's share
	/// of the viewport sets the scroll.
	/// </summary>
	private void GenericMagnificationDrag( float differenceInPixels, MagnificationHandle handle )
	{
		RectTransform viewportRectTransform = _trackContent.transform.parent.transform as RectTransform;
		float viewportWidth = viewportRectTransform.rect.width;

		float leftHandleNewPosition = _scrollbarLeftBeginInPixels + differenceInPixels;
		float rightHandleNewPosition = _scrollbarRightBeginInPixels - differenceInPixels;
		
		// A handle that began flush against its edge of the viewport stays there while the other
		// handle is dragged.
		if( handle == MagnificationHandle.Right && _scrollbarLeftBeginInPixels == 0 )
		{
			leftHandleNewPosition = _scrollbarLeftBeginInPixels;
		}
		
		if( handle == MagnificationHandle.Left && _scrollbarRightBeginInPixels == viewportWidth )
		{
			rightHandleNewPosition = viewportWidth;
		}
		
		// Overflow past one edge is passed to the other handle before clamping, so the span keeps
		// its size where it can.
		if( leftHandleNewPosition < 0 )
		{
			rightHandleNewPosition += Math.Abs( leftHandleNewPosition );
		}
		
		if( rightHandleNewPosition > viewportWidth )
		{
			leftHandleNewPosition -= ( rightHandleNewPosition - viewportWidth );
		}
		
		// Final clamp keeps both handles inside the viewport.
		if( leftHandleNewPosition < 0 )
		{
			leftHandleNewPosition = 0;
		}
		if( rightHandleNewPosition > viewportWidth )
		{
			rightHandleNewPosition = viewportWidth;
		}
		
		float trackWidthInPixels = rightHandleNewPosition - leftHandleNewPosition;
				
		// Example: an 800 pixel viewport with handles at 150 and 650 gives a span of 500 and
		// magnification 1.6.
		_magnification = Math.Max( 1, viewportWidth / trackWidthInPixels );
	
		float duration = _currentSequence.Duration;
		PixelsPerSecond = viewportWidth / duration * _magnification;
		float pixelWidth = duration * PixelsPerSecond;
		if( pixelWidth < viewportWidth )
			pixelWidth = viewportWidth;

		// Continuing the example with a 20 second sequence: PixelsPerSecond is 64, content width
		// 1280, and the left handle at 150 pixels maps to 3.75 seconds, so the content is shifted
		// to offsetMin.x of -240.
		float leftHandleScalePosition = leftHandleNewPosition / viewportWidth * duration;
		
		RectTransform trackContentRectTransform = _trackContent.transform as RectTransform;
		Vector2 anchorMin = trackContentRectTransform.offsetMin;
		Vector2 anchorMax = trackContentRectTransform.offsetMax;
		
		anchorMin.x = leftHandleScalePosition * PixelsPerSecond * -1f;
		anchorMax.x = anchorMin.x + pixelWidth;

		trackContentRectTransform.offsetMin = anchorMin;
		trackContentRectTransform.offsetMax = anchorMax;

		Refresh();
		RefreshTemporalSlider();
	}
}
