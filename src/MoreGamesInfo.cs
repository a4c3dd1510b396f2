/*
 * Asset holding a list of promoted items; each item's Do opens its download link through
 * Application.OpenURL.
 */
using UnityEngine;

public class MoreGamesInfo : ScriptableObject
{
    [System.Serializable]
    public class Item
    {
        public int id;
        public string downloadLink;
        public string pictureLink;
        public string caption;
        public string text;

        public void Do()
        {
            Application.OpenURL(downloadLink);
        }
    }

    public Item[] items;
}
