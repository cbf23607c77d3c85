using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Test panel that writes the stage level and map chosen here into NoteDownLoad when it is closed.
/// </summary>
public class StageSetting : MonoBehaviour
{
    public InputField stage_level_text;
    public InputField map_id_text;

    public Button closeButton;

    void Start()
    {
        stage_level_text.text = "0";
        map_id_text.text = "0";


        closeButton.onClick.AddListener(delegate ()
        {
            // Convert.ToInt32 throws on text that is not a number, an empty field included (only a
            // null string converts to zero), and then nothing is written.
            NoteDownLoad.stage_level = System.Convert.ToInt32(stage_level_text.text);
            NoteDownLoad.map_id = System.Convert.ToInt32(map_id_text.text);

            Debug.Log(NoteDownLoad.stage_level + "/ " + NoteDownLoad.map_id);
        });
    }
}
