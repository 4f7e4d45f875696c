/*
 * Fills one row of the rank list from a player, a Pokemon or a red-envelope entry, and opens a
 * follow-up screen when the row is clicked. Each UpdateData overload stores its data in a field
 * and stops on null. Otherwise it sets the rank background and number through
 * UpdateItemBGsAndRankNum, fills the name, value and level labels, and picks which frame and
 * effect to show. OnClick later reads the stored _player or _pokemon together with UIRankList's
 * current RankState, so a row must be filled by the overload that matches that state before it is
 * clicked.
 */
namespace Assets.Scripts.UI.RankList
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UI.Tools;
    using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
    using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
    using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
    using Dalnolio.Pokemon.ClientLibrary.Core;
    using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
    using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
    using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
    using Dalnolio.Pokemon.ServerClientShared.Entities;

using UIParameters = Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
    class UIRankListEntry : ExtendedMonoBehaviour
    {
        /// <summary>
        /// Set by the player overload and by the red-envelope overload; OnClick reads it to build
        /// the player detail parameters. The Pokemon overload does not touch it.
        /// </summary>
        private BasePlayer _player;

        /// <summary>
        /// Set by the Pokemon overload and passed on to the team screen when the list is in
        /// PetForce state.
        /// </summary>
        private Pokemon _pokemon;

        private RedEnvelopeEntity _redEnvelopeEntity;

        /// <summary>
        /// Every sprite in this array gets the same background name from SetItemBg.
        /// </summary>
        public UISprite[] sprItemBGs;

        //前3名的图片
        public UISprite sprNo;

        //前3名下面的图片
        public UILabel lblNo;

        public UISprite sprFrame;

        public UISprite sprFramePlayer;

        //玩家头像
        public UITexture texIcon;

        //玩家名
        public UILabel lblPlayerName;

        //玩家 Power 或 红包
        public UILabel lblPower;

        public UILabel lblContent;

        public UILabel lblLevel;

        public UISprite sprLevelBG;

        //专属效果
        public GameObject EffectChangeFirst;

        //专属效果2
        public GameObject EffectChangeSecond;

        /// <summary>
        /// 更新排名榜玩家数据
        /// </summary>
        internal void UpdateData(uint pindex, BasePlayer pdata)
        {
            _player = pdata;

            // On null the field is still overwritten, but the labels, frame and background keep
            // whatever the row showed before.
            if (_player == null) return;

            UpdateItemBGsAndRankNum(pindex);

            lblPlayerName.text = _player.Name;

            // Only PowerRank and MapCollection write this label; in any other state it keeps its
            // previous text.
            if (UIRankList.Instance.EnmRankState == UIRankList.RankState.PowerRank)
                lblPower.text = string.Format(_("战斗力：{0}"), _player.TotalFightPoint);
            else if (UIRankList.Instance.EnmRankState == UIRankList.RankState.MapCollection)
                lblPower.text = string.Format(_("图鉴完成度：{0}/{1}"), _player.GalleryPokemonCount, GameManager.Instance.RankListLogic.TotalPokemonNum);

            lblLevel.text = string.Format(_("等级：{0}"), _player.Level);

            // Player rows show the player frame and hide the plain one; the Pokemon overload does
            // the reverse.
            UITools.Instance.ShowGameObject(sprFramePlayer.gameObject);
            UITools.Instance.HideGameObject(sprFrame.gameObject);

            lblContent.text = _(string.Empty);

            // Passes 0 where the Pokemon overload passes the template's race serial number.
            CommonUtility.SetPokemonEffect(0, EffectChangeFirst, EffectChangeSecond);
        }

        /// <summary>
        /// 宠物战力和宠物等级排名
        /// </summary>
        internal void UpdateData(uint pindex, Pokemon pdata)
        {
            _pokemon = pdata;

            if (_pokemon == null) return;

            UpdateItemBGsAndRankNum(pindex);

            lblPlayerName.text = _pokemon.Temeplate.Name;

            lblPower.text = string.Format(_("宠物战斗力：{0}"), _pokemon.PokemonFightPoint);

            lblLevel.text = string.Format(_("等级：{0}"), _pokemon.Level);

            CommonUtility.SetPokemonEffect(_pokemon.Temeplate.RaceSerialNumber
                , EffectChangeFirst
                , EffectChangeSecond);

            UITools.Instance.HideGameObject(sprFramePlayer.gameObject);
            UITools.Instance.ShowGameObject(sprFrame.gameObject);

            // The content line names the Pokemon's owner, looked up through RankListLogic; the two
            // player-based overloads clear it instead.
            lblContent.text = GameManager.Instance.RankListLogic.GetPlayerNameByPokemon(_pokemon);
        }

        //红包
        internal void UpdateData(uint pindex, RedEnvelopeEntity pdata)
        {
            _redEnvelopeEntity = pdata;
            if (_redEnvelopeEntity == null) return;
            // BasePlayer.FromServer runs twice on the same server player: the labels below read
            // targetPlayer, while OnClick reads _player.
            _player = BasePlayer.FromServer(_redEnvelopeEntity.Player);

            BasePlayer targetPlayer = BasePlayer.FromServer(_redEnvelopeEntity.Player);

            UpdateItemBGsAndRankNum(pindex);

            //名字
            lblPlayerName.text = targetPlayer.Name;

            // In this list lblPower carries the envelope's diamond count instead of fight power.
            lblPower.text = string.Format(_("获得钻石：{0}"), _redEnvelopeEntity.Count);

            //等级
            lblLevel.text = string.Format(_("等级：{0}"), targetPlayer.Level);

            UITools.Instance.ShowGameObject(sprFramePlayer.gameObject);
            UITools.Instance.HideGameObject(sprFrame.gameObject);

            lblContent.text = _(string.Empty);

            CommonUtility.SetPokemonEffect(0, EffectChangeFirst, EffectChangeSecond);
        }

        /// <summary>
        /// The avatar texture is supplied from outside; none of the UpdateData overloads set it.
        /// </summary>
        internal void SetIcon(Texture2D tex)
        {
            texIcon.mainTexture = tex;
        }

        /// <summary>
        /// 设置Item 背景与名次
        /// </summary>
        private void UpdateItemBGsAndRankNum(uint pindex)
        {
            //更新Item 背景
            UITools.Instance.HideGameObject(new GameObject[] { sprNo.gameObject, lblNo.gameObject });

            // Both rank markers were hidden just above, so exactly one is shown again. pindex is
            // zero-based: 0 uses background 1 and top1 with level1, 1 and 2 use background 2 with
            // top2 or top3, and every later index uses background 3 with the number label.
            if (pindex == 0)
            {
                SetItemBg(1);
                UITools.Instance.ShowGameObject(sprNo.gameObject);

                sprNo.spriteName = "top1";
                sprLevelBG.spriteName = "level1";
            }
            else if (pindex == 1)
            {
                SetItemBg(2);
                UITools.Instance.ShowGameObject(sprNo.gameObject);

                sprNo.spriteName = "top2";
                sprLevelBG.spriteName = "level2";
            }
            else if (pindex == 2)
            {
                SetItemBg(2);
                UITools.Instance.ShowGameObject(sprNo.gameObject);

                sprNo.spriteName = "top3";
                sprLevelBG.spriteName = "level2";
            }
            else
            {
                SetItemBg(3);
                UITools.Instance.ShowGameObject(lblNo.gameObject);
                // Shows the one-based rank padded to at least two digits: pindex 3 gives "04", and
                // pindex 99 gives "100".
                lblNo.text = (pindex + 1).ToString("00");
                sprLevelBG.spriteName = "level2";
            }
        }

        private void SetItemBg(int psuffix)
        {
            foreach (var spt in sprItemBGs)
            {
                // The suffix is appended to the name, so SetItemBg(2) sets "half_bg2".
                spt.spriteName = string.Format("half_bg{0}", psuffix);
            }
        }

        #region 事件处理

        private void OnClick()
        {
            // The three player-based states open the player details screen for _player; PetForce
            // opens the team screen for _pokemon; any other state ignores the click.
            if (UIRankList.Instance.EnmRankState == UIRankList.RankState.PowerRank 
                || UIRankList.Instance.EnmRankState == UIRankList.RankState.MapCollection
                || UIRankList.Instance.EnmRankState == UIRankList.RankState.RedEnvelope)
            {
                var para = new UIParameters.ViewPlayerDetailParameter();
                // The blacklist, online and self flags are all measured against the current client
                // player and the calculated server time.
                para.IsInBlackList = ClientApplication.Instance.CurrentPlayer.Blacklist.Contains(_player.Id);
                para.IsOnline = _player.IsOnline(GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime());
                para.IsSelf = ClientApplication.Instance.CurrentPlayer.Id == _player.Id;
                para.Player = _player;
                para.IsViewAttackInfo = true;

                StartCoroutine(
                    UIManager.Instance.CoShowUI("UI_ViewPlayerDetails",
                    UIRankList.Instance,
                    para,
                    false));
            }
            else
                if (UIRankList.Instance.EnmRankState == UIRankList.RankState.PetForce)
                {
                    var uiparam = new PlayerEquipTeamParameter();
                    uiparam.TeamEnter = PlayerEquipTeamEnterType.RankList;

                    // The team screen receives a one-element list holding just this row's Pokemon.
                    uiparam.PokemonData = new List<Pokemon>
                {
                        _pokemon
                    };
                    StartCoroutine(
                      UIManager.Instance.CoShowUI("UI_EquipTeam",
                      UIRankList.Instance,
                      uiparam,
                      false));
                }
        }
        #endregion
    }
}
