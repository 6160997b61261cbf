/*
 * Maps the FXSize and FXColor enums to pixel sizes and colors, and holds the shared font and
 * sprites loaded from Resources, so the FXUI components all skin themselves from one table. The
 * assets load in static field initializers, which run before the first use of any static member of
 * the class. GetSize and GetColor are plain switches, and values they do not list fall back to 8
 * pixels and to the FillPanel color.
 */
using UnityEngine;

/// <summary>
/// Central style definitions for the FX user interface: font, sprites, sizes and colors.
/// </summary>
public class FXUIStyle {

    /// <summary>
    /// Gets the font of the text
    /// </summary>
    /// <returns>The font.</returns>
    public static Font GetFont(){
        return FontFamily;
    }

    public static Sprite GetToggleOnSprite(){
        return ToggleOnSprite;
    }

    public static Sprite GetToggleOffSprite() {
        return ToggleOffSprite;
    }

    public static Sprite GetDropdownArrow() {
        return DropdownArrow;
    }

    public static Sprite GetDropdownCheckmark() {
        return DropdownCheckmark;
    }

    public static Sprite GetSliderHandle() {
        return SliderHandle;
    }

    /// <summary>
    /// Resources.Load paths are relative to a Resources folder; a missing asset loads as null, the
    /// cast passes that null through, and the getters then return null.
    /// </summary>
    public static Font FontFamily = (Font)Resources.Load("Fonts/Trebuchet MS/trebuc", typeof (Font)); 
    public static Sprite ToggleOnSprite = (Sprite)Resources.Load("Images/checkbox-checked-checked@2x", typeof(Sprite));
    public static Sprite ToggleOffSprite = (Sprite)Resources.Load("Images/checkbox-unchecked@2x", typeof(Sprite));
    public static Sprite DropdownArrow = (Sprite)Resources.Load("Images/caret-down@2x", typeof(Sprite));
    public static Sprite DropdownCheckmark = (Sprite)Resources.Load("Images/check-only-checked@2x", typeof(Sprite));
    public static Sprite SliderHandle = (Sprite)Resources.Load("Images/exclamation@2x", typeof(Sprite));

    /// <summary>
    /// Gets the pixel size (padding, font, icon or line height) for the given FXSize
    /// </summary>
    /// <returns>The size.</returns>
    /// <param name="fxsize">Fxsize.</param>
    public static int GetSize(FXSize fxsize){
        // Several keys share a value: PaddingLarge, FontLarge and Icon are all 16, so changing one
        // case does not move the others.
        switch (fxsize){
            case FXSize.None:   
                return 0;

            case FXSize.PaddingSmall:   
                return 4;

            case FXSize.PaddingDefault:   
                return 8;

            case FXSize.PaddingLarge:   
                return 16;

            case FXSize.FontSmall:      
                return 13;

            case FXSize.FontDefault:    
                return 14;

            case FXSize.FontLarge:      
                return 16;

            case FXSize.Icon:           
                return 16;

            case FXSize.LineHeight:     
                return 24;

            // Any unlisted value gets 8, the same as PaddingDefault.
            default:
                return 8;
        }
    }

    /* FXColor */
    public static Color GetColor(FXColor fxcolor){
        // Colors are written as 0–255 channels and scaled by ConvertRGB to Unity's 0–1 range;
        // several keys, such as Selection, TextSelection and ButtonSelection, repeat the same
        // triple.
        switch(fxcolor){
            case FXColor.Black:
                return ConvertRGB(0, 0, 0);

            case FXColor.Focus:         
                return ConvertRGB(54, 121, 255);

            case FXColor.Line:          
                return ConvertRGB(30, 32, 33);

            case FXColor.Selection:     
                return ConvertRGB(48, 77, 140);

            case FXColor.FillPanelMinus2: 
                return ConvertRGB(22, 23, 24); 

            case FXColor.FillPanelMinus1: 
                return ConvertRGB(30, 32, 33); 

            case FXColor.FillPanel:     
                return ConvertRGB(38, 40, 42);

            case FXColor.FillPanelPlus1: 
                return ConvertRGB(47, 49, 51);

            case FXColor.FillPanelPlus2: 
                return ConvertRGB(61, 64, 67);

            case FXColor.FillDarken:    
                // Alpha 31 is about 0.12, a faint overlay that darkens or lightens whatever lies
                // underneath.
                return ConvertRGB(0, 0, 0, 31);

            case FXColor.FillLighten:   
                return ConvertRGB(255, 255, 255, 31);

            case FXColor.TextDisabled:      
                // Alpha 115, about 0.45, dims the same grey that TextDefault uses at full opacity.
                return ConvertRGB(150, 150, 150, 115);

            case FXColor.TextDefault:       
                return ConvertRGB(150, 150, 150);

            case FXColor.TextHover:         
                return ConvertRGB(199, 199, 199);

            case FXColor.TextSelection:     
                return ConvertRGB(48, 77, 140);

            case FXColor.TextDarker:     
                return ConvertRGB(147, 147, 147);

            case FXColor.BbuttonDisabled:   
                return ConvertRGB(47, 49, 51, 115);

            case FXColor.ButtonDefault:     
                return ConvertRGB(47, 49, 51);

            case FXColor.ButtonHover:       
                return ConvertRGB(94, 98, 102);

            case FXColor.ButtonSelection:   
                return ConvertRGB(48, 77, 140);

            case FXColor.Recording:         
                return ConvertRGB(255, 25, 25);

            case FXColor.NotRecording:      
                return ConvertRGB(255, 255, 255);

            case FXColor.Failure:           
                return ConvertRGB(255, 25, 25);

            case FXColor.Transparent:      
                return ConvertRGB(0, 0, 0, 0);

            case FXColor.SequenceItem:     
                return ConvertRGB(43, 63, 97);

            // Unlisted values fall back to the FillPanel color.
            default:
                return ConvertRGB(38, 40, 42);

        }
    }

    /// <summary>
    /// Divides each channel by 255f, so 54 becomes about 0.212 and 255 becomes exactly 1.
    /// </summary>
    private static Color ConvertRGB(int r, int g, int b, int a){
        return new Color(r/255f, g/255f, b/255f, a/255f);
    }

    /// <summary>
    /// The three-argument Color constructor leaves alpha at 1, fully opaque.
    /// </summary>
    private static Color ConvertRGB(int r, int g, int b){
        return new Color(r/255f, g/255f, b/255f);
    }
}
