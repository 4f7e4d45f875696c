/*
 * Shows the summary of fights that ran while the player was offline. OnStartInternal sets the
 * fixed title and button caption. Only when it is given an OffLineFightingUIParameter does it pass
 * the win count, loss count, elapsed seconds and player changes to Init. Init builds one
 * multi-line text with highlighted values and writes it to TextContent. InitializeComponents wires
 * both the close and confirm buttons to hide the page through the UI manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Definations.Templates;
using Dalnolio.Pokemon.ServerClientShared.Templates;

using UIParameters = Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
namespace Assets.Scripts.UI.Fight
{
    internal class UIOffLineFight : UIBase
    {
        #region Public Member

        public UIButton CloseButton;
        public UILabel Tittle;
        public UIButton EnterButton;
        public UILabel EnterButtonLabel;
        public UILabel TextContent;
        #endregion

        /// <summary>
        /// Tells the UI base that no main menu mask is needed behind this page.
        /// </summary>
        public override bool NeedMainMenuMask { get { return false; } }

        #region UIBase

        protected override void OnEnableInternal()
        {
        }

        protected override void OnStartInternal(IUIParameter param)
        {
            Tittle.text = _("离线战斗结果");
            EnterButtonLabel.text = _("确定");
            // Any other parameter type, or null, leaves the body text as it was, so only the title
            // and caption are set.
            var offLineFighting = param as UIParameters.OffLineFightingUIParameter;
            if (offLineFighting == null)
            {
                return;
            }
            Init(offLineFighting.WinCount, offLineFighting.LossCount, offLineFighting.TimeInSecond, offLineFighting.PlayerChangesAfterFight);
        }

        #region Private Method

        private void Init(int winCount, int lossCount, long timeInSecond, PlayerChangesAfterFight playerChangesAfterFight)
        {
            var sb = new StringBuilder();
            // Every number and name in the summary goes through the same DarkConfusing highlight
            // colour.
            var time = FightOperations.GetTextColorByType(TimeInSecondToString(timeInSecond), FightOperations.TextColorType.DarkConfusing);
            sb.Append(string.Format("在 {0} 内\n", time));

            // The map name comes from the player's current stage number, not from the parameter,
            // so it reflects the stage when the page opens.
            var mapName = FightOperations.GetTextColorByType(FightOperations.GetMapTemplateBySerialNum(ClientApplication.Instance.CurrentPlayer.CurrentStageNum).Name, FightOperations.TextColorType.DarkConfusing);
            // Total fights are shown as wins plus losses; for example, 7 wins and 3 losses give
            // 10.
            sb.Append(string.Format("您在地图 {0} 战斗了 {1} 次\n", mapName, FightOperations.GetTextColorByType((winCount + lossCount).ToString(), FightOperations.TextColorType.DarkConfusing)));
            sb.Append(string.Format("胜利：{0} \n失败： {1} \n", FightOperations.GetTextColorByType(winCount.ToString(), FightOperations.TextColorType.DarkConfusing), FightOperations.GetTextColorByType(lossCount.ToString(), FightOperations.TextColorType.DarkConfusing)));

            // The level line appears only when levels were gained. The starting level is the final
            // level minus the gained levels; for example, Level 12 with AddLevel 2 reads as rising
            // from 10 to 12.
            if (playerChangesAfterFight.PlayerAddExp.AddLevel != 0)
            {
                sb.Append(string.Format("训练师从 {0} 级升到了 {1} 级\n", FightOperations.GetTextColorByType((playerChangesAfterFight.PlayerAddExp.Level - playerChangesAfterFight.PlayerAddExp.AddLevel).ToString(), FightOperations.TextColorType.DarkConfusing), FightOperations.GetTextColorByType((playerChangesAfterFight.PlayerAddExp.Level).ToString(), FightOperations.TextColorType.DarkConfusing)));
            }
            sb.Append(string.Format("获得经验： {0} \n", FightOperations.GetTextColorByType((playerChangesAfterFight.PlayerAddExp.AddExp).ToString(), FightOperations.TextColorType.DarkConfusing)));
            sb.Append(string.Format("获得金币： {0} \n", FightOperations.GetTextColorByType((playerChangesAfterFight.PlayerIncreaseGameMoney.AddGameMoney).ToString(), FightOperations.TextColorType.DarkConfusing)));
            // New creatures are counted by their template's rarity: White as one star, Green as
            // two and Blue as three. Any other rarity is not counted, and each star line is
            // written only when its count is nonzero.
            if (playerChangesAfterFight.AddPokemons.PokemonEntities.Count != 0)
            {
                int oneStarCounts = 0, twoStarCounts = 0, threeStarCounts = 0;
                foreach (var entity in playerChangesAfterFight.AddPokemons.PokemonEntities)
                {
                    var temp = TemplateManager.Instance.FindTemplateFromCache<PokemonTemplate>(entity.TemplateId);
                    switch (temp.Rarity)
                    {
                        case (byte)Rarity.White:
                            oneStarCounts++;
                            break;
                        case (byte)Rarity.Green:
                            twoStarCounts++;
                            break;
                        case (byte)Rarity.Blue:
                            threeStarCounts++;
                            break;
                    }
                }
                if (oneStarCounts != 0)
                {
                    sb.Append(string.Format(_("获得1星精灵：{0} 只\n"), FightOperations.GetTextColorByType((oneStarCounts).ToString(), FightOperations.TextColorType.DarkConfusing)));
                }
                if (twoStarCounts != 0)
                {
                    sb.Append(string.Format(_("获得2星精灵：{0} 只\n"), FightOperations.GetTextColorByType((twoStarCounts).ToString(), FightOperations.TextColorType.DarkConfusing)));
                }
                if (threeStarCounts != 0)
                {
                    sb.Append(string.Format(_("获得3星精灵：{0} 只\n"), FightOperations.GetTextColorByType((threeStarCounts).ToString(), FightOperations.TextColorType.DarkConfusing)));
                }
            }
            // Writes one line per item template id, giving the item name and the quantity held in
            // the dictionary value.
            if (playerChangesAfterFight.AddItems.Items.Count != 0)
            {
                var dic = playerChangesAfterFight.AddItems.Items;
                foreach (var kv in dic)
                {
                    var itemTemp = TemplateManager.Instance.FindTemplateFromCache<PokemonItemTemplate>(kv.Key);
                    sb.Append(string.Format(_("获得{0}：{1} 件\n"), itemTemp.Name, FightOperations.GetTextColorByType((kv.Value).ToString(), FightOperations.TextColorType.DarkConfusing)));
                }
            }
            // Equipment is reported only as a count of entities, without names.
            if (playerChangesAfterFight.AddPlayerEquipments.PlayerEquipmentEntities.Count != 0)
            {
                sb.Append(string.Format("获得训练师装备： {0} 件\n", FightOperations.GetTextColorByType((playerChangesAfterFight.AddPlayerEquipments.PlayerEquipmentEntities.Count).ToString(), FightOperations.TextColorType.DarkConfusing)));
            }
            TextContent.text = sb.ToString();
        }

        /// <summary>
        /// Formats seconds as hours, minutes and leftover seconds, skipping each part that is zero.
        /// For example, 3725 gives 1小时2分5秒 and 3600 gives 1小时. Zero or negative input yields an
        /// empty string.
        /// </summary>
        private string TimeInSecondToString(long sec)
        {
            var sb = new StringBuilder();
            var tmp = sec / 3600; //小时数
            var tmp1 = sec % 3600 / 60; //分钟数
            var tmp2 = sec % 60; //不足一分钟的秒数
            if (tmp > 0)
            {
                sb.Append(string.Format("{0}小时", tmp));
            }
            if (tmp1 > 0)
            {
                sb.Append(string.Format("{0}分", tmp1));
            }
            if (tmp2 > 0)
            {
                sb.Append(string.Format("{0}秒", tmp2));
            }
            return sb.ToString();
        }

        protected override void OnDisableInternal()
        {

        }

        protected override void OnDestroyInternal()
        {

        }

        /// <summary>
        /// Both buttons share CloseThisPage; assigning onClick replaces any handler set earlier on
        /// these objects.
        /// </summary>
        protected override void InitializeComponents()
        {
            UIEventListener.Get(CloseButton.gameObject).onClick = CloseThisPage;
            UIEventListener.Get(EnterButton.gameObject).onClick = CloseThisPage;
        }
        #endregion

        /// <summary>
        /// Hides the page by its Id through the UI manager; the clicked object is not used.
        /// </summary>
        public void CloseThisPage(GameObject go)
        {
            UIManager.Instance.HideUI(this.Id);
        }

        /// <summary>
        /// Nothing needs loading asynchronously, so the coroutine ends at once.
        /// </summary>
        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            yield break;
        }

        #endregion


    }
}
