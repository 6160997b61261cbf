/*
 * Routes drag events to the SequenceManager for recording-asset drags, tracking which DropZone
 * under the pointer, if any, accepts the dragged type. OnBeginDrag records the pressed object and
 * its type. Each OnDrag raycasts to refresh the valid zone and reports the hovered track, or
 * nulls. OnEndDrag clears the drop previews and commits to the zone found by the last OnDrag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class DragDropManager : SingletonMonoBehaviour<DragDropManager>
{
    /// <summary>
    /// The pressed object from the drag start, read by later OnDrag and OnEndDrag calls to find its
    /// recording model.
    /// </summary>
    private GameObject _parentGameObject;
    private DragDropObjectType _dragDropObjectType;

    /// <summary>
    /// Result of the most recent OnDrag; null when the pointer is over no accepting zone.
    /// </summary>
    private DropZone _validDropZone;

    /// <summary>
    /// For any other object the drag type is None, which no drop zone takes, and no begin notice is
    /// sent.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        _parentGameObject = eventData.pointerPress;
        _dragDropObjectType = DragDropObjectType.None;

        RecordingAsset recordingAsset = _parentGameObject.GetComponent<RecordingAsset>();
        if (recordingAsset != null)
        {
            _dragDropObjectType = DragDropObjectType.RecordingAsset;
            SingletonMonoBehaviour<SequenceManager>.Instance.DragDropOnBeginDrag(eventData);
            return;
        }
    }

    /// <summary>
    /// The first raycast hit holding a DropZone decides the outcome. If that zone does not list the
    /// dragged type, the search stops with no valid zone, and a zone behind it is not considered.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        // From here we can then look through our Raycast Results, and make sure there is at least 1 valid drop zone
        List<RaycastResult> resultList = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, resultList);

        _validDropZone = null;
        foreach (RaycastResult raycastResult in resultList)
        {
            GameObject gameObject = raycastResult.gameObject;

            DropZone newDropZone = gameObject.GetComponent<DropZone>();
            if (newDropZone != null)
            {
                if (newDropZone.DropList.Contains(_dragDropObjectType))
                {
                    _validDropZone = newDropZone;
                }
                break;
            }
        }

        if (_validDropZone != null)
        {
            switch (_dragDropObjectType)
            {
                case DragDropObjectType.RecordingAsset:
                    RecordingModel recordingModel = SingletonMonoBehaviour<SequenceManager>.Instance.FindRecordingModelOfGameObject(_parentGameObject);
                    TrackModel trackModel = SingletonMonoBehaviour<SequenceManager>.Instance.FindTrackModelOfGameObject(_validDropZone.gameObject);
                    SingletonMonoBehaviour<SequenceManager>.Instance.DragDropOnDrag(eventData, recordingModel, trackModel);
                    break;
                default:
                    break;
            }
        }
        else
        {
            switch (_dragDropObjectType)
            {
                case DragDropObjectType.RecordingAsset:
                    // The nulls tell the SequenceManager that the pointer is over no accepting
                    // track.
                    SingletonMonoBehaviour<SequenceManager>.Instance.DragDropOnDrag(eventData, null, null);
                    break;
                default:
                    break;
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Drop items are cleared and rebuilt before the drop is handled, for every drag type and
        // whether or not a zone was found.
        SingletonMonoBehaviour<SequenceManager>.Instance.DropItemList.Clear();
        SingletonMonoBehaviour<SequenceManager>.Instance.Rebuild(SequenceRebuild.DropItems);

        // Uses the zone from the last OnDrag, so a drop is committed only if the final drag update
        // was over an accepting zone.
        if (_validDropZone != null)
        {
            switch (_dragDropObjectType)
            {
                case DragDropObjectType.RecordingAsset:
                    RecordingModel recordingModel = SingletonMonoBehaviour<SequenceManager>.Instance.FindRecordingModelOfGameObject(_parentGameObject);
                    TrackModel trackModel = SingletonMonoBehaviour<SequenceManager>.Instance.FindTrackModelOfGameObject(_validDropZone.gameObject);
                    SingletonMonoBehaviour<SequenceManager>.Instance.DragDropOnEndDrag(eventData, recordingModel, trackModel);
                    break;
                default:
                    break;
            }
        }
    }
}
