/*
 * Fills one equipment slot's frame, icon background, effect sprites and text labels from a
 * PlayerEquipment, or resets them to rarity-0 defaults when given null. The icon loads through
 * ResourceManager in a coroutine. Before each load, and when the component is destroyed, the
 * texture it currently shows is handed back to ResourceManager's cache. Every label and sprIconBG
 * is null-checked, so a prefab may leave any of them unassigned. texIcon is used without a check
 * and must be assigned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.UI.Tools;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.UI.UIPlayerEquipment
{
    class UIPlayerEquipmentBase : ExtendedMonoBehaviour
    {
        public UITexture texFrame;
        public UISprite sprFrame;
        public UITexture texIcon;
        public UISprite sprIconBG;      // 物品背景
        public UILabel lblEnhangceLevel;
        public UILabel lblLevel;
        public UILabel lblType;
        public UILabel lblName;
        public UILabel lblBasicPower;
        public UILabel lblEnhancePower;
		public Transform tfmEffectFrameSprite;
		public Transform tfmEffectCentreSprite;


        /// <summary>
        /// With a null argument every field returns to its empty state, so one slot can show an
        /// item or an empty place.
        /// </summary>
        internal void UpdateData(PlayerEquipment data)
        {
            if (data != null)
            {
                SetFrame(data.Template.Rarity);
                // Unity cannot start a coroutine on an inactive GameObject, so the icon load is
                // skipped there and texIcon keeps whatever texture it already held.
                if (gameObject.activeInHierarchy)
                {
                    StartCoroutine(CoLoadIcon(data.Template.PictureSmall));
                }
                if (lblEnhangceLevel != null)
                {
                    lblEnhangceLevel.text = string.Format(@_("+{0}"), data.EnhanceLevel);
                }
                if (lblLevel != null)
                {
                    lblLevel.text = string.Format(@_("LV{0}"), data.Template.Level);
                }
                if (lblType != null)
                {
                    lblType.text = CommonUtility.GetEquipPartName(data.Template.Part);
                }
                if (lblName != null)
                {
                    lblName.text = string.Format(@_("LV{0} {1}+{2}"), data.Template.Level, data.Template.Name, data.EnhanceLevel);
                }
                if (lblBasicPower != null)
                {
                    lblBasicPower.text = string.Format(@_("基础战斗力 {0}"), data.BaseFightPoint);
                }
                if (lblEnhancePower != null)
                {
                    lblEnhancePower.text = string.Format(@_("强化战斗力 {0}"), data.EnhanceFightPoint);
                }
                // The frame and centre effect transforms are shown or hidden according to the
                // item's attribute type; the null branch passes EquipAttribType.None.
                SpriteTools.Instance.ShowHideEquipmentEffectSprite(data.GetAttribType(), tfmEffectFrameSprite, tfmEffectCentreSprite);
                if (sprIconBG != null)
                {
                    SpriteTools.Instance.SetIconBGByRarity(sprIconBG, data.Template.Rarity);
                }
            }
            else
            {
                // 默认为白色
                SetFrame(0);
                // Unlike the labels, texIcon is not null-checked here or in DestroyIcon.
                texIcon.mainTexture = null;
                if (lblEnhangceLevel != null)
                {
                    lblEnhangceLevel.text = @_("+0");
                }
                if (lblLevel != null)
                {
                    lblLevel.text = @_("LV0");
                }
                if (lblType != null)
                {
                    lblType.text = string.Empty;
                }
                if (lblName != null)
                {
                    lblName.text = string.Empty;
                }
                if (lblBasicPower != null)
                {
                    lblBasicPower.text = @_("基础战斗力 0");
                }
                if (lblEnhancePower != null)
                {
                    lblEnhancePower.text = @_("强化战斗力 0");
                }
                SpriteTools.Instance.ShowHideEquipmentEffectSprite(EquipAttribType.None, tfmEffectFrameSprite, tfmEffectCentreSprite);
                if (sprIconBG != null)
                {
                    SpriteTools.Instance.SetIconBGByRarity(sprIconBG, 0);    // ItemRarity.Common
                }
            }
        }

        /// <summary>
        /// Releases the current icon first, then waits for the load; the callback puts the loaded
        /// texture o on texIcon.
        /// </summary>
        private IEnumerator CoLoadIcon(string assetId)
        {
            DestroyIcon();
            yield return StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, string>(
                                   assetId,
                                   (id, o, v, result, data) =>
                                   {
                                       texIcon.mainTexture = o;
                                   }, true));
        }

        /// <summary>
        /// The reference is cleared before the release, so texIcon never points at a texture that
        /// has gone back to the cache. If no icon was loaded, the value passed on is null.
        /// </summary>
        private void DestroyIcon()
        {
            Texture toDestory = texIcon.mainTexture;
            texIcon.mainTexture = null;
            ResourceManager.Instance.DestroyCachedResource(toDestory);
        }

        /// <summary>
        /// Hands back the last icon so the cached texture is released together with this view.
        /// </summary>
        private void OnDestroy()
        {
            DestroyIcon();
        }

        /// <summary>
        /// 设置物品外框。
        /// </summary>
        private void SetFrame(byte rarity)
        {
            // Rarity picks the colour of texFrame and the sprite for sprFrame; UpdateData passes 0
            // for an empty slot.
            SpriteTools.Instance.SetTextureColorByRarity(texFrame, rarity, sprFrame);
        }
    }
}
