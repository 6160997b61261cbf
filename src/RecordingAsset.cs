/*
 * Shows a recording asset as a list row with an editable name and a details text built from the
 * recording's kind, its source dimensions and its duration. Each drag event first goes through the
 * base click logic, which selects the row, and is then passed to the DragDropManager if one
 * exists. A right click narrows the selection to this row, runs the normal click handling and
 * opens a menu. The menu's export option acts on this recording, and its delete option acts on the
 * manager's selection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RecordingAsset : Asset, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
    [UnityEngine.SerializeField]
    private Button _insertButton;

    public override void Refresh()
    {
        // The cast assumes the manager binds only recording models to this row type.
        RecordingModel recordingModel = (RecordingModel)assetModel;

        _nameInputField.text = assetModel.Name;

        string details = string.Empty;

        // These are exact type checks, so at most one prefix is added, and a subclass of these
        // types gets none.
        if (recordingModel.GetType() == typeof(RecordingValue))
        {
            details += "Value";
        }
        if (recordingModel.GetType() == typeof(RecordingPosition))
        {
            details += "2D - ";
        }
        if (recordingModel.GetType() == typeof(RecordingWorldSpace))
        {
            details += "3D - ";
        }
        if (recordingModel.GetType() == typeof(RecordingWorldSpaceCamera))
        {
            details += "3D Camera - ";
        }

        List<SourceDimension> sourceDimensionList = recordingModel.GetSourceDimensionList();
        // Example: a RecordingWorldSpace with Position3D and Rotation3D gives "3D - Position X, Y,
        // Z | Rotation X, Y, Z". A Value dimension adds no text but still gets a separator when
        // other dimensions follow it.
        for (int i = 0; i < sourceDimensionList.Count; i++)
        {
            switch (sourceDimensionList[i])
            {
                case SourceDimension.Value:
                    {
                        break;
                    }
                case SourceDimension.Position2D:
                    {
                        details += "Position X, Y";
                        break;
                    }
                case SourceDimension.Position3D:
                    {
                        details += "Position X, Y, Z";
                        break;
                    }
                case SourceDimension.Rotation3D:
                    {
                        details += "Rotation X, Y, Z";
                        break;
                    }
                case SourceDimension.Scale3D:
                    {
                        details += "Scale X, Y, Z";
                        break;
                    }
                case SourceDimension.FieldOfView:
                    {
                        details += "Field-of-view";
                        break;
                    }
            }
            if (i != sourceDimensionList.Count - 1)
            {
                details += " | ";
            }
        }

        // The line break is skipped when nothing has been written yet, so the text then starts
        // with the duration.
        if(details != string.Empty)
        {
            details += "\r\n";
        }
        details += "Duration: ";
        // Duration is appended using its default string formatting.
        details += recordingModel.Duration;
        details += " secs";
        _detailsText.text = details;
    }

    //Start dragging method
    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        // Without the ungrouped-select key held, this makes the dragged row the only selected
        // asset before the drag begins.
        SingleClick(eventData);

        if (SingletonMonoBehaviour<DragDropManager>.Instance != null)
        {
            SingletonMonoBehaviour<DragDropManager>.Instance.OnBeginDrag(eventData);
        }
    }

    //While dragging method
    public virtual void OnDrag(PointerEventData eventData)
    {
        if (SingletonMonoBehaviour<DragDropManager>.Instance != null)
        {
            SingletonMonoBehaviour<DragDropManager>.Instance.OnDrag(eventData);
        }
    }

    //EndOfDragMethod
    public virtual void OnEndDrag(PointerEventData eventData)
    {
        if (SingletonMonoBehaviour<DragDropManager>.Instance != null)
        {
            SingletonMonoBehaviour<DragDropManager>.Instance.OnEndDrag(eventData);
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            // Disabled multi-selection as it does not make sense to batch operations on assets right now
            AssetManager.ResetSelection();

            //single click on right button and select the object
            base.OnPointerClick(eventData);

            // By this point the selection usually holds just this row. If the click falls within
            // the double-click window, DoubleClick runs instead of SingleClick and the cleared
            // selection stays empty.
            ContextualMenu contextualMenu = SingletonMonoBehaviour<ContextualMenuManager>.Instance.CreateContextualMenu();
            contextualMenu.AddOption(this, "Export Recording...", ContextualMenu_exportRecording);
            contextualMenu.AddDivider();
            contextualMenu.AddOption(this, "Delete Recording", null, KeyCode.Delete, ContextualMenu_deleteRecording);
            contextualMenu.Show();
        }
        else
        {
            base.OnPointerClick(eventData);
        }
    }

    private void ContextualMenu_exportRecording(ContextualMenuOption contextualMenuOption)
    {
        SingletonMonoBehaviour<ApplicationManager>.Instance.SaveAsRecording((RecordingModel)assetModel);
    }

    private void ContextualMenu_deleteRecording(ContextualMenuOption contextualMenuOption)
    {
        // Deletes through the manager's current selection, which the right click has usually just
        // set to this row alone.
        SingletonMonoBehaviour<AssetManager>.Instance.DeleteSelectedAssets();
    }
    
    //For on point UP Method
    public void OnPointerUp(PointerEventData eventData)
    {
    }
}
