using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using UnityEngine;

namespace Assets.Scripts.UI.Tools
{
    /// <summary>
    /// Frames, icon backgrounds and effect sprites that show an item's rarity.
    /// </summary>
    public class SpriteTools : SingletonBase<SpriteTools>
    {
        private SpriteTools()
        {
        }

        /// <summary>The icon's background sprite for the rarity.</summary>
        public void SetIconBGByRarity(UISprite iconBg, byte rarity)
        {
            if (iconBg != null)
                iconBg.spriteName = "IconBG_" + rarity;
        }

        /// <summary>Tints the frame (and its colour sprite, if any) in the rarity's colour.</summary>
        public void SetTextureColorByRarity(UITexture frame, byte rarity, UISprite frameColor = null)
        {
            var color = CommonUtility.GetColorByRarity(rarity);
            if (frame != null) frame.color = color;
            if (frameColor != null) frameColor.color = color;
        }

        /// <summary>Relic and unique equipment glow: their effect sprites show, others' hide.</summary>
        public void ShowHideEquipmentEffectSprite(EquipAttribType type, Transform frameEffect, Transform centreEffect)
        {
            var show = type == EquipAttribType.RelicOne || type == EquipAttribType.RelicTwo || type == EquipAttribType.Unique;
            if (frameEffect != null) frameEffect.gameObject.SetActive(show);
            if (centreEffect != null) centreEffect.gameObject.SetActive(show);
        }
    }
}
