/*
 * Skins a Unity InputField with the shared FXUIStyle look and, when a numeric field has a Slider
 * assigned, keeps the two in step. An edit on either side is pushed to the other through a silent
 * setter, so it does not echo back, and both paths raise onValueChanged. GetText, GetInt and
 * GetFloat read the field's text. The typed SetSilently overloads write the slider first and then
 * the field, but only when the value type matches the content type.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(Image))]
[RequireComponent(typeof(InputField))]
public class FXUIInputField : FXUI
{
    protected Image image;
    protected InputField inputField;

    [SerializeField] private FXSize _size = FXSize.FontDefault;
    [SerializeField] private Slider _slider;
    [SerializeField] private bool _isFlexibleWidth = true;

    public UnityEvent onValueChanged;

    public FXUIInputField()
    {

    }

    public override void Awake()
    {
        // OnSkinUI and the sync handlers rely on these cached components, so they are fetched
        // before base.Awake and before any listener is added.
        image = GetComponent<Image>();
        inputField = GetComponent<InputField>();
        base.Awake();
        // The content type is checked only once, here. Changing it later neither adds nor removes
        // the sync listeners.
        if(_slider != null)
        {
            if(inputField.contentType == InputField.ContentType.IntegerNumber || inputField.contentType == InputField.ContentType.DecimalNumber)
            {
                _slider.onValueChanged.AddListener((float a) => { SliderValueChanged(); });
                inputField.onValueChanged.AddListener((string a) => { InputFieldValueChanged(); });
            }
        }
    }

    /// <summary>
    /// SetSilently on the field avoids re-entering InputFieldValueChanged, which would otherwise
    /// push the value back into the slider; listeners of onValueChanged then read the new value.
    /// </summary>
    private void SliderValueChanged()
    {
        inputField.SetSilently(_slider.value.ToString());
        onValueChanged.Invoke();
    }

    /// <summary>
    /// onValueChanged fires before the slider is updated, so listeners that read the slider still
    /// see its old value. _slider is not null-checked, which holds because Awake registers this
    /// handler only when a slider exists.
    /// </summary>
    private void InputFieldValueChanged()
    {
        onValueChanged.Invoke();
        if(inputField.contentType == InputField.ContentType.DecimalNumber)
        {
            float floatValue;
            // Text that does not parse, such as an empty field or a lone "-" mid-typing, leaves
            // the slider where it was. "2.5" moves it to 2.5.
            if(float.TryParse(inputField.text, out floatValue))
            {
                _slider.SetSilently(floatValue);
            }
        }
        else if(inputField.contentType  == InputField.ContentType.IntegerNumber)
        {
            int intValue;
            if(int.TryParse(inputField.text, out intValue))
            {
                _slider.SetSilently(intValue);
            }
        }
    }

    public string GetText()
    {
        return inputField.text;
    }

    /// <summary>
    /// int.Parse throws when the text is empty or not an integer. A DecimalNumber field only logs a
    /// warning before parsing.
    /// </summary>
    public int GetInt()
    {
        if(inputField.contentType == InputField.ContentType.DecimalNumber)
        {
            Debug.Log("InputField is returning an int when it is set to a float!");
        }
        return int.Parse(inputField.text);
    }

    public float GetFloat()
    {
        if(inputField.contentType == InputField.ContentType.IntegerNumber)
        {
            Debug.Log("InputField is returning a float when it is set to an int!");
        }
        return float.Parse(inputField.text);
    }

    public void SetSilently(string value)
    {
        inputField.SetSilently(value);
    }

    /// <summary>
    /// Any content type other than DecimalNumber only logs, and neither control changes.
    /// </summary>
    public void SetSilently(float value)
    {
        if (inputField.contentType == InputField.ContentType.DecimalNumber)
        {
            if(_slider != null)
            {
                _slider.SetSilently(value);
            }
            inputField.SetSilently(value.ToString());
        }
        else
        {
            Debug.Log("Trying to set an InputField with the wrong type!");
        }
    }

    public void SetSilently(int value)
    {
        if (inputField.contentType == InputField.ContentType.IntegerNumber)
        {
            if (_slider != null)
            {
                _slider.SetSilently(value);
            }
            inputField.SetSilently(value.ToString());
        }
        else
        {
            Debug.Log("Trying to set an InputField with the wrong type!");
        }
    }

    protected override void OnSkinUI()
    {
        base.OnSkinUI();

        // When _isFlexibleWidth is off, flexibleWidth keeps whatever value it already had instead
        // of being reset.
        LayoutElement le = AddFindLayoutElement(gameObject);
        if(_isFlexibleWidth)
        {
            le.flexibleWidth = 1f;
        }
        le.preferredHeight = FXUIStyle.GetSize(FXSize.LineHeight);

        image.sprite = null;
        image.color = FXUIStyle.GetColor(FXColor.FillDarken);

        // Expects children named exactly "Text" and "Placeholder". If either is missing,
        // .gameObject on the null result throws.
        GameObject text = transform.Find("Text").gameObject;
        GameObject placeholder = transform.Find("Placeholder").gameObject;
        Text textComp = text.GetComponent<Text>();
        Text placeholderComp = placeholder.GetComponent<Text>();

        // Insets the text horizontally by the default padding and stretches it to full height.
        // With a padding of 8, offsetMin becomes (8, 0) and offsetMax (-8, 0). The placeholder
        // gets the same offsets, so the two overlap exactly.
        Vector2 offsetMin = text.GetComponent<RectTransform>().offsetMin;
        offsetMin.x = FXUIStyle.GetSize(FXSize.PaddingDefault);
        offsetMin.y = 0;
        Vector2 offsetMax = text.GetComponent<RectTransform>().offsetMax;
        offsetMax.x = FXUIStyle.GetSize(FXSize.PaddingDefault) * -1;
        offsetMax.y = 0;

        text.GetComponent<RectTransform>().offsetMin = offsetMin;
        text.GetComponent<RectTransform>().offsetMax = offsetMax;

        placeholder.GetComponent<RectTransform>().offsetMin = offsetMin;
        placeholder.GetComponent<RectTransform>().offsetMax = offsetMax;

        textComp.alignment = TextAnchor.MiddleLeft;
        placeholderComp.alignment = TextAnchor.MiddleLeft;

        textComp.font = FXUIStyle.GetFont();
        textComp.fontSize = FXUIStyle.GetSize(_size);
        textComp.color = FXUIStyle.GetColor(FXColor.TextDefault);
        textComp.alignByGeometry = false;
        textComp.resizeTextForBestFit = false;
        textComp.horizontalOverflow = HorizontalWrapMode.Overflow;

        placeholderComp.font = FXUIStyle.GetFont();
        placeholderComp.fontSize = FXUIStyle.GetSize(_size);
        placeholderComp.color = FXUIStyle.GetColor(FXColor.TextDisabled);
        placeholderComp.alignByGeometry = false;
        placeholderComp.resizeTextForBestFit = false;
        placeholderComp.horizontalOverflow = HorizontalWrapMode.Overflow;
    }
}
