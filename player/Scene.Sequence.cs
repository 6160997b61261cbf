// Builds the timeline, modifier, playback and 3D view parts of the scene with their prefabs.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// One height for track rows, track titles, items and drop items, so each title lines up with
    /// its track.
    /// </summary>
    const float TrackHeight = 40;

    static void BuildSequenceParts(GameObject upper, GameObject lower)
    {
        // Lower: the Timeline column (playback bar y 376-416 over the sequence editor y 24-376) and the modifiers at the right;
        // the 3D view between the drawing canvas and the asset panel.
        GameObject poolPrefab = Prefab("ObjectPool");
        // A single pooled prefab is handed to both the sequence and the modifier managers.
        poolPrefab.AddComponent<ObjectPool>();
        GameObject timeline = UI.Node("Timeline", lower, 0, 0, 1440, 392);
        Group<VerticalLayoutGroup>(timeline);
        Layout(timeline).flexibleWidth = 1;
        // The sequence manager goes into the Timeline column and the modifier manager beside it at
        // x 1444.
        BuildSequenceManager(UI.Node("SequenceManager", timeline, 0, 0, 1440, 352), poolPrefab);
        BuildModifierManager(UI.Node("ModifierManager", lower, 1444, 0, 476, 392), poolPrefab);
        GameObject temporal = UI.Node("TemporalManager", timeline, 0, 352, 1440, 40);
        Layout(temporal).preferredHeight = 40;
        // The playback bar is built after the sequence manager, so moving it to the first sibling
        // puts it at the top of the column's vertical group.
        temporal.transform.SetAsFirstSibling();
        BuildTemporalManager(temporal);
        GameObject view = UI.Node("ViewManager", upper, 640, 0, 876, 632);
        Layout(view).flexibleWidth = 1;
        BuildViewManager(view);
    }

    /// <summary>A row that the list's vertical layout group stacks: height high, as wide as the list.</summary>
    static void Stacked(GameObject row, float height)
    {
        Layout(row).preferredHeight = height;
        Layout(row).flexibleWidth = 1;
    }

    /// <summary>
    /// Places the component's object and returns the same component, so construction, placement and
    /// wiring fit in one expression.
    /// </summary>
    static T At<T>(T c, float x, float y, float w, float h) where T : Component
    {
        UI.Place(c.gameObject, x, y, w, h);
        return c;
    }

    // A dropdown that acts as a menu: a fixed label and no check mark, as the add-track and add-modifier menus.
    static FXUIDropdown MenuDropdown(string name, GameObject parent, string label)
    {
        FXUIDropdown d = UI.Dropdown(name, parent).GetComponent<FXUIDropdown>();
        // The label fields are filled on the component, so the dropdown always shows the given
        // text and no check mark.
        UI.Set(d, "_staticLabel", label);
        UI.Set(d, "_isLabelStatic", true);
        UI.Set(d, "_isShowingCheckmark", false);
        return d;
    }

    static InputField DecimalField(string name, GameObject parent)
    {
        InputField f = UI.InputField(name, parent);
        // A DecimalNumber field accepts only decimal-number input.
        f.contentType = InputField.ContentType.DecimalNumber;
        return f;
    }

    static GameObject Row(string name, GameObject parent, float height)
    {
        GameObject go = UI.Node(name, parent);
        // Anchored to the parent's top edge across its full width, with a fixed height and a
        // top-left pivot.
        UI.Anchor(go, new Vector2(0, 1), Vector2.one, new Vector2(0, -height), Vector2.zero, new Vector2(0, 1));
        return go;
    }

    /// <summary>
    /// Two 2 px strips along the object's left and right edges become the component's snap
    /// indicators. Items and drop items both use them.
    /// </summary>
    static void Indicators(Component c, GameObject go)
    {
        GameObject left = UI.Image("Snap Left Indicator", go).gameObject;
        UI.Anchor(left, Vector2.zero, new Vector2(0, 1), Vector2.zero, new Vector2(2, 0));
        GameObject right = UI.Image("Snap Right Indicator", go).gameObject;
        UI.Anchor(right, new Vector2(1, 0), Vector2.one, new Vector2(-2, 0), Vector2.zero);
        UI.Set(c, "_snapLeftIndicator", left);
        UI.Set(c, "_snapRightIndicator", right);
    }

    static void BuildSequenceManager(GameObject seq, GameObject poolPrefab)
    {
        // Prefabs: track, track title, item with its In and Out handles, drop item.
        GameObject track = Row("Track", Prefabs, TrackHeight);
        Stacked(track, TrackHeight);
        Image trackImage = track.AddComponent<Image>();
        // The track's drop zone accepts only RecordingAsset drags, and its Content child holds the
        // track's items.
        DropZone dropZone = track.AddComponent<DropZone>();
        dropZone.DropList = new List<DragDropObjectType>() { DragDropObjectType.RecordingAsset };
        SequenceTrack sequenceTrack = track.AddComponent<SequenceTrack>();
        UI.Set(sequenceTrack, "_backgroundImage", trackImage);
        UI.Set(sequenceTrack, "_dropZone", dropZone);
        sequenceTrack.Content = UI.Node("Content", track);

        GameObject title = Row("Title", Prefabs, TrackHeight);
        Stacked(title, TrackHeight);
        SequenceTrackTitle sequenceTrackTitle = title.AddComponent<SequenceTrackTitle>();
        UI.Set(sequenceTrackTitle, "_backgroundImage", title.AddComponent<Image>());
        UI.Set(sequenceTrackTitle, "_nameText", UI.Text("Name - Text", title));

        GameObject item = Prefab("Item");
        // Anchored at the top-left, 100 px wide, one track tall, pivot top-left; the drop item
        // below has the same frame.
        UI.Anchor(item, new Vector2(0, 1), new Vector2(0, 1), new Vector2(0, -TrackHeight), new Vector2(100, 0), new Vector2(0, 1));
        Image itemImage = item.AddComponent<Image>();
        SequenceItem sequenceItem = item.AddComponent<SequenceItem>();
        UI.Set(sequenceItem, "_backgroundImage", itemImage);
        UI.Set(sequenceItem, "_nameText", UI.Text("Name - Text", item));
        UI.Set(sequenceItem, "_detailsText", UI.Text("Details - Text", item));
        Indicators(sequenceItem, item);
        foreach (string side in new[] { "In", "Out" })
        {
            GameObject handle = UI.Image(side, item).gameObject;
            // "In" is an 8 px grip on the left edge and "Out" an 8 px grip on the right.
            if (side == "In") UI.Anchor(handle, Vector2.zero, new Vector2(0, 1), Vector2.zero, new Vector2(8, 0), new Vector2(0, 0.5f));
            else UI.Anchor(handle, new Vector2(1, 0), Vector2.one, new Vector2(-8, 0), Vector2.zero, new Vector2(1, 0.5f));
            // Enter and begin-drag call methods named after the side. Exit, drag and end-drag
            // share the "InOut" methods.
            UI.Trigger(handle, EventTriggerType.PointerEnter, sequenceItem, "OnPointerEnter" + side);
            UI.Trigger(handle, EventTriggerType.PointerExit, sequenceItem, "OnPointerExitInOut");
            UI.Trigger(handle, EventTriggerType.BeginDrag, sequenceItem, "OnBeginDrag" + side);
            UI.Trigger(handle, EventTriggerType.Drag, sequenceItem, "OnDragInOut");
            UI.Trigger(handle, EventTriggerType.EndDrag, sequenceItem, "OnEndDragInOut");
        }

        GameObject dropItem = Prefab("DropItem");
        UI.Anchor(dropItem, new Vector2(0, 1), new Vector2(0, 1), new Vector2(0, -TrackHeight), new Vector2(100, 0), new Vector2(0, 1));
        SequenceDropItem sequenceDropItem = dropItem.AddComponent<SequenceDropItem>();
        UI.Set(sequenceDropItem, "_backgroundImage", dropItem.AddComponent<Image>());
        UI.Set(sequenceDropItem, "_thumbnailImage", UI.Image("Thumbnail", dropItem));
        UI.Set(sequenceDropItem, "_nameText", UI.Text("Name - Text", dropItem));
        UI.Set(sequenceDropItem, "_insertIcon", Icon("Insert"));
        UI.Set(sequenceDropItem, "_overlayIcon", Icon("Overlay"));
        Indicators(sequenceDropItem, dropItem);

        // Header: name, new-track menu, tools, snapping, settings; below it the titles, the sequence splitter and the tracks.
        Group<HorizontalLayoutGroup>(seq).padding.top = 40;
        GameObject header = UI.Node("Header", seq);
        UI.Anchor(header, new Vector2(0, 1), Vector2.one, new Vector2(0, -40), Vector2.zero);
        Layout(header).ignoreLayout = true;
        Text nameText = At(UI.Text("Name - Text", header), 0, 0, 240, 40);
        FXUIDropdown newTrack = MenuDropdown("New Track - Dropdown", header, "Add Track");
        At(newTrack, 240, 0, 240, 40);
        GameObject tools = UI.Node("Tools", header, 500, 0, 400, 40);
        ToggleGroup toolGroup = tools.AddComponent<ToggleGroup>();
        tools.AddComponent<FXUIToggleGroup>();
        string[] toolNames = { "Pointer", "Hand", "Slice", "Stretch" };
        for (int i = 0; i < toolNames.Length; i++)
        {
            // Four tool toggles, 100 px wide each, share one ToggleGroup, and only the first,
            // Pointer, starts on.
            Toggle t = At(UI.Toggle(toolNames[i] + " - Toggle", tools, toolNames[i], i == 0), i * 100, 0, 100, 40);
            t.group = toolGroup;
        }
        Toggle snapping = At(UI.Toggle("Snapping - Toggle", header, "Snapping", true), 920, 0, 140, 40);
        Button settings = At(UI.Button("Settings - Button", header, "Settings"), 1080, 0, 120, 40);

        // Titles column (level with the viewport), tracks column: ruler with the playhead, timeline viewport, magnification bar.
        GameObject titlesArea = UI.Node("Titles", seq, 0, 0, 236, 312);
        Layout(titlesArea).flexibleWidth = 1;
        HorizontalOrVerticalLayoutGroup titlesGroup = Group<VerticalLayoutGroup>(titlesArea);
        // The 30 px top and 20 px bottom padding match the ruler and magnification bar heights, so
        // the titles scroll view is level with the tracks viewport.
        titlesGroup.padding.top = 30;
        titlesGroup.padding.bottom = 20;
        ScrollRect titles = UI.ScrollRect("Titles - ScrollView", titlesArea, true);
        Layout(titles.gameObject).flexibleHeight = 1;
        GameObject tracksArea = UI.Node("Tracks", seq, 240, 0, 1200, 312);
        Group<VerticalLayoutGroup>(tracksArea);
        GameObject ruler = UI.Node("Time Ruler", tracksArea, 0, 282, 1200, 30);
        Layout(ruler).preferredHeight = 30;
        ruler.AddComponent<Image>();
        // A 2 px strip at the ruler's left edge.
        Image playheadOverlay = UI.Image("Playhead Overlay", ruler);
        UI.Anchor(playheadOverlay.gameObject, Vector2.zero, new Vector2(0, 1), Vector2.zero, new Vector2(2, 0));
        ScrollRect tracks = UI.ScrollRect("Tracks - ScrollView", tracksArea, true);
        Layout(tracks.gameObject).flexibleHeight = 1;
        Image playhead = UI.Image("Playhead", tracksArea);
        UI.Anchor(playhead.gameObject, Vector2.zero, new Vector2(0, 1), Vector2.zero, new Vector2(2, 0));
        // The playhead is excluded from the vertical layout, so it overlays the tracks column
        // rather than taking a row.
        Layout(playhead.gameObject).ignoreLayout = true;

        // The timeline's horizontal scrollbar: the scroll view sets its handle from the content and viewport.
        Scrollbar magnification = UI.Scrollbar("Magnification - Scrollbar", tracksArea, false);
        UI.Place(magnification.gameObject, 0, 0, 1200, 20);
        Layout(magnification.gameObject).preferredHeight = 20;
        tracks.horizontalScrollbar = magnification;
        // The handle path follows the hierarchy UI.Scrollbar builds. Grips 10 px wide at the
        // handle's two ends take the magnification drags.
        GameObject slidingHandle = magnification.transform.Find("Sliding Area/Handle").gameObject;
        GameObject leftHandle = UI.Image("Left Handle", slidingHandle).gameObject;
        UI.Anchor(leftHandle, Vector2.zero, new Vector2(0, 1), Vector2.zero, new Vector2(10, 0), new Vector2(0, 0.5f));
        GameObject rightHandle = UI.Image("Right Handle", slidingHandle).gameObject;
        UI.Anchor(rightHandle, new Vector2(1, 0), Vector2.one, new Vector2(-10, 0), Vector2.zero, new Vector2(1, 0.5f));

        SequenceManager sm = seq.AddComponent<SequenceManager>();
        // A resized track area rescales the timeline.
        UnityEvent resized = new UnityEvent();
        resized.AddPersistentListener(sm, "RefreshScale");
        UI.Set(tracksArea.AddComponent<RectTransformChanged>(), "_rectTransformDimensionsChange", resized);
        // Press, begin-drag and drag on the ruler call SequenceManager's temporal methods through
        // event triggers.
        UI.Trigger(ruler, EventTriggerType.PointerDown, sm, "OnTemporalPointerDown");
        UI.Trigger(ruler, EventTriggerType.BeginDrag, sm, "OnBeginTemporalDrag");
        UI.Trigger(ruler, EventTriggerType.Drag, sm, "OnTemporalDrag");
        UI.Trigger(leftHandle, EventTriggerType.BeginDrag, sm, "OnMagnificationScrollBeginDrag");
        UI.Trigger(leftHandle, EventTriggerType.Drag, sm, "OnMagnificationScrollLeftDrag");
        UI.Trigger(rightHandle, EventTriggerType.BeginDrag, sm, "OnMagnificationScrollBeginDrag");
        UI.Trigger(rightHandle, EventTriggerType.Drag, sm, "OnMagnificationScrollRightDrag");

        List<TrackOption> trackOptions = new List<TrackOption>();
        // Nine options, position, rotation and scale each on X, Y and Z in that order, then field
        // of view with Axis.None, ten in all.
        foreach (DestinationDimension d in new[] { DestinationDimension.Position, DestinationDimension.Rotation, DestinationDimension.Scale })
            foreach (Axis a in new[] { Axis.X, Axis.Y, Axis.Z }) trackOptions.Add(new TrackOption(d, a));
        trackOptions.Add(new TrackOption(DestinationDimension.FieldOfView, Axis.None));

        // Field name and value pairs, read two at a time below, so each name must come right
        // before its value.
        object[] fields =
        {
            "_trackContent", UI.Content(tracks), "_trackTitleContent", UI.Content(titles),
            "_itemPrefab", item, "_dropItemPrefab", dropItem, "_trackPrefab", track, "_trackTitlePrefab", title,
            "_poolPrefab", poolPrefab, "_sequenceSettingsButton", settings, "_newTrackDropdown", newTrack,
            "_trackOptionList", trackOptions, "_toolToggleGroup", toolGroup, "_temporalLineImage", playhead,
            "_temporalOverlayLineImage", playheadOverlay, "_temporalScrollRect", tracks, "_snappingToggle", snapping,
            "_nameText", nameText, "_leftHandle", UI.Rt(leftHandle), "_rightHandle", UI.Rt(rightHandle),
        };
        for (int i = 0; i < fields.Length; i += 2) UI.Set(sm, (string)fields[i], fields[i + 1]);
    }

    static void BuildModifierManager(GameObject mod, GameObject poolPrefab)
    {
        List<ModifierPrefab> prefabList = new List<ModifierPrefab>();
        // Each modifier type is paired with its component class; the class name also names the
        // prefab row.
        var rows = new (ModifierType type, System.Type cls)[]
        {
            (ModifierType.Invert, typeof(InvertModifier)), (ModifierType.Clamp, typeof(ClampModifier)),
            (ModifierType.Multiplier, typeof(MultiplierModifier)), (ModifierType.Smooth, typeof(SmoothModifier)),
            (ModifierType.Banking, typeof(BankingModifier)),
        };
        foreach (var (type, cls) in rows)
        {
            GameObject row = Row(cls.Name, Prefabs, 60);
            Stacked(row, 60);
            Image background = row.AddComponent<Image>();
            // AddComponent with a Type creates the listed class; all of them are used through the
            // Modifier type.
            Modifier m = (Modifier)row.AddComponent(cls);
            UI.Set(m, "_backgroundImage", background);
            UI.Set(m, "_isEnabledToggle", At(UI.Toggle("Enabled - Toggle", row, "", true), 0, 30, 30, 30));
            At(UI.Text("Name - Text", row, type.ToString()), 30, 30, 200, 30);
            UI.Set(m, "_resetButton", At(UI.Button("Reset - Button", row, "Reset"), 300, 30, 80, 30));
            // Delete on the modifier is a persistent listener of the button's click.
            At(UI.Button("Delete - Button", row, "Delete"), 390, 30, 80, 30).onClick.AddPersistentListener(m, "Delete");
            // Invert gets a pivot field and Clamp gets min and max toggle and field pairs.
            // Multiplier, Smooth and Banking get a slider next to a number field.
            if (type == ModifierType.Invert)
                UI.Set(m, "_pivotInputField", At(DecimalField("Pivot - InputField", row), 0, 0, 200, 30));
            else if (type == ModifierType.Clamp)
            {
                UI.Set(m, "_isMinClampToggle", At(UI.Toggle("Min - Toggle", row, "Min"), 0, 0, 60, 30));
                UI.Set(m, "_minClampInputField", At(DecimalField("Min - InputField", row), 60, 0, 160, 30));
                UI.Set(m, "_isMaxClampToggle", At(UI.Toggle("Max - Toggle", row, "Max"), 240, 0, 60, 30));
                UI.Set(m, "_maxClampInputField", At(DecimalField("Max - InputField", row), 300, 0, 160, 30));
            }
            else
            {
                Slider slider = At(UI.Slider("Value - Slider", row), 0, 0, 300, 30);
                InputField field = At(DecimalField("Value - InputField", row), 320, 0, 140, 30);
                // The number field is given its slider, and the modifier gets that slider's
                // FXUISlider together with the field.
                UI.Set(field.GetComponent<FXUIInputField>(), "_slider", slider);
                UI.Set(m, "_fxSlider", slider.GetComponent<FXUISlider>());
                UI.Set(m, "_inputField", field);
            }
            ModifierPrefab entry = new ModifierPrefab();
            entry.ModifierType = type;
            entry.Prefab = row;
            prefabList.Add(entry);
        }

        FXUIDropdown newModifier = MenuDropdown("New Modifier - Dropdown", mod, "Add Modifier");
        UI.Anchor(newModifier.gameObject, new Vector2(0, 1), new Vector2(0, 1), new Vector2(0, -40), new Vector2(240, 0));
        GameObject listArea = UI.Node("List", mod);
        UI.Stretch(listArea, 40);
        ScrollRect list = UI.ScrollRect("Modifiers - ScrollView", listArea);

        ModifierManager mm = mod.AddComponent<ModifierManager>();
        // Items and tracks offer the same four modifiers, while the master offers only Banking.
        List<ModifierType> common = new List<ModifierType>() { ModifierType.Invert, ModifierType.Clamp, ModifierType.Multiplier, ModifierType.Smooth };
        UI.Set(mm, "_newModifierDropdown", newModifier);
        UI.Set(mm, "_content", UI.Content(list));
        UI.Set(mm, "_modifierPrefabList", prefabList);
        UI.Set(mm, "_modifierPoolPrefab", poolPrefab);
        // Each field gets its own copy of the shared list.
        UI.Set(mm, "_itemModifiers", new List<ModifierType>(common));
        UI.Set(mm, "_trackModifiers", new List<ModifierType>(common));
        UI.Set(mm, "_masterModifiers", new List<ModifierType>() { ModifierType.Banking });
    }

    static void BuildTemporalManager(GameObject tmp)
    {
        TemporalManager tm = tmp.AddComponent<TemporalManager>();
        // Name, label, the manager field it fills or the manager method its click calls.
        string[,] buttons =
        {
            { "First Frame - Button", "|<", "_firstFrameButton" },
            { "Previous Frame - Button", "<|", "_previousFrameButton" },
            { "Play Backward - Button", "<", "PlayBackwardButton_onClick" },
            { "Pause - Button", "||", "PauseButton_onClick" },
            { "Play Forward - Button", ">", "PlayButton_onClick" },
            { "Next Frame - Button", "|>", "_nextFrameButton" },
        };
        for (int i = 0; i < buttons.GetLength(0); i++)
        {
            // Six buttons, 50 px apart from x 0, end at x 300, where the Play toggle starts.
            Button b = At(UI.Button(buttons[i, 0], tmp, buttons[i, 1]), i * 50, 0, 50, 40);
            if (buttons[i, 2].StartsWith("_")) UI.Set(tm, buttons[i, 2], b);
            else b.onClick.AddPersistentListener(tm, buttons[i, 2]);
        }
        // The toggles, time texts and time slider continue the row from left to right at fixed x
        // positions.
        UI.Set(tm, "_playToggle", At(UI.Toggle("Play - Toggle", tmp, "Play"), 300, 0, 80, 40));
        UI.Set(tm, "_loopToggle", At(UI.Toggle("Loop - Toggle", tmp, "Loop"), 380, 0, 80, 40));
        UI.Set(tm, "_currentTimeText", At(UI.Text("Current Time - Text", tmp), 470, 0, 110, 40));
        UI.Set(tm, "_currentTimeSlider", At(UI.Slider("Time - Slider", tmp), 590, 0, 720, 40));
        UI.Set(tm, "_totalTimeText", At(UI.Text("Total Time - Text", tmp), 1320, 0, 110, 40));
    }

    static void BuildViewManager(GameObject view)
    {
        // Top-left: the camera dropdown and reset button; the view fills the rest but a 4 px gap at the left.
        GameObject panel = UI.Node("View", view);
        UI.Anchor(panel, Vector2.zero, Vector2.one, new Vector2(4, 0), new Vector2(0, -40));
        panel.AddComponent<Image>();
        // The camera dropdown and reset button sit in the view's top 40 px, which the panel's
        // anchors leave free.
        FXUIDropdown camera = UI.Dropdown("Camera - Dropdown", view).GetComponent<FXUIDropdown>();
        UI.Anchor(camera.gameObject, new Vector2(0, 1), new Vector2(0, 1), new Vector2(4, -40), new Vector2(244, 0));
        Button reset = UI.Button("Reset Camera - Button", view, "Reset Camera");
        UI.Anchor(reset.gameObject, new Vector2(0, 1), new Vector2(0, 1), new Vector2(254, -40), new Vector2(394, 0));
        // The gizmo is a new object with no parent; it is only handed to the view manager.
        GameObject gizmo = new GameObject();
        gizmo.name = "Gizmo";

        ViewManager vm = view.AddComponent<ViewManager>();
        // Eight pointer, drag and scroll triggers on the view panel call ViewManager methods of
        // the same names.
        var triggers = new (EventTriggerType type, string method)[]
        {
            (EventTriggerType.PointerEnter, "OnPointerEnter"), (EventTriggerType.PointerExit, "OnPointerExit"),
            (EventTriggerType.PointerDown, "OnPointerDown"), (EventTriggerType.PointerUp, "OnPointerUp"),
            (EventTriggerType.BeginDrag, "OnBeginDrag"), (EventTriggerType.Drag, "OnDrag"),
            (EventTriggerType.EndDrag, "OnEndDrag"), (EventTriggerType.Scroll, "OnScroll"),
        };
        foreach (var (type, method) in triggers) UI.Trigger(panel, type, vm, method);
        UI.Set(vm, "_viewRectTransform", UI.Rt(panel));
        UI.Set(vm, "_resetCurrentCameraButton", reset);
        UI.Set(vm, "_cameraDropdown", camera);
        UI.Set(vm, "_shader", (Shader)Resources.Load("Line", typeof(Shader)));
        UI.Set(vm, "_gizmo", gizmo);
    }
}
