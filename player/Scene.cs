// The scene, built in code as the editor would save it: managers, their UI, prefabs and scene data.
// Screen layout (pixels from the bottom-left, 1920x1080), laid out by the canvas's vertical layout group: menu bar y 1056-1080;
// Upper y 424-1056: drawing canvas x 0-640, 3D view, asset splitter x 1516-1520, asset panel x 1520-1920; vertical splitter
// y 420-424; Lower y 24-416: the playback bar over the sequence editor, the modifier splitter and the modifiers (x 1444-1920);
// status bar y 0-24. The splitters resize the panels through their LayoutElements.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public static partial class Scene
{
    /// <summary>
    /// Reference resolution in pixels. Every hard-coded coordinate below assumes it: for example
    /// the vertical splitter and status bar span Width, and the message text spans Width - 24 =
    /// 1896.
    /// </summary>
    public const int Width = 1920, Height = 1080;

    /// <summary>
    /// Holds the objects made by Root, in creation order. Build clears it first, then activates and
    /// unparents these roots at its end, so it only has meaning within one Build call.
    /// </summary>
    static readonly List<GameObject> _roots = new List<GameObject>();

    /// <summary>Prefab root: inactive, so nothing under it wakes.</summary>
    public static GameObject Prefabs;

    /// <summary>A root object, kept inactive until Build ends so every field is set before Awake, as on scene load.</summary>
    public static GameObject Root(string name)
    {
        GameObject go = new GameObject();
        go.name = name;
        // Components added to an inactive object don't run Awake until the object becomes active
        // in the hierarchy. This is what lets Build fill serialized fields through UI.Set before
        // any manager wakes.
        go.SetActive(false);
        // Only objects registered here are activated by Build's last step. Objects made with new
        // GameObject, such as Prefabs, stay as they are.
        _roots.Add(go);
        return go;
    }

    /// <summary>A root object holding one component T named after it.</summary>
    public static T Manager<T>() where T : Component
    {
        // The root gets the type's simple name, e.g. Manager<CommandManager>() makes a root named
        // "CommandManager".
        return Root(typeof(T).Name).AddComponent<T>();
    }

    /// <summary>A prefab root under "Prefabs".</summary>
    public static GameObject Prefab(string name)
    {
        // Prefabs must already exist, since it is created in Build before BuildContextualMenu and
        // BuildAssetPanel call this. Everything under it stays asleep and serves as a template.
        return UI.Node(name, Prefabs);
    }

    /// <summary>Finds a component of type T anywhere in the scene, inactive objects included.</summary>
    public static T Find<T>() where T : Component
    {
        // Host.RootObjects is searched in order, each root depth-first, and the first match wins.
        // With two components of one type, the earlier one is returned; with none, null.
        foreach (GameObject root in Host.RootObjects)
        {
            T found = Find<T>(root.transform);
            if (found != null) return found;
        }
        return null;
    }

    /// <summary>
    /// Pre-order search: a node's own component is checked before its children, and children in
    /// sibling order. GetComponent and GetChild also see inactive objects, so this works while
    /// every root is still inactive.
    /// </summary>
    static T Find<T>(Transform t) where T : Component
    {
        T c = t.GetComponent<T>();
        if (c != null) return c;
        for (int i = 0; i < t.childCount; i++)
        {
            c = Find<T>(t.GetChild(i));
            if (c != null) return c;
        }
        return null;
    }

    /// <summary>
    /// Each call makes a separate sprite from UI.Sprite with its own name, e.g. Icon("Warning"), so
    /// every icon slot gets a distinct object.
    /// </summary>
    static Sprite Icon(string name)
    {
        Sprite s = UI.Sprite();
        s.name = name;
        return s;
    }

    /// <summary>
    /// Steps depend on earlier ones. Managers must exist before the Build* calls that Find them.
    /// Panels must exist before the splitters look them up by path. The key bindings need
    /// ApplicationManager, CommandManager, MappableActionsManager, KeyboardManager and
    /// TemporalManager. documentTest only adds a DocumentTest root.
    /// </summary>
    public static void Build(bool documentTest)
    {
        // Clearing first means a second Build won't reactivate or reparent roots from an earlier
        // one.
        _roots.Clear();
        Manager<EventSystem>();
        GameObject cameraObject = Root("Main Camera");
        cameraObject.AddComponent<Camera>();
        cameraObject.transform.position = new Vector3(0, 1, -10);

        // Made with new GameObject rather than Root, so it never enters _roots and the final
        // activation never touches it.
        Prefabs = new GameObject();
        Prefabs.name = "Prefabs";
        Prefabs.SetActive(false);

        GameObject canvas = Root("Canvas");
        canvas.AddComponent<RectTransform>();
        UI.Anchor(canvas, Vector2.zero, Vector2.zero, Vector2.zero, new Vector2(Width, Height));
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasScaler>();
        canvas.AddComponent<RetinaScaler>();
        // The vertical group stretches each child across the full width. Heights come from
        // preferred and flexible sizes; children with ignoreLayout (the Background, Dialog and
        // Sequence Settings) are skipped.
        Group<VerticalLayoutGroup>(canvas);
        Layout(UI.Image("Background", canvas, true).gameObject).ignoreLayout = true;
        // These rects are only starting sizes; the canvas group resizes both. They add up: 24 menu
        // + 632 Upper + 4 splitter + 396 Lower + 24 status = 1080.
        GameObject upper = UI.Node("Upper", canvas, 0, 424, Width, 632), lower = UI.Node("Lower", canvas, 0, 24, Width, 396);
        Group<HorizontalLayoutGroup>(upper);
        // With flexibleHeight 1, Upper takes whatever height the fixed bars and Lower leave over.
        Layout(upper).flexibleHeight = 1;
        // The 4 px gap between the playback bar and the vertical splitter; Lower is as high as the playback bar and the sequence editor.
        Group<HorizontalLayoutGroup>(lower).padding.top = 4;
        // Lower keeps its preferred height, which its horizontal group reports as its tallest
        // child plus the 4 px top padding. Dragging the vertical splitter changes the sequence
        // editor's preferred height, and so Lower's.
        Layout(lower).flexibleHeight = 0;

        // Both are kept for later: preferencesManager receives the splitters, and commandManager
        // is the target of Undo and Redo.
        CommandManager commandManager = Manager<CommandManager>();
        PreferencesManager preferencesManager = Manager<PreferencesManager>();
        Manager<MappableActionsManager>();
        Manager<KeyboardManager>();
        // Must exist before BuildCursors, which finds it instead of creating it.
        Manager<CursorManager>();
        Manager<DragDropManager>();
        Manager<CSVImportManager>();
        Manager<CanvasRecordingManager>();
        Root("FXServer").AddComponent<FXServer>();

        BuildMenuBar(canvas);
        BuildStatusBar(canvas);
        BuildContextualMenu();
        BuildCursors();
        BuildDrawingCanvas(upper);
        BuildAssetPanel(upper);
        BuildDialog(canvas);
        BuildSequenceSettings(canvas);

        // Must run before the splitters, which look up "ModifierManager" under lower and
        // "Lower/Timeline/SequenceManager" under canvas.
        BuildSequenceParts(upper, lower);

        // Splitters resize the panel to their right (width) or below them (height), as FXUISplitter computes.
        UI.Set(preferencesManager, "_canvasAssetSplitter", Splitter("Canvas Asset Splitter", upper, "Asset Panel", 1516, 0, 4, 632, true));
        UI.Set(preferencesManager, "_assetPropertiesSplitter", Splitter("Asset Properties Splitter", lower, "ModifierManager", 1440, 0, 4, 392, true));
        // The only height splitter: 4 px high across the full width at y 420, resizing the
        // sequence editor below it.
        UI.Set(preferencesManager, "_verticalSplitter", Splitter("Vertical Splitter", canvas, "Lower/Timeline/SequenceManager", 0, 420, Width, 4, false));
        // Transform.Find returns null for a missing path, so a renamed Timeline or SequenceManager
        // fails here with a null reference.
        GameObject sequence = lower.transform.Find("Timeline/SequenceManager").gameObject;
        // Sits 236 px in, between Titles and Tracks, and resizes the width of Tracks.
        UI.Set(preferencesManager, "_sequenceSplitter", Splitter("Sequence Splitter", sequence, "Tracks", 236, 0, 4, 312, true));
        // The layout groups' order, from the left or the top; the others ignore layout.
        Order(canvas, "Menu Bar", "Upper", "Vertical Splitter", "Lower", "Status Bar");
        Order(upper, "Canvas Panel", "ViewManager", "Canvas Asset Splitter", "Asset Panel");
        Order(lower, "Timeline", "Asset Properties Splitter", "ModifierManager");
        Order(sequence, "Titles", "Sequence Splitter", "Tracks");

        // Created last, so its Start (which opens the new document) runs after every other manager's Start.
        ApplicationManager applicationManager = Manager<ApplicationManager>();
        // Made after ApplicationManager, so it is later in _roots as well.
        if (documentTest) Manager<DocumentTest>();
        // Find returns null if no TemporalManager exists in the scene. The transport bindings then
        // get events with no listener.
        BuildKeyBindings(applicationManager, commandManager, Find<TemporalManager>());

        // Loaded as one scene: every root is active before the first Awake runs.
        GameObject scene = new GameObject();
        // With the holder inactive, each root can be set active without waking, because none is
        // active in the hierarchy yet. Activating the holder then wakes all of them at once.
        scene.SetActive(false);
        foreach (GameObject root in _roots) { root.transform.SetParent(scene.transform, false); root.SetActive(true); }
        scene.SetActive(true);
        // worldPositionStays false keeps local values. The holder sits at the origin, so the
        // camera stays at (0, 1, -10).
        foreach (GameObject root in _roots) root.transform.SetParent(null, false);
        // By now the holder has no children, so only the holder itself is destroyed.
        Object.DestroyImmediate(scene);
    }

    /// <summary>A splitter at (x, y) in parent whose drag resizes the preferred width (isWidth) or height of the panel at panelPath.</summary>
    static FXUISplitter Splitter(string name, GameObject parent, string panelPath, float x, float y, float w, float h, bool isWidth)
    {
        GameObject panel = parent.transform.Find(panelPath).gameObject;
        LayoutElement le = Layout(panel);
        Rect r = UI.Rt(panel).rect;
        // Width splitters give the panel a fixed width (flexibleWidth 0), starting at its current
        // width with a 100 px floor, and let it fill the height.
        if (isWidth) { le.flexibleHeight = 1; le.flexibleWidth = 0; le.minWidth = 100; le.preferredWidth = r.width; }
        else { le.flexibleWidth = 1; le.flexibleHeight = 0; le.minHeight = 100; le.preferredHeight = r.height; }
        GameObject node = UI.Node(name, parent, x, y, w, h);
        // Gives the splitter its 4 px slot along the group's axis, so the layout group reserves
        // room for it.
        if (isWidth) Layout(node).preferredWidth = w; else Layout(node).preferredHeight = h;
        FXUISplitter splitter = node.AddComponent<FXUISplitter>();
        UI.Set(splitter, "_resizeLayout", le);
        // Inverted on purpose: the height splitter is a horizontal bar, while the width splitters
        // are vertical bars.
        UI.Set(splitter, "_isHorizontal", !isWidth);
        return splitter;
    }

    /// <summary>A layout group that sizes its children along its direction from their preferred and flexible sizes and fills them across.</summary>
    static T Group<T>(GameObject go) where T : HorizontalOrVerticalLayoutGroup
    {
        T group = go.AddComponent<T>();
        // Children are force-expanded only across the group. Along its direction, spare space goes
        // only to flexible children, which is why Upper and the splitter panels set flexible
        // sizes.
        group.childForceExpandWidth = group is VerticalLayoutGroup;
        group.childForceExpandHeight = group is HorizontalLayoutGroup;
        return group;
    }

    static LayoutElement Layout(GameObject go)
    {
        return go.GetComponent<LayoutElement>() ?? go.AddComponent<LayoutElement>();
    }

    static void Order(GameObject parent, params string[] names)
    {
        // Moving names[i] to index i in increasing order leaves the listed children at indices 0
        // to n-1. Unlisted children follow in their previous relative order. A missing name fails
        // with a null reference.
        for (int i = 0; i < names.Length; i++) parent.transform.Find(names[i]).SetSiblingIndex(i);
    }

    static void BuildMenuBar(GameObject canvas)
    {
        GameObject bar = UI.Node("Menu Bar", canvas, 0, 1056, Width, 24);
        Layout(bar).preferredHeight = 24;
        bar.AddComponent<FXUIFill>();
        // Placed on the bar itself. The test button's left click calls its TestContextualMenu,
        // registered by name below.
        ContextualMenuButton menuButton = bar.AddComponent<ContextualMenuButton>();
        Button test = At(UI.Button("Test Menu - Button", bar, "Test Menu"), 0, 0, 120, 24);
        UnityEvent leftClick = new UnityEvent();
        leftClick.AddPersistentListener(menuButton, "TestContextualMenu");
        UI.Set(test.GetComponent<FXUIButton>(), "_leftClick", leftClick);
    }

    static void BuildStatusBar(GameObject canvas)
    {
        // Created here rather than with the others, but through Manager, so it is still a root
        // activated at the end.
        MessageManager messageManager = Manager<MessageManager>();
        GameObject bar = UI.Node("Status Bar", canvas, 0, 0, Width, 24);
        Layout(bar).preferredHeight = 24;
        bar.AddComponent<FXUIFill>();
        Image icon = At(UI.Image("Message Icon", bar), 4, 4, 16, 16);
        Text text = At(UI.Text("Message", bar), 24, 0, Width - 24, 24);
        UI.Set(messageManager, "_messageField", text);
        UI.Set(messageManager, "_messageIcon", icon);
        // The field names are built from the words: "Information" gives "_informationIcon" and
        // "Undo" gives "_undoIcon". Each field gets its own named sprite.
        foreach (string p in new[] { "Information", "Warning", "Critical", "Undo", "Advance", "Save", "Open" })
            UI.Set(messageManager, "_" + p.ToLower() + "Icon", Icon(p));
    }

    static void BuildContextualMenu()
    {
        ContextualMenuManager manager = Manager<ContextualMenuManager>();

        // Row is 240 x 24: indicator at x 4-20, label at 24-164, key combo at 164-236.
        GameObject item = Prefab("ContextualMenuItem");
        UI.Place(item, 0, 0, 240, 24);
        Layout(item).preferredWidth = 240;
        Layout(item).preferredHeight = 24;
        item.AddComponent<Image>();
        ContextualMenuItem menuItem = item.AddComponent<ContextualMenuItem>();
        Image indicator = At(UI.Image("Indicator", item), 4, 4, 16, 16);
        Text label = At(UI.Text("Label", item), 24, 0, 140, 24);
        Text keys = At(UI.Text("Key Combo", item), 164, 0, 72, 24);
        UI.Set(menuItem, "_indicatorImage", indicator);
        UI.Set(menuItem, "_labelText", label);
        UI.Set(menuItem, "_keyComboText", keys);

        GameObject divider = Prefab("ContextualMenuDivider");
        UI.Place(divider, 0, 0, 240, 9);
        Layout(divider).preferredHeight = 9;
        // Dividers are 9 px high, so a menu of three items and one divider fits to 3 × 24 + 9 = 81
        // px.
        UI.Set(divider.AddComponent<FXUISpacer>(), "_isHorizontal", true);

        GameObject menu = Prefab("ContextualMenu");
        // The menu prefab carries its own full-size Canvas and scalers, so an instance needs no
        // parent canvas.
        UI.Anchor(menu, Vector2.zero, Vector2.zero, Vector2.zero, new Vector2(Width, Height));
        Canvas menuCanvas = menu.AddComponent<Canvas>();
        menu.AddComponent<CanvasScaler>();
        RetinaScaler scaler = menu.AddComponent<RetinaScaler>();
        ContextualMenu contextualMenu = menu.AddComponent<ContextualMenu>();
        // Created before the panel, so the panel draws over it. Clicks outside the panel land on
        // the Blocker and call OnBlockerClick.
        GameObject blocker = UI.Image("Blocker", menu).gameObject;
        UI.Trigger(blocker, EventTriggerType.PointerClick, contextualMenu, "OnBlockerClick");
        GameObject panel = UI.Node("Panel", menu);
        // Anchored and pivoted at the top-left, 240 wide and 0 high. The fitter below grows it
        // downward from there.
        UI.Anchor(panel, new Vector2(0, 1), new Vector2(0, 1), new Vector2(0, -200), new Vector2(240, 0), new Vector2(0, 1));
        panel.AddComponent<Image>();
        Group<VerticalLayoutGroup>(panel);
        ContentSizeFitter fitter = panel.AddComponent<ContentSizeFitter>();
        // Both axes take the preferred size of the items stacked by the panel's vertical group.
        fitter.horizontalFit = fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        // RetinaScaler is set through a property; the other fields are set by name through UI.Set.
        contextualMenu.RetinaScaler = scaler;
        UI.Set(contextualMenu, "_canvas", menuCanvas);
        UI.Set(contextualMenu, "_panel", panel);
        UI.Set(contextualMenu, "_menuItemPrefab", item);
        UI.Set(contextualMenu, "_menuDividerPrefab", divider);
        UI.Set(manager, "_contextualMenuPrefab", menu);
    }

    static void BuildCursors()
    {
        CursorManager cursorManager = Find<CursorManager>();
        List<CursorItem> list = new List<CursorItem>();
        // One CursorItem per CursorShape value, in enum order, each with its hotspot at (16, 16).
        foreach (CursorShape shape in System.Enum.GetValues(typeof(CursorShape)))
        {
            Texture2D texture = UI.Texture();
            texture.name = shape.ToString();
            list.Add(new CursorItem() { Shape = shape, Image = texture, HotSpot = new Vector2(16, 16) });
        }
        UI.Set(cursorManager, "_cursorList", list);
    }

    /// <summary>The pencil canvas: a panel with the scale dropdown and the drawing area whose EventTrigger feeds CanvasManager.</summary>
    static void BuildDrawingCanvas(GameObject upper)
    {
        // Both managers share the single UILineRenderer made below.
        CanvasManager canvasManager = Manager<CanvasManager>();
        CanvasLineManager lineManager = Manager<CanvasLineManager>();

        // 640 px wide with preferredWidth 640, so the Canvas Asset Splitter beside the Asset Panel
        // doesn't change it.
        GameObject panel = UI.Node("Canvas Panel", upper, 0, 0, 640, 632);
        Layout(panel).preferredWidth = 640;
        panel.AddComponent<FXUIFill>();
        GameObject toolbar = UI.Node("Canvas Toolbar", panel);
        UI.Anchor(toolbar, new Vector2(0, 1), Vector2.one, new Vector2(0, -32), Vector2.zero);
        // Option indices follow the arguments: 0 is "10 cm" and 3 is "100 m".
        Dropdown scale = At(UI.Dropdown("Scale - Dropdown", toolbar, "10 cm", "1 m", "10 m", "100 m"), 4, 4, 120, 24);

        GameObject area = UI.Image("Drawing Canvas", panel).gameObject;
        // The 32 matches the toolbar's 32 px strip at the top of the panel.
        UI.Stretch(area, 32);
        // Each pointer event on the area calls the CanvasManager method of the same name.
        foreach (var (type, method) in new[] { (EventTriggerType.PointerEnter, "OnPointerEnter"), (EventTriggerType.PointerExit, "OnPointerExit"), (EventTriggerType.PointerDown, "OnPointerDown"), (EventTriggerType.PointerUp, "OnPointerUp") })
            UI.Trigger(area, type, canvasManager, method);
        GameObject lineObject = UI.Node("Line", area);
        UI.Rt(lineObject).pivot = new Vector2(0, 1);
        UILineRenderer line = lineObject.AddComponent<UILineRenderer>();

        canvasManager.UiLineRenderer = line;
        lineManager.UiLineRenderer = line;
        UI.Set(canvasManager, "_scaleDropdown", scale);
    }

    /// <summary>
    /// Builds one asset row template, 48 px high. Both kinds share the background, thumbnail, name
    /// and details. sequence adds Format and Settings on a SequenceAsset; otherwise the row gets
    /// Insert on a RecordingAsset.
    /// </summary>
    static GameObject AssetRow(string name, bool sequence)
    {
        GameObject row = Prefab(name);
        UI.Anchor(row, new Vector2(0, 1), Vector2.one, new Vector2(0, -48), Vector2.zero, new Vector2(0.5f, 1));
        Stacked(row, 48);
        Image background = row.AddComponent<Image>();
        // The cast gives the conditional a common type, so one variable receives either component.
        Asset asset = sequence ? (Asset)row.AddComponent<SequenceAsset>() : row.AddComponent<RecordingAsset>();
        Image thumbnail = At(UI.Image("Thumbnail", row), 4, 8, 32, 32);
        InputField nameField = At(UI.InputField("Name", row), 40, 24, 240, 24);
        Text details = At(UI.Text("Details", row), 40, 0, 240, 24);
        UI.Set(asset, "_backgroundImage", background);
        UI.Set(asset, "_thumbnailImage", thumbnail);
        UI.Set(asset, "_nameInputField", nameField);
        UI.Set(asset, "_detailsText", details);
        if (sequence)
        {
            Text format = At(UI.Text("Format", row), 284, 24, 60, 24);
            Button settings = At(UI.Button("Settings - Button", row, "Settings"), 348, 12, 48, 24);
            UI.Set(asset, "_formatText", format);
            UI.Set(asset, "_settingsButton", settings);
        }
        else
        {
            // Same spot as the sequence row's Settings button, so each row type shows one button
            // at x 348.
            Button insert = At(UI.Button("Insert - Button", row, "Insert"), 348, 12, 48, 24);
            UI.Set(asset, "_insertButton", insert);
        }
        return row;
    }

    static void BuildAssetPanel(GameObject upper)
    {
        AssetManager assetManager = Manager<AssetManager>();
        ShapeCreationManager shapeManager = Manager<ShapeCreationManager>();

        // x 1520 plus 400 ends exactly at the right edge of 1920.
        GameObject panel = UI.Node("Asset Panel", upper, 1520, 0, 400, 632);
        panel.AddComponent<FXUIFill>();
        GameObject toolbar = UI.Node("Asset Toolbar", panel);
        UI.Anchor(toolbar, new Vector2(0, 1), Vector2.one, new Vector2(0, -32), Vector2.zero);
        Button import = At(UI.Button("Import - Button", toolbar, "Import"), 4, 4, 70, 24);
        Button newSequence = At(UI.Button("New Sequence - Button", toolbar, "New Sequence"), 78, 4, 110, 24);
        // Shows the fixed label "New Shape" without a checkmark. ShapeCreationManager receives its
        // FXUIDropdown, not the Dropdown.
        Dropdown shape = At(UI.Dropdown("New Shape - Dropdown", toolbar), 192, 4, 110, 24);
        FXUIDropdown shapeDropdown = shape.GetComponent<FXUIDropdown>();
        UI.Set(shapeDropdown, "_isLabelStatic", true);
        UI.Set(shapeDropdown, "_staticLabel", "New Shape");
        UI.Set(shapeDropdown, "_isShowingCheckmark", false);
        Toggle inverted = At(UI.Toggle("Sort Inverted - Toggle", toolbar, "Z-A"), 306, 4, 90, 24);

        ScrollRect list = UI.ScrollRect("Assets", panel);
        UI.Stretch(list.gameObject, 32);

        GameObject pool = Prefab("AssetPool");
        pool.AddComponent<ObjectPool>();
        // One template per AssetType, which the AssetManager receives as a list along with the
        // pool template.
        List<AssetPrefab> prefabs = new List<AssetPrefab>()
        {
            new AssetPrefab() { AssetType = AssetType.Recording, Prefab = AssetRow("RecordingAsset", false) },
            new AssetPrefab() { AssetType = AssetType.Sequence, Prefab = AssetRow("SequenceAsset", true) },
        };
        UI.Set(assetManager, "_invertedAlphabetical", inverted);
        UI.Set(assetManager, "_content", UI.Content(list));
        UI.Set(assetManager, "_assetPrefabList", prefabs);
        UI.Set(assetManager, "_assetPoolPrefab", pool);
        UI.Set(assetManager, "_newSequenceButton", newSequence);
        UI.Set(assetManager, "_importButton", import);
        UI.Set(shapeManager, "_newShapeDropdown", shapeDropdown);
    }

    static void BuildDialog(GameObject canvas)
    {
        // Centered: 660 + 600/2 = 960 and 390 + 300/2 = 540, the middle of 1920 x 1080. The canvas
        // group ignores it.
        GameObject dialog = UI.Node("Dialog", canvas, 660, 390, 600, 300);
        Layout(dialog).ignoreLayout = true;
        Canvas dialogCanvas = dialog.AddComponent<Canvas>();
        dialog.AddComponent<Image>();
        dialog.AddComponent<FXUIFill>();
        DialogManager dialogManager = dialog.AddComponent<DialogManager>();
        Text title = At(UI.Text("Title", dialog), 64, 260, 520, 32);
        Image icon = At(UI.Image("Priority Icon", dialog), 16, 200, 32, 32);
        Text message = At(UI.Text("Message", dialog), 64, 64, 520, 180);
        Button left = At(UI.Button("Left - Button", dialog, "Left"), 16, 16, 120, 32);
        Button middle = At(UI.Button("Middle - Button", dialog, "Middle"), 324, 16, 120, 32);
        Button right = At(UI.Button("Right - Button", dialog, "Right"), 464, 16, 120, 32);
        List<DialogPriorityIcon> icons = new List<DialogPriorityIcon>();
        // One sprite per listed priority: Question, Information, Warning and Critical.
        foreach (DialogPriority p in new[] { DialogPriority.Question, DialogPriority.Information, DialogPriority.Warning, DialogPriority.Critical })
            icons.Add(new DialogPriorityIcon() { DialogPriority = p, PrioritySprite = Icon(p.ToString()) });
        UI.Set(dialogManager, "_canvas", dialogCanvas);
        UI.Set(dialogManager, "_titleText", title);
        UI.Set(dialogManager, "_messageText", message);
        UI.Set(dialogManager, "_priorityImage", icon);
        UI.Set(dialogManager, "_dialogPriorityIconList", icons);
        UI.Set(dialogManager, "_leftButton", left);
        UI.Set(dialogManager, "_middleButton", middle);
        UI.Set(dialogManager, "_rightButton", right);
    }

    static void BuildSequenceSettings(GameObject canvas)
    {
        // Same centered rect as the Dialog and also outside the layout. It has no left button,
        // only Middle and Right at the Dialog's positions.
        GameObject window = UI.Node("Sequence Settings", canvas, 660, 390, 600, 300);
        Layout(window).ignoreLayout = true;
        Canvas windowCanvas = window.AddComponent<Canvas>();
        window.AddComponent<Image>();
        window.AddComponent<FXUIFill>();
        SequenceSettingsManager manager = window.AddComponent<SequenceSettingsManager>();
        At(UI.Text("Title", window, "Sequence Settings"), 16, 260, 568, 32);
        At(UI.Text("Name - Label", window, "Name"), 16, 210, 120, 24);
        InputField name = At(UI.InputField("Name - InputField", window), 140, 210, 440, 24);
        At(UI.Text("Duration - Label", window, "Duration"), 16, 170, 120, 24);
        InputField duration = At(DecimalField("Duration - InputField", window), 140, 170, 440, 24);
        At(UI.Text("Format - Label", window, "Format"), 16, 130, 120, 24);
        Dropdown format = At(UI.Dropdown("Format - Dropdown", window), 140, 130, 240, 24);
        Button middle = At(UI.Button("Middle - Button", window, "Middle"), 324, 16, 120, 32);
        Button right = At(UI.Button("Right - Button", window, "Right"), 464, 16, 120, 32);
        UI.Set(manager, "_canvas", windowCanvas);
        UI.Set(manager, "_nameInputField", name);
        UI.Set(manager, "_durationInputField", duration);
        // Unlike the Dialog's fields, the format field receives the FXUIDropdown component, not
        // the Dropdown.
        UI.Set(manager, "_formatDropdown", format.GetComponent<FXUIDropdown>());
        UI.Set(manager, "_middleButton", middle);
        UI.Set(manager, "_rightButton", right);
    }

    /// <summary>The scene's key bindings and the mapped actions they raise.</summary>
    static void BuildKeyBindings(ApplicationManager app, CommandManager commands, TemporalManager temporal)
    {
        // These lists are shared, not copied: every binding with Control alone holds the same C
        // instance. Changing one KeyboardAction's ModifierList changes all of them.
        var C = new List<ModifierKey>() { ModifierKey.Control };
        var CS = new List<ModifierKey>() { ModifierKey.Control, ModifierKey.Shift };
        var N = new List<ModifierKey>();
        // Each row holds an action, its modifiers and key, and the object and method name to call.
        // Ctrl+L and plain L differ only in modifiers, as do Ctrl+S and Ctrl+Shift+S.
        var bindings = new (MappableAction action, List<ModifierKey> mods, KeyCode key, Object target, string method)[]
        {
            (MappableAction.New, C, KeyCode.N, app, "New"),
            (MappableAction.Open, C, KeyCode.O, app, "Open"),
            (MappableAction.Save, C, KeyCode.S, app, "Save"),
            (MappableAction.SaveAs, CS, KeyCode.S, app, "SaveAs"),
            (MappableAction.Quit, C, KeyCode.Q, app, "Quit"),
            (MappableAction.Undo, C, KeyCode.Z, commands, "Undo"),
            (MappableAction.Redo, CS, KeyCode.Z, commands, "Redo"),
            (MappableAction.LoopingToggle, C, KeyCode.L, temporal, "LoopToggleAction"),
            (MappableAction.PlayToggle, N, KeyCode.Space, temporal, "PlayToggleAction"),
            (MappableAction.PlayBackward, N, KeyCode.J, temporal, "PlayBackwardButton_onClick"),
            (MappableAction.Pause, N, KeyCode.K, temporal, "PauseButton_onClick"),
            (MappableAction.PlayForward, N, KeyCode.L, temporal, "PlayButton_onClick"),
            (MappableAction.FirstFrame, N, KeyCode.Home, temporal, "FirstFrameButton_onClick"),
            (MappableAction.PreviousFrame, N, KeyCode.LeftArrow, temporal, "PreviousFrameButton_onClick"),
            (MappableAction.NextFrame, N, KeyCode.RightArrow, temporal, "NextFrameButton_onClick"),
        };
        List<KeyboardAction> keys = new List<KeyboardAction>();
        MappableActionsManager mapped = Find<MappableActionsManager>();
        foreach (var b in bindings)
        {
            // Keys map to actions here, and actions map to events below. The two lists are linked
            // only by the shared MappableAction value.
            keys.Add(new KeyboardAction() { Action = b.action, ModifierList = b.mods, Key = b.key });
            MappedAction action = new MappedAction() { Action = b.action, Event = new UnityEvent() };
            // The listener is registered by method name. A null target, such as a missing
            // TemporalManager, leaves the event with no listener.
            if (b.target != null) action.Event.AddPersistentListener(b.target, b.method);
            // Appended, so any entries ActionList already holds stay ahead of these.
            mapped.ActionList.Add(action);
        }
        // The complete key list replaces the KeyboardManager's field in one assignment, after
        // every binding has been added.
        UI.Set(Find<KeyboardManager>(), "_keyboardActionList", keys);
    }
}
