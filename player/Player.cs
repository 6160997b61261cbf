// The host's input and screen: boots the scene, plays input lines as mouse and keyboard, and dumps what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// Turns text lines into UI input and screen text. Execute parses a line into a command, which
/// sends pointer, key and widget events to the scene and steps frames between them. The line queue
/// is shared with Host.ReadLine, so a dialog opened by one command takes its answer from the next
/// queued line. Object paths are "/"-separated names, with "#n" picking the n-th active sibling of
/// that name; TryResolve reads these paths and PathOf writes them.
/// </summary>
public static class Player
{
    /// <summary>True: frames follow the clock at about 60 a second (the program). False: each frame advances 1/60 s at once (tests).</summary>
    public static bool RealTime;
    /// <summary>
    /// 1/60 ≈ 0.01667 s. It is the fixed time each frame adds in test mode, and the minimum gap
    /// between frames in real time.
    /// </summary>
    public const float FrameTime = 1f / 60;

    /// <summary>Every Debug line of the run, "Type: message".</summary>
    public static readonly List<string> Log = new List<string>();
    /// <summary>
    /// Becomes true after a "quit" line or once the host asks to quit. The frames, wait, key and
    /// drag loops all stop stepping as soon as it turns true.
    /// </summary>
    public static bool Ended => _ended || Host.QuitRequested;

    /// <summary>
    /// _booted makes every Boot after the first quit and reset the host before building again, so
    /// one process can boot several times.
    /// </summary>
    static bool _ended, _booted;
    /// <summary>
    /// The reader thread enqueues lines while the frame loop takes them, so every access to _lines
    /// and _inputComplete goes through _lock.
    /// </summary>
    static readonly Queue<string> _lines = new Queue<string>();
    static readonly object _lock = new object();
    static bool _inputComplete;
    /// <summary>
    /// This is true only when input has ended and every queued line has also been taken, so the
    /// main loop never stops with lines still unread.
    /// </summary>
    public static bool InputComplete { get { lock (_lock) return _inputComplete && _lines.Count == 0; } }
    /// <summary>
    /// The earliest UTC time at which the next real-time frame may start.
    /// </summary>
    static DateTime _nextFrame;
    /// <summary>
    /// _hover is the object the pointer is over, used to tell which objects get exit and enter
    /// events. _pressed is the object that took the pointer press and later gets the up and click
    /// events.
    /// </summary>
    static GameObject _hover, _pressed;
    /// <summary>
    /// Output of the current Execute call. Execute replaces it on every call, and Dump results are
    /// added to it.
    /// </summary>
    static StringBuilder _out;

    static CultureInfo Inv => CultureInfo.InvariantCulture;

    /// <summary>Builds the scene with its persistent data folder and runs its first frame.</summary>
    public static void Boot(string persistentDataPath, bool documentTest = false, string dataPath = null)
    {
        // The old host is quit and reset first, before any state is cleared, so the next build
        // starts from an empty host.
        if (_booted) { Host.Quit(); Host.Reset(); }
        _booted = true;
        _ended = false;
        _inputComplete = false;
        _hover = _pressed = null;
        lock (_lock) _lines.Clear();
        Log.Clear();
        Directory.CreateDirectory(persistentDataPath);
        Host.PersistentDataPath = persistentDataPath;
        // With no dataPath, the folder "Data" next to the executable is used.
        Host.DataPath = dataPath ?? Path.Combine(AppContext.BaseDirectory, "Data");
        Host.ScreenWidth = Scene.Width;
        Host.ScreenHeight = Scene.Height;
        // Lines of type "Log" are stored bare; other types are prefixed, e.g. ("Warning", "x")
        // becomes "Warning: x". Each line also goes to stderr, so stdout carries only command
        // output.
        Host.Log = (type, message) =>
        {
            string line = type == "Log" ? message : type + ": " + message;
            lock (Log) Log.Add(line);
            Console.Error.WriteLine(line);
        };
        Host.ReadLine = NextLine;
        // The scene is built and one frame runs before any input is read.
        Scene.Build(documentTest);
        Step();
    }

    /// <summary>Queues input lines (also the answers file dialogs take with Host.ReadLine).</summary>
    public static void Enqueue(string line)
    {
        // PulseAll wakes a NextLine call that is waiting in real time.
        lock (_lock) { _lines.Enqueue(line); Monitor.PulseAll(_lock); }
    }

