// Stand-in for Unity's engine API (UnityEngine): vectors, textures, sprites and the log, holding only
// what src/ and the start call. Unity itself is not rebuilt; images are decoded by SkiaSharp.
using System;
using SkiaSharp;

namespace UnityEngine
{
    /// <summary>
    /// Imitates a few Unity value types, textures, sprites, UI components and the log, keeping only
    /// values that callers set and read back.
    /// </summary>
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Quaternion
    {
        public static readonly Quaternion identity = new Quaternion();
    }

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

    public class Texture2D : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public static class ImageConversion
    {
        // Takes the size of the PNG or JPEG in data; false when it can't be decoded.
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            // Only the decoded width and height are kept; Unity's LoadImage also loads the pixels
            // into the texture.
            try
            {
                using (SKBitmap bitmap = SKBitmap.Decode(data))
                {
                    if (bitmap == null)
                        return false;
                    tex.width = bitmap.Width;
                    tex.height = bitmap.Height;
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            // rect, pivot and pixelsPerUnit are ignored, unlike Unity, which stores them on the
            // sprite.
            return new Sprite { texture = texture };
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogException(Exception exception, Object context)
        {
            Console.Error.WriteLine(exception);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public enum InputButton { Left, Right, Middle }

        public InputButton button;
    }
}

namespace UnityEngine.SceneManagement
{
    // Imported by PacksControler and SinglesControler; nothing in it is called.
    public static class SceneManager
    {
    }
}
