/*
 * Runs a screen where the player gives up six creatures from their storage and receives one new
 * one in exchange. The chosen creatures are kept in the shared DepotLogic.DepotChangeList, which
 * can contain null entries. This screen, the depot selection page and the auto-filter all read and
 * write that list. UpdateTradeSpritePage redraws the six slots and the predicted reward from the
 * list after each change. The trade button checks the selection locally, sends the creature ids to
 * the server, and applies the result in TradeCallBack. A tutorial step shows finger hints for the
 * auto-filter button and then the trade button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.UI.UIDepot;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using Pokemon = Dalnolio.Pokemon.ClientLibrary.Core.Entities.Pokemon;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// 奇迹交换
    /// </summary>
    internal class UITradeSprite : UIBase
    {
        private bool _needMainMenuMask;                               //是否需要主界面遮罩
        private UIButton _closeButtonUIButton;                           //关闭按钮按钮
        private UILabel _tittleLabelUILabel;                       //标题文本
        private UIButton _autoFilterButtonUIButton;                     //自动筛选按钮按钮
        private UILabel _autoFilterUILabel;                        //自动筛选文本
        private GameObject _autoFilterFingerTip;                       //自动筛选手指提示
        private UIButton _tradeButtonUIButton;                          //交换按钮按钮
        private UILabel _tradeUILabel;                             //交换按钮文本
        private GameObject _tradeBtnFingerTip;                         //交换手指提示
        private UILabel _canGetPmLabelUILabel;                     //可获得精灵文本
        private List<DepotContentItem> _pokemonsList;                     //选择的六只精灵列表
        /// <summary>
        /// Starts with six null entries so that InitGameObject can assign slots 0–5 by index.
        /// UpdateTradeSpritePage uses the same index for this list, for _pokemonsList and for
        /// DepotChangeList.
        /// </summary>
        private List<GameObject> _gridBoxColliderList = new List<GameObject> { null, null, null, null, null, null }; //所有ContentBoxCollider列表
        /// <summary>
        /// Set only when the tutorial hint was shown at startup. It tells AutoFilterBtn_Click to
        /// move the hint to the trade button, and tells TradeCallBack to report the tutorial step
        /// as finished.
        /// </summary>
        private bool _clickAutoFilterBtnForTutorial;                  //是否为新手教程点击了自动选择按钮
        private List<Texture2D> _iconTextureCaches = new List<Texture2D>();

        /// <summary>
        /// Tutorial step id. It is checked with HasFlag in InitPage, sent to CoTutorialFinished,
        /// and raised as a UI event in TutorialFinishCallback.
        /// </summary>
        private int _tutorialFour = 4;

        public override bool NeedMainMenuMask { get { return true; } }

        protected override void OnEnableInternal() { }

        protected override void OnStartInternal(IUIParameter param)
        {
            // The order matters. InitValue hides both finger tips and clears the flag before
            // InitPage may turn them back on. Only then does UpdateTradeSpritePage draw whatever
            // is already in the shared list.
            InitValue();
            InitPage();
            UpdateTradeSpritePage();
        }

        private void InitValue()
        {
            _tittleLabelUILabel.text = "消耗6只精灵，兑换1只新的精灵\n选择的精灵品质越高，可能得到的精灵品质越好".@_();
            _autoFilterUILabel.text = "自动筛选".@_();
            _tradeUILabel.text = "奇迹交换".@_();
            _canGetPmLabelUILabel.text = string.Empty;
            _clickAutoFilterBtnForTutorial = false;
            _autoFilterFingerTip.SetActive(false);
            _tradeBtnFingerTip.SetActive(false);
        }

        private void InitPage()
        {
            // Every slot starts as an empty slot with its background collider clickable.
            // UpdateTradeSpritePage then fills in the slots that hold an entry.
            foreach (DepotContentItem item in _pokemonsList)
            {
                item.gameObject.SetActive(false);
            }

            foreach (GameObject go in _gridBoxColliderList)
            {
                go.gameObject.SetActive(true);
            }

            // The hint appears only when the tutorial step is unfinished and the player owns at
            // least seven creatures.
            if (!ClientApplication.Instance.CurrentPlayer.TutorialStatus.HasFlag(_tutorialFour) &&
                ClientApplication.Instance.CurrentPlayer.PokemonInventory.Pokemons.Count >= 7)
            {
                // The auto-filter result only decides whether the hint is shown. The list is
                // cleared right after, so the slots stay empty until the player presses the
                // button.
                if (GameManager.Instance.DepotLogic.AutoFilter())
                {
                    _autoFilterFingerTip.SetActive(true);
                    _clickAutoFilterBtnForTutorial = true;
                    ClearDepotChangeList();
                }
            }
        }

        protected override void OnDisableInternal() { }

        protected override void OnDestroyInternal()
        {
            // Textures are detached from the icons before the loaded resources are released.
            foreach (DepotContentItem item in _pokemonsList)
            {
                item.ItemIconUITexture.mainTexture = null;
            }

            for (int i = 0; i < _iconTextureCaches.Count; i++)
            {
                if (_iconTextureCaches[i] != null)
                {
                    ResourceManager.Instance.DestroyCachedResource(_iconTextureCaches[i]);
                    _iconTextureCaches[i] = null;
                }
            }
        }

        protected override void InitializeComponents()
        {
            // Listeners are wired after the child lookups because they use the references those
            // lookups store.
            InitGameObject();
            AddUIEventListener();
        }

        private void InitGameObject()
        {
            _closeButtonUIButton = gameObject.transform.FindChild("CloseButton").gameObject.GetComponent<UIButton>();
            _tittleLabelUILabel = gameObject.transform.FindChild("TittleLabel").gameObject.GetComponent<UILabel>();
            _autoFilterButtonUIButton = gameObject.transform.FindChild("AutoFilterButton").gameObject.GetComponent<UIButton>();
            _autoFilterUILabel = gameObject.transform.FindChild("AutoFilterButton/autoFilter").gameObject.GetComponent<UILabel>();
            _autoFilterFingerTip = gameObject.transform.FindChild("AutoFilterButton/FingerTip").gameObject;
            _tradeButtonUIButton = gameObject.transform.FindChild("TradeButton").gameObject.GetComponent<UIButton>();
            _tradeUILabel = gameObject.transform.FindChild("TradeButton/trade").gameObject.GetComponent<UILabel>();
            _tradeBtnFingerTip = gameObject.transform.FindChild("TradeButton/FingerTip").gameObject;
            _canGetPmLabelUILabel = gameObject.transform.FindChild("canGetPmLabel").gameObject.GetComponent<UILabel>();
            // Takes every DepotContentItem under this object. UpdateTradeSpritePage indexes this
            // list by slot, so it needs at least as many items as DepotChangeList has entries.
            _pokemonsList = gameObject.transform.GetComponentsInChildren<DepotContentItem>().ToList();
            _gridBoxColliderList[0] = gameObject.transform.FindChild("BG1").gameObject;
            _gridBoxColliderList[1] = gameObject.transform.FindChild("BG2").gameObject;
            _gridBoxColliderList[2] = gameObject.transform.FindChild("BG3").gameObject;
            _gridBoxColliderList[3] = gameObject.transform.FindChild("BG4").gameObject;
            _gridBoxColliderList[4] = gameObject.transform.FindChild("BG5").gameObject;
            _gridBoxColliderList[5] = gameObject.transform.FindChild("BG6").gameObject;
        }

        private void AddUIEventListener()
        {
            //关闭按钮按钮
            UIEventListener.Get(_closeButtonUIButton.gameObject).onClick = CloseTradeSpriteBtn_Click;
            //自动筛选按钮按钮
            UIEventListener.Get(_autoFilterButtonUIButton.gameObject).onClick = AutoFilterBtn_Click;
            //交换按钮按钮
            UIEventListener.Get(_tradeButtonUIButton.gameObject).onClick = TradeBtn_Click;


            foreach (DepotContentItem item in _pokemonsList)
            {
                // A click on a filled slot's icon removes that creature from the selection.
                UIEventListener.Get(item.ItemIconUITexture.gameObject).onClick = SelectItemBtn_Click;
            }

            // Each lambda captures its own fixed slot index, so clicking an empty background opens
            // the depot page for that slot.
            UIEventListener.Get(_gridBoxColliderList[0]).onClick = (go) => { OpenSelectPage_Click(go, 0); };
            UIEventListener.Get(_gridBoxColliderList[1]).onClick = (go) => { OpenSelectPage_Click(go, 1); };
            UIEventListener.Get(_gridBoxColliderList[2]).onClick = (go) => { OpenSelectPage_Click(go, 2); };
            UIEventListener.Get(_gridBoxColliderList[3]).onClick = (go) => { OpenSelectPage_Click(go, 3); };
            UIEventListener.Get(_gridBoxColliderList[4]).onClick = (go) => { OpenSelectPage_Click(go, 4); };
            UIEventListener.Get(_gridBoxColliderList[5]).onClick = (go) => { OpenSelectPage_Click(go, 5); };
        }

        #region Click

        private void CloseTradeSpriteBtn_Click(GameObject go)
        {
            // The selection lives in DepotLogic, not in this screen. Clearing it here means the
            // next opening starts with empty slots.
            ClearDepotChangeList();
            Manager.HideUI(Id);
        }

        private void AutoFilterBtn_Click(GameObject go)
        {
            // When the auto-filter fails, a tip is shown, but the page is still redrawn from
            // whatever the list holds.
            if (!GameLogic.DepotLogic.AutoFilter())
            {
                Manager.ShowTipBox("没有六只相同星级的精灵".@_(), 2);
            }
            UpdateTradeSpritePage();
            if (_clickAutoFilterBtnForTutorial)
            {
                _autoFilterFingerTip.SetActive(false);
                _tradeBtnFingerTip.SetActive(true);
            }
        }

        private void TradeBtn_Click(GameObject go)
        {
            // Removes the null gaps, so CanWonderTrade and the request only see the creatures
            // actually chosen.
            List<Pokemon> tem = new List<Pokemon>();
            foreach (Pokemon pokemon in GameLogic.DepotLogic.DepotChangeList)
            {
                if (pokemon != null)
                {
                    tem.Add(pokemon);
                }
            }
            // Each handled error code gets its own tip. Only InvalidOperation also clears and
            // redraws the selection. Any other code does nothing visible.
            GameErrorCode iable = GameManager.Instance.DepotLogic.CanWonderTrade(tem);
            if (iable == GameErrorCode.Success)
            {
                List<Guid> _tem = new List<Guid>();
                for (int i = 0; i < tem.Count; i++)
                {
                    _tem.Add(tem[i].Id);
                }
                // The request sends only the creature Guids. TradeCallBack receives the server's
                // error code.
                StartCoroutine(GameManager.Instance.DepotLogic.CoSendWonderTrade(_tem,TradeCallBack));
            }
            else if (iable == GameErrorCode.NeedsAttributes)
            {
                Manager.ShowTipBox("必须选择6只精灵进行兑换".@_(), 2);
            }
            else if (iable == GameErrorCode.InvalidOperation)
            {
                Manager.ShowTipBox("ERROR 请重新选择精灵".@_(), 2);
                ClearDepotChangeList();
                UpdateTradeSpritePage();
            }
            else if (iable == GameErrorCode.PokemonBusy)
            {
                Manager.ShowTipBox("战斗中的精灵不能进行兑换".@_(), 2);
            }
        }

        private void TradeCallBack(GameErrorCode err)
        {
            if (err != GameErrorCode.Success)
            {
                // On failure the selection is kept, so the player can try again.
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 4f);
                return;
            }

            //新手教程
            if (_clickAutoFilterBtnForTutorial)
            {
                _clickAutoFilterBtnForTutorial = false;
                _tradeBtnFingerTip.SetActive(false);
                StartCoroutine(GameLogic.PlayerLogic.CoTutorialFinished(_tutorialFour,TutorialFinishCallback));
            }
            // The order is required. WonderTrade runs on the list before it is cleared, and
            // NewWonderPokemon is read into pm before ClearDepotChangeList. pm is then used for
            // the reward tip after the page is redrawn.
            GameManager.Instance.DepotLogic.WonderTrade(GameLogic.DepotLogic.DepotChangeList);
            Pokemon pm = GameLogic.DepotLogic.NewWonderPokemon;
            ClearDepotChangeList();
            UpdateTradeSpritePage();
            Manager.ShowAttributeChangeTipBox(
                string.Format("获得{0}星 {1}{2}".@_(), pm.Temeplate.Rarity, pm.Temeplate.Name, pm.Temeplate.EvolvePostfix),
                pm.Temeplate.Rarity.GetColorByRarity(), 2f);
        }
        private void TutorialFinishCallback()
        {
            UIEventHolder.OnUITutorialStepFinished((uint)_tutorialFour);
        }

        private void OpenSelectPage_Click(GameObject go, int index)
        {
            StartCoroutine(CoShowSelectPage(index));
        }

        IEnumerator CoShowSelectPage(int index)
        {
            SpriteDepotParameter param = new SpriteDepotParameter();
            param.GridIndex = index;
            param.IntoDepot = SpriteDepotParameter.EnterIntoDepot.TradeSprite;
            // Waits until the depot page has been shown under the same parent, passing it the slot
            // index and this screen as the entry point. Only after that is this screen hidden.
            yield return StartCoroutine(Manager.CoShowUI("UI_Depot", Parent, param, needPlayShowAnimation: false));
            Manager.HideUI(Id);
        }

        private void SelectItemBtn_Click(GameObject go)
        {
            DepotContentItem item = NGUITools.FindInParents<DepotContentItem>(go);
            int length = GameLogic.DepotLogic.DepotChangeList.Count;
            for (int i = 0; i < length; i++)
            {
                // Compares references and sets matching entries to null instead of removing them,
                // so the other creatures keep their slot positions.
                if (item.PokemonInfo == GameLogic.DepotLogic.DepotChangeList[i])
                {
                    GameLogic.DepotLogic.DepotChangeList[i] = null;
                }
            }
            UpdateTradeSpritePage();
        }

        #endregion Click

        private void UpdateTradeSpritePage()
        {
            int k = 0;
            // A slot is filled when its list entry is non-null. k counts the filled slots, so the
            // reward prediction is shown only when every entry is filled.
            int totalItems = GameLogic.DepotLogic.DepotChangeList.Count;
            for (int i = 0; i < totalItems; i++)
            {
                if (GameLogic.DepotLogic.DepotChangeList[i] != null)
                {
                    _pokemonsList[i].gameObject.SetActive(true);
                    _gridBoxColliderList[i].gameObject.SetActive(false);
                    _pokemonsList[i].SetItemInfo(GameLogic.DepotLogic.DepotChangeList[i], false, false);
                    // The icon loads asynchronously. CoLoadIcon sets the texture once loading
                    // finishes and records it for release on destroy.
                    StartCoroutine(CoLoadIcon(GameLogic.DepotLogic.DepotChangeList[i].Temeplate.PictureLittle, _pokemonsList[i].ItemIconUITexture));
                    k++;
                }
                else
                {
                    _pokemonsList[i].gameObject.SetActive(false);
                    _gridBoxColliderList[i].gameObject.SetActive(true);
                }
            }

            if (k == totalItems)
            {
                int tem = 0;
                foreach (Pokemon pokemon in GameLogic.DepotLogic.DepotChangeList)
                {
                    // Adds up RaceSerialNumber across the six creatures. The total decides whether
                    // a bonus range is shown.
                    tem = tem + pokemon.Temeplate.RaceSerialNumber;
                }

                // Example: a total of 3 shows only the first creature's rarity plus one, so rarity
                // 2 gives "3 star". A total of 5 or more also looks up a plus range.
                if (tem < 5)
                {
                    _canGetPmLabelUILabel.text = string.Format("当前可获得{0}星精灵".@_(), GameLogic.DepotLogic.DepotChangeList[0].Temeplate.Rarity + 1);
                }
                else
                {
                    // Example: a total of 8 takes the range from the template chosen by
                    // GetPokemonWonderTradePlusTemplateByEvolvePostfix.
                    PokemonWonderTradePlusTemplate temp = GetPokemonWonderTradePlusTemplateByEvolvePostfix(tem);
                    _canGetPmLabelUILabel.text = string.Format("当前可获得{0}星+{1} ~ +{2}精灵".@_(), GameLogic.DepotLogic.DepotChangeList[0].Temeplate.Rarity + 1, temp.LowerLimit, temp.UpperLimit);
                }
            }
            else
            {
                _canGetPmLabelUILabel.text = string.Empty;
            }
        }

        /// <summary>
        /// 根据进化后缀数量获取PokemonWonderTradePlusTemplate
        /// </summary>
        private PokemonWonderTradePlusTemplate GetPokemonWonderTradePlusTemplateByEvolvePostfix(int evolvePostfixCount)
        {
            // Walks the cached templates in their enumeration order. It keeps the last one whose
            // TotalUpperLimit is at or below the count and stops at the first one above it.
            // Example: limits 5, 10, 15 with a count of 12 picks the 10 entry and stops at 15.
            IEnumerable<PokemonWonderTradePlusTemplate> pokemonWonderTradePlusTemplates =
                TemplateManager.Instance.FindTemplateFromCache<PokemonWonderTradePlusTemplate>();
            // If no template qualifies, a freshly constructed template is returned instead of
            // null.
            PokemonWonderTradePlusTemplate result = new PokemonWonderTradePlusTemplate();
            foreach (PokemonWonderTradePlusTemplate pokemonWonderTradePlusTemplate in pokemonWonderTradePlusTemplates)
            {
                if (pokemonWonderTradePlusTemplate.TotalUpperLimit <= evolvePostfixCount)
                {
                    result = pokemonWonderTradePlusTemplate;
                }
                else
                {
                    break;
                }
            }
            return result;
        }

        private void ClearDepotChangeList()
        {
            GameLogic.DepotLogic.ClearDepotChangeList();
        }

        /// <summary>
        /// Yields once and loads nothing.
        /// </summary>
        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            yield return null;
        }

        private IEnumerator CoLoadIcon(string resId, UITexture icon)
        {
            yield return StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, string>(resId,
                (id, o, v, result, data) =>
                {
                    // On a failed load the icon keeps its current texture and nothing is cached.
                    if (result != ResourceLoadResult.Success)
                    {
                        return;
                    }
                    icon.mainTexture = o;
                    // Every successful load is recorded so OnDestroyInternal can release it
                    // through ResourceManager.
                    _iconTextureCaches.Add(o);
                }));
        }
    }

    /// <summary>
    /// Plain holder for an item's icon id, name, description and rarity, set once in the
    /// constructor.
    /// </summary>
    internal class UIItem
    {
        public string IconId;
        public string Name;
        public string Desc;
        public byte Rarity;

        public UIItem(string iconId, string name, string desc, byte rarity)
        {
            IconId = iconId;
            Name = name;
            Desc = desc;
            Rarity = rarity;
        }
    }
}
