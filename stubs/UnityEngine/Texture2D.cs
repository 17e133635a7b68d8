// Stand-in for UnityEngine.Texture2D and TextureFormat: a plain texture that keeps its size and format and what was
// read into it; there is no renderer, so it holds no pixels.
using System.Globalization;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3
    }

    public class Texture2D : Object
    {
        internal int widthField;
        internal int heightField;
        internal TextureFormat format;
        internal bool hasRead;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            widthField = width;
            heightField = height;
            format = textureFormat;
        }

        // Copies a rectangle of the screen into the texture at (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            hasRead = true;
        }

        public void Apply()
        {
        }

        internal string Describe()
        {
            string size = widthField.ToString(CultureInfo.InvariantCulture) + "x" + heightField.ToString(CultureInfo.InvariantCulture) + " " + format;
            return hasRead ? "screenshot " + size : size;
        }
    }
}
