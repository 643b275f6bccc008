// Stand-in for the Unity engine (UnityEngine): input (touches, keys, tilt), the immediate-mode GUI, GUI textures and
// texts, text meshes, sprites, and the GUI part of the text screen; written from how the game calls them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public enum KeyCode
    {
        /// <summary>
        /// In this stub the members are numbered from 0 in this order. In Unity each KeyCode has
        /// its own fixed value, for example Return is 13, Space is 32 and A is 97, so any cast
        /// between a KeyCode and an int gives different results here.
        /// </summary>
        None, Return, Escape, Space, UpArrow, DownArrow, RightArrow, LeftArrow,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public static class Input
    {
        internal static readonly List<Touch> touches = new List<Touch>();
        internal static readonly HashSet<int> releaseAfterFrame = new HashSet<int>();
        internal static readonly Dictionary<KeyCode, int> heldFrames = new Dictionary<KeyCode, int>();
        internal static readonly HashSet<KeyCode> pressedThisFrame = new HashSet<KeyCode>();
        internal static Vector3 tilt;
        internal static Vector3 mouse;

        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static Vector3 acceleration { get { return tilt; } }
        public static Vector3 mousePosition { get { return mouse; } }
        public static bool GetKey(KeyCode key) { return heldFrames.ContainsKey(key); }
        public static bool GetKeyDown(KeyCode key) { return pressedThisFrame.Contains(key); }

        // A touch is also the mouse, as Unity does on phones.
        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && touches.Exists(t => t.phase == TouchPhase.Began);
        }

        public static float GetAxisRaw(string axisName)
        {
            // In this stub any axis name other than Horizontal gives 0, while Unity throws for an
            // axis that is not set up. Horizontal here reads only the right and left arrow keys,
            // while Unity's default Horizontal axis also responds to the A and D keys.
            if (axisName != "Horizontal") return 0f;
            return (GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) ? 1f : 0f);
        }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Font : Object
    {
        public Font() { }
    }

    public class Sprite : Object
    {
        internal Sprite() { }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class GUIText : Behaviour
    {
        public string text = "";
        public int fontSize;
        public Vector2 pixelOffset;
        public Font font;
        public Color color = Color.white;
        public TextAnchor anchor;
    }

    public class GUITexture : Behaviour
    {
        public Texture texture;
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset;

        // Bottom-left pixel rect: the position in viewport units times the screen size, plus the pixel inset.
        internal Rect screenRect
        {
            get
            {
                Vector3 p = transform.position;
                return new Rect(p.x * Screen.width + pixelInset.x, p.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height);
            }
        }

        public bool HitTest(Vector3 screenPosition) { return screenRect.Contains(screenPosition); }
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;

        internal GUIStyleState copy()
        {
            GUIStyleState c = new GUIStyleState();
            c.background = background;
            c.textColor = textColor;
            return c;
        }
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState(), active = new GUIStyleState(), onNormal = new GUIStyleState();
        public Font font;
        public int fontSize;
        public TextAnchor alignment;
        public bool wordWrap;

        public static GUIStyle none { get { return new GUIStyle(); } }

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            normal = other.normal.copy();
            active = other.active.copy();
            onNormal = other.onNormal.copy();
            font = other.font;
            fontSize = other.fontSize;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
        }
    }

    // Immediate-mode GUI: rects are pixels from the top-left. A control gets the frame's click (a touch that began)
    // when it lies in its rect; the first control drawn takes it. A modal window shown last frame takes all clicks.
    public static class GUI
    {
        public delegate void WindowFunction(int id);

        internal static readonly List<string> calls = new List<string>();
        internal static readonly List<Vector2> clicks = new List<Vector2>();
        internal static bool modalLastFrame, modalThisFrame, inModal;
        private static Vector2 offset;

        public static bool Button(Rect position, string text) { return Button(position, text, null); }

        public static bool Button(Rect position, Texture image) { return Button(position, image, null); }

        public static bool Button(Rect position, string text, GUIStyle style) { return button(position, describe(text, null, style, false)); }

        public static bool Button(Rect position, Texture image, GUIStyle style) { return button(position, describe(null, image, style, false)); }

        public static bool Toggle(Rect position, bool value, string text, GUIStyle style)
        {
            Rect r = onScreen(position);
            if (takeClick(r)) value = !value;
            record("toggle " + describe(text, null, style, value) + (value ? " on " : " off "), r);
            return value;
        }

        public static void Label(Rect position, string text) { Label(position, text, null); }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            if (!string.IsNullOrEmpty(text)) record("label " + quote(text) + " ", onScreen(position));
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            record("texture " + (image == null ? "none" : image.name) + " ", onScreen(position));
        }

        public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, string text)
        {
            Rect r = onScreen(clientRect);
            record("modal window " + (string.IsNullOrEmpty(text) ? "" : quote(text) + " "), r);
            Vector2 outer = offset;
            offset = new Vector2(r.x, r.y);
            modalThisFrame = inModal = true;
            try { func(id); }
            finally
            {
                inModal = false;
                offset = outer;
            }
            return clientRect;
        }

        /// <summary>
        /// In this stub a button counts as clicked on the same frame that a touch begins inside its
        /// rect. Unity's GUI.Button returns true only when the mouse is released over the button.
        /// </summary>
        private static bool button(Rect position, string what)
        {
            Rect r = onScreen(position);
            bool clicked = takeClick(r);
            record("button " + what + " ", r);
            return clicked;
        }

        private static Rect onScreen(Rect r) { return new Rect(r.x + offset.x, r.y + offset.y, r.width, r.height); }

        private static bool takeClick(Rect r)
        {
            if (modalLastFrame && !inModal) return false;
            for (int i = 0; i < clicks.Count; i++)
                if (r.Contains(clicks[i]))
                {
                    clicks.RemoveAt(i);
                    return true;
                }
            return false;
        }

        private static string describe(string text, Texture image, GUIStyle style, bool on)
        {
            if (!string.IsNullOrEmpty(text)) return quote(text);
            if (image != null) return image.name;
            Texture2D background = style == null ? null : on && style.onNormal.background != null ? style.onNormal.background : style.normal.background;
            return background != null ? background.name : "\"\"";
        }

        internal static string quote(string text) { return "\"" + text.Replace("\n", " / ") + "\""; }

        // What lies wholly off the screen is not seen, so it is not listed.
        private static void record(string what, Rect r)
        {
            if (r.Overlaps(new Rect(0, 0, Screen.width, Screen.height))) calls.Add("gui " + what + EngineLoop.guiRect(r));
        }

        internal static void beginFrame()
        {
            calls.Clear();
            clicks.Clear();
            foreach (Touch t in Input.touches)
                if (t.phase == TouchPhase.Began) clicks.Add(new Vector2(t.position.x, Screen.height - t.position.y));
            modalLastFrame = modalThisFrame;
            modalThisFrame = false;
            offset = Vector2.zero;
        }
    }

    public static partial class EngineLoop
    {
        // Finger down at (x, y) pixels from the top-left, or moved there if it is already down.
        public static void touch(int finger, float x, float y)
        {
            Vector2 p = new Vector2(x, Screen.height - y);
            Input.mouse = p;
            int i = Input.touches.FindIndex(t => t.fingerId == finger);
            if (i >= 0 && Input.touches[i].phase == TouchPhase.Ended)
            {
                Input.touches.RemoveAt(i);
                i = -1;
            }
            Touch touch = i >= 0 ? Input.touches[i] : new Touch();
            if (i < 0)
            {
                touch.fingerId = finger;
                touch.phase = TouchPhase.Began;
            }
            else if (touch.phase != TouchPhase.Began)
            {
                touch.phase = TouchPhase.Moved;
                touch.deltaPosition += p - touch.position;
            }
            touch.position = p;
            if (i < 0) Input.touches.Add(touch);
            else Input.touches[i] = touch;
        }

        // Finger up: the next frame sees it Ended (or, if it has not been seen yet, Began then Ended).
        public static void release(int finger)
        {
            int i = Input.touches.FindIndex(t => t.fingerId == finger);
            if (i < 0) return;
            Touch touch = Input.touches[i];
            if (touch.phase == TouchPhase.Began) Input.releaseAfterFrame.Add(finger);
            else
            {
                touch.phase = TouchPhase.Ended;
                Input.touches[i] = touch;
            }
        }

        // A touch down now and released after one frame, with a finger not in use; also a mouse click.
        public static void tap(float x, float y)
        {
            int finger = 0;
            while (Input.touches.Exists(t => t.fingerId == finger)) finger++;
            touch(finger, x, y);
            release(finger);
        }

        // Holds a key (a KeyCode name) for that many frames; returns an error text, or null.
        public static string key(string keyCodeName, int frames)
        {
            KeyCode code;
            if (!Enum.TryParse(keyCodeName, true, out code) || !Enum.IsDefined(typeof(KeyCode), code) || code == KeyCode.None)
                return guiError("no key " + keyCodeName + " (keys: " + string.Join(" ", Enum.GetNames(typeof(KeyCode)), 1, 7) + " A..Z)");
            Input.heldFrames[code] = Math.Max(frames, 1);
            Input.pressedThisFrame.Add(code);
            return null;
        }

        public static void tilt(float x) { Input.tilt = new Vector3(x, 0f, 0f); }

        // Clicks a UI Button, flips (or sets, with on/off) a Toggle, sets a Slider; returns an error text, or null.
        public static string ui(string objectName, string value)
        {
            GameObject go = GameObject.Find(objectName);
            if (go == null) return guiError("ui: no active object " + objectName);
            Button button = go.GetComponent<Button>();
            Toggle toggle = go.GetComponent<Toggle>();
            Slider slider = go.GetComponent<Slider>();
            try
            {
                if (button != null && button.enabled) button.onClick.Invoke();
                else if (toggle != null && toggle.enabled)
                {
                    if (value == null) toggle.isOn = !toggle.isOn;
                    else if (value == "on" || value == "true" || value == "1") toggle.isOn = true;
                    else if (value == "off" || value == "false" || value == "0") toggle.isOn = false;
                    else return guiError("ui: toggle " + objectName + " takes on or off");
                }
                else if (slider != null && slider.enabled)
                {
                    float number;
                    if (!slider.interactable) return guiError("ui: slider " + objectName + " is not interactable");
                    if (value == null || !float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                        return guiError("ui: slider " + objectName + " needs a number");
                    slider.value = number;
                }
                else return guiError("ui: " + objectName + " has no enabled button, toggle or slider");
            }
            catch (Exception e) { logException("ui " + objectName, e); }
            return null;
        }

        private static string guiError(string text)
        {
            Debug.Log(text);
            return text;
        }

        static partial void beforeGui()
        {
            Animator.advanceAll();
            GUI.beginFrame();
        }

        static partial void endFrameInput()
        {
            for (int i = Input.touches.Count - 1; i >= 0; i--)
            {
                Touch touch = Input.touches[i];
                if (touch.phase == TouchPhase.Ended)
                {
                    Input.touches.RemoveAt(i);
                    continue;
                }
                touch.phase = Input.releaseAfterFrame.Remove(touch.fingerId) ? TouchPhase.Ended : TouchPhase.Stationary;
                touch.deltaPosition = Vector2.zero;
                Input.touches[i] = touch;
            }
            Input.pressedThisFrame.Clear();
            foreach (KeyCode code in new List<KeyCode>(Input.heldFrames.Keys))
                if (--Input.heldFrames[code] <= 0) Input.heldFrames.Remove(code);
        }

        static partial void resetGui()
        {
            Input.touches.Clear();
            Input.releaseAfterFrame.Clear();
            Input.heldFrames.Clear();
            Input.pressedThisFrame.Clear();
            Input.tilt = Input.mouse = Vector3.zero;
            GUI.calls.Clear();
            GUI.clicks.Clear();
            GUI.modalLastFrame = GUI.modalThisFrame = false;
        }

        // The GUI part of the screen: the last frame's IMGUI calls, then what is shown by objects, then what plays.
        static partial void renderGui(StringBuilder sb)
        {
            foreach (string line in GUI.calls) sb.Append(line).Append('\n');
            StringBuilder[] parts = { new StringBuilder(), new StringBuilder(), new StringBuilder(), new StringBuilder(), new StringBuilder() };
            foreach (GameObject go in GameObject.scene)
                if (go.activeInHierarchy)
                    foreach (Component c in go.components) guiDescribe(c, parts);
            foreach (StringBuilder part in parts) sb.Append(part);
        }

        private static void guiDescribe(Component c, StringBuilder[] parts)
        {
            Behaviour b = c as Behaviour;
            if (b != null && !b.enabled) return;
            GUITexture texture = c as GUITexture;
            if (texture != null && texture.screenRect.Overlaps(new Rect(0, 0, Screen.width, Screen.height)))
            {
                // Unity draws a GUITexture at twice its color: alpha 0.5 is fully opaque.
                float opacity = Math.Min(1f, 2f * texture.color.a);
                Rect r = texture.screenRect;
                parts[0].Append("guitexture ").Append(c.name).Append(' ').Append(texture.texture == null ? "none" : texture.texture.name)
                    .Append(' ').Append(guiRect(new Rect(r.x, Screen.height - r.y - r.height, r.width, r.height)))
                    .Append(opacity < 1f ? " opacity " + guiNumber(opacity) : "").Append('\n');
            }
            string text = c is GUIText ? ((GUIText)c).text : c is TextMesh ? ((TextMesh)c).text : null;
            if (!string.IsNullOrEmpty(text)) parts[1].Append("text ").Append(c.name).Append(' ').Append(GUI.quote(text)).Append('\n');
            SpriteRenderer sprite = c as SpriteRenderer;
            if (sprite != null && sprite.enabled && sprite.sprite != null)
                parts[2].Append("sprite ").Append(c.name).Append(' ').Append(sprite.sprite.name).Append('\n');
            if (c is Toggle) parts[3].Append("toggle ").Append(c.name).Append(((Toggle)c).isOn ? " on" : " off").Append('\n');
            if (c is Slider)
                parts[3].Append("slider ").Append(c.name).Append(' ').Append(guiNumber(((Slider)c).value))
                    .Append(((Slider)c).interactable ? "" : " (not interactable)").Append('\n');
            if (c is Button) parts[3].Append("button ").Append(c.name).Append('\n');
            AudioSource audio = c as AudioSource;
            if (audio != null && audio.isPlaying && audio.clip != null)
                parts[4].Append("audio ").Append(c.name).Append(' ').Append(audio.clip.name).Append(" (").Append(guiNumber(audio.volume))
                    .Append(audio.loop ? ", loop)" : ")").Append('\n');
        }

        internal static string guiNumber(float value) { return value.ToString("0.##", CultureInfo.InvariantCulture); }

        internal static string guiRect(Rect r)
        {
            return string.Format(CultureInfo.InvariantCulture, "[{0:0},{1:0} {2:0}x{3:0}]", r.x, r.y, r.width, r.height);
        }
    }
}
