/*
 * Popup that shows one reward's icon, rarity frame, count, stars, name and description.
 * UIFirstBloodEntry.OnClick shows the popup and fills it, and the popup's own exit button hides it
 * again.
 */
using Assets.Scripts.UI.Tools;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Assets.Scripts.UI.UIFirstBlood
{
    class UIFirstBloodDetails : ExtendedMonoBehaviour
    {
        public UITexture TexIcon;
        public UISprite SprIconBg;
        public UISprite SprFrame;
        public UITexture TexFrame;
        public UILabel LblNum;
        public UISprite SprStar;

        public UILabel LblName;
        public UILabel LblDescription;

        public UIButton BtnExit;

        void Awake()
        {
            UIEventListener.Get(BtnExit.gameObject).onClick = BtnExit_Click;
        }

        /// <summary>
        /// Optional parts are hidden first, so values from a previously shown entry don't linger.
        /// The count label appears only when num is above 1, so a single pokemon shows none. Stars
        /// and the icon backdrop appear only when rarity is above 0, and the star strip is 29 px
        /// per rarity point, so rarity 3 gives 87.
        /// </summary>
        internal void UpdateData(Texture tex2D, byte rarity, ulong num, string entryName, string description)
        {
            UITools.Instance.HideGameObject(LblNum.gameObject, SprStar.gameObject, SprIconBg.gameObject);

            TexIcon.mainTexture = tex2D;
            SpriteTools.Instance.SetTextureColorByRarity(TexFrame, rarity, SprFrame);

            if (num > 1)
            {
                UITools.Instance.ShowGameObject(LblNum.gameObject);
                LblNum.text = string.Format(ExtendedMonoBehaviour.@_("×{0}"), num);
            }

            if (rarity > 0)
            {
                UITools.Instance.ShowGameObject(SprStar.gameObject, SprIconBg.gameObject);
                SprStar.width = 29 * rarity;
                SpriteTools.Instance.SetIconBGByRarity(SprIconBg, rarity);
            }

            LblName.text = entryName;
            LblDescription.text = description;
        }



        void BtnExit_Click(GameObject go)
        {
            UITools.Instance.HideGameObject(gameObject);
        }
    }
}
