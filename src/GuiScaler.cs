/*
 * Rescales a GUITexture inset and a GUIText offset and font size on the same object, once in
 * Awake, to the current screen through MenuRenderer.
 */
using UnityEngine;

public class GuiScaler : MonoBehaviour
{

    void Awake()
    {

        if (guiTexture) // it's a gui texture
        {
            // Scales the whole inset rectangle through MenuRenderer.
            guiTexture.pixelInset = MenuRenderer.newRectScaled(guiTexture.pixelInset);
        }
        if (guiText)
        {
            Vector2 scaledPixelOffset = MenuRenderer.newVector2Scaled(guiText.pixelOffset.x, guiText.pixelOffset.y);
            // Before scaling, moves the text down by 200 units on screens much wider than 3:2, or
            // by 90 units on screens near 3:2. Otherwise the first scaled value stays.
            if (MenuRenderer.screenAspectIsMuchWiderThan3by2())
            {
                scaledPixelOffset = MenuRenderer.newVector2Scaled(guiText.pixelOffset.x, guiText.pixelOffset.y - (200));
            }
            else if (MenuRenderer.screenAspectIsNear3by2())
            {
                scaledPixelOffset = MenuRenderer.newVector2Scaled(guiText.pixelOffset.x, guiText.pixelOffset.y - (90));
            }

            guiText.pixelOffset = scaledPixelOffset;
                
            // Font size is scaled too, so text size follows resolution like the offsets.
            guiText.fontSize = MenuRenderer.getInstance().calculateFontSize(guiText.fontSize);

        }
    }

}
