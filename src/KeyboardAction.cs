/*
 * Inspector-editable binding of a key plus required modifiers to an action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class KeyboardAction
{
    public MappableAction Action;
    public List<ModifierKey> ModifierList;
    public KeyCode Key;
}
