/*
 * One reward slot in the first-clear panel. It loads the icon, frame and count for either a
 * currency amount or a pokemon template. It also keeps the name, description, rarity and count, so
 * that a click can pass them to the parent's details popup. SetInstanceScript has to run before
 * any click, because OnClick reaches the popup through that reference. The previous icon texture
 * is released through ResourceManager before each new load and again when the slot is destroyed.
 */
using System.Collections;
using Assets.Scripts.UI.Tools;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Assets.Scripts.UI.UIFirstBlood
{
    class UIFirstBloodEntry : ExtendedMonoBehaviour
    {
        public UITexture TexIcon;
        public UISprite SprFrameColor;
        public UITexture TexFrame;
        public UILabel LblNum;

        private UIFirstBlood _firstBloodScript;

        private byte _rarity;
        private ulong _num;
        private string _entryName;
        private string _description;

        internal void SetInstanceScript(UIFirstBlood script)
        {
            _firstBloodScript = script;
        }

        /// <summary>
        /// Currency slots always get rarity 0, which hides the stars in the details popup, and they
        /// store the amount as their count. The flag chooses the icon lookup; the real-money lookup
        /// takes a uint, so the amount is cast to uint. Any other flag value loads nothing but
        /// still stores the amount.
        /// </summary>
        internal void UpdateData(ulong money, MoneyFlag enmMoneyFlag)
        {
            UITools.Instance.HideGameObject(SprFrameColor.gameObject, TexFrame.gameObject, LblNum.gameObject);
            if (enmMoneyFlag == MoneyFlag.GameMoney)
            {
                StartCoroutine(CoLoadIcon(TexIcon, TemplateManager.GetGameMoneyIcon(money)));
                SpriteTools.Instance.SetTextureColorByRarity(TexFrame, 0, SprFrameColor);
                UITools.Instance.ShowGameObject(LblNum.gameObject);
                LblNum.text = string.Format(ExtendedMonoBehaviour.@_("×{0}"), money);

                _entryName = ExtendedMonoBehaviour.@_("金币");
                _description = ExtendedMonoBehaviour.@_("金币");
            }
            else if (enmMoneyFlag == MoneyFlag.RealMoney)
            {
                StartCoroutine(CoLoadIcon(TexIcon, TemplateManager.GetRealMoneyIcon((uint) money)));
                SpriteTools.Instance.SetTextureColorByRarity(TexFrame, 0, SprFrameColor);
                UITools.Instance.ShowGameObject(LblNum.gameObject);
                LblNum.text = string.Format(ExtendedMonoBehaviour.@_("×{0}"), money);

                _entryName = ExtendedMonoBehaviour.@_("钻石");
                _description = ExtendedMonoBehaviour.@_("钻石");
            }

            _rarity = 0;
            _num = money;
        }

        /// <summary>
        /// A pokemon slot stores a fixed count of 1. Its LblNum stays hidden, and the details popup
        /// shows no count label for it.
        /// </summary>
        internal void UpdateData(PokemonTemplate template)
        {
            UITools.Instance.HideGameObject(SprFrameColor.gameObject, TexFrame.gameObject, LblNum.gameObject);

            StartCoroutine(CoLoadIcon(TexIcon, template.PictureLittle));
            SpriteTools.Instance.SetTextureColorByRarity(TexFrame, template.Rarity, SprFrameColor);

            _rarity = template.Rarity;
            _num = 1;
            _entryName = template.Name;
            _description = template.Description;
        }

        /// <summary>
        /// Releases the current icon first, then assigns the loaded texture in the load callback.
        /// Until that callback runs, TexIcon has no texture.
        /// </summary>
        private IEnumerator CoLoadIcon(UITexture assetTexture, string assetId)
        {
            DestroyIcon();
            yield return
                StartCoroutine(
                    ResourceManager.Instance.CoLoadResource<Texture2D, string>(assetId,
                        (id, o, t, result, v) =>  { assetTexture.mainTexture = o; }));
        }

        void OnDestroy()
        {
            DestroyIcon();
        }

        /// <summary>
        /// The widget is cleared before the texture is released, so it never points at a released
        /// texture; an empty icon returns without releasing anything.
        /// </summary>
        void DestroyIcon()
        {
            var assetTexture = TexIcon.mainTexture;

            TexIcon.mainTexture = null;

            if (assetTexture == null)
                return;
            ResourceManager.Instance.DestroyCachedResource(assetTexture);
        }

        /// <summary>
        /// Passes TexIcon's current texture, which is still null if the icon load has not finished
        /// yet.
        /// </summary>
        void OnClick()
        {          
            UITools.Instance.ShowGameObject(_firstBloodScript.FirstBloodDetailsUi.gameObject);
            _firstBloodScript.FirstBloodDetailsUi.UpdateData(TexIcon.mainTexture, _rarity, _num, _entryName,
                _description);
        }

        internal enum MoneyFlag
        {
            GameMoney,
            RealMoney
        }
    }
}
