/*
 * Fills one stage entry of the fight map list from a StageTemplate in a single SetItemInfo pass.
 * It writes the enemy level range, the stage name and a loot description whose rarity text is
 * coloured by the two rarity helpers, and it marks whether the player is idling on this stage. It
 * also decides whether the tutorial finger points here and which boss button sprite to show. The
 * caller supplies the highest unlocked stage, the current fight stage and an optional forced
 * finger stage. The background texture widget is exposed through GetMapItemTexture and is detached
 * on destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ServerClientShared.Definations.Templates;
using Dalnolio.Pokemon.ServerClientShared.Templates;


namespace Assets.Scripts.UI.Fight
{
    public class UIMapItem : ExtendedMonoBehaviour
    {
        #region Public Member
        public GameObject OnHook;
        public UILabel EnemyLvLabel;
        public UILabel StageNameLabel;
        public UISprite ContentBgSprite;
        public UILabel ContentLabel;
        public UIButton ViewDetailButton;
        public UITexture MapBgTexture;
        public UIButton FightBossButton;
        public UISprite FightBossButtonSpriteBG;
        /// <summary>
        /// Set by SetItemInfo to the stage this entry currently shows.
        /// </summary>
        public StageTemplate StageInfo;
        public GameObject FingerTipGameObject;
        public UILabel OpenStageLevel;
        #endregion
        #region Public Method
        public void SetItemInfo(StageTemplate temp, int maxStage, int currentFightStage, int showFingerStageNum)
        {
            StageInfo = temp;
            EnemyLvLabel.text = string.Format(_("怪物Lv{0}～Lv{1}"), temp.Minion.LevelLowerLimit, temp.Minion.LevelUpperLimit);
            StageNameLabel.text = temp.Name;
            ContentLabel.text = string.Format(_("掉落装备等级范围：Lv{0}～Lv{1}\n最高可掉落 {2}装备 {3}\nBOSS战：必掉强化材料\n　　　　有几率掉落　{4}"), temp.LootEquipmentLevelLowerLimit, temp.LootEquipmentLevelUpperLimit, GetColorByRarity(temp.LootEquipmentMaxRarity, GetStringByRarity(temp.LootEquipmentMaxRarity)), GetColorByRarity(temp.DescriptionColor, "进化道具"), temp.LootDescription);
            // Sizes the background to the label's height plus a fixed 65-unit margin; for example,
            // a label 120 high gives a background 185 high.
            ContentBgSprite.height = ContentLabel.height + 65;

            if (temp.SerialNum == currentFightStage)
            {
                SetOnHookStage(true);
            }
            else
            {
                SetOnHookStage(false);
            }

            // A zero finger stage means no explicit target. The finger then shows only on the
            // highest stage, only while that stage number is 10 or lower, and only when the
            // player's total fight point exceeds the stage's boss fight point. Otherwise the
            // finger shows just on the stage whose serial number equals the given value.
            if (showFingerStageNum == 0)
            {
                if (maxStage <= 10 && temp.SerialNum == maxStage && temp.BossFightPoint < ClientApplication.Instance.CurrentPlayer.TotalFightPoint)
                {
                    SetTutorialFingerTip(true);
                }
                else
                {
                    SetTutorialFingerTip(false);
                }
            }
            else
            {
                if (temp.SerialNum == showFingerStageNum)
                {
                    SetTutorialFingerTip(true);
                }
                else
                {
                    SetTutorialFingerTip(false);
                }
            }

            // Hidden first so that only the locked-boss case below turns it on.
            OpenStageLevel.gameObject.SetActive(false);
            // The boss button sprite depends on position. The highest stage gets "Boss", or
            // "BossLock" plus the required level if the player is below PlayerLevelLimit. The
            // stage right after it gets "bossblack", and every other stage, lower or higher, gets
            // "bossbule". For example, with maxStage 5: stage 5 is Boss, stage 6 is bossblack, and
            // stages 1–4 and 7 upward are bossbule.
            if (temp.SerialNum == maxStage)
            {
                FightBossButtonSpriteBG.spriteName = "Boss";
                if (ClientApplication.Instance.CurrentPlayer.Level < temp.PlayerLevelLimit)
                {
                    FightBossButtonSpriteBG.spriteName = "BossLock";
                    OpenStageLevel.text = string.Format(_("{0}级开放"), temp.PlayerLevelLimit);
                    OpenStageLevel.gameObject.SetActive(true);
                }
            }
            else if (temp.SerialNum == maxStage + 1)
            {
                FightBossButtonSpriteBG.spriteName = "bossblack";
            }
            else
            {
                FightBossButtonSpriteBG.spriteName = "bossbule";
            }
        }

        /// <summary>
        /// Wraps text in an NGUI colour tag chosen by rarity. Both orange rarities share one
        /// colour, and unknown values fall back to white, the same as White.
        /// </summary>
        private string GetColorByRarity(byte rarity, string text)
        {
            switch (rarity)
            {
                case (byte)Rarity.White:
                    return string.Format(_("[ffffff]{0}[-]"), text);
                case (byte)Rarity.Green:
                    return string.Format(_("[00ca18]{0}[-]"), text);
                case (byte)Rarity.Blue:
                    return string.Format(_("[06b1f1]{0}[-]"), text);
                case (byte)Rarity.Purple:
                    return string.Format(_("[8a3de5]{0}[-]"), text);
                case (byte)Rarity.OrangeOne:
                    return string.Format(_("[ff9900]{0}[-]"), text);
                case (byte)Rarity.OrangeTwo:
                    return string.Format(_("[ff9900]{0}[-]"), text);
                default:
                    return string.Format(_("[ffffff]{0}[-]"), text);
            }
        }

        /// <summary>
        /// Returns the localized colour name that matches GetColorByRarity's choice, with the same
        /// white fallback for unknown values.
        /// </summary>
        private string GetStringByRarity(byte rarity)
        {
            switch (rarity)
            {
                case (byte)Rarity.White:
                    return _("白色");
                case (byte)Rarity.Green:
                    return _("绿色");
                case (byte)Rarity.Blue:
                    return _("蓝色");
                case (byte)Rarity.Purple:
                    return _("紫色");
                case (byte)Rarity.OrangeOne:
                    return _("橙色");
                case (byte)Rarity.OrangeTwo:
                    return _("橙色");
                default:
                    return _("白色");
            }
        }

        public void SetOnHookStage(bool isOnHook)
        {
            OnHook.SetActive(isOnHook);
        }

        public UITexture GetMapItemTexture()
        {
            return MapBgTexture;
        }
        #endregion
        #region Private Method
        /// <summary>
        /// Loads a Texture2D by asset id through the resource manager and assigns the loaded object
        /// to the given widget inside the load callback.
        /// </summary>
        private IEnumerator CoLoadMapTexture(string assetId, UITexture icon)
        {
            yield return StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, string>(assetId, (id, o, v, result, data) =>
            {
                icon.mainTexture = o;
            }, true));
        }

        public void SetTutorialFingerTip(bool showFinger)
        {
            FingerTipGameObject.SetActive(showFinger);
        }
        #endregion

        /// <summary>
        /// Detaches the background texture from its widget when the entry is destroyed.
        /// </summary>
        public void OnDestroy()
        {
            MapBgTexture.mainTexture = null;
        }
    }
}
