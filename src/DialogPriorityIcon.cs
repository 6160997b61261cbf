/*
 * Inspector-editable pairing of a dialog priority with the sprite shown for it.
 */
using System;
using UnityEngine;

[Serializable]
public class DialogPriorityIcon
{
    public DialogPriority DialogPriority;
    public Sprite PrioritySprite;
}
