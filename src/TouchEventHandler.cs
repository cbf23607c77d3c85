/// <summary>
/// x, y: the touch's screen position in pixels. dx, dy: its drag in pixels since the touch began
/// (positive is right and up).
/// </summary>
public delegate void TouchEventHandler(int id, float x, float y, float dx, float dy);
