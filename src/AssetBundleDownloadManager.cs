using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Downloads asset bundles into the documents folder (Application.persistentDataPath) and maps a
/// bundle's relative path to its file there.
/// </summary>
public static class AssetBundleDownloadManager
{
    // Where the bundles are served from (a local server).
    public static string bundleServerURL = "http://127.0.0.1:6092/cdn";

    public static string pathForDocumentsFile(string relativePath)
    {
        return Path.Combine(Application.persistentDataPath, relativePath);
    }

    /// <summary>
    /// Stores the bundle under its relative path, then moves the bar on by one bundle and shows
    /// the share done in percent.
    /// </summary>
    public static IEnumerator AssetDownload(string bundle, Slider progressBar, Text progressText)
    {
        WWW www = new WWW(bundleServerURL + "/" + bundle);
        yield return www;

        if (www.error == null)
        {
            string path = pathForDocumentsFile(bundle);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, www.text);
        }
        else
        {
            Debug.LogError("AssetBundleDownloadManager " + bundle + " failed: " + www.error);
        }

        progressBar.value++;
        progressText.text = (int)(progressBar.value / progressBar.maxValue * 100f) + " %";
    }
}
