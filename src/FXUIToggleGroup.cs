/*
 * Arranges a ToggleGroup's children in a row or a column, spaced 4 pixels apart by the style.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ToggleGroup))]
public class FXUIToggleGroup : FXUI {

    protected ToggleGroup toggleGroup;

    [SerializeField]
    private bool _isHorizontal = true;

    public override void Awake(){
        toggleGroup = GetComponent<ToggleGroup>();
        base.Awake();
    }

    protected override void OnSkinUI(){
        base.OnSkinUI();

        if (_isHorizontal){
            // The layout group for the other orientation is removed first, so only one layout
            // group arranges the children.
            RemoveVerticalLayoutObject(gameObject);
            var horizontalLayout = AddFindHorizontalLayoutGroup(gameObject);
            horizontalLayout.spacing = FXUIStyle.GetSize(FXSize.PaddingSmall);
        }else{
            RemoveHorizontalLayoutObject(gameObject);
            var verticalLayout = AddFindVerticalLayoutGroup(gameObject);
            verticalLayout.spacing = FXUIStyle.GetSize(FXSize.PaddingSmall);
        }
    }
}
