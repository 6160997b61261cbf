/*
 * Looks up the UnityEvent bound to a MappableAction. ActionList is filled in the inspector, and
 * FindMappedAction scans it in order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class MappableActionsManager : SingletonMonoBehaviour<MappableActionsManager>
{
    #region Inspector

    public List<MappedAction> ActionList = new List<MappedAction>();

    #endregion

    // Methods

    public UnityEvent FindMappedAction(MappableAction mappableAction)
    {
        foreach (MappedAction action in ActionList)
        {
            // When an action appears twice, the first entry wins.
            if (action.Action == mappableAction)
            {
                return action.Event;
            }
        }
        // Callers get null when no entry matches.
        return null;
    }
}

[System.Serializable]
public class MappedAction
{
    public MappableAction Action;
    public UnityEvent Event;
}
