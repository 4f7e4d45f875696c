using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sprite animation is used with UISprite to create a sprite-based animation. When the
/// animation ends without looping, it notifies the event receiver and destroys the object
/// containing it.
/// </summary>

[AddComponentMenu("NGUI/UI/Sprite AnimationFinish")]
[RequireComponent(typeof(UISprite))]
[ExecuteInEditMode]
public class UISpriteAnimationFinish : MonoBehaviour
{
  List<string> mSpriteNames = new List<string>();

  public GameObject eventReceiver;
  public string callWhenFinished;

  public int framesPerSecond = 30;
  public string mPrefix = "";
  public bool loop;

  UISprite mSprite;
  float mDelta = 0f;
  int mIndex = 0;
  bool mActive = true;

  public int frames { get { return mSpriteNames.Count; } }

  public bool isPlaying { get { return mActive; } }

  void Start()
  {
    RebuildSpriteList();
  }

  void Update()
  {
    // With fewer than two frames nothing animates. Outside play mode nothing animates either, even
    // though the script runs in the editor.
    if (mActive && mSpriteNames.Count > 1 && Application.isPlaying && framesPerSecond > 0)
    {
      mDelta += Time.deltaTime;
      float rate = 1f / framesPerSecond;

      if (rate < mDelta)
      {
        // Leftover time carries into the next frame. Only one frame advances per Update, so at 30
        // fps (rate about 0.033 s) a long hitch still moves just one step.
        mDelta = (rate > 0f) ? mDelta - rate : 0f;

        if (++mIndex >= mSpriteNames.Count)
        {
          mIndex = 0;
          mActive = loop;

          // With loop off, the receiver gets the message by name and then the object is destroyed.
          if (!mActive)
          {
            if (eventReceiver != null)
              eventReceiver.SendMessage(callWhenFinished);
            Destroy(gameObject);
          }
        }

        // No sprite change after the final frame, because the object is already being destroyed.
        if (mActive) mSprite.spriteName = mSpriteNames[mIndex];
      }
    }
  }

  /// <summary>
  /// Scan the sprite list and add everything that has the prefix specified.
  /// </summary>

  void RebuildSpriteList()
  {
    if (mSprite == null) mSprite = GetComponent<UISprite>();
    mSpriteNames.Clear();

    if (mSprite != null && mSprite.atlas != null)
    {
      List<UISpriteData> sprites = mSprite.atlas.spriteList;

      for (int i = 0, imax = sprites.Count; i < imax; ++i)
      {
        UISpriteData sp = sprites[i];

        if (string.IsNullOrEmpty(mPrefix) || sp.name.StartsWith(mPrefix))
        {
          mSpriteNames.Add(sp.name);
        }
      }
      // Frame order comes from sorting names as strings, so "run10" plays before "run2".
      mSpriteNames.Sort();
    }
  }

  /// <summary>
  /// Reset the animation to the beginning.
  /// </summary>

  public void Reset()
  {
    mActive = true;
    mIndex = 0;

    if (mSprite != null && mSpriteNames.Count > 0)
    {
      mSprite.spriteName = mSpriteNames[mIndex];
      mSprite.MakePixelPerfect();
    }
  }
}
