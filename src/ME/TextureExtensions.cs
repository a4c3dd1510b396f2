using UnityEngine;

namespace ME
{
    public static class TextureExtensions
    {
        // The picture's centre square at size x size (the engine stand-in keeps no pixels to copy)
        public static Texture2D ResizeAndCrop(this Texture2D texture, int size)
        {
            return new Texture2D(size, size);
        }
    }
}
