/*
 * Declares the display position and pointer start position fields of ContextualMenu.
 */
using UnityEngine;

public partial class ContextualMenu
{
    Vector3 _displayPosition;
    Vector3 _pointerStartPosition;
}
