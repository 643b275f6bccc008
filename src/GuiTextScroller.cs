/*
 * Scrolls a column of text labels upward across the screen and wraps back to the start, using a
 * fixed physics-rate step and one GUI.Label per entry 20 pixels apart.
 */
using UnityEngine;

public class GuiTextScroller : MonoBehaviour
{

    /// <summary>
    /// When empty in the inspector, Start fills ten slots with built-in lines. Indices 2, 5, 7 and
    /// 9 stay null, but each still takes a 20-pixel row.
    /// </summary>
    public string[] texts;


    // Y coordinate of first text.
    public float startY = 500;
    /// <summary>
    /// Current top of the first label, moved by FixedUpdate and read by OnGUI.
    /// </summary>
    private float y;


    void Start()
    {
        y = startY;
        if (texts.Length == 0)
        {
            texts = new string[10];
            int i = -1;
            texts[++i] = "Cava Racing";
            texts[++i] = "Product of Northwind Studio";
            ++i;
            texts[++i] = "Game Design";
            texts[++i] = "Alex and Sam";
            ++i;
            texts[++i] = "Font by XX XX";
            ++i;
            texts[++i] = "Music by XX XX";
        }
    }

    void FixedUpdate()
    {
        y -= 0.25f;
        // Wraps once the last row has passed the top. With 10 texts the block is 200 pixels tall,
        // so y resets when it drops below -200.
        if (y + texts.Length * 20 < 0)
        {
            y = startY;
        }
    }

    void OnGUI()
    {
        int yOffset = 0;
        foreach (string t in texts)
        {
            // Labels sit 40 pixels left of screen centre and are 200 by 50 pixels in size.
            GUI.Label(new Rect(Screen.width / 2 - 40, y + yOffset, 200, 50), t);
            yOffset += 20;
        }
    }
}