    /// <summary>Marks the end of input: a dialog waiting for a line gets none.</summary>
    public static void CompleteInput()
    {
        lock (_lock) { _inputComplete = true; Monitor.PulseAll(_lock); }
    }

    /// <summary>Takes the next queued line; in real time it waits for one, otherwise null when none is queued.</summary>
    public static string NextLine()
    {
        // In real time this blocks until a line arrives or input completes. In test mode it never
        // waits, so a dialog with no queued answer gets null.
        lock (_lock)
        {
            while (RealTime && _lines.Count == 0 && !_inputComplete) Monitor.Wait(_lock);
            return _lines.Count > 0 ? _lines.Dequeue() : null;
        }
    }

    /// <summary>
    /// This never blocks. The main loop relies on that to keep stepping frames while no line is
    /// waiting.
    /// </summary>
    public static bool TryNextLine(out string line)
    {
        lock (_lock)
        {
            line = _lines.Count > 0 ? _lines.Dequeue() : null;
            return line != null;
        }
    }

    /// <summary>Plays a script of input lines (a dialog takes its answer from the following line) and returns what they print.</summary>
    public static string Run(string script)
    {
        // Removing "\r" makes CRLF scripts split the same way. The whole script is queued before
        // anything runs, so a dialog opened by one line reads the next line as its answer, and
        // that line is then not executed.
        foreach (string l in script.Replace("\r", "").Split('\n')) Enqueue(l);
        StringBuilder all = new StringBuilder();
        while (!Ended && TryNextLine(out string line)) all.Append(Execute(line));
        return all.ToString();
    }

    /// <summary>Runs one frame: at the clock's pace in real time, else advancing 1/60 s.</summary>
    public static void Step()
    {
        if (RealTime)
        {
            DateTime now = DateTime.UtcNow;
            if (_nextFrame > now) Thread.Sleep(_nextFrame - now);
            _nextFrame = DateTime.UtcNow.AddSeconds(FrameTime);
            Host.Frame();
        }
        else Host.Frame(FrameTime);
    }

    /// <summary>Executes one input line between frames and returns its output.</summary>
    public static string Execute(string line)
    {
        _out = new StringBuilder();
        string[] t = Tokens(line);
        // Empty lines, and lines whose first token starts with "#", are comments and produce no
        // output.
        if (t.Length == 0 || t[0].StartsWith("#")) return "";
        // Only the command name is lower-cased; arguments keep their case because they name
        // objects. An exception is logged as "Error: input ..." and the line returns whatever it
        // printed before the throw.
        try { Command(t[0].ToLowerInvariant(), t.Skip(1).ToArray()); }
        catch (Exception e) { Host.Log("Error", "input \"" + line + "\": " + e.Message); }
        return _out.ToString();
    }

    static void Command(string cmd, string[] a)
    {
        switch (cmd)
        {
            // "frames N" runs N frames; zero or a negative N runs none.
            case "frames": for (int i = int.Parse(a[0]); i > 0 && !Ended; i--) Step(); break;
            case "wait":
                // "wait S" steps until Time.time reaches the current time plus S seconds. The
                // 0.0001 tolerance keeps a sum of 1/60 steps that falls just short of the target
                // from costing one extra frame.
                float until = Time.time + float.Parse(a[0], Inv);
                while (Time.time < until - 0.0001f && !Ended) Step();
                break;
            case "key": Key(a[0]); break;
            // "hold" presses keys and "release" lets them go. Between the two, the keys stay down
            // across any number of frames.
            case "hold": foreach (KeyCode k in Keys(a[0])) Input.SetKey(k, true); break;
            case "release": foreach (KeyCode k in Keys(a[0])) Input.SetKey(k, false); break;
            case "click":
                {
                    int n = a.Length;
                    bool right = false, dbl = false;
                    // Trailing "right" and "double" words are removed, but only while more than
                    // one token remains, so a path named "right" still resolves. E.g. "click
                    // Panel/OK right double" clicks Panel/OK twice with the right button.
                    while (n > 1 && (a[n - 1] == "right" || a[n - 1] == "double")) { if (a[n - 1] == "right") right = true; else dbl = true; n--; }
                    GameObject go = Resolve(string.Join(" ", a.Take(n)));
                    PointerEventData.InputButton button = right ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left;
                    Click(go, button);
                    if (dbl) Click(go, button);
                    break;
                }
            // Split takes the longest leading run of tokens that resolves as the object, so names
            // with spaces work without quotes. The remaining text is the value.
            case "type": { var (go, rest) = Split(a); Type(go, rest); break; }
            case "choose": { var (go, rest) = Split(a); Choose(go, rest); break; }
            case "slide": { var (go, rest) = Split(a); Slide(go, float.Parse(rest, Inv)); break; }
            case "scroll":
                {
                    var (go, rest) = Split(a);
                    // The pointer hovers the object's centre, then OnScroll with a vertical delta
                    // goes to the nearest enabled scroll handler among the object and its parents.
                    Hover(go, Centre(go));
                    PointerEventData d = Data(Centre(go), PointerEventData.InputButton.Left);
                    d.scrollDelta = new Vector2(0, float.Parse(rest, Inv));
                    Send<IScrollHandler>(Handler<IScrollHandler>(go), h => h.OnScroll(d));
                    break;
                }
            // "mouse X Y" only sets the pointer position; it sends no events.
            case "mouse": Input.SetMousePosition(new Vector3(float.Parse(a[0], Inv), float.Parse(a[1], Inv), 0)); break;
            case "drag": Drag(a); break;
            // Without a path, the dump has a header line and the whole active tree. With a path,
            // it has only that subtree and no header.
            case "dump": _out.Append(Dump(a.Length > 0 ? Resolve(string.Join(" ", a)) : null)); break;
            case "quit": _ended = true; break;
            default: throw new ArgumentException("unknown command " + cmd);
        }
    }

