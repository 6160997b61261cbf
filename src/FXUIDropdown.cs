/*
 * Wraps a Unity Dropdown so that each option carries a separate callback string, and a selection
 * reports that string to a single Action<string>. AddDropdownOption pairs each new OptionData with
 * its strings in _dropdownOptionList. Lookups map the selected OptionData back to its callback
 * string by reference. Two modes follow _isShowingCheckmark. With checkmarks, a value-change
 * listener fires the callback. Without them, OnSelect fires it, and Reset returns the selection to
 * index 0. OnSkinUI restyles the standard Dropdown child hierarchy and adds a flexible spacer
 * child.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;


[RequireComponent(typeof(Dropdown))]
[RequireComponent(typeof(Image))]
public class FXUIDropdown : FXUI, IPointerEnterHandler, IPointerExitHandler, ISelectHandler
{
    protected Image image;
    protected Dropdown dropdown;

    /// <summary>
    /// This list is kept in the same order as dropdown.options. SetByCallbackString uses a list
    /// index as the dropdown index, which holds only while both lists are built together through
    /// AddDropdownOption.
    /// </summary>
    private List<DropdownOption> _dropdownOptionList = new List<DropdownOption>();

    private Action<string> _callbackFunction;


    [SerializeField]
    private string _staticLabel = string.Empty;

    [SerializeField]
    private bool _isLabelStatic;

    [SerializeField]
    private bool _isShowingCheckmark = true;

    [SerializeField]
    private Sprite _sprite;

    [SerializeField]
    private FXSize _size = FXSize.FontDefault;

    [SerializeField]
    private float _minimumWidth = 120;

    [SerializeField]
    private float _preferredWidth = 240;


    /// <summary>
    /// Set on pointer enter and exit. OnSelect fires the callback only while the pointer is over
    /// the control.
    /// </summary>
    private bool isPointerInside;


    public override void Awake()
    {
        image = GetComponent<Image>();
        dropdown = GetComponent<Dropdown>();
        // With Transition set to None, the Selectable does not tint or swap the skinned background
        // on hover or press.
        dropdown.transition = Selectable.Transition.None;

        base.Awake();
    }


    public void AddDropdownOption(string uiString, string callbackString)
    {
        Dropdown.OptionData optionData = new Dropdown.OptionData();
        DropdownOption dropdownOption = new DropdownOption(uiString, callbackString, optionData);
        optionData.text = uiString;
        // The same OptionData instance goes into both lists. GetDropdownCallbackString matches by
        // that reference, so two options with the same text still resolve to their own callback
        // strings.
        dropdown.AddOptions(new List<Dropdown.OptionData>() { optionData });
        _dropdownOptionList.Add(dropdownOption);
    }

    public void Reset()
    {
        // Listeners are removed first because SetCallback adds a new listener on every call.
        // Calling SetCallback twice without a Reset in between makes one value change run Callback
        // twice.
        dropdown.onValueChanged.RemoveAllListeners();
        
        if (!_isShowingCheckmark)
        {
            // In menu mode, the selection is set back to index 0 through SetSilently before the
            // options are cleared.
            dropdown.SetSilently(0);
        }

        dropdown.options.Clear();
        _dropdownOptionList.Clear();
        _callbackFunction = null;
    }

    public void SetCallback(Action<string> callbackFunction)
    {
        // Without checkmarks no value listener is added, and OnSelect calls Callback instead.
        if (_isShowingCheckmark)
        {
            dropdown.onValueChanged.AddListener(delegate (int a)
            {
                Callback();
            });
        }
        _callbackFunction = callbackFunction;
    }

    private void Callback()
    {
        dropdown.Hide();

        if (_callbackFunction != null)
        {
            string outputString = GetDropdownCallbackString();

            // An empty string is never passed on. This covers both an option whose callback string
            // is empty and a selected OptionData with no match in the list.
            if (outputString != string.Empty)
            {
                _callbackFunction(outputString);
            }
        }
    }

    private string GetDropdownCallbackString()
    {
        // dropdown.value indexes dropdown.options. With no options, this index is out of range and
        // throws.
        Dropdown.OptionData optionData = dropdown.options[dropdown.value];

        foreach (DropdownOption dropdownOption in _dropdownOptionList)
        {
            if (dropdownOption.OptionData == optionData)
            {
                return dropdownOption.CallbackString;
            }
        }

        return string.Empty;
    }

    public void SetByCallbackString(string callbackString)
    {
        for (int i = 0; i < _dropdownOptionList.Count; i++)
        {
            DropdownOption dropdownOption = _dropdownOptionList[i];

            if (dropdownOption.CallbackString == callbackString)
            {
                // Assigning value raises onValueChanged when the new value differs from the
                // current one, so in checkmark mode this also fires the callback. With duplicate
                // callback strings the first match wins, and an unknown string changes nothing.
                dropdown.value = i;
                break;
            }
        }
    }

    public void SilentlySetByCallbackString(string callbackString)
    {
        for (int i = 0; i < _dropdownOptionList.Count; i++)
        {
            DropdownOption dropdownOption = _dropdownOptionList[i];

            if (dropdownOption.CallbackString == callbackString)
            {
                // Same search as SetByCallbackString, but the index is applied through SetSilently
                // instead of the value property.
                dropdown.SetSilently(i);
                break;
            }
        }
    }

    protected override void OnSkinUI()
    {
        base.OnSkinUI();

        // These paths follow Unity's default Dropdown hierarchy. If any child is missing, Find
        // returns null and reading .gameObject throws.
        GameObject captionTextGameObject = transform.Find("Label").gameObject;
        GameObject templateGameObject = transform.Find("Template").gameObject;
        GameObject contentGameObject = transform.Find("Template/Viewport/Content").gameObject;
        GameObject itemGameObject = transform.Find("Template/Viewport/Content/Item").gameObject;
        GameObject itemCheckmarkGameObject = transform.Find("Template/Viewport/Content/Item/Item Checkmark").gameObject;
        GameObject itemTextGameObject = transform.Find("Template/Viewport/Content/Item/Item Label").gameObject;
        GameObject viewportGameObject = transform.Find("Template/Viewport").gameObject;
        GameObject itemBackgroundGameObject = transform.Find("Template/Viewport/Content/Item/Item Background").gameObject;
    
        if (_isShowingCheckmark)
        {
            itemCheckmarkGameObject.SetActive(true);
        }
        else
        {
            itemCheckmarkGameObject.SetActive(false);
        }

        HorizontalLayoutGroup horizontalLayoutGroup = AddFindHorizontalLayoutGroup(base.gameObject);
        horizontalLayoutGroup.padding.top = FXUIStyle.GetSize(FXSize.PaddingSmall);
        horizontalLayoutGroup.padding.bottom = FXUIStyle.GetSize(FXSize.PaddingSmall);
        horizontalLayoutGroup.spacing = FXUIStyle.GetSize(FXSize.PaddingSmall);
        horizontalLayoutGroup.padding.left = FXUIStyle.GetSize(FXSize.PaddingDefault);
        horizontalLayoutGroup.padding.right = FXUIStyle.GetSize(FXSize.PaddingDefault);

        LayoutElement layoutElement = AddFindLayoutElement(base.gameObject);
        layoutElement.flexibleWidth = 0;
        layoutElement.minWidth = _minimumWidth;
        layoutElement.preferredWidth = _preferredWidth;

        // The check runs before creation, so the spacer is inserted at sibling index 1 only once,
        // and existing children are not reordered on later passes.
        if (transform.Find("(Horizontal Spacer)") == null)
        {
            GameObject spacingGameObject = AddFindGameObject("(Horizontal Spacer)", transform);
            LayoutElement spacingLayoutElement = AddFindLayoutElement(spacingGameObject);
            spacingLayoutElement.flexibleWidth = 1;
            spacingGameObject.transform.SetSiblingIndex(1);
        }

        GameObject arrowGameObject = AddFindGameObject("Arrow", transform);
        LayoutElement arrowLayoutElement = AddFindLayoutElement(arrowGameObject);
        arrowLayoutElement.preferredHeight = FXUIStyle.GetSize(FXSize.Icon);
        arrowLayoutElement.preferredWidth = FXUIStyle.GetSize(FXSize.Icon);

        // Row height is one icon plus small padding above and below it. For example, with Icon 16
        // and PaddingSmall 4, a row is 24 high.
        float itemSize = FXUIStyle.GetSize(FXSize.Icon) + FXUIStyle.GetSize(FXSize.PaddingSmall) + FXUIStyle.GetSize(FXSize.PaddingSmall);
        itemGameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(itemGameObject.GetComponent<RectTransform>().sizeDelta.x, itemSize);
        // Content takes the height of a single item, and its width is the item's width.
        contentGameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(itemGameObject.GetComponent<RectTransform>().sizeDelta.x, itemSize);

        LayoutElement templateLayoutElement = AddFindLayoutElement(templateGameObject);
        templateLayoutElement.ignoreLayout = true;
        // The template hangs 480 units below its anchors, with its top offset at 0. Setting
        // ignoreLayout on it keeps the horizontal group from placing it.
        templateGameObject.GetComponent<RectTransform>().offsetMin = new Vector2(0, (32*15) * -1);
        templateGameObject.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);

        Vector2 itemCheckmarkRectTransformOffsetMin = itemCheckmarkGameObject.GetComponent<RectTransform>().offsetMin;
        Vector2 itemCheckmarkRectTransformOffsetMax = itemCheckmarkGameObject.GetComponent<RectTransform>().offsetMax;

        itemCheckmarkRectTransformOffsetMin.x = FXUIStyle.GetSize(FXSize.PaddingSmall);
        // The checkmark spans PaddingSmall to PaddingSmall plus Icon horizontally and is centered
        // vertically at plus or minus Icon/2. With Icon 16 and PaddingSmall 4, that is x 4 to 20
        // and y -8 to 8.
        itemCheckmarkRectTransformOffsetMin.y = FXUIStyle.GetSize(FXSize.Icon) / 2f * -1;
        itemCheckmarkRectTransformOffsetMax.x = FXUIStyle.GetSize(FXSize.PaddingSmall) + FXUIStyle.GetSize(FXSize.Icon);
        itemCheckmarkRectTransformOffsetMax.y = FXUIStyle.GetSize(FXSize.Icon) / 2f;

        itemCheckmarkGameObject.GetComponent<RectTransform>().offsetMin = itemCheckmarkRectTransformOffsetMin;
        itemCheckmarkGameObject.GetComponent<RectTransform>().offsetMax = itemCheckmarkRectTransformOffsetMax;

        // The label starts after the checkmark, at a left offset of Icon plus two PaddingSmall (24
        // in the example above), and keeps its vertical offset.
        itemTextGameObject.GetComponent<RectTransform>().offsetMin = new Vector2(FXUIStyle.GetSize(FXSize.Icon) + FXUIStyle.GetSize(FXSize.PaddingSmall) + FXUIStyle.GetSize(FXSize.PaddingSmall), itemTextGameObject.GetComponent<RectTransform>().offsetMin.y);

        image.sprite = null;
        image.color = FXUIStyle.GetColor(FXColor.FillDarken);

        if (_sprite != null)
        {
            GameObject imageGameObject = AddFindGameObject("Icon", transform);
            imageGameObject.transform.SetAsFirstSibling();
            Image iconImage = AddFindImage(imageGameObject);
            iconImage.sprite = _sprite;
            LayoutElement iconLayoutElement = AddFindLayoutElement(imageGameObject);
            iconLayoutElement.preferredHeight = _sprite.rect.height / 2;
            iconLayoutElement.preferredWidth = _sprite.rect.width / 2;
        }

        Image arrowImage = arrowGameObject.GetComponent<Image>();
        arrowImage.sprite = FXUIStyle.GetDropdownArrow();

        // Removing the template image, the viewport mask and the viewport image leaves the list
        // unclipped, with only the item backgrounds drawn.
        DestroyImmediate(templateGameObject.GetComponent<Image>());
        DestroyImmediate(viewportGameObject.GetComponent<Mask>());
        DestroyImmediate(viewportGameObject.GetComponent<Image>());
        viewportGameObject.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
        viewportGameObject.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);

        Image itemBackgroundImage = itemBackgroundGameObject.GetComponent<Image>();
        itemBackgroundImage.sprite = null;
        itemBackgroundImage.color = FXUIStyle.GetColor(FXColor.FillPanelMinus1);

        Image itemCheckmarkImage = itemCheckmarkGameObject.GetComponent<Image>();
        itemCheckmarkImage.sprite = FXUIStyle.GetDropdownCheckmark();

        Text dropdownTextComponent = captionTextGameObject.GetComponent<Text>();
        Text itemTextComponent = itemTextGameObject.GetComponent<Text>();

        if (_isLabelStatic)
        {
            // A null captionText stops the Dropdown from writing the selected option into the
            // label, so the static text stays.
            dropdown.captionText = null;
            dropdownTextComponent.text = _staticLabel;
        }
        else
        {
            dropdown.captionText = dropdownTextComponent;
        }

        dropdownTextComponent.font = FXUIStyle.GetFont();
        dropdownTextComponent.fontSize = FXUIStyle.GetSize(_size);
        dropdownTextComponent.color = FXUIStyle.GetColor(FXColor.TextDefault);
        dropdownTextComponent.alignByGeometry = false;
        dropdownTextComponent.resizeTextForBestFit = false;
        dropdownTextComponent.horizontalOverflow = HorizontalWrapMode.Overflow;

        itemTextComponent.font = FXUIStyle.GetFont();
        itemTextComponent.fontSize = FXUIStyle.GetSize(_size);
        itemTextComponent.color = FXUIStyle.GetColor(FXColor.TextDefault);
        itemTextComponent.alignByGeometry = false;
        itemTextComponent.resizeTextForBestFit = false;
        itemTextComponent.horizontalOverflow = HorizontalWrapMode.Overflow;

        // The scrollbar is removed last. RemoveGameObject does nothing once the scrollbar is
        // already gone.
        RemoveGameObject("Scrollbar", templateGameObject.transform);
    }


    public void OnPointerEnter(PointerEventData eventData)
    {
        isPointerInside = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isPointerInside = false;
    }

    public void OnSelect(BaseEventData eventData)
    {
        if (_isShowingCheckmark == false)
        {
            // A selection made on the same frame as a left-button press is ignored. Otherwise, the
            // list is hidden and the current option is reported.
            if (isPointerInside && !Input.GetMouseButtonDown(0))
            {
                dropdown.Hide();
                Callback();
            }
        }
    }
}


/// <summary>
/// Pairs the display text and the callback string with the exact OptionData instance given to the
/// Dropdown. That instance is the key that lookups match against.
/// </summary>
public class DropdownOption
{
    public string UIString;
    public string CallbackString;
    public Dropdown.OptionData OptionData;

    public DropdownOption(string uiString, string callbackString, Dropdown.OptionData optionData)
    {
        UIString = uiString;
        CallbackString = callbackString;
        OptionData = optionData;
    }
}
