using UnityEngine;

/// <summary>
/// A note tells its Note_Manager it was cleared; a touch effect is shown at each position.
/// </summary>
public delegate void NoteClearDelegate(GameObject note, Vector2[] effectPositions, Vector2 lineAndRow);