    /// <summary>
    /// Splits on spaces outside double quotes. Quotes are dropped and only switch quoting on or
    /// off, so "a b" in quotes is one token a b, and a pair of empty quotes gives one empty token.
    /// Repeated spaces give no empty tokens.
    /// </summary>
    static string[] Tokens(string line)
    {
        List<string> list = new List<string>();
        StringBuilder cur = new StringBuilder();
        bool quoted = false, any = false;
        foreach (char c in line.Trim())
        {
            if (c == '"') { quoted = !quoted; any = true; }
            else if (c == ' ' && !quoted) { if (any) list.Add(cur.ToString()); cur.Clear(); any = false; }
            else { cur.Append(c); any = true; }
        }
        if (any) list.Add(cur.ToString());
        return list.ToArray();
    }

    /// <summary>The longest run of leading tokens naming an object, and the rest joined.</summary>
    static (GameObject, string) Split(string[] a)
    {
        // Tries the longest prefix first. With tokens [Name, Field, hello], "Name Field" wins over
        // "Name" if both resolve, and the rest is "hello".
        for (int n = a.Length; n > 0; n--)
        {
            GameObject go = TryResolve(string.Join(" ", a.Take(n)));
            if (go != null) return (go, string.Join(" ", a.Skip(n)));
        }
        throw new ArgumentException("no object at " + string.Join(" ", a));
    }

    // ---- paths ----

    static List<GameObject> Children(GameObject parent)
    {
        // A null parent means the scene roots. Only objects active in the hierarchy are counted,
        // both for resolving and for "#n" numbering.
        IEnumerable<GameObject> list = parent == null ? Host.RootObjects : Enumerable.Range(0, parent.transform.childCount).Select(i => parent.transform.GetChild(i).gameObject);
        return list.Where(g => g.activeInHierarchy).ToList();
    }

    /// <summary>
    /// Walks one path segment per level, starting from the roots. Returns null when a name is
    /// absent or an index is out of range; an index below 1 also returns null.
    /// </summary>
    public static GameObject TryResolve(string path)
    {
        GameObject cur = null;
        foreach (string part in path.Split('/'))
        {
            string name = part;
            int index = 1, hash = part.LastIndexOf('#');
            // The suffix is read only when "#" is not the first character and the text after it
            // parses as an int. Otherwise the whole segment is the name, so "#3" alone is a name.
            if (hash > 0 && int.TryParse(part.Substring(hash + 1), out int n)) { name = part.Substring(0, hash); index = n; }
            List<GameObject> same = Children(cur).Where(g => g.name == name).ToList();
            if (index < 1 || index > same.Count) return null;
            cur = same[index - 1];
        }
        return cur;
    }

    public static GameObject Resolve(string path)
    {
        return TryResolve(path) ?? throw new ArgumentException("no object at " + path);
    }

