using System;

// One piece of news from the server (getnews)
[Serializable]
public class NewsInfo
{
    public string title;
    public string text;
    public string buttonCaption;
    public string buttonLink;

    public NewsInfo()
    {
    }

    public NewsInfo(CustomDataTypes.JSON data)
    {
        title = data.ToString("title");
        text = data.ToString("text");
        buttonCaption = data.ToString("buttonCaption");
        buttonLink = data.ToString("buttonLink");
    }
}
