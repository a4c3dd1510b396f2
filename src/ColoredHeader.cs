using UnityEngine;

// How a trick or combo caption shows in the race: text, colours, background image, time and growth.
[System.Serializable]
public class ColoredHeader
{
    public bool active = true;
    public string header;
    public Color color = Color.white;
    public Color backColor = Color.white;
    public Texture2D backTexture;
    public bool imageOnly;
    public float duration = 1f;
    public float scaleFactor = 1.5f;

    public bool IsActive()
    {
        return active;
    }

    public float GetDuration()
    {
        return duration;
    }

    public float GetScaleFactor()
    {
        return scaleFactor;
    }

    public string GetHeader()
    {
        return string.IsNullOrEmpty(header) ? string.Empty : Localization.Localize(header);
    }

    public string GetHeader(int points)
    {
        return string.Format(GetHeader(), Strings.FormatCost(points));
    }

    public void Apply(UILabel label, UITexture back)
    {
        if (label != null)
        {
            label.color = color;
            label.enabled = !imageOnly;
        }

        if (back != null)
        {
            back.color = backColor;
            if (backTexture != null) UITexture.SetTexture(back, backTexture);
        }
    }
}