    /// <summary>
    /// "#n" is added only when several active siblings share the name. This mirrors TryResolve, so
    /// a path from PathOf resolves back to the same object.
    /// </summary>
    static string Label(GameObject go)
    {
        List<GameObject> same = Children(go.transform.parent == null ? null : go.transform.parent.gameObject).Where(g => g.name == go.name).ToList();
        return same.Count > 1 ? go.name + "#" + (same.IndexOf(go) + 1) : go.name;
    }

    public static string PathOf(GameObject go)
    {
        string p = Label(go);
        // Prepends each parent's label up to the root, e.g. "Canvas/List/Row#2".
        for (Transform t = go.transform.parent; t != null; t = t.parent) p = Label(t.gameObject) + "/" + p;
        return p;
    }

    // ---- keyboard ----

    static KeyCode[] Keys(string combo)
    {
        // E.g. "ctrl+shift+s" gives LeftControl, LeftShift, S.
        return combo.Split('+').Select(KeyOf).ToArray();
    }

    static KeyCode KeyOf(string name)
    {
        switch (name.ToLowerInvariant())
        {
            case "ctrl": case "control": return KeyCode.LeftControl;
            case "shift": return KeyCode.LeftShift;
            case "alt": return KeyCode.LeftAlt;
            case "cmd": case "command": return KeyCode.LeftCommand;
            case "enter": return KeyCode.Return;
            case "esc": return KeyCode.Escape;
            case "left": return KeyCode.LeftArrow;
            case "right": return KeyCode.RightArrow;
            case "up": return KeyCode.UpArrow;
            case "down": return KeyCode.DownArrow;
            case "del": return KeyCode.Delete;
        }
        // A single digit maps to the top-row key, e.g. "5" gives Alpha5. Any other name is parsed
        // as a KeyCode ignoring case, e.g. "f1" or "space", and an unknown name throws from
        // Enum.Parse.
        if (name.Length == 1 && char.IsDigit(name[0])) return (KeyCode)Enum.Parse(typeof(KeyCode), "Alpha" + name);
        return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }

    /// <summary>Presses the keys of a combo together, runs a frame, releases them and runs another.</summary>
    static void Key(string combo)
    {
        KeyCode[] keys = Keys(combo);
        foreach (KeyCode k in keys) Input.SetKey(k, true);
        Step();
        foreach (KeyCode k in keys) Input.SetKey(k, false);
        // The frame after the release is skipped if the first frame ended the run.
        if (!Ended) Step();
    }

    // ---- pointer ----

    static Vector2 Centre(GameObject go)
    {
        RectTransform rt = go.GetComponent<RectTransform>();
        // An object without a RectTransform gives (0, 0).
        if (rt == null) return Vector2.zero;
        Vector3[] c = new Vector3[4];
        rt.GetWorldCorners(c);
        // Corners 0 and 2 are bottom-left and top-right, so their midpoint is the centre.
        return new Vector2((c[0].x + c[2].x) / 2, (c[0].y + c[2].y) / 2);
    }

    static PointerEventData Data(Vector2 position, PointerEventData.InputButton button)
    {
        PointerEventData d = new PointerEventData(EventSystem.current);
        d.position = position;
        d.button = button;
        // Every event carries the object currently pressed.
        d.pointerPress = _pressed;
        return d;
    }

    /// <summary>The object that handles T for go: go or its nearest parent with a T component, as Unity's event handler lookup.</summary>
    static GameObject Handler<T>(GameObject go) where T : class
    {
        for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
            if (t.GetComponents<T>().Any(h => !(h is Behaviour b) || b.isActiveAndEnabled)) return t.gameObject;
        return null;
    }

    /// <summary>
    /// Calls every enabled T on go itself, with no bubbling to parents; callers find the target
    /// with Handler first. A null go sends nothing.
    /// </summary>
    static void Send<T>(GameObject go, Action<T> call) where T : class
    {
        if (go == null) return;
        foreach (T h in go.GetComponents<T>())
        {
            if (h is Behaviour b && !b.isActiveAndEnabled) continue;
            // Each handler is raised on its own, so one that throws does not stop the rest.
            Raise(() => call(h));
        }
    }

    /// <summary>Raises a UI event: an exception from its handler is logged and the frame goes on, as in Unity.</summary>
    static void Raise(Action call)
    {
        try { call(); }
        catch (Exception e) { Debug.LogException(e); }
    }

