// Builds UI objects the way the editor's UI menu creates them, and wires inspector fields and events.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Every builder below starts from Node, so each object gets a RectTransform that fills its parent.
/// It then adds its components and calls the smaller builders (Image, Text, Scrollbar) for its
/// children. The child names match what Content and the FX components look up.
/// </summary>
public static class UI
{
    /// <summary>A GameObject with a RectTransform under parent, stretched over the parent's rect.</summary>
    public static GameObject Node(string name, GameObject parent)
    {
        GameObject go = new GameObject();
        go.name = name;
        // A new GameObject has a plain Transform, and adding a RectTransform replaces it, so the
        // anchor and offset calls below can work on it.
        go.AddComponent<RectTransform>();
        // Passing false keeps the local position, rotation and scale, so layout is relative to the
        // parent. A null parent leaves the node at the scene root.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        // Anchors 0..1 with zero offsets make the node cover the parent's whole rect until Place
        // or Anchor changes it.
        Stretch(go);
        return go;
    }

    /// <summary>A node at (x, y) from the parent's bottom-left corner, w by h, pivot at its centre.</summary>
    public static GameObject Node(string name, GameObject parent, float x, float y, float w, float h)
    {
        GameObject go = Node(name, parent);
        Place(go, x, y, w, h);
        return go;
    }

    public static RectTransform Rt(GameObject go) { return go.GetComponent<RectTransform>(); }

    /// <summary>
    /// offsetMax (0, -top) lowers the top edge. For example, top 20 leaves a 20-unit strip of the
    /// parent uncovered at its top.
    /// </summary>
    public static void Stretch(GameObject go, float top = 0) { Anchor(go, Vector2.zero, Vector2.one, Vector2.zero, new Vector2(0, -top)); }

    /// <summary>
    /// Both anchors sit at the parent's bottom-left, so the offsets are absolute. For example, x
    /// 10, y 5, w 100, h 30 gives offsetMin (10, 5) and offsetMax (110, 35), a 100 by 30 rect.
    /// </summary>
    public static void Place(GameObject go, float x, float y, float w, float h) { Anchor(go, Vector2.zero, Vector2.zero, new Vector2(x, y), new Vector2(x + w, y + h)); }

    public static void Anchor(GameObject go, Vector2 anchorMin, Vector2 anchorMax, Vector2 offsetMin, Vector2 offsetMax, Vector2? pivot = null)
    {
        RectTransform rt = Rt(go);
        rt.anchorMin = anchorMin;
        rt.anchorMax = anchorMax;
        // The pivot is set before the offsets, so the edges land where offsetMin and offsetMax say
        // for the final pivot.
        rt.pivot = pivot ?? new Vector2(0.5f, 0.5f);
        rt.offsetMin = offsetMin;
        rt.offsetMax = offsetMax;
    }

    /// <summary>
    /// Resources.Load returns null when no asset called Placeholder of that type exists, so callers
    /// can get a null sprite or texture.
    /// </summary>
    public static Sprite Sprite() { return (Sprite)Resources.Load("Placeholder", typeof(Sprite)); }
    public static Texture2D Texture() { return (Texture2D)Resources.Load("Placeholder", typeof(Texture2D)); }

    public static Image Image(string name, GameObject parent, bool fill = false)
    {
        GameObject go = Node(name, parent);
        Image image = go.AddComponent<Image>();
        if (fill) go.AddComponent<FXUIFill>();
        return image;
    }

    public static Text Text(string name, GameObject parent, string text = "", bool fx = true)
    {
        GameObject go = Node(name, parent);
        Text t = go.AddComponent<Text>();
        t.text = text;
        // The builders below pass false for their inner labels, so only standalone texts get
        // FXUIText.
        if (fx) go.AddComponent<FXUIText>();
        return t;
    }

    /// <summary>Button with a "Text" child; fx adds FXUIButton, whose clicks go to _leftClick/_rightClick.</summary>
    public static Button Button(string name, GameObject parent, string text)
    {
        GameObject go = Node(name, parent);
        go.AddComponent<Image>();
        Button b = go.AddComponent<Button>();
        // The label child is named "Text" and gets no FXUIText of its own.
        Text("Text", go, text, false);
        go.AddComponent<FXUIButton>();
        return b;
    }

    public static Toggle Toggle(string name, GameObject parent, string label, bool isOn = false)
    {
        GameObject go = Node(name, parent);
        Toggle t = go.AddComponent<Toggle>();
        // The Checkmark image is nested inside Background, so the two can be placed as one unit.
        GameObject bg = Image("Background", go).gameObject;
        Image("Checkmark", bg);
        Text("Label", go, label, false);
        t.isOn = isOn;
        go.AddComponent<FXUIToggle>();
        return t;
    }

    public static InputField InputField(string name, GameObject parent)
    {
        GameObject go = Node(name, parent);
        go.AddComponent<Image>();
        InputField f = go.AddComponent<InputField>();
        Text("Placeholder", go, "Enter text...", false);
        // The Placeholder text is created before Text, so Text draws above it among the siblings.
        f.textComponent = Text("Text", go, "", false);
        go.AddComponent<FXUIInputField>();
        return f;
    }

