using UnityEngine;

public class DialogItem : MonoBehaviourExt
{
    public UIAlpha alpha;
    public UITexture avatar;
    public UILabel title;
    public UILabel text;
    public GameObject headerContainer;

    int characterId;

    public void Init(int characterId, DialogItem prev, Texture2D avatar, string title, string text)
    {
        this.characterId = characterId;

        UITexture.SetTexture(this.avatar, avatar);
        this.title.text = title;
        this.text.text = text;

        if (this.headerContainer != null)
        {
            this.headerContainer.SetActive(prev == null || prev.GetId() != characterId);
        }
    }

    public int GetId()
    {
        return characterId;
    }

    public void SetAlpha(float value)
    {
        if (alpha != null) alpha.alpha = value;
    }
}