    /// <summary>
    /// The object and its ancestors, nearest first; empty for null.
    /// </summary>
    static List<GameObject> Chain(GameObject go)
    {
        List<GameObject> list = new List<GameObject>();
        for (Transform t = go == null ? null : go.transform; t != null; t = t.parent) list.Add(t.gameObject);
        return list;
    }

    /// <summary>Moves the pointer over go at position: exit to objects left, enter to objects newly under it.</summary>
    static void Hover(GameObject go, Vector2 position)
    {
        // The position and the event system's pointer-over are updated even when the object has
        // not changed.
        Input.SetMousePosition(new Vector3(position.x, position.y, 0));
        EventSystem.current.SetPointerOver(go);
        if (go == _hover) return;
        List<GameObject> oldChain = Chain(_hover), newChain = Chain(go);
        PointerEventData d = Data(position, PointerEventData.InputButton.Left);
        // Objects under both the old and the new object get neither event. E.g. moving from A/B/C
        // to A/B/D sends exit to C and enter to D only; exits go out before _hover changes and
        // enters after.
        foreach (GameObject o in oldChain) if (o != null && !newChain.Contains(o)) Send<IPointerExitHandler>(o, h => h.OnPointerExit(d));
        _hover = go;
        foreach (GameObject o in newChain) if (!oldChain.Contains(o)) Send<IPointerEnterHandler>(o, h => h.OnPointerEnter(d));
    }

    /// <summary>
    /// Left is 0, Right is 1 and any other button is 2, the indices that SetMouseButton takes.
    /// </summary>
    static int Button(PointerEventData.InputButton b) { return b == PointerEventData.InputButton.Left ? 0 : b == PointerEventData.InputButton.Right ? 1 : 2; }

    /// <summary>Pointer down: selection follows the pressed selectable, then the nearest down handler (or click handler) is pressed.</summary>
    static PointerEventData Press(GameObject go, Vector2 position, PointerEventData.InputButton button)
    {
        Hover(go, position);
        Input.SetMouseButton(Button(button), true);
        PointerEventData d = Data(position, button);
        GameObject selectable = Handler<ISelectHandler>(go) ?? Handler<Selectable>(go);
        EventSystem es = EventSystem.current;
        // A press clears the current selection unless it lands on that same selectable. This
        // method never sets a new selection.
        if (es.currentSelectedGameObject != null && selectable != es.currentSelectedGameObject) es.SetSelectedGameObject(null);
        GameObject down = Handler<IPointerDownHandler>(go);
        Send<IPointerDownHandler>(down, h => h.OnPointerDown(d));
        // With no down handler, the press is still recorded on the click handler, so a click can
        // follow on release.
        _pressed = down ?? Handler<IPointerClickHandler>(go);
        d.pointerPress = _pressed;
        return d;
    }

    /// <summary>Pointer up on the pressed object, and a click when released over the pressed object's click handler.</summary>
    static void Release(GameObject go, PointerEventData d, bool clickable)
    {
        Input.SetMouseButton(Button(d.button), false);
        GameObject pressed = _pressed;
        Send<IPointerUpHandler>(pressed, h => h.OnPointerUp(d));
        // A click is sent only when the release object's nearest click handler is the pressed
        // object. A release elsewhere, or clickable false (slider, cancelled drag), sends only the
        // pointer up.
        if (clickable && pressed != null && Handler<IPointerClickHandler>(go) == pressed)
            Send<IPointerClickHandler>(pressed, h => h.OnPointerClick(d));
        _pressed = null;
    }

    static void Click(GameObject go, PointerEventData.InputButton button)
    {
        // A frame runs between press and release and another after, so handlers see each state for
        // a full frame. A double click is two of these in a row.
        PointerEventData d = Press(go, Centre(go), button);
        Step();
        Release(go, d, true);
        Step();
    }

