/*
 * Shows the first-clear reward panel for a boss stage and lets the player either claim that reward
 * or jump into the stage's fight. CanGetAward compares the current player's AwardedStageNum with
 * MaxStageNum. That result picks the title sprite and button text in InitializeComponents, the
 * stage whose template is listed in OnStartInternal, and the action taken by BtnGetJump_Click.
 * Reward slots are the grid's children, addressed by position: slot 0 for game money, slot 1 for
 * real money, slot 2 for the first award pokemon. A claim goes to the server through FightLogic,
 * and BossAwardCallBack reports the amounts granted and then closes the panel.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.UI.Tools;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using Dalnolio.Pokemon.ServerClientShared.Templates;

using Dalnolio.Pokemon.ClientLibrary.Core.Events;
namespace Assets.Scripts.UI.UIFirstBlood
{
    class UIFirstBlood : UIBase
    {
        public UIButton BtnExit;
        public UISprite SprTitle;
        public UILabel LblStageAward;
        public UIGrid GrdEntry;
        /// <summary>
        /// Filled from the grid's children in InitializeComponents. The child order fixes which
        /// slot shows game money, real money or the pokemon, so reordering the children in the
        /// scene changes which slot OnStartInternal fills.
        /// </summary>
        private List<UIFirstBloodEntry> _firstBloodEntries;

        public UIButton BtnGetJump;

        public UIFirstBloodDetails FirstBloodDetailsUi;


        public override bool NeedMainMenuMask
        {
            get { return false; }
        }

        /// <summary>
        /// Nothing is prepared before the panel shows; every value is read from the current player
        /// in OnStartInternal.
        /// </summary>
        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            yield break;
        }

        protected override void InitializeComponents()
        {
            UIEventListener.Get(BtnExit.gameObject).onClick = BtnExit_Click;
            UIEventListener.Get(BtnGetJump.gameObject).onClick = BtnGetJump_Click;

            // The title sprite and button label are chosen here rather than in OnStartInternal,
            // using the same CanGetAward test that BtnGetJump_Click applies later.
            if (CanGetAward())
            {
                SprTitle.spriteName = "challenge_success";
                BtnGetJump.transform.FindChild("Label").GetComponent<UILabel>().text = ExtendedMonoBehaviour.@_("领取");
            }
            else
            {
                SprTitle.spriteName = "first_blood_award";
                BtnGetJump.transform.FindChild("Label").GetComponent<UILabel>().text = ExtendedMonoBehaviour.@_("战斗");
            }


            // Each entry gets a reference back to this panel, because its OnClick reaches
            // FirstBloodDetailsUi through that reference.
            _firstBloodEntries = GrdEntry.GetComponentsInChildren<UIFirstBloodEntry>().ToList();
            foreach (var uiBossFirstBloodEntry in _firstBloodEntries)
            {
                uiBossFirstBloodEntry.SetInstanceScript(this);
            }

            // The details popup starts hidden and is shown only when an entry is clicked.
            UITools.Instance.HideGameObject(FirstBloodDetailsUi.gameObject);
        }

        protected override void OnStartInternal(IUIParameter param)
        {
            StageTemplate bossTemplate;

            // When a reward can be claimed, the listed stage is AwardedStageNum. Otherwise it is
            // MaxStageNum, which is the stage the fight button starts. For example, with
            // AwardedStageNum 3 and MaxStageNum 5, the panel lists stage 3's rewards as already
            // won.
            if (CanGetAward())
            {
                bossTemplate =
                    GetStageTemplateByStageNum(ClientApplication.Instance.CurrentPlayer.AwardedStageNum);

                LblStageAward.text = string.Format(ExtendedMonoBehaviour.@_("恭喜通过{0}，获得以下奖励"), bossTemplate.Name);
            }
            else
            {
                bossTemplate =
                    GetStageTemplateByStageNum(ClientApplication.Instance.CurrentPlayer.MaxStageNum);

                LblStageAward.text = string.Format(ExtendedMonoBehaviour.@_("通过{0}，可获得以下奖励"), bossTemplate.Name);
            }

            // All slots are hidden first, so only rewards this stage actually grants are visible;
            // a zero amount or an empty pokemon list keeps its slot hidden.
            foreach (var entry in _firstBloodEntries)
            {
                UITools.Instance.HideGameObject(entry.gameObject);
            }

            if (bossTemplate.FristAwardGameMoney > 0)
            {
                UITools.Instance.ShowGameObject(_firstBloodEntries[0].gameObject);
                _firstBloodEntries[0].UpdateData(bossTemplate.FristAwardGameMoney,
                    UIFirstBloodEntry.MoneyFlag.GameMoney);
            }

            if (bossTemplate.FristAwardRealMoney > 0)
            {
                UITools.Instance.ShowGameObject(_firstBloodEntries[1].gameObject);
                _firstBloodEntries[1].UpdateData(bossTemplate.FristAwardRealMoney,
                    UIFirstBloodEntry.MoneyFlag.RealMoney);
            }

            // FristAwardPokemon is a comma-separated list of template ids, and only the first id
            // is shown in the slot.
            if (!string.IsNullOrEmpty(bossTemplate.FristAwardPokemon))
            {
                UITools.Instance.ShowGameObject(_firstBloodEntries[2].gameObject);
                var template =
                    TemplateManager.Instance.FindTemplateFromCache<PokemonTemplate>(
                        bossTemplate.FristAwardPokemon.Split(',')[0]);
                _firstBloodEntries[2].UpdateData(template);
            }

            // Repositioning the grid packs the visible slots together after some were hidden.
            GrdEntry.Reposition();
        }

        protected override void OnEnableInternal()
        {
        }

        protected override void OnDisableInternal()
        {
        }

        protected override void OnDestroyInternal()
        {
        }

        void BtnGetJump_Click(GameObject go)
        {
            if (CanGetAward())
            {
                var bossTemplate =
                    GetStageTemplateByStageNum(ClientApplication.Instance.CurrentPlayer.AwardedStageNum);

                // Counts the award ids, skipping empty pieces, so "a,b," counts 2. The inventory
                // must have room for all of them.
                var num = bossTemplate.FristAwardPokemon.Split(new[] {','}, System.StringSplitOptions.RemoveEmptyEntries).Length;
                var isFull = ClientApplication.Instance.CurrentPlayer.PokemonInventory.IsFull(num);
                // The full-inventory check only blocks a claim when a pokemon is awarded; a stage
                // that awards money only can be claimed with a full inventory.
                if (!string.IsNullOrEmpty(bossTemplate.FristAwardPokemon) && isFull)
                {
                    Manager.ShowTipBox(ExtendedMonoBehaviour.@_("精灵仓库已满，无法领取！"), 2);
                    return;
                }

                // The server's result arrives in BossAwardCallBack.
                StartCoroutine(GameLogic.FightLogic.CoGetFristFightWithBossAward(BossAwardCallBack));
            }
            else
            {
                // Without a pending reward, the button closes every panel and opens UI_Fight on
                // the player's MaxStageNum stage.
                EventSenders.UIEventHolder.OnCloseAllPanelAndOpenOne(new ClosePanelEventArgs("UI_Fight", new ItemDropUIParameter
                {
                    StageNum = ClientApplication.Instance.CurrentPlayer.MaxStageNum
                }));
            }
        }

        /// <summary>
        /// On failure it shows the error text and leaves the panel open. On success it builds one
        /// line for each nonzero currency and one for each pokemon name, drops the final newline,
        /// shows the lines in a single tip box and closes the panel.
        /// </summary>
        private void BossAwardCallBack(GameErrorCode gameErrorCode, ulong realMoney, ulong gameMoney, List<string> pokemonNames)
        {
            if (gameErrorCode != GameErrorCode.Success)
            {
                string gameErrorCodeString = GameManager.Instance.GetGameErrorCodeString(gameErrorCode);
                Manager.ShowTipBox(gameErrorCodeString, 2);
                return;
            }

            string tempString = string.Empty;
            if (realMoney > 0)
                tempString += string.Format(ExtendedMonoBehaviour.@_("恭喜获得{0}钻石\n"), realMoney);

            if (gameMoney > 0)
                tempString += string.Format(ExtendedMonoBehaviour.@_("恭喜获得{0}金币\n"), gameMoney);

            foreach (string names in pokemonNames)
            {
                tempString += string.Format(ExtendedMonoBehaviour.@_("恭喜获得{0}，已放入精灵仓库\n"), names);
            }

            //把最右边的换行符删除
            tempString = tempString.TrimEnd(new[] { '\n' });
                 


            Manager.ShowTipBox(tempString, 2);

            BtnExit_Click(BtnExit.gameObject);
        }

        /// <summary>
        /// True only when AwardedStageNum is strictly below MaxStageNum. Equal values select the
        /// fight path.
        /// </summary>
        private bool CanGetAward()
        {
            return ClientApplication.Instance.CurrentPlayer.AwardedStageNum <
                   ClientApplication.Instance.CurrentPlayer.MaxStageNum;
        }

        /// <summary>
        /// Looks up the map template by serial number, then uses that template's Id to fetch the
        /// cached StageTemplate.
        /// </summary>
        private StageTemplate GetStageTemplateByStageNum(byte stageNum)
        {
            var stageId = FightOperations.GetMapTemplateBySerialNum(stageNum).Id;
            return TemplateManager.Instance.FindTemplateFromCache<StageTemplate>(stageId);

        }



        private void BtnExit_Click(GameObject go)
        {
            UIManager.Instance.HideUI(Id);
        }

        /// <summary>
        /// A click on the panel object itself closes it the same way the exit button does.
        /// </summary>
        void OnClick()
        {
            BtnExit_Click(BtnExit.gameObject);
        }
    }
}
