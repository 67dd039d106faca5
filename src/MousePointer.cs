using UnityEngine;

//! Simple scriptable object that set as current the selected mouse pointer.
[CreateAssetMenu]
public class MousePointer : ScriptableObject {

    //! The mouse pointer texture.
    public Texture2D texture;

    //! Defines the cursor mode.
    public CursorMode mode;

    //! The mouse pointer hotspot where input is detected.
    public Vector2 hotspot = Vector2.zero;

    public void Use() {
        Cursor.SetCursor(texture, hotspot, mode);
    }

    /// <summary>
    /// Throws if pointer is null.
    /// </summary>
    public static void Use(MousePointer pointer) {
        pointer.Use();
    }

    /// <summary>
    /// A null texture restores the system default cursor.
    /// </summary>
    public static void UseDefault() {
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
    }
}
