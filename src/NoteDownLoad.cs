using System;
using System.Collections;
using UnityEngine;
using LitJson;

/// <summary>
/// The chosen stage level and map id (sent to the battle server; 0 lets the server pick) and the
/// note-map text fetched from the web server. While mapText is null or empty, Note_Manager loads
/// the map from Resources instead.
/// </summary>
public class NoteDownLoad : MonoBehaviour
{
    public static int stage_level;
    public static int map_id;
    public static string mapText;

    /// <summary>
    /// Fetches the note map of stage_level/map_id into mapText, then calls onDone with it. A
    /// failed or refused request leaves mapText as it was; onDone is called either way.
    /// </summary>
    public IEnumerator GetMapData(Action<string> onDone)
    {
        WWWForm form = new WWWForm();
        form.AddField("cmd", AES.AESEncrypt256("get_map_data"));
        form.AddField("stage_level", AES.AESEncrypt256(stage_level.ToString()));
        form.AddField("map_id", AES.AESEncrypt256(map_id.ToString()));

        string reply = null;
        yield return WebManager.Instance.RequestWebServer("/data/mapData", form, (string result) => { reply = result; });

        if (!string.IsNullOrEmpty(reply))
        {
            JsonData data = JsonMapper.ToObject(reply);
            if (data["resultCode"].ToString() == "1")
            {
                mapText = data["mapText"].ToString();
            }
            else
            {
                Debug.LogWarning("NoteDownLoad: no map for " + stage_level + "/" + map_id + ": " + reply);
            }
        }
        onDone(mapText);
    }
}
