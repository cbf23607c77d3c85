using UnityEngine;

/// <summary>
/// Global localisation table (key to display text) and the font of the chosen language, both set
/// at start-up from the language assets.
/// </summary>
public class Local_UGUI_Text : MonoBehaviour
{
    public static SerializableDictionary<string, string> language_ui_text = new SerializableDictionary<string, string>();
    public static Font language_ui_font;
}
