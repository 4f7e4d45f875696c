// Stand-in for NGUI's widgets (UIRect, UIWidget, UILabel, UISprite, UITexture, UIAtlas, UISpriteData): their values, nothing drawn.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of widgets and panels. (Abstract in NGUI; concrete here so that a placeholder object asked
/// for one gets one.)
/// </summary>
public class UIRect : MonoBehaviour
{
    [SerializeField] private float mRectAlpha = 1f;

    public virtual float alpha
    {
        get { return mRectAlpha; }
        set { mRectAlpha = value; }
    }
}

/// <summary>A widget: color (its alpha is the widget's alpha), depth, size and pivot. No layout is done.</summary>
public class UIWidget : UIRect
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight
    }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public int width
    {
        get { return mWidth; }
        set { mWidth = value < 2 ? 2 : value; }
    }

    public int height
    {
        get { return mHeight; }
        set { mHeight = value < 2 ? 2 : value; }
    }

    public Pivot pivot
    {
        get { return mPivot; }
        set { mPivot = value; }
    }

    /// <summary>Sizes the widget to its art in NGUI; there is no art here, so nothing changes.</summary>
    public virtual void MakePixelPerfect()
    {
    }
}

/// <summary>A text label: its text is what the host shows.</summary>
public class UILabel : UIWidget
{
    public enum Overflow
    {
        ShrinkContent,
        ClampContent,
        ResizeFreely,
        ResizeHeight
    }

    [SerializeField] private string mText = string.Empty;
    [SerializeField] private int mFontSize = 16;
    [SerializeField] private Overflow mOverflow = Overflow.ShrinkContent;

    /// <summary>The text (NGUI's color codes like [ff0000]...[-] included); null is kept as "".</summary>
    public string text
    {
        get { return mText; }
        set { mText = value ?? string.Empty; }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set { mFontSize = value; }
    }

    public Overflow overflowMethod
    {
        get { return mOverflow; }
        set { mOverflow = value; }
    }
}

/// <summary>A sprite of an atlas, known by its name; fillAmount is kept as NGUI clamps it.</summary>
public class UISprite : UIWidget
{
    // Typed UnityEngine.Object so that the placeholder rules leave it empty (no atlas is written) while Instantiate copies it.
    [SerializeField] private Object mAtlas;
    [SerializeField] private string mSpriteName = string.Empty;
    [SerializeField] private float mFillAmount = 1f;

    public UIAtlas atlas
    {
        get { return mAtlas as UIAtlas; }
        set { mAtlas = value; }
    }

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value ?? string.Empty; }
    }

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = value < 0f ? 0f : (value > 1f ? 1f : value); }
    }
}

/// <summary>A texture shown as a widget: the texture (its name is what the host shows), material, shader and UV rectangle.</summary>
public class UITexture : UIWidget
{
    // Typed UnityEngine.Object so that the placeholder rules leave them empty (no art is written) while Instantiate copies them.
    [SerializeField] private Object mTexture;
    [SerializeField] private Object mMat;
    [SerializeField] private Object mShader;
    [SerializeField] private Rect mRect = new Rect(0f, 0f, 1f, 1f);

    /// <summary>The texture set, else the material's.</summary>
    public Texture mainTexture
    {
        get
        {
            var tex = mTexture as Texture;
            if (tex != null) return tex;
            var mat = mMat as Material;
            return mat != null ? mat.mainTexture : null;
        }
        set { mTexture = value; }
    }

    public Material material
    {
        get { return mMat as Material; }
        set { mMat = value; }
    }

    public Shader shader
    {
        get { return mShader as Shader; }
        set { mShader = value; }
    }

    public Rect uvRect
    {
        get { return mRect; }
        set { mRect = value; }
    }
}

/// <summary>An atlas: the list of its sprites (empty: no art is written).</summary>
public class UIAtlas : MonoBehaviour
{
    [SerializeField] private List<UISpriteData> mSprites = new List<UISpriteData>();

    public List<UISpriteData> spriteList
    {
        get { return mSprites; }
        set { mSprites = value ?? new List<UISpriteData>(); }
    }
}

/// <summary>A sprite's entry in an atlas.</summary>
[System.Serializable]
public class UISpriteData
{
    public string name = "Sprite";
}
