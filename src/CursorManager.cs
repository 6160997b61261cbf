/*
 * Switches the OS cursor among inspector-configured textures, with a priority lock: while it is
 * set, plain SetCursor calls are ignored until the two-argument overload releases it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CursorManager : SingletonMonoBehaviour<CursorManager>
{
    [SerializeField] private List<CursorItem> _cursorList;

    private bool _isPriority = false;

    /// <summary>
    /// Example: SetCursor(a, true) applies a and locks, a later SetCursor(b) is skipped, and
    /// SetCursor(b, false) applies b and unlocks.
    /// </summary>
    public void SetCursor(CursorShape cursorShape, bool priority)
    {
        _isPriority = false;
        SetCursor(cursorShape);
        _isPriority = priority;
    }

    public void SetCursor(CursorShape cursorShape)
    {
        if (!_isPriority)
        {
            if(cursorShape == CursorShape.None)
            {
                Cursor.visible = false;
            }
            else
            {
                Cursor.visible = true;
                // Every item with a matching shape is applied, so the last one wins; with no match
                // the image stays unchanged, but the cursor is still shown.
                foreach (CursorItem cursorItem in _cursorList)
                {
                    if (cursorItem.Shape == cursorShape)
                    {
                        Cursor.SetCursor(cursorItem.Image, cursorItem.HotSpot, cursorMode: CursorMode.ForceSoftware);
                    }
                }
            }
        }
    }
}

[Serializable]
public class CursorItem
{
    public CursorShape Shape;
    public Texture2D Image;
    public Vector2 HotSpot;
}
