/*
 * Caches downloaded pictures in PlayerPrefs as Base64 strings keyed by the Base64 of the link.
 * Setup loads a picture from the cache when it is there. Otherwise it downloads the picture,
 * stores it, and calls Setup again to apply it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PicturesCache : MonoBehaviourExt
{
    public bool clearCache = false;

    private static PicturesCache instance;

    public void Awake()
    {
        instance = this;
    }

    public static void Setup(UITexture texture, string link)
    {
        var tex = Get(link);
        if (tex == null)
        {
            DownloadAndCache(texture, link);
        }
        else
        {
            if (texture != null)
            {
                if (texture.material != null)
                {
                    // The widget gets its own copy of the material before its texture is replaced.
                    texture.material = new Material(texture.material);
                }
            
                texture.mainTexture = tex;
            }
        }
    }
    
    public static Texture2D Get(string link)
    {
        // get picture from cache
        if (instance.clearCache == true)
        {
            instance.clearCache = false;
            return null;
        }
        
        var key = "Cache." + System.Convert.ToBase64String(Strings.GetBytes(link));
        if (PlayerPrefs.HasKey(key) == true)
        {
            var data = System.Convert.FromBase64String(PlayerPrefs.GetString(key));
            var tex = new Texture2D(1, 1);
            // Stored data that fails to decode into an image is treated as a cache miss.
            if (tex.LoadImage(data) == false)
            {
                return null;
            }
            else
            {
                return tex;
            }
        }
        else
        {
            return null;
        }
    }

    public static void DownloadAndCache(UITexture texture, string link)
    {
        instance.StartCoroutine(instance.DownloadAndCache_INTERNAL(texture, link));
    }

    public IEnumerator DownloadAndCache_INTERNAL(UITexture texture, string link)
    {
        // download image and store into cache
        var key = "Cache." + System.Convert.ToBase64String(Strings.GetBytes(link));
        var www = new WWW(link);
        
        while (www.isDone == false)
        {
            yield return www;
        }

        // Only error-free downloads longer than 100 bytes are stored; anything else leaves the
        // texture unchanged.
        if (string.IsNullOrEmpty(www.error) == true && www.bytes.Length > 100)
        {
            PlayerPrefs.SetString(key, System.Convert.ToBase64String(www.bytes));
            // The second Setup call now finds the stored picture and applies it.
            PicturesCache.Setup(texture, link);
        }
    }
}
