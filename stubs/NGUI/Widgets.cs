// Small working replacement for the NGUI library: widgets keeping their colour, alpha, text, sprite, fill and texture.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    [SerializeField] protected Color mColor = Color.white;
    protected bool mChanged = true;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; mChanged = true; }
    }

    public float alpha
    {
        get { return mColor.a; }
        set
        {
            Color c = mColor;
            c.a = value;
            color = c;
        }
    }

    public void MarkAsChanged()
    {
        mChanged = true;
    }

    public virtual void MakePixelPerfect()
    {
    }

    public void Update()
    {
    }

    public void LateUpdate()
    {
        mChanged = false;
    }
}

public class UILabel : UIWidget
{
    [SerializeField] string mText = "";
    public string localization;
    int mCostValue;

    public string text
    {
        get { return mText; }
        set
        {
            string v = value ?? "";
            if (mText != v)
            {
                mText = v;
                mChanged = true;
            }
        }
    }

    // The number the label shows; the game's NGUI counts up to it, this one shows it at once.
    public int costValue
    {
        get { return mCostValue; }
        set { costValueRaw = value; }
    }

    public int costValueRaw
    {
        get { return mCostValue; }
        set
        {
            mCostValue = value;
            text = value.ToString();
        }
    }
}

[System.Serializable]
public class Icon
{
    public string spriteName;
}

public class UISprite : UIWidget
{
    [SerializeField] string mSpriteName;
    [SerializeField] float mFillAmount = 1f;

    public string spriteName
    {
        get { return mSpriteName; }
        set
        {
            mSpriteName = value;
            mChanged = true;
        }
    }

    public float fillAmount
    {
        get { return mFillAmount; }
        set
        {
            mFillAmount = Mathf.Clamp01(value);
            mChanged = true;
        }
    }

    public static void Set(UISprite sprite, Icon icon, bool setNativeSize = false)
    {
        if (sprite == null || icon == null)
        {
            return;
        }
        sprite.spriteName = icon.spriteName;
        if (setNativeSize)
        {
            sprite.MakePixelPerfect();
        }
    }
}

public class UITexture : UIWidget
{
    [SerializeField] Texture mTexture;
    [SerializeField] Material mMat;

    public Material material
    {
        get { return mMat; }
        set
        {
            mMat = value;
            mChanged = true;
        }
    }

    public Texture mainTexture
    {
        get
        {
            if (mTexture == null && mMat != null)
            {
                return mMat.mainTexture;
            }
            return mTexture;
        }
        set
        {
            mTexture = value;
            if (mMat != null)
            {
                mMat.mainTexture = value;
            }
            mChanged = true;
        }
    }

    public static void SetTexture(UITexture target, Texture texture)
    {
        if (target != null)
        {
            target.mainTexture = texture;
        }
    }

    public void SetTexture(Texture texture)
    {
        mainTexture = texture;
    }

    public override void MakePixelPerfect()
    {
        Texture tex = mainTexture;
        if (tex != null && tex.width > 0 && tex.height > 0)
        {
            transform.localScale = new Vector3(tex.width, tex.height, transform.localScale.z);
        }
    }
}