    /// <summary>drag PATH X Y [PATH2] X2 Y2 [right|middle]: press at (X, Y), drag in steps with a frame each, release over PATH2 at (X2, Y2).</summary>
    static void Drag(string[] a)
    {
        // A trailing "right" or "middle" picks the button and is removed; otherwise the button is
        // left.
        PointerEventData.InputButton button = a[a.Length - 1] == "right" ? PointerEventData.InputButton.Right : a[a.Length - 1] == "middle" ? PointerEventData.InputButton.Middle : PointerEventData.InputButton.Left;
        if (button != PointerEventData.InputButton.Left) a = a.Take(a.Length - 1).ToArray();
        var (go, rest) = Split(a);
        string[] r = Tokens(rest);
        Vector2 from = new Vector2(float.Parse(r[0], Inv), float.Parse(r[1], Inv));
        GameObject go2 = go;
        // After the source path, the tokens are X Y [PATH2] X2 Y2, so more than four tokens means
        // the middle ones name the target. E.g. "drag Item 10 20 Track#2 300 20" releases over
        // Track#2.
        if (r.Length > 4) go2 = Resolve(string.Join(" ", r.Skip(2).Take(r.Length - 4)));
        Vector2 to = new Vector2(float.Parse(r[r.Length - 2], Inv), float.Parse(r[r.Length - 1], Inv));

        PointerEventData d = Press(go, from, button);
        // The drag handler is found once from the pressed object, and it gets every drag event
        // even as the pointer moves over go2.
        GameObject dragged = Handler<IDragHandler>(go);
        Step();
        bool clickable = true;
        if (dragged != null)
        {
            Send<IBeginDragHandler>(dragged, h => h.OnBeginDrag(d));
            // As in Unity, the begin-drag still sees the press; a press on another object than the dragged one is then cancelled.
            if (_pressed != dragged) { Send<IPointerUpHandler>(_pressed, h => h.OnPointerUp(d)); _pressed = null; clickable = false; }
            d.pointerPress = _pressed;
        }
        const int steps = 8;
        for (int i = 1; i <= steps && !Ended; i++)
        {
            // Eight equal steps ending exactly at the target: from (0, 0) to (80, 0) moves 10 px
            // per frame.
            Vector2 p = from + (to - from) * (i / (float)steps);
            // Each step hovers go2, the given target, at the new point rather than testing what
            // lies under that point.
            Hover(go2, p);
            d.position = p;
            if (dragged != null) Send<IDragHandler>(dragged, h => h.OnDrag(d));
            Step();
        }
        Release(go2, d, clickable);
        // End drag comes after the pointer up and any click.
        if (dragged != null) Send<IEndDragHandler>(dragged, h => h.OnEndDrag(d));
        Step();
    }

    // ---- widgets ----

    /// <summary>Clicks into the field, sets its text and ends the edit (onEndEdit), leaving the field.</summary>
    static void Type(GameObject go, string text)
    {
        InputField field = go.GetComponent<InputField>() ?? throw new ArgumentException(go.name + " has no InputField");
        Hover(go, Centre(go));
        // The field is selected before the text is set. Both the set and the onEndEdit call go
        // through Raise, so a throwing listener is logged and the deselect and frame still happen.
        EventSystem.current.SetSelectedGameObject(go);
        Raise(() => field.text = text);
        Raise(() => field.onEndEdit.Invoke(field.text));
        EventSystem.current.SetSelectedGameObject(null);
        Step();
    }

    /// <summary>Opens the dropdown and picks the option with that text: value set, then the list closes and reselects the dropdown.</summary>
    static void Choose(GameObject go, string option)
    {
        Dropdown dropdown = go.GetComponent<Dropdown>() ?? throw new ArgumentException(go.name + " has no Dropdown");
        // The match is exact and case-sensitive; the error lists every option text.
        int index = dropdown.options.FindIndex(o => o.text == option);
        if (index < 0) throw new ArgumentException("no option \"" + option + "\" in " + go.name + ": " + string.Join(", ", dropdown.options.Select(o => o.text)));
        // The click opens the list. The selection is then cleared, the value is set by index, the
        // list is hidden and one frame runs.
        Click(go, PointerEventData.InputButton.Left);
        EventSystem.current.SetSelectedGameObject(null);
        Raise(() => dropdown.value = index);
        Raise(dropdown.Hide);
        Step();
    }

    static void Slide(GameObject go, float value)
    {
        Slider slider = go.GetComponent<Slider>() ?? throw new ArgumentException(go.name + " has no Slider");
        // The value is set between press and release. Release runs with clickable false, so no
        // click follows.
        PointerEventData d = Press(go, Centre(go), PointerEventData.InputButton.Left);
        Raise(() => slider.value = value);
        Step();
        Release(go, d, false);
        Step();
    }

    // ---- screen ----

