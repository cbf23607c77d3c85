using UnityEngine;

/// <summary>
/// Nearest screen aspect preset, named after the screen width scaled to a height of 2960.
/// </summary>
public enum ScreenRatio
{
    Ratio_1440,
    Ratio_1480,
    Ratio_1665,
    Ratio_1776,
    Ratio_1850,
    Ratio_2220,
}
