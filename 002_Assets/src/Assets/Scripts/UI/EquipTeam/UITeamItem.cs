/*
 * Drives one team slot. For a Pokemon, UpdateItemData fills the slot with rarity border and
 * effects, attribute tint, name and colour, level, stars and sex. For null, it shows an empty slot
 * that is either locked until the player reaches the slot's unlock level or offers to add a
 * Pokemon. The six star sprites are collected once in Awake and reused by every update. The tip
 * methods and UpdateLevel change single widgets without a full update.
 */
using System.CodeDom;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using System.Collections.Generic;

namespace Assets.Scripts.UI.EquipTeam
{
    using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
    using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
    using Dalnolio.Pokemon.ClientLibrary.Core.Operations.Filters;
    using Dalnolio.Pokemon.ServerClientShared.Definations;

    using UnityEngine;

    /// <summary>
    ///     team item
    /// </summary>
    internal class UITeamItem : ExtendedMonoBehaviour
    {
        #region .Public Variables
        public Transform TeamItem;

        /// <summary>
        ///     pokemon icon
        /// </summary>
        public UITexture Icon;

        /// <summary>
        ///     border
        /// </summary>
        public UITexture Border;

        public UISprite Border6;

        public UITexture AttribBg;

        /// <summary>
        ///     empty item
        /// </summary>
        public UISprite Plus;

        public UISprite Lock;
        public UILabel AttribName;
        public UILabel LockLevel;

        /// <summary>
        ///     level
        /// </summary>
        public UILabel Level;

        public UISprite SexUISprite;

        public UISprite LeftBg;
        public GameObject LevelGameObject;


        public UISprite RedTip;
        public UISprite NormalTip;
        public UISprite LevelUpTip;

        public GameObject Effect_First;
        public GameObject Effect_Second;
        #endregion

        #region .Private Variables
        /// <summary>
        /// Awake fills this with exactly six sprites and every later update reuses them.
        /// </summary>
        private List<UISprite> Stars = new List<UISprite>();

        #endregion

        #region mono method
        /// <summary>
        ///     unity api awake
        /// </summary>
        private void Awake()
        {
            // Looks up Table/s1 to Table/s6; a missing child makes Find return null, and
            // GetComponent then throws.
            for (var i = 0; i < 6; i++)
            {
                Stars.Add(transform.Find("Table/s" + (i + 1)).GetComponent<UISprite>());
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Changes only the level label, e.g. 12 gives "LV 12"; the rest of the slot keeps its
        /// state.
        /// </summary>
        public void UpdateLevel(int level)
        {
            Level.text = "LV " + level;
        } 

        /// <summary>
        /// This method and the two tip methods after it write enabled only when it differs from the
        /// requested state.
        /// </summary>
        public void ShowEmptySlotTip(bool show)
        {
            if (this.RedTip.enabled != show)
            {
                this.RedTip.enabled = show;
            }
        }

        public void ShowEvolveTip(bool show)
        {
            if (this.NormalTip.enabled != show)
            {
                this.NormalTip.enabled = show;
            }
        }

        public void ShowSkillLevelUpTip(bool show)
        {
            if (this.LevelUpTip.enabled != show)
            {
                this.LevelUpTip.enabled = show;
            }
        }

        /// <summary>
        ///     update item data
        /// </summary>
        public void UpdateItemData(Dalnolio.Pokemon.ClientLibrary.Core.Entities.Pokemon pokemon , byte slot )
        {
            if (pokemon != null)
            {

                // Plus, Lock and LockLevel are cleared because an earlier update with null may
                // have set them.
                this.Plus.enabled = false;
                this.Lock.enabled = false;
                this.LockLevel.text = string.Empty;

                this.LeftBg.enabled = true;
                CommonUtility.SetBorderColor(UIBase.HSBShader,Border, Border6, pokemon.Temeplate.Rarity);

                CommonUtility.SetPokemonEffect(pokemon.Temeplate.RaceSerialNumber, Effect_First, Effect_Second);

               
                // attribute
                this.AttribBg.enabled = true;

                var hsb = CommonUtility.GetHSB(pokemon.Temeplate.Attribute);
                CommonUtility.SetTextureHSB(this.AttribBg, UIBase.HSBShader, hsb);

                this.AttribName.text = CommonUtility.GetPokemonAttribName(pokemon.Temeplate.Attribute);
                this.AttribName.color = CommonUtility.GetColorByPokemonAttributes(pokemon.Temeplate.Attribute);

                this.LevelGameObject.SetActive(true);
                this.Level.text = "LV " + pokemon.Level;

                // Stars are enabled by rarity; the empty branch passes 0 instead.
                CommonUtility.SetSpriteListEnable(Stars, pokemon.Temeplate.Rarity);

                this.SexUISprite.enabled = true;
                this.SexUISprite.spriteName = pokemon.IsMale ? "CardInfo_SexMale" : "CardInfo_SexFeMale";
            }
            else
            {


                this.AttribBg.enabled = false;
                this.AttribName.text = string.Empty;

                this.Plus.enabled = false;
                this.Lock.enabled = false;
                this.SexUISprite.enabled = false;

                this.LeftBg.enabled = false;

                this.LevelGameObject.SetActive(false);

                // The empty slot passes race number 0 to SetPokemonEffect and border level 1 to
                // SetBorderColor.
                CommonUtility.SetPokemonEffect(0, Effect_First, Effect_Second);

                // border
                CommonUtility.SetBorderColor(UIBase.HSBShader, Border, Border6, 1);


                // locked level
                var lockLevel = SingletonMonoBehaviourBase<GameManager>.Instance.DepotLogic.TeamSlotLimitedLevel(slot);
                // The slot is locked only while the player's level is strictly below the slot's
                // limit. At level 10 with a limit of 15, the lock shows with 15 in the formatted
                // text; at level 15, the plus and the add prompt show instead.
                var showLock = SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.Level < lockLevel;
                if (showLock)
                {
                    this.Lock.enabled = true;
                    // Exactly one of Lock and Plus ends up enabled for an empty slot, since both
                    // were disabled above.
                    var formatString = _("{0}级开放");
                    this.LockLevel.text = string.Format(formatString, lockLevel);
                }
                else
                {
                    this.Plus.enabled = true;
                    this.LockLevel.text = _("点击添加");
                }
                

                // star list
                CommonUtility.SetSpriteListEnable(Stars, 0);
            }
        }
        #endregion
    }
}
