/*
 * A debug drawing helper for Unity with two paths. The GL methods draw lines and rectangle
 * outlines in pixel coordinates at once, using the shared material. The label methods only queue
 * text, and OnGUI later draws and drains those queues. The label methods and OnGUI do nothing
 * unless GameConfig.IsDevConsoleEnabled() returns true. World-position overloads convert through a
 * camera and then call the screen or pixel versions, and the first instance to run Awake becomes
 * the static Instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using XtraOps;



/// <summary>
/// Draws colored lines in world or screen space. 
/// To use, assign this script and a valid material to any gameobject.
/// If needed, convert Screen Points to World and vice versa via Camera.WorldToScreenPoint and Camera.ScreenToWorldPoint.
/// To draw lines on screen space (not world), make an orthographic camera, set as overlay into another cam, or set canvas overlay.
/// </summary>
public class LineDrawer : MonoBehaviour {

    /// <summary>
    /// Label entry with GUIContent, held by value in its queue; OnGUI keeps it queued until a
    /// Repaint event has drawn it.
    /// </summary>
    private struct GUIContentRect {
        public GUIContentRect(Rect rect, GUIContent content) {
            this.rect = rect;
            this.content = content;
        }
        public Rect rect;
        public GUIContent content;
    }

    /// <summary>
    /// Label entry with text and style. Because it is a class, the timeSec update in OnGUI reaches
    /// the copy that was put back in the queue.
    /// </summary>
    [System.Serializable]
    private class GUITextStyle {
        public GUITextStyle(Rect rect, string text, GUIStyle style) {
            this.rect = rect;
            this.text = text;
            this.style = style;
            this.timeSec = 0;
        }
        public Rect rect;
        public string text;
        public GUIStyle style;
        /// <summary>
        /// Time this entry has accumulated across OnGUI calls; OnGUI drops the entry once it
        /// reaches Time.deltaTime.
        /// </summary>
        public float timeSec;
    }

    public static LineDrawer Instance { get; private set; }

    [TooltipAttribute("Assign an Unlit/Transparent material.")]
    [SerializeField] private Material lineMaterial;

    [SerializeField] Queue<GUIContentRect> guiContentRectQueue = new Queue<GUIContentRect>();
    [SerializeField] Queue<GUITextStyle> guiTextStyleQueue = new Queue<GUITextStyle>();
    /// <summary>
    /// Scratch fields reused by OnGUI while it walks the queues.
    /// </summary>
    GUIContentRect guiContentRect;
    GUITextStyle guiTextStyle;
    [SerializeField] Vector2 dropShadowOffset = Vector2.one * 2;

    /// <summary>
    /// Claims Instance only when it is empty, so any later instance stays unregistered but is not
    /// destroyed.
    /// </summary>
    public void TrySetSingleton() {
        if (Instance == this) {
            return;
        }
        if (Instance == null) {
            Instance = this;
        }
    }

    /// <summary>
    /// Destroys the whole root game object of the current Instance, logging any exception, and then
    /// takes over Instance.
    /// </summary>
    public void ForceSetSingleton() {
        try {
            if (Instance != null) {
                Destroy(Instance.transform.root.gameObject);
            }
        } catch (Exception e) {
            Debug.LogException(e);
        }
        Instance = this;
    }

    public static bool Exists {
        get => Instance != null;
    }

    public void DrawLineGL(Vector2 _point1, Vector2 _point2, Color _color) {
        // Draws a line between two points (on screen space).
        // Line pixel coollision: [A to B] >>>> [X to Y: X=floor(A), Y=floor(B) and -1 if B is integer].
        // MUST be used only inside OnRenderObject.

        if (lineMaterial == null) { return; }

        // Apply color
        Color originalLineMaterialColor = lineMaterial.color;
        // The color is assigned before SetPass because SetPass applies the material state as it is
        // at that moment.
        lineMaterial.color = _color;
        lineMaterial.SetPass(0);

        // Apply coords
        GL.PushMatrix();
        // Pixel matrix: one unit is one pixel, with (0,0) at the bottom-left.
        GL.LoadPixelMatrix();
        GL.Begin(GL.LINES);
        GL.Vertex(_point1);
        GL.Vertex(_point2);
        GL.End();
        GL.PopMatrix();

        // Restores the shared material so the tint does not carry over to other users.
        lineMaterial.color = originalLineMaterialColor;
    }
    
    public void DrawLineGL_ScreenPoint(Vector2 _point1, Vector2 _point2, Color _color) {
        // Same as DrawLineGL but it expects points to be screen points.
        // Screen points share the pixel matrix's bottom-left origin, so no Y flip is needed.

        DrawLineGL(_point1, _point2, _color);
    }

    /// <summary>
    /// The Vector3 screen points are converted to Vector2, so their depth is dropped.
    /// </summary>
    public void DrawLineGL_WorldToScreenPoint(Camera _refCam, Vector3 _pos1, Vector3 _pos2, Color _color) {
        DrawLineGL_ScreenPoint(_refCam.WorldToScreenPoint(_pos1), _refCam.WorldToScreenPoint(_pos2), _color);
    }

    public void DrawRectGL(Vector2 _pos, Vector2 _size, Color _color) {
        // Draws a rectangle, origin is bottom-left.
        var P_TL = new Vector2(_pos.x, _pos.y + _size.y);
        var P_DR = new Vector2(_pos.x + _size.x, _pos.y + _size.y);
        var P_BR = new Vector2(_pos.x + _size.x, _pos.y);
        var P_BL = _pos;

        // Four separate DrawLineGL calls, going bottom-left, bottom-right, top-right, top-left,
        // each with its own SetPass.
        DrawLineGL(P_BL, P_BR, _color);
        DrawLineGL(P_BR, P_DR, _color);
        DrawLineGL(P_DR, P_TL, _color);
        DrawLineGL(P_TL, P_BL, _color);
    }

    public void DrawRectGL(Rect _rect, Color _color) {
        DrawRectGL(new Vector2(_rect.xMin, _rect.yMin), new Vector2(_rect.width, _rect.height), _color);
    }
    
    /// <summary>
    /// Only reached when a Vector2 is passed, since a two-argument call resolves to the overload
    /// above.
    /// </summary>
    public void DrawRectGL(Rect _rect, Color _color, Vector2 _normalOrigin = default(Vector2)) {
        _normalOrigin = new Vector2(_normalOrigin.x.Clamp01(), _normalOrigin.y.Clamp01());
        // For x=100 and width=20: a normalized x of 0 gives origin 80, so the rect spans 80..100;
        // a normalized x of 1 gives origin 100, so it spans 100..120.
        var origin = new Vector2(
            (_rect.x - _rect.width)  + _rect.width  * _normalOrigin.x
            , (_rect.y - _rect.height) + _rect.height * _normalOrigin.y
        );

        DrawRectGL(origin, new Vector2(_rect.width, _rect.height), _color);
    }

    public void DrawGUILabel(Rect position, GUIContent content) {
        
        if (!GameConfig.IsDevConsoleEnabled()) { return; }

        guiContentRectQueue.Enqueue(new GUIContentRect(position, content));
    }

    public void DrawGUILabel(Rect position, string text, GUIStyle style) {

        if (!GameConfig.IsDevConsoleEnabled()) { return; }

        guiTextStyleQueue.Enqueue(new GUITextStyle(position, text, style));
    }

    public void DrawGUILabel(Rect _position, string _label, int _fontSize=14, TextAnchor _alignment=TextAnchor.MiddleLeft) {

        if (!GameConfig.IsDevConsoleEnabled()) { return; }

        // Scales against a 540-pixel-high reference, so 14 at a screen height of 1080 becomes 28.
        float multiplier = Screen.height / 540.0F;
        int fontSize = Mathf.RoundToInt(_fontSize * multiplier);

        // Shadow style:
        GUIStyle style1 = new GUIStyle();
        // Shadow copy, shifted by dropShadowOffset, with no text color set.
        style1.contentOffset = dropShadowOffset;
        style1.alignment = _alignment;
        style1.fontSize = fontSize;

        // Main color style:
        GUIStyle style2 = new GUIStyle();
        style2.alignment = _alignment;
        style2.normal.textColor = Color.white;
        style2.fontSize = fontSize;

        // Draw a shadow then the regular text on top of it:
        DrawGUILabel(_position, _label, style1);
        // Queued after the shadow so OnGUI draws it later, on top.
        DrawGUILabel(_position, _label, style2);
    }
    
    public void DrawGUILabel(Vector2 _position, string _label, int _fontSize=14, TextAnchor _alignment=TextAnchor.MiddleLeft) {

        if (!GameConfig.IsDevConsoleEnabled()) { return; }

        // Zero-size rect, so the alignment decides how the text sits around the point.
        DrawGUILabel(new Rect(_position.x, _position.y, 0, 0), _label, _fontSize, _alignment);
    }
    
    public void DrawGUILabel(Vector3 _worldPosition, Camera _refCam, string _label, int _fontSize=14, TextAnchor _alignment=TextAnchor.MiddleLeft) {

        if (!GameConfig.IsDevConsoleEnabled()) { return; }

        Vector3 screenPosition = default(Vector3);
        // If the conversion fails, no label is queued.
        if (!_refCam.TryGetWorldToScreenPoint(_worldPosition, out screenPosition)) { return; }
        // YFlip plus the camera pixel height map screen Y, which grows upward, to GUI Y, which
        // grows down from the top.
        screenPosition = screenPosition.YFlip() + Vector3.up * _refCam.pixelHeight;
        DrawGUILabel(new Rect(screenPosition.x, screenPosition.y, 0, 0), _label, _fontSize, _alignment);
    }
    
    public void DrawGUILabel_ScreenPoint(Vector3 _worldPosition, Camera _refCam, int _fontSize = 14, TextAnchor _alignment = TextAnchor.MiddleCenter ) {

        if (!GameConfig.IsDevConsoleEnabled()) { return; }

        Vector3 screenPosition = default(Vector3);
        if (!_refCam.TryGetWorldToScreenPoint(_worldPosition, out screenPosition)) { return; }
        screenPosition = screenPosition.YFlip() + Vector3.up * _refCam.pixelHeight;

        // Shows the converted GUI coordinates truncated to int, not the world position.
        string label = $"({ (int)screenPosition.x}, {(int)screenPosition.y})";
        DrawGUILabel(new Rect(screenPosition.x, screenPosition.y, 0, 0), label, _fontSize, _alignment);
    }

    void Awake() {
        TrySetSingleton();
    }
    
    void OnGUI() {

        if (!GameConfig.IsDevConsoleEnabled()) { return; }

        // Time.timeSinceLevelLoad does not change within a frame, so this is 0 for every OnGUI
        // call after the first in the same frame.
        onGUI_deltaTime = Time.timeSinceLevelLoad - onGUI_lastTime;

        // Draw/Dequeue Texts
        var count = guiTextStyleQueue.Count;
        for (int i = 0; i < count; ++i) {
            guiTextStyle = guiTextStyleQueue.Dequeue();
            GUI.Label(guiTextStyle.rect, guiTextStyle.text, guiTextStyle.style);

            // An entry survives until its accumulated time reaches the frame's deltaTime, so it
            // lasts through that frame's events.
            if (guiTextStyle.timeSec < Time.deltaTime) {
                guiTextStyleQueue.Enqueue(guiTextStyle);
            }
            guiTextStyle.timeSec += onGUI_deltaTime;
        }

        // Draw/Dequeue Contents
        count = guiContentRectQueue.Count;
        for (int i = 0; i < count; ++i) {
            guiContentRect = guiContentRectQueue.Dequeue();
            GUI.Label(guiContentRect.rect, guiContentRect.content);

            // Entries stay through Layout and input events and are dropped after the Repaint pass
            // draws them.
            if (Event.current.type != EventType.Repaint) {
                guiContentRectQueue.Enqueue(guiContentRect);
            }
        }

        onGUI_lastTime = Time.timeSinceLevelLoad;
    }

    [NonSerialized] float onGUI_lastTime;
    [NonSerialized] float onGUI_deltaTime;

}
