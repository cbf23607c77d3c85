using System;
using UnityEngine;

/// <summary>
/// Asset bundle manifest: its version and the relative paths of the bundles to download.
/// </summary>
[Serializable]
public class AssetBundle_Info
{
    public int version;
    public string[] bundleList;
}
