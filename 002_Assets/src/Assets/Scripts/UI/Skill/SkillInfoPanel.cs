/*
 * Fills a skill card with a skill's icon, level, name, effect text, accuracy, critical chance and
 * cooldown. InitializeComponents must run first: it caches the child widgets by path, fills the
 * fixed title labels and clears the icon texture. SetData then writes the values for one skill and
 * level, and loads the icon in a coroutine only while no texture is set.
 * GetSkillLevelupDescription builds the effect text from the skill's level-up template. OnDestroy
 * hands the loaded icon back to the resource cache.
 */
using System;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Assets.Scripts.UI.Skill
{
    // ReSharper disable once InconsistentNaming
    internal class SkillInfoPanel : ExtendedMonoBehaviour
    {
        /// <summary>
        /// Extra border sprite that SetBorderColor receives next to _border when tinting the frame
        /// for a tier.
        /// </summary>
        private UISprite _rarity6Border = null;

        private UITexture _icon = null;
        private UITexture _border = null;

        private UILabel _lblLevel = null;
        private UILabel _lblName = null;
        private UILabel _lblSkillEffect = null;
        private UILabel _lblAccuracy = null;
        private UILabel _lblCritical = null;
        private UILabel _lblCd = null;

        /// <summary>
        /// Highlight frame that is active only while the shown level equals the skill's MaxLevel.
        /// </summary>
        private GameObject _effectBorder = null;

		/// <summary>
		/// Every path is relative to this object, so the prefab must contain each named child, or
		/// the GetComponent call on a missing child fails.
		/// </summary>
		public void InitializeComponents()
		{
            _border = transform.Find("IconBg").GetComponent<UITexture>();
			_icon = transform.Find("IconBg/Icon").GetComponent<UITexture>();
            _rarity6Border = transform.Find("IconBg/Level10").GetComponent<UISprite>();
            _effectBorder = transform.Find("IconBg/EffectFrameSprite").gameObject;

            _lblLevel = transform.Find("lblLevel").GetComponent<UILabel>();
            _lblName = transform.Find("lblName").GetComponent<UILabel>();
            _lblSkillEffect = transform.Find("lblSkillEffect").GetComponent<UILabel>();
            _lblAccuracy = transform.Find("lblAccuracy").GetComponent<UILabel>();
            _lblCritical = transform.Find("lblCritical").GetComponent<UILabel>();
            _lblCd = transform.Find("lblCd").GetComponent<UILabel>();

            transform.Find("lblSkillEffectTitle").GetComponent<UILabel>().text = _("技能效果");
            transform.Find("lblAccuracyTitle").GetComponent<UILabel>().text = _("命中几率"); ;
            transform.Find("lblCriticalTitle").GetComponent<UILabel>().text = _("暴击几率");
            transform.Find("lblCdTitle").GetComponent<UILabel>().text = _("冷却时间");

            // Clearing the texture lets the next SetData call load an icon.
            _icon.mainTexture = null;
		}

        public void SetData(PokemonSkillTemplate skill, byte skillLevel, bool isNewLevel = false)
        {
            // The border tier is ceil((level + 1) / 2), so each tier covers two levels: level 1
            // gives 1, levels 2 and 3 give 2, and level 4 gives ceil(2.5) = 3.
            CommonUtility.SetBorderColor(UIBase.HSBShader, _border, _rarity6Border, (byte)Math.Ceiling((skillLevel + 1.0) / 2.0));
            _effectBorder.SetActive(skillLevel == skill.MaxLevel);
            _lblLevel.text = string.Format(_("LV:{0}"), skillLevel);
            _lblName.text = skill.Name;
            // When isNewLevel is true, the same description is wrapped in pure green (0, 255, 0)
            // to mark the level just reached.
            _lblSkillEffect.text = isNewLevel ? CommonUtility.GetColoredTextString(GetSkillLevelupDescription(skill, skillLevel), 0, 255, 0) : GetSkillLevelupDescription(skill, skillLevel);
            _lblAccuracy.text = string.Format("{0}%", skill.Accuracy);
            _lblCritical.text = string.Format("{0}%", skill.Critical);
            _lblCd.text = string.Format("{0}回合", skill.Cd);

            // The icon is loaded only while no texture is assigned, so later SetData calls keep
            // the icon already shown.
            if (_icon.mainTexture == null)
            {
                StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, string>(skill.Picture,
                                                                                                    (id, o, v, result, data) =>
                                                                                                    {
                                                                                                        _icon.mainTexture = o;
                                                                                                    }, true));
            }
        }

        /// <summary>
        /// Picks the value to put into the {0} slot of LevelUpDescription by DiscribeType.
        /// Percentage effects are fractions scaled by 100 and rounded: 0.15 becomes 15. Any type
        /// not listed returns an empty string.
        /// </summary>
        private String GetSkillLevelupDescription(PokemonSkillTemplate skill, byte skillLevel)
        {
            switch (skill.DiscribeType)
            {
                case SkillDescribeTypes.FixedDamage:
                    return String.Format(skill.LevelUpDescription, skill.GetPowerByLevel(skillLevel));
                case SkillDescribeTypes.SelfHpPercentDamage:
                    return String.Format(skill.LevelUpDescription, Math.Round((skill.GetSelfHpChangeForSelfSkill(skillLevel)) * 100));
                case SkillDescribeTypes.SelfAttrChangeHp:
                    return String.Format(skill.LevelUpDescription, Math.Round((skill.SelfAttributes.GetEffectByLevel(skillLevel,skill.LevelUpIncreasement).Hp) * 100));
                case SkillDescribeTypes.SelfAttrChangeAttack:
                    return String.Format(skill.LevelUpDescription, Math.Round((skill.SelfAttributes.GetEffectByLevel(skillLevel, skill.LevelUpIncreasement).Attack) * 100));
                case SkillDescribeTypes.SelfAttrChangeSpAtk:
                    return String.Format(skill.LevelUpDescription, Math.Round((skill.SelfAttributes.GetEffectByLevel(skillLevel, skill.LevelUpIncreasement).SpAtk) * 100));
                case SkillDescribeTypes.SelfAttrChangeDef:
                    return String.Format(skill.LevelUpDescription, Math.Round((skill.SelfAttributes.GetEffectByLevel(skillLevel, skill.LevelUpIncreasement).Defense) * 100));
                case SkillDescribeTypes.SelfAttrChangeSpDef:
                    return String.Format(skill.LevelUpDescription, Math.Round((skill.SelfAttributes.GetEffectByLevel(skillLevel, skill.LevelUpIncreasement).SpDef) * 100));
                case SkillDescribeTypes.SelfAttrChangeSpeed:
                    return String.Format(skill.LevelUpDescription, Math.Round((skill.SelfAttributes.GetEffectByLevel(skillLevel, skill.LevelUpIncreasement).Speed) * 100));

                default: return String.Empty;
            }
        }

        /// <summary>
        /// The null check covers a component destroyed before InitializeComponents ran. The texture
        /// is detached first and then released through the resource manager.
        /// </summary>
        public void OnDestroy()
        {
            if (_icon == null) return;

            Texture tex = _icon.mainTexture;
            _icon.mainTexture = null;
            if (tex != null)
                ResourceManager.Instance.DestroyCachedResource(tex);
        }

    }
}
