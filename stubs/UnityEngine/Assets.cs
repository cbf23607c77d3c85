// Stand-in for Unity's asset types (Sprite, Texture2D, Font, Material, TextAsset, AudioClip, AssetBundle, SpriteAtlas): named data holders, no pixels or samples.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Font : Object
    {
    }

    public class Material : Object
    {
    }

    public sealed class AudioClip : Object
    {
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }

        public TextAsset(string text) { this.text = text ?? ""; }

        public string text { get; }

        public override string ToString() { return text; }
    }

    // Nothing is ever packed into a bundle here, so loading one fails as Unity does for a missing file.
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path)
        {
            Debug.LogError("Unable to open archive file: " + path);
            return null;
        }

        public T LoadAsset<T>(string name) where T : Object { return null; }

        public void Unload(bool unloadAllLoadedObjects) { Destroy(this); }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        [SerializeField] private List<Sprite> sprites = new List<Sprite>();

        public int spriteCount => sprites.Count;

        // Copies the packed sprites into the given array; returns how many were copied.
        public int GetSprites(Sprite[] sprites)
        {
            int n = System.Math.Min(sprites.Length, this.sprites.Count);
            this.sprites.CopyTo(0, sprites, 0, n);
            return n;
        }
    }
}
