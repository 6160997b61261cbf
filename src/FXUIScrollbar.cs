/*
 * Skins a Unity Scrollbar into an icon-thick track. The background and the handle at "Sliding
 * Area/Handle" get panel colors.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Scrollbar))]
[RequireComponent(typeof(Image))]
public class FXUIScrollbar : FXUI
{
    protected Image image;
    protected Scrollbar scrollbar;

    public FXUIScrollbar()
    {

    }

    public override void Awake()
    {
        image = GetComponent<Image>();
        scrollbar = GetComponent<Scrollbar>();
        base.Awake();
    }

    protected override void OnSkinUI()
    {
        base.OnSkinUI();

        // Both axes are flexible with an icon-sized preference, so a layout group can stretch the
        // bar along whichever direction it runs.
        LayoutElement le = AddFindLayoutElement(gameObject);
        le.flexibleHeight = 1f;
        le.preferredHeight = FXUIStyle.GetSize(FXSize.Icon);
        le.flexibleWidth = 1f;
        le.preferredWidth = FXUIStyle.GetSize(FXSize.Icon);

        Vector2 sizeDelta = gameObject.GetComponent<RectTransform>().sizeDelta;
        // The sign of the current sizeDelta.x decides which axis gets the positive Icon size. With
        // Icon 16, x = 20 becomes (16, -16) and x = -17 becomes (-16, 16).
        if(sizeDelta.x > 0)
        {
            sizeDelta.x = FXUIStyle.GetSize(FXSize.Icon);
            sizeDelta.y = FXUIStyle.GetSize(FXSize.Icon) * -1;
        }
        else
        {
            sizeDelta.x = FXUIStyle.GetSize(FXSize.Icon) * -1;
            sizeDelta.y = FXUIStyle.GetSize(FXSize.Icon);
        }
        gameObject.GetComponent<RectTransform>().sizeDelta = sizeDelta;

        Image backgroundComp = AddFindImage(gameObject);
        backgroundComp.color = FXUIStyle.GetColor(FXColor.FillPanelMinus1);

        GameObject handle = transform.Find("Sliding Area/Handle").gameObject;
        Image handleComp = AddFindImage(handle);
        handleComp.color = FXUIStyle.GetColor(FXColor.FillPanelPlus1);
    }
}
