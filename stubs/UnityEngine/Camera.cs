// Stand-in for Unity's Camera: Camera.main and a fixed orthographic screen<->world mapping (100 pixels per unit).
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        const float PixelsPerUnit = 100f;

        // The first enabled, active camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Component c in EngineLoop.components)
                    if (c is Camera cam && !cam.destroyed && cam.enabledFlag && cam.CompareTag("MainCamera") && cam.go.activeInHierarchy)
                        return cam;
                return null;
            }
        }

        // Screen centre maps to the camera's x, y; z is passed through.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3((position.x - Screen.width / 2f) / PixelsPerUnit + p.x, (position.y - Screen.height / 2f) / PixelsPerUnit + p.y, position.z);
        }

        // Inverse of ScreenToWorldPoint (host side: where to touch an object).
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3((position.x - p.x) * PixelsPerUnit + Screen.width / 2f, (position.y - p.y) * PixelsPerUnit + Screen.height / 2f, position.z);
        }
    }
}
