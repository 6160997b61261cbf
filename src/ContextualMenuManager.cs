/*
 * Builds contextual menus from a prefab and places each one at the current mouse position. It
 * keeps every menu it creates in a list, so that DestroyAllContextualMenus can tear them all down
 * and start again with an empty list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class ContextualMenuManager : SingletonMonoBehaviour<ContextualMenuManager>
{
    [SerializeField]
    private GameObject _contextualMenuPrefab;

    private List<ContextualMenu> _contextualMenuList = new List<ContextualMenu>();


    public ContextualMenu CreateContextualMenu()
    {
        GameObject contextualMenuGameObject = Instantiate(_contextualMenuPrefab);
        contextualMenuGameObject.name = "ContextualMenu";

        ContextualMenu contextualMenu = contextualMenuGameObject.GetComponent<ContextualMenu>();
        _contextualMenuList.Add(contextualMenu);

        // Input.mousePosition is in screen pixels, so the menu opens where the pointer is when it
        // is created.
        contextualMenu.SetPosition(Input.mousePosition);

        return contextualMenu;
    } 

    public void DestroyAllContextualMenus()
    {
        foreach (ContextualMenu contextualMenu in _contextualMenuList)
        {
            contextualMenu.DestroyContextualMenu();
        }

        // The list is cleared after the loop, not during it, because removing items from a List
        // inside foreach throws.
        _contextualMenuList.Clear();
    }
}