    /// <summary>Dropdown with Label, Arrow and Template/Viewport/Content/Item (Item Background, Item Checkmark, Item Label), Template/Scrollbar.</summary>
    public static Dropdown Dropdown(string name, GameObject parent, params string[] options)
    {
        GameObject go = Node(name, parent);
        go.AddComponent<Image>();
        Dropdown d = go.AddComponent<Dropdown>();
        Text label = Text("Label", go, "", false);
        Image("Arrow", go);
        // The whole Template subtree is built first, including its vertical scrollbar. It is
        // deactivated at the end so it is not drawn with the closed dropdown.
        GameObject template = Node("Template", go);
        template.AddComponent<Image>();
        GameObject viewport = Node("Viewport", template);
        viewport.AddComponent<Image>();
        viewport.AddComponent<Mask>();
        GameObject content = Node("Content", viewport);
        GameObject item = Node("Item", content);
        item.AddComponent<Toggle>();
        Image("Item Background", item);
        Image("Item Checkmark", item);
        Text("Item Label", item, "", false);
        Scrollbar("Scrollbar", template, true);
        template.SetActive(false);
        d.captionText = label;
        // Options are added in the order given. Duplicates are kept as separate entries.
        foreach (string o in options)
        {
            Dropdown.OptionData od = new Dropdown.OptionData();
            od.text = o;
            d.options.Add(od);
        }
        // The caption shows the first option. With no options it stays empty.
        if (options.Length > 0) label.text = options[0];
        go.AddComponent<FXUIDropdown>();
        return d;
    }

    /// <summary>Slider with Background, Fill Area/Fill and Handle Slide Area/Handle.</summary>
    public static Slider Slider(string name, GameObject parent)
    {
        GameObject go = Node(name, parent);
        Slider s = go.AddComponent<Slider>();
        Image("Background", go);
        GameObject fillArea = Node("Fill Area", go);
        Image("Fill", fillArea);
        GameObject handleArea = Node("Handle Slide Area", go);
        Image("Handle", handleArea);
        go.AddComponent<FXUISlider>();
        return s;
    }

    /// <summary>Scrollbar with Sliding Area/Handle; a vertical bar gets a positive sizeDelta.x as FXUIScrollbar reads it.</summary>
    public static Scrollbar Scrollbar(string name, GameObject parent, bool vertical)
    {
        GameObject go = Node(name, parent);
        // Both anchors have x at 1, so sizeDelta.x = 0 - (-20) = 20: a 20-unit bar along the right
        // edge at full height, with its pivot at the top-right.
        if (vertical) Anchor(go, new Vector2(1, 0), Vector2.one, new Vector2(-20, 0), Vector2.zero, Vector2.one);
        else Anchor(go, Vector2.zero, new Vector2(1, 0), Vector2.zero, new Vector2(0, 20), Vector2.zero);
        go.AddComponent<Image>();
        Scrollbar sb = go.AddComponent<Scrollbar>();
        GameObject area = Node("Sliding Area", go);
        // The Handle image inside Sliding Area becomes the rect that the Scrollbar moves and
        // resizes.
        sb.handleRect = Rt(Image("Handle", area).gameObject);
        // A horizontal bar keeps the default left-to-right direction.
        if (vertical) sb.direction = UnityEngine.UI.Scrollbar.Direction.BottomToTop;
        return sb;
    }

    /// <summary>Scroll View: Viewport/Content plus Scrollbar Horizontal and Vertical; fx adds FXUIScrollView, timeline FXUIScrollViewTimeline.</summary>
    public static ScrollRect ScrollRect(string name, GameObject parent, bool timeline = false)
    {
        GameObject go = Node(name, parent);
        go.AddComponent<Image>();
        ScrollRect sr = go.AddComponent<ScrollRect>();
        GameObject viewport = Node("Viewport", go);
        viewport.AddComponent<Image>();
        viewport.AddComponent<Mask>();
        GameObject content = Node("Content", viewport);
        // Content spans the viewport's width, has zero height and hangs from the top-left pivot,
        // so it grows downward as it gets taller.
        Anchor(content, new Vector2(0, 1), Vector2.one, Vector2.zero, Vector2.zero, new Vector2(0, 1));
        Scrollbar("Scrollbar Horizontal", go, false);
        Scrollbar("Scrollbar Vertical", go, true);
        sr.content = Rt(content);
        sr.viewport = Rt(viewport);
        if (timeline) go.AddComponent<FXUIScrollViewTimeline>();
        else go.AddComponent<FXUIScrollView>();
        return sr;
    }

    /// <summary>
    /// This relies on the "Viewport/Content" names that ScrollRect creates. Transform.Find returns
    /// null if either is renamed, and reading .gameObject then throws.
    /// </summary>
    public static GameObject Content(ScrollRect sr) { return sr.transform.Find("Viewport/Content").gameObject; }

    /// <summary>Sets a field (public or private, searched up the base classes) or property by name, as the inspector does.</summary>
    public static void Set(object target, string fieldName, object value)
    {
        // DeclaredOnly together with the BaseType walk below is what reaches private members
        // declared on base classes, which GetField would otherwise skip.
        const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            // At each class level a field is tried before a property, and the most derived class
            // is searched first.
            FieldInfo f = t.GetField(fieldName, F);
            if (f != null) { f.SetValue(target, value); return; }
            PropertyInfo p = t.GetProperty(fieldName, F);
            // A read-only property is skipped and the search goes on to the base class.
            if (p != null && p.CanWrite) { p.SetValue(target, value); return; }
        }
        // The exception names the runtime type. A value of the wrong type makes SetValue throw
        // instead.
        throw new MissingFieldException(target.GetType().Name, fieldName);
    }

    /// <summary>Adds an EventTrigger entry for type on go calling target.method (BaseEventData passed when it takes one).</summary>
    public static void Trigger(GameObject go, EventTriggerType type, Object target, string method)
    {
        EventTrigger et = go.GetComponent<EventTrigger>();
        // An existing EventTrigger is reused, so several calls add their entries to one component.
        if (et == null) et = go.AddComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = type;
        entry.callback.AddPersistentListener(target, method);
        // Each call appends a new entry, even for an event type that already has one, so both
        // entries run.
        et.triggers.Add(entry);
    }
}
