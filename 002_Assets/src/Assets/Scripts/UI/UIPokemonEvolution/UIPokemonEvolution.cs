/*
 * Drives the evolution and awakening screen. OnStartInternal receives a Pokemon; the screen then
 * fills the old and new info panels, shows one slot per required item, then as many slots for
 * Pokemon to consume as the template asks for, and shows the gold cost. Those slots open the depot
 * UI, and the depot's answer comes back through SelectEvolutionPokemonFinished into
 * GameLogic.PokemonLogic.ChoosePokemonList. Clicking a chosen icon removes it from that list, and
 * exiting clears it. The evolve button checks the list with CanEvolve before running CoEvolve, and
 * icons loaded by child panels are gathered in IconsDictionary and released on destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.UI.Tools;
using Assets.Scripts.UI.UIDepot;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Assets.Scripts.UI.UIPokemonEvolution
{
    /// <summary>
    /// The static Instance holds the most recently initialized screen, and child panels write their
    /// loaded icons into its IconsDictionary through it.
    /// </summary>
    class UIPokemonEvolution : UIBase
    {
        /// <summary>
        /// Sprite names put on TittleSprite for the Normal and Native evolve types.
        /// </summary>
        private const string _evolution = "Evolution";
        private const string _awake = "Awark";
        private static UIPokemonEvolution _instance;
        private Pokemon _oldPokemon;

        public UIButton btnExit;
        public UIPokemonInfo OldPokemonInfo;
        public UIPokemonInfo NewPokemonInfo;
        public UIGrid GridEvolutionItems;
        /// <summary>
        /// One entry per required item, in grid child order; entry i shows template item i.
        /// </summary>
        private List<UIPokemonEvolutionItemEntry> _evolutionItemList;
        public UIGrid GridEvolutionPokemons;
        /// <summary>
        /// Icons of chosen Pokemon and the slot backgrounds behind them are indexed by the same
        /// slot number, so both grids need their children in the same order.
        /// </summary>
        private List<DepotContentItem> _evolutionPokemonList;
        public UIGrid GridEvolutionBGs;
        private List<UIPokemonSelectItemInfo> _evolutionBgList;
        public UILabel lblCost;
        public UIButton btnEnvole;
        public UISprite TittleSprite;

        /// <summary>
        /// Textures loaded by UIPokemonEvolutionItemEntry and UIPokemonInfo, keyed by asset id,
        /// released in OnDestroyInternal.
        /// </summary>
        internal Dictionary<string, Texture2D> IconsDictionary = new Dictionary<string, Texture2D>();
        public static UIPokemonEvolution Instance
        {
            get
            {
                return _instance;
            }
        }

        public override bool NeedMainMenuMask
        {
            get
            {
                return true;
            }
        }

        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            yield break;
        }

        protected override void InitializeComponents()
        {
            _instance = this;

            UIEventListener.Get(btnExit.gameObject).onClick = btnExit_Click;
            //获得进化所需道具孔的列表
            _evolutionItemList = GridEvolutionItems.GetComponentsInChildren<UIPokemonEvolutionItemEntry>().ToList();
            _evolutionPokemonList = GridEvolutionPokemons.GetComponentsInChildren<DepotContentItem>().ToList();
            _evolutionBgList = GridEvolutionBGs.GetComponentsInChildren<UIPokemonSelectItemInfo>().ToList();
            // Each background stores its position so a click can report which slot to fill; the
            // number goes to the depot as GridIndex and comes back as IndexParamerter.
            for (var i = 0; i < _evolutionBgList.Count; i++) _evolutionBgList[i].Index = i;

            UIEventListener.Get(btnEnvole.gameObject).onClick = btnEnvole_Click;
            // Subscribed here and removed again in OnDestroyInternal.
            EventCenter.UiEvents.SelectEvolutionPokemonFinished += UpdateEvolutionNeedPokemon;

            //给没有精灵的地方添加消息监听器
            foreach(var pokemonGo in _evolutionBgList)
            {
                // Every slot background opens the depot when clicked, filtered by that slot's
                // rarity.
                UIEventListener.Get(pokemonGo.gameObject).onClick = OpenSelectPage_Click;
            }

            foreach(var pokemonItem in _evolutionPokemonList)
            {
                // Clicking a filled icon takes that Pokemon out of the chosen list again.
                UIEventListener.Get(pokemonItem.ItemIconUITexture.gameObject).onClick = SelectItemBtn_Click;
            }
        }

        protected override void OnStartInternal(IUIParameter param)
        {
            // With no parameter the screen keeps the Pokemon it showed before and nothing is
            // refreshed.
            if (param == null)
            {
                DebugLog.LogDebug("param is null");
                return;
            }
            _oldPokemon = (param as EvolovePokemonUiParameter).Entity;
            UpdateData();
        }

        protected override void OnEnableInternal()
        {
            
        }

        protected override void OnDisableInternal()
        {
            
        }

        protected override void OnDestroyInternal()
        {
            if (IconsDictionary != null && IconsDictionary.Count > 0)
            {
                for (int i = 0; i < IconsDictionary.Count; i++)
                {
                    // Each icon is read before its entry is set to null, then handed back to
                    // ResourceManager; the dictionary is emptied afterwards, so a second call does
                    // nothing.
                    var icon = IconsDictionary.ElementAt(i).Value;
                    IconsDictionary[IconsDictionary.ElementAt(i).Key] = null;
                    ResourceManager.Instance.DestroyCachedResource(icon);
                }
                IconsDictionary.Clear();
            }
            // Without this the event would keep calling into a destroyed screen.
            EventCenter.UiEvents.SelectEvolutionPokemonFinished -= UpdateEvolutionNeedPokemon;
        }

        private void UpdateData()
        {
            //更改本身信息
            OldPokemonInfo.UpdateData(_oldPokemon);
            // The new panel gets the same Pokemon and looks up the evolved template itself.
            NewPokemonInfo.UpdateNewData(_oldPokemon);
            //设置玩家需要的东西
            switch (_oldPokemon.Temeplate.EvolveType)
            {
                case EvolveTypes.Normal:
                    btnEnvole.transform.FindChild("Label").GetComponent<UILabel>().text = "开始进化".__();
                    TittleSprite.spriteName = _evolution;
                    break;
                case EvolveTypes.Native:
                    btnEnvole.transform.FindChild("Label").GetComponent<UILabel>().text = "觉  醒".__();
                    TittleSprite.spriteName = _awake;
                    break;
                case EvolveTypes.Simulate:
                    break;
                default:
                    break;
            }

            //隐藏背景和图片
            foreach (var item in _evolutionBgList)
            {
                // Every slot shows the rarity the template demands, and all start hidden; the
                // needed ones are shown again below.
                item.SetRarity(_oldPokemon.Temeplate.EvolveConsumePokemonRarity);
                UITools.Instance.HideGameObject(item.gameObject);
            }

            // Chosen icons are hidden as well, while ChoosePokemonList itself is left unchanged
            // here.
            foreach (var depot in _evolutionPokemonList)
            {
                UITools.Instance.HideGameObject(depot.gameObject);
            }

            //初始化物品孔
            int index = 0;
            // index counts the item slots shown, and the slots for consumed Pokemon start right
            // after it.
            for(int i=0;i<_evolutionItemList.Count;i++)
            {
                // A template entry with an empty TemplateId counts as no item.
                if (i < _oldPokemon.Temeplate.EvolveItems.Count && _oldPokemon.Temeplate.EvolveItems[i].TemplateId != string.Empty)
                {
                    UITools.Instance.ShowGameObject(_evolutionItemList[i].gameObject);
                    // The Item is built only for display: id 0, the template id and the required
                    // count.
                    var item = new Item(0, _oldPokemon.Temeplate.EvolveItems[i].TemplateId, _oldPokemon.Temeplate.EvolveItems[i].Count);
                    _evolutionItemList[i].UpdateData(item);
                    index++;
                }
                else
                {
                    UITools.Instance.HideGameObject(_evolutionItemList[i].gameObject);
                }
            }
            //初始化Pokemon孔
            for(int i=index;i< index + _oldPokemon.Temeplate.EvolveConsumePokemonCount; i++)
            {
                if(i>=4)
                {
                    DebugLog.LogDebug("所需进化道具超过4个，修改配置表");
                    continue;
                }
                UITools.Instance.ShowGameObject(_evolutionBgList[i].gameObject);
            }

            // Gold cost comes from EvolveGameMoney of the current template.
            lblCost.text = string.Format("消耗金币 {0}".__(), _oldPokemon.Temeplate.EvolveGameMoney);

        }

        private void OpenSelectPage_Click(GameObject go)
        {
            // The clicked object may be a child, so the slot component is looked up through its
            // parents.
            var com = NGUITools.FindInParents<UIPokemonSelectItemInfo>(go);
            // The slot's rarity becomes LimitRarity, and the Pokemon being evolved is passed as
            // CurrentSelectPokemon.
            StartCoroutine(CoShowSelectPage(com.Index, com.NeedPokemonRarity, OldPokemonInfo.OldPokemon));
        }

        private IEnumerator CoShowSelectPage(int index, int needPmRarity,Pokemon currentSelectPokemon)
        {
            var param = new SpriteDepotParameter()
            {
                IntoDepot = SpriteDepotParameter.EnterIntoDepot.Evolvtion,
                GridIndex = index,
                LimitRarity = needPmRarity,
                CurrentSelectPokemon = currentSelectPokemon,
            };
            // Opens the depot under this screen's parent; the selection returns through
            // UpdateEvolutionNeedPokemon.
            yield return StartCoroutine(Manager.CoShowUI("UI_Depot", Parent, param));
        }

        private void UpdateEvolutionNeedPokemon(SelectPokemonToEvolutionEventArgs obj)
        {
            // The same index picks the icon and the background, so it must be a valid slot in both
            // grids.
            GameLogic.PokemonLogic.ChoosePokemonList.Add(obj.PokemonParameter);
            _evolutionPokemonList[obj.IndexParamerter].gameObject.SetActive(true);
            _evolutionPokemonList[obj.IndexParamerter].SetItemInfo(obj.PokemonParameter);
            _evolutionBgList[obj.IndexParamerter].ShowLabel(false);//隐藏label
        }

        private void SelectItemBtn_Click(GameObject go)
        {
            var info = NGUITools.FindInParents<DepotContentItem>(go);
            // The slot label that was hidden on selection is not shown again here.
            GameLogic.PokemonLogic.ChoosePokemonList.Remove(info.PokemonInfo);
            UITools.Instance.HideGameObject(info.gameObject);
        }


        private void btnEnvole_Click(GameObject go)
        {
            // The chosen list is checked on the client before any evolve request is made.
            var eRes = GameManager.Instance.PokemonLogic.CanEvolve(_oldPokemon, GameLogic.PokemonLogic.ChoosePokemonList);
            string res = string.Empty;
            if (eRes == GameErrorCode.Success)
            {
                StartCoroutine(CoEvolve());
            }
            else
            {
                // The wording depends on the evolve type; for Simulate and unknown types res stays
                // empty.
                switch (_oldPokemon.Temeplate.EvolveType)
                {
                    case EvolveTypes.Normal:
                        res = string.Format("无法进化，{0}".__(), GameLogic.GetGameErrorCodeString(eRes));
                        break;
                    case EvolveTypes.Native:
                        res = string.Format("无法觉醒，{0}".__(), GameLogic.GetGameErrorCodeString(eRes));
                        break;
                    case EvolveTypes.Simulate:
                        break;
                    default:
                        break;
                }
                // Lack of gold gets a dialog whose confirm action opens the purchase screen; every
                // other error shows a two-second tip.
                if(eRes==GameErrorCode.EvolveFailureWithoutEnoughGameMoney)
                {
                    Manager.ShowMessageBox("温馨提示".__(), res, "去充值".__(), "取消".__(), false, false, false, delegate()
                    {
                        BuyGameMoney();
                    },null);
                }
                else
                {
                    Manager.ShowTipBox(res, 2.0f);
                }
            }
        }

        private void BuyGameMoney()
        {
            // The purchase screen is opened with this screen as its parent.
            StartCoroutine(Manager.CoShowUI("UI_BuyGameMoney", this));
        }

        private IEnumerator CoEvolve()
        {
            //进化之前的进化类型  用于进化提示
            var oldPokemonEvolveType = _oldPokemon.Temeplate.EvolveType;
            // The wrapper runs the logic coroutine; waiting on ActualCoroutine makes ReturnValue
            // available afterwards.
            var res = StartCoroutine<GameErrorCode>(GameManager.Instance.PokemonLogic.CoEvolve(_oldPokemon, GameLogic.PokemonLogic.ChoosePokemonList));
            yield return res.ActualCoroutine;
            if(res.ReturnValue != GameErrorCode.Success)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(res.ReturnValue), 2.0f);
            }
            else
            {
                switch (oldPokemonEvolveType)
                {
                    case EvolveTypes.Normal:
                        Manager.ShowTipBox("进化成功".__(), 2.0f);
                        break;
                    case EvolveTypes.Native:
                        Manager.ShowTipBox("觉醒成功".__(), 2.0f);
                        break;
                    case EvolveTypes.Simulate:
                        break;
                    default:
                        break;
                }
                // Redraws the screen for the evolved Pokemon, then tells other screens that the
                // depot and this Pokemon changed.
                UpdateData();
                EventSenders.UIEventHolder.OnUpdateDepotAllItem();

                EventSenders.UIEventHolder.OnEvolvedSuccess(_oldPokemon.Id);
                
                //进化已经最高级
                if (_oldPokemon.Temeplate.EvolveId == string.Empty)
                {
                    btnExit_Click(btnExit.gameObject);
                    GameLogic.PokemonLogic.PokemonEnvolveAction();
                }
            }
        }

        private void btnExit_Click(GameObject go)
        {
            // Cleared on every exit so a later evolution starts with no chosen Pokemon.
            GameLogic.PokemonLogic.ChoosePokemonList.Clear();
            UIManager.Instance.HideUI(Id);
        }
    }
}