    /// <summary>The active objects as an indented tree with what they show; a disabled Canvas hides its subtree.</summary>
    public static string Dump(GameObject from = null)
    {
        StringBuilder sb = new StringBuilder();
        if (from == null)
        {
            // The cursor texture is read by reflection from Cursor's non-public static field
            // "texture". A null texture is shown as "default", giving e.g. "time 1.5 | cursor
            // default | selected none".
            Texture2D cursor = (Texture2D)typeof(Cursor).GetField("texture", BindingFlags.Static | BindingFlags.NonPublic)?.GetValue(null);
            GameObject selected = EventSystem.current == null ? null : EventSystem.current.currentSelectedGameObject;
            sb.AppendLine("time " + Time.time.ToString("0.###", Inv) + " | cursor " + (Cursor.visible ? (cursor == null ? "default" : cursor.name) : "hidden")
                + " | selected " + (selected == null ? "none" : PathOf(selected)));
            foreach (GameObject root in Children(null)) DumpNode(sb, root, 0);
        }
        else DumpNode(sb, from, 0);
        return sb.ToString();
    }

    /// <summary>
    /// Shows at most three decimals with invariant culture and no trailing zeros: 0.5 gives "0.5",
    /// 1/3 gives "0.333", 2 gives "2".
    /// </summary>
    static string F(float v) { return v.ToString("0.###", Inv); }
    static string V(Vector3 v) { return "(" + F(v.x) + ", " + F(v.y) + ", " + F(v.z) + ")"; }

    static void DumpNode(StringBuilder sb, GameObject go, int depth)
    {
        sb.Append(' ', depth * 2).Append(Label(go));
        Canvas canvas = go.GetComponent<Canvas>();
        bool hidden = canvas != null && !canvas.enabled;
        // A disabled Canvas is marked [hidden] and none of its children are listed.
        if (hidden) { sb.AppendLine(" [hidden]"); return; }
        // Every component is checked in order and adds at most one note, from the first case that
        // matches its type.
        foreach (Component c in go.GetComponents<Component>())
        {
            switch (c)
            {
                case InputField f: sb.Append(" [field \"").Append(f.text).Append("\"]"); break;
                // Text directly under an InputField is skipped because the field shows its own
                // text. Newlines become a literal \n so each object stays on one line.
                case Text t when go.transform.parent == null || go.transform.parent.GetComponent<InputField>() == null:
                    if (t.enabled && t.text.Length > 0) sb.Append(" \"").Append(t.text.Replace("\r", "").Replace("\n", "\\n")).Append('"'); break;
                case Toggle t: sb.Append(t.isOn ? " [on]" : " [off]"); break;
                case Dropdown d:
                    sb.Append(" [dropdown ").Append(string.Join(" | ", d.options.Select((o, i) => i == d.value ? "*" + o.text + "*" : o.text))).Append(']'); break;
                case Slider s: sb.Append(" [slider ").Append(F(s.value)).Append(" of ").Append(F(s.minValue)).Append("..").Append(F(s.maxValue)).Append(']'); break;
                // A Button is noted only when it is not interactable.
                case Button b: if (!b.interactable) sb.Append(" [disabled]"); break;
                // The sprite name is shown unless it is empty, starts with "Images/" or equals
                // "Placeholder".
                case Image i: if (i.enabled && i.sprite != null && i.sprite.name.Length > 0 && !i.sprite.name.StartsWith("Images/") && i.sprite.name != "Placeholder") sb.Append(" [icon ").Append(i.sprite.name).Append(']'); break;
                case Camera cam:
                    sb.Append(" [camera at ").Append(V(cam.transform.position)).Append(" rotation ").Append(V(cam.transform.eulerAngles))
                      .Append(cam.orthographic ? " orthographic " + F(cam.orthographicSize) : " fov " + F(cam.fieldOfView)).Append(']'); break;
                case UILineRenderer l: sb.Append(" [line ").Append(l.Points == null ? 0 : l.Points.Length).Append(" points]"); break;
                case FXUISplitter sp: sb.Append(" [size ").Append(F(sp.GetSize())).Append(']'); break;
                case SolidLineRenderer sl: sb.Append(" [path ").Append(SolidLinePoints(sl)).Append(" vertices]"); break;
            }
        }
        sb.AppendLine();
        foreach (GameObject child in Children(go)) DumpNode(sb, child, depth + 1);
    }

    static int SolidLinePoints(SolidLineRenderer sl)
    {
        MeshFilter mf = sl.GetComponent<MeshFilter>();
        // The vertex count of the attached MeshFilter's mesh, or 0 without a filter or mesh.
        return mf == null || mf.mesh == null ? 0 : mf.mesh.vertices.Length;
    }
}
