/*
 * Drives the game's main menu screen: it fills the player header (name, level, VIP, currencies,
 * experience, fight point), wires every menu button to open a child screen, and keeps red-dot
 * hints in sync through events and server timers. Setup runs in two stages: InitializeComponents
 * finds prefab children and calls BindEvent, then OnStartInternal runs InitDate, which reads the
 * current player and decides which hints, announcement, offline-fight report and new-player
 * welcome to show. Child screens are opened through OpenSoloUIByName, which first hides and
 * removes other children. The welcome sequence is a chain of click handlers and coroutines, each
 * arming the next step's button. OnDestroyInternal undoes the subscriptions, stops the banner
 * rotation and releases loaded textures.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.Scripts.Events;
using Assets.Scripts.Platform;
using Assets.Scripts.ThirdPartySDK;
using Assets.Scripts.UI.Tools;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using DateTime = System.DateTime;
using Object = UnityEngine.Object;
using UIEventHolder = Assets.Scripts.Events.UIEventHolder;
using LogicEventHolder = Assets.Scripts.Events.LogicEventHolder;

#endregion

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Main menu screen; it acts as the parent of the child screens it opens, using the inherited
    /// Count, GetChildByIndex and Remove to manage them.
    /// </summary>
    internal class UIMainMenu : FirstLevelUIBase
    {
        public UITexture AvatorUITexture;
        /// <summary>
        /// Records whether the avatar texture came from the cache, so OnDestroyInternal can release
        /// it through the matching ResourceManager call.
        /// </summary>
        private bool _isCachePlayerIconTex = false;
        public UILabel VipLevelUILabel;
        public UILabel GoldUILabel;
        public UILabel DiamondUILabel;
        public UILabel NameUILabel;
        public UILabel LevelUILabel;
        public UISprite TipMailUISprite;
        public UISprite TipBattlegroupsUISprite;
        public UISprite TipFriendUISprite;
        public UISprite TipFullPetUISprite;
        public UISprite TipNewPetUISprite;
        public UISprite TipTradeSpriteUISprite;
        public UISprite TipFusionUISprite;
        public UISprite TipBagUISprite;
        public UISprite TipActivityUISprite;
        public UISprite TipTeam;
        public ChatHintController TipChatUIGo;
        public UISprite TipShop;
        public UIPanel MaskBgUIPanel;
        /// <summary>
        /// Number of visible screens that asked for the main-menu mask; the mask panel stays active
        /// while this is above zero.
        /// </summary>
        private int _needMaskCount;
        /// <summary>
        /// The gift-code popup; found by path in InitializeComponents and hidden by InitDate.
        /// </summary>
        private UIPanel _cdKeyPopup;
        private UIInput _iptCdkey;
        private UILabel _lblTitle;
        /// <summary>
        /// Label on the fight button, set to the current stage's map name by SetFightBtnLabel.
        /// </summary>
        private UILabel _lbfightBtn;
        private UITexture _activityBanner;
        /// <summary>
        /// Three banner textures filled by CoLoadAndShowActivityBanners and released in
        /// OnDestroyInternal.
        /// </summary>
        private Texture2D[] _banners;

        public UIButton ButtonTower;
        public UIButton ButtonArena;
        public UIButton ButtonPark;
        public UIButton ButtonExchange;
        public UIButton ButtonSmelt;
        public UIButton ButtonGallery;
        public UIButton ButtonRank;
        public UIButton ButtonGift;
        public UIButton ButtonOpenTreasureBox;
        public UIToggle ChkAudio;
        public UIButton ButtonChat;
        public UIButton ButtonActivity;
        /// <summary>
        /// Optional Lua-driven activity component on the same GameObject; it may be absent, so
        /// every use is null-checked.
        /// </summary>
        private LuaActivity LuaActivity;
        public UIButton ButtonMail;
        public UIButton ButtonBattlegroups;
        public UIButton ButtonFriend;
        public UIButton ButtonShop;
        public UIButton ButtonMainPage;
        public UIButton ButtonTeam;
        public UIButton ButtonPet;
        public UIButton ButtonBag;
        public UIButton ButtonCircle;
        public UILabel LblFightPoint;
        public GameObject NewbeeFightTipGameObject;
        public UIPanel NewbeeFightUIPanel;
        public GameObject ExchangeFingerTip;
       
        private GameObject welcome_root;
        private Transform welcome_step_1;
        private Transform welcome_step_2;
        /// <summary>
        /// Which starter ball the player picked in welcome step 2: 0 for left, 1 for middle, 2 for
        /// right.
        /// </summary>
        private int welcome_step_2_select_idx;
        private Transform welcome_step_3;
        private Transform welcome_step_3_black_mask;
        private Transform welcome_step_3_white_mask;
        private Transform welcome_step_4;
        private Transform welcome_step_5;
        private Transform welcome_step_6;
        private Transform welcome_step_7;
        private Transform welcome_step_8;


        /// <summary>
        /// Template id for the starter shown in the chosen ball; the other two ids fill the balls
        /// that were not chosen.
        /// </summary>
        private string select_sprite_id = null;
        private string other_sprite_id_1 = null;
        private string other_sprite_id_2 = null;

        public GameObject AnnounceGameObject;
        public UILabel AnnounceTitleUILabel;
        public UITable AnnounceTable;
        public UILabel AnnounceLabel;
        /// <summary>
        /// Label clones created for the announcement, kept so FreeAnnounceRes can destroy them.
        /// </summary>
        private List<GameObject> _cloneGameObjects = new List<GameObject>();
        private string _announceText;
        /// <summary>
        /// Index of the next banner to show; wraps to 0 when it reaches the array length.
        /// </summary>
        private int _currentBannerIndex;
        /// <summary>
        /// Set in OnDestroyInternal to end the banner rotation loop.
        /// </summary>
        private bool _destroyed;
        /// <summary>
        /// Handles returned by ServerTimerLogic.RegisterServerTimerEvent, kept so the timers can be
        /// cancelled on destroy.
        /// </summary>
        private Guid _shopRefreshActionGuid;
        private Guid _magnificentMatchStartId;
        private Guid _magnificentMatchEndId;
        private Guid _arenaRankAwardGuid;
        /// <summary>
        /// Ensures the offline-fight report opens at most once for this menu instance.
        /// </summary>
        private bool _isFirstOpenMainMenu = true;
        public UISprite SprMorePlayRedPoint;
        public UISprite VipBoxRedTipUISprite;

        public GameObject BossAwardBtn;
        public GameObject BossBtnBg1;
        public GameObject BossBtnBg2;
        public UILabel BossBtnTip;
        /// <summary>
        /// True when a stage-clear award can be claimed; set by FristWinBoss.
        /// </summary>
        private bool _canGetAward;

        /// <summary>
        /// Equipment parts currently reported by GotStrongerPlayerEquipment events; the equipment
        /// hint is cleared only when this set becomes empty.
        /// </summary>
        private HashSet<PlayerEquipmentPart> _betterEquipmentParts = new HashSet<PlayerEquipmentPart>();
        public UIProgressBar ExpBar;
        /// <summary>
        /// The team button's red dot shows when any of these three flags is true; see
        /// ShowHideTeamHint.
        /// </summary>
        private bool _playerEquipmentRelatedTeamHint = false;
        private bool _pokemonInBattleRelatedTeamHint = false;
        private bool _playerSkillRelatedTeamHint = false;

        /// <summary>
        /// Tutorial step ids, used both in TutorialStatus.HasFlag checks and in comparisons with
        /// the Step of tutorial events.
        /// </summary>
        private int _tutorialOne = 1;
        private int _tutorialTwo = 2;
        private int _tutorialFour = 4;
        private int _tutorialEight = 8;
        public GameObject NewbeeGachaPark;

        /// <summary>
        /// Shows the announcement panel when the player logic holds announcement text and returns
        /// true; returns false with the panel hidden otherwise, so the caller can open the
        /// offline-fight report right away instead of after the panel is closed.
        /// </summary>
        private bool CheckGameAnnounce()
        {
            // 公告数据(游戏打开，以网络请求为准)
            AnnounceTitleUILabel.text = @"游戏公告".@_();
            _announceText = "暂无公告".@_();
            _announceText = GameLogic.PlayerLogic.AnnounceText;
            // Turns literal backslash-n pairs in the text into real line breaks before parsing.
            _announceText = _announceText.Replace("\\n", "\n");

            if (!string.IsNullOrEmpty(_announceText))
            {
                AnnounceGameObject.SetActive(true);
                ShowAnnounce(_announceText);
                // Raises the panel's depth so the announcement is drawn above the menu.
                FixPanelDepth(AnnounceGameObject.GetComponent<UIPanel>());
            }
            else
            {
                AnnounceGameObject.SetActive(false);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Parses the announcement markup and builds one label per segment. Splitting
        /// "&lt;size&gt;24&lt;/size&gt;&lt;L&gt;Hello&lt;size&gt;18&lt;/size&gt;World" on both
        /// tags, with empty entries removed, gives ["24", "&lt;L&gt;Hello", "18", "World"]; even
        /// positions are font sizes, odd positions are the texts, so this yields two labels: size
        /// 24 "Hello" left-aligned and size 18 "World".
        /// </summary>
        private void ShowAnnounce(string text)
        {
            List<int> size = new List<int>();
            List<string> strings = new List<string>();
           
            // RemoveEmptyEntries drops the empty piece before a leading "<size>", which keeps
            // sizes on even indexes.
            string[] content = text.Split(new[] { "<size>", "</size>" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < content.Length; i++)
            {
                if (i % 2 == 0)
                {
                    // int.Parse throws if a size segment is not a plain integer.
                    size.Add(int.Parse(content[i]));
                }
                else
                {
                    strings.Add(content[i]);
                }
            }


            // Loops over the texts, not the sizes, so a trailing size with no text after it
            // produces no label.
            for (int i = 0; i < strings.Count; i++)
            {
                CloneNewUILabel(AnnounceLabel.transform.parent, size[i], strings[i], "s" + i);
            }

            // The template label is hidden once cloned; the table then lays out the clones in
            // order.
            AnnounceLabel.gameObject.SetActive(false);
            AnnounceTable.Reposition();
        }

        /// <summary>
        /// Clones the template announce label under the given parent and applies the segment's
        /// size, text and alignment. A leading "&lt;L&gt;", "&lt;M&gt;" or "&lt;R&gt;" sets the
        /// pivot to top-left, top or top-right; any other start keeps top-left.
        /// </summary>
        private void CloneNewUILabel(Transform parent,int size, string text,string labelName)
        {
            var obj = (GameObject)Instantiate(AnnounceLabel.gameObject);
            obj.transform.parent = parent;
            obj.transform.localScale = UnityEngine.Vector3.one;
            UIWidget.Pivot _pivot = UIWidget.Pivot.TopLeft;
            // Texts of two characters or fewer cannot hold a three-character marker, so they skip
            // the check.
            if (text.Length > 2)
            {
                string markStr = text.Substring(0,3);
                switch (markStr)
                {
                    case "<L>":
                        // Replace removes every copy of the marker in the text, not only the
                        // leading one.
                        text = text.Replace("<L>", string.Empty);
                        _pivot = UIWidget.Pivot.TopLeft;
                        break;

                    case "<M>":
                        text = text.Replace("<M>", string.Empty);
                        _pivot = UIWidget.Pivot.Top;
                        break;

                    case "<R>":
                        text = text.Replace("<R>",string.Empty);
                        _pivot = UIWidget.Pivot.TopRight;
                        break;
                }
            } 
            
            obj.name = labelName;
            // Tracked so FreeAnnounceRes can destroy the clone later.
            _cloneGameObjects.Add(obj);
            var label = obj.GetComponent<UILabel>();
            label.pivot = _pivot;
            label.text = text;
            label.fontSize = size;
        }

        /// <summary>
        /// Destroys each announcement clone, walking the list from the end, and leaves a null in
        /// each slot it destroyed.
        /// </summary>
        private void FreeAnnounceRes()
        {
            var ct = this._cloneGameObjects.Count;
            for (var t = ct - 1; t >= 0; t--)
            {
                Destroy(this._cloneGameObjects[t]);
                this._cloneGameObjects[t] = null;
            }
        }

        /// <summary>
        /// Closing the announcement is what opens the offline-fight report when an announcement was
        /// shown.
        /// </summary>
        public void OnClickBtnAnnounceClose()
        {
            AnnounceGameObject.SetActive(false);
            OpenFightResult();
        }

        public void OnClickBtnRecharge()
        {
            this.StartCoroutine(Manager.CoShowUI("UI_RechargeVip", this));
        }
        /// <summary>
        /// Opens the offline-fight report on the first call only, and only for a returning player
        /// whose offline fight count is non-zero. The flag is cleared only when the report is
        /// actually shown, so a call that is skipped leaves a later call free to show it.
        /// </summary>
        private void OpenFightResult()
        {
            var count = SingletonMonoBehaviourBase<GameManager>.Instance.FightLogic.GetOffLineFightingData().FightCount;
            if (_isFirstOpenMainMenu &&
                !SingletonMonoBehaviourBase<GameManager>.Instance.PlayerLogic.IsNewPlayer &&
                count != 0)
            {
                StartCoroutine(
                    SingletonMonoBehaviourBase<UIManager>.Instance.CoShowUI("UI_OffLineFight", this,
                        SingletonMonoBehaviourBase<GameManager>.Instance.FightLogic.GetOffLineFightingData()));
                _isFirstOpenMainMenu = false;
            }
        }

        /// <summary>
        /// Fills the menu from the current player and starts every one-time check. It uses
        /// _cdKeyPopup and _lbfightBtn, which InitializeComponents finds, so it must run after that
        /// method.
        /// </summary>
        private void InitDate()
        {
            // The countdown gift screen opens when either the countdown or the second-day gift
            // template exists.
            if (GameLogic.ActivityLogic.GetCountdownGiftTemplate() != null || GameLogic.ActivityLogic.GetSecondDayGiftTemplate() != null)
            {
                StartCoroutine(SingletonMonoBehaviourBase<UIManager>.Instance.CoShowUI("UI_CountdwonGiftDetails"));
            }

            StartCoroutine(SingletonMonoBehaviourBase<UIManager>.Instance.CoShowUI("UI_GrabRedEnvelope", null, null, true));

            // Each button's NGUI click is assigned (not added), so calling this again replaces the
            // handlers rather than stacking them.
            UIEventListener.Get(ButtonTower.gameObject).onClick = ButtonTower_Click;
            UIEventListener.Get(ButtonArena.gameObject).onClick = ButtonArena_Click;
            UIEventListener.Get(ButtonPark.gameObject).onClick = ButtonPark_Click;
            UIEventListener.Get(ButtonExchange.gameObject).onClick = ButtonExchange_Click;
            UIEventListener.Get(ButtonSmelt.gameObject).onClick = ButtonSmelt_Click;
            UIEventListener.Get(ButtonGallery.gameObject).onClick = ButtonGallery_Click;
            UIEventListener.Get(ButtonRank.gameObject).onClick = ButtonRank_Click;
            UIEventListener.Get(ButtonGift.gameObject).onClick = ButtonGift_Click;
            UIEventListener.Get(ButtonOpenTreasureBox.gameObject).onClick = ButtonOpenTreasureBox_Click;
            UIEventListener.Get(ChkAudio.gameObject).onClick = ChkAudio_Click;
            UIEventListener.Get(ButtonChat.gameObject).onClick = ButtonChat_Click;

            UIEventListener.Get(ButtonActivity.gameObject).onClick = ButtonActivity_Click;  
            ButtonActivity.transform.FindChild("Label").GetComponent<UILabel>().text = @"活动".@_();

            // The Lua activity component is optional; assets are initialised now and the script
            // file is loaded near the end of this method.
            LuaActivity = gameObject.transform.GetComponent<LuaActivity>();
            if (LuaActivity != null)
            {
                LuaActivity.InitAsstes();
            }
            
            UIEventListener.Get(ButtonMail.gameObject).onClick = ButtonMail_Click;
            ButtonMail.transform.FindChild("Label").GetComponent<UILabel>().text = @"邮件".@_();

            UIEventListener.Get(ButtonBattlegroups.gameObject).onClick = ButtonBattlegroups_Click;
            ButtonBattlegroups.transform.FindChild("Label").GetComponent<UILabel>().text = @"战团".@_();

            UIEventListener.Get(ButtonFriend.gameObject).onClick = ButtonFriend_Click;
            ButtonFriend.transform.FindChild("Label").GetComponent<UILabel>().text = @"好友".@_();

            UIEventListener.Get(ButtonShop.gameObject).onClick = ButtonShop_Click;
            ButtonShop.transform.FindChild("Label").GetComponent<UILabel>().text = @"商店".@_(); 

            UIEventListener.Get(ButtonMainPage.gameObject).onClick = ButtonMainPage_Click;
            UIEventListener.Get(ButtonTeam.gameObject).onClick = ButtonTeam_Click;
            UIEventListener.Get(ButtonPet.gameObject).onClick = ButtonPet_Click;
            UIEventListener.Get(ButtonBag.gameObject).onClick = ButtonBag_Click;
            UIEventListener.Get(ButtonCircle.gameObject).onClick = ButtonCircle_Click;

            // Lets other code request that every child screen be closed and one screen opened;
            // removed again in UnBindEvent.
            UIEventHolder.Instance.CloseAllPanelAndOpenOne += CloseAllPanelAndOpenOne;

            UIEventListener.Get(AvatorUITexture.gameObject).onClick = ViewSelfDetail;

            UpdateExpBar();

            MaskBgUIPanel.gameObject.SetActive(false);
            VipLevelUILabel.text = ClientApplication.Instance.CurrentPlayer.VipLevel.ToString(CultureInfo.InvariantCulture);
            LevelUILabel.text = @"等级: ".@_() + ClientApplication.Instance.CurrentPlayer.Level;
            NameUILabel.text = ClientApplication.Instance.CurrentPlayer.Name;
            GoldUILabel.text = ClientApplication.Instance.CurrentPlayer.GameMoney.ToString(CultureInfo.InvariantCulture);
            DiamondUILabel.text = ClientApplication.Instance.CurrentPlayer.RealMoney.ToString(CultureInfo.InvariantCulture);

            TipFriendUISprite.enabled = false;
            TipFusionUISprite.gameObject.SetActive(false);
            TipBattlegroupsUISprite.gameObject.SetActive(false);
            var pokemons = ClientApplication.Instance.CurrentPlayer.PokemonInventory.Pokemons;
            // When the pet bag is full the full tip is shown; otherwise the new-item tip is turned
            // off and then back on if any owned entry is marked new, stopping at the first one
            // found.
            if (pokemons.Count >= ClientApplication.Instance.CurrentPlayer.PokemonInventory.PokemonBagCellCount)
            {
                SingletonMonoBehaviourBase<GameManager>.Instance.DepotLogic.ShowHideMainMenuDepotFullTip(true);
            }
            else
            {
                SingletonMonoBehaviourBase<GameManager>.Instance.DepotLogic.ShowHideMainMenuDepotFullTip(false);
                EventSenders.UIEventHolder.OnShowHideDepotNewItemTipInMainMenu(false);
                foreach (var entry in pokemons)
                {
                    if (entry.Value.IsNew)
                    {
                        EventSenders.UIEventHolder.OnShowHideDepotNewItemTipInMainMenu(true);
                        break;
                    }
                }
            }
            UITools.Instance.HideGameObject(TipChatUIGo.gameObject);
            _cdKeyPopup.gameObject.SetActive(false);

            SetFightBtnLabel();

            if (SingletonMonoBehaviourBase<GameManager>.Instance.FriendLogic.NewApplyFriendCount!=0||SingletonMonoBehaviourBase<GameManager>.Instance.FriendLogic.TreeIsRipe)
            {
                ShowFirendTip();
            }

            StartCoroutine(CoLoadAndShowActivityBanners());

            UIEventListener.Get(GoldUILabel.gameObject).onClick = GoldUILabel_Click;
            UIEventListener.Get(DiamondUILabel.gameObject).onClick = DiamondUILabel_Click;
            // The bag and fusion tips show when the equipment bag is full; with 50 cells and 50
            // items the cell count is not greater, so both tips appear.
            if (
                ClientApplication.Instance.CurrentPlayer.PlayerEquipmentInventory.EquipmentBagCellCount >
                ClientApplication.Instance.CurrentPlayer.PlayerEquipmentInventory.Equipments.Count)
            {
                TipFusionUISprite.gameObject.SetActive(false);
                UITools.Instance.HideGameObject(TipBagUISprite.gameObject);
            }
            else
            {
                TipFusionUISprite.gameObject.SetActive(true);
                UITools.Instance.ShowGameObject(TipBagUISprite.gameObject);
            }
            ShowHideMailTip(false);
            
            // Checks ten equipment parts one by one; if any has a stronger item available, the
            // equipment part of the team hint is turned on.
            if (ClientApplication.Instance.CurrentPlayer.HasStrongerEquipmentFor(PlayerEquipmentPart.Braceblet) ||
            ClientApplication.Instance.CurrentPlayer.HasStrongerEquipmentFor(PlayerEquipmentPart.MainWeapon) ||
            ClientApplication.Instance.CurrentPlayer.HasStrongerEquipmentFor(PlayerEquipmentPart.Chest) ||
            ClientApplication.Instance.CurrentPlayer.HasStrongerEquipmentFor(PlayerEquipmentPart.Shoulder) ||
            ClientApplication.Instance.CurrentPlayer.HasStrongerEquipmentFor(PlayerEquipmentPart.Belt) ||
            ClientApplication.Instance.CurrentPlayer.HasStrongerEquipmentFor(PlayerEquipmentPart.SubWeapon) ||
            ClientApplication.Instance.CurrentPlayer.HasStrongerEquipmentFor(PlayerEquipmentPart.Foot) ||
            ClientApplication.Instance.CurrentPlayer.HasStrongerEquipmentFor(PlayerEquipmentPart.Hand) ||
            ClientApplication.Instance.CurrentPlayer.HasStrongerEquipmentFor(PlayerEquipmentPart.Head) ||
            ClientApplication.Instance.CurrentPlayer.HasStrongerEquipmentFor(PlayerEquipmentPart.Trinket))
            {
                _playerEquipmentRelatedTeamHint = true;
            }
            else
            {
                _playerEquipmentRelatedTeamHint = false;
            }
            // These two compute their flags and refresh the team red dot.
            PokemonInBattleRelatedTeamHint();
            PlayerSkillRelatedTeamHint();
            UITools.Instance.HideGameObject(TipShop.gameObject);
            AnnounceGameObject.SetActive(false);

            // Players who have not finished the award process see the welcome sequence instead;
            // the announcement check runs later from OnClickWelcomeStep8.
            if (ClientApplication.Instance.CurrentPlayer.FinishAwardProcess)
            {
                var hasGameAnnounce = CheckGameAnnounce();
                if (!hasGameAnnounce)
                {
                    OpenFightResult();
                }
            }

            WelcomeNewPlayer();

            ShowNewbeeTip();

            ShowBattlegroupsTip();

            FristWinBoss();

            // Raising the inventory event here runs this class's inventory handlers,
            // PokemonInBattleRelatedTeamHint and TradeSpriteTutorial, once with the current state.
            EventSenders.LogicEventHolder.OnPokemonInventroyChanged();

            UpdateGachaNewbeeTip();

            if (LuaActivity != null)
            {
                LuaActivity.LoadFile("main.lua");
            }
            UpdateVipBoxRedTip(string.Empty); // 这里传空参数，纯粹为了判断

            // If a match is already running at start-up, the in-time state is set now instead of
            // waiting for the start timer registered in BindEvent.
            if (GameLogic.MagnificentMatchLogic.IsInBattle())
            {
                GameLogic.MagnificentMatchLogic.SetIsInTimeTrue();
            }

            // Players at or above the tower unlock level get the tower fight-button red tip.
            if (ClientApplication.Instance.CurrentPlayer.Level >= OperatorBase.CoreSetting.OpenDestinyTowerLevel)
            {
                EventSenders.UIEventHolder.OnShowHideTowerFightButtonRedTip(true);
            }

            ShowHideMorePlayRedPoint();
        }

        private void GoldUILabel_Click(GameObject go)
        {
            this.StartCoroutine(Manager.CoShowUI("UI_BuyGameMoney", this));
        }

        private void DiamondUILabel_Click(GameObject go)
        {
            this.StartCoroutine(Manager.CoShowUI("UI_RechargeVip", this));
        }

        /// <summary>
        /// Loads three banner images one after another, each callback storing its texture at the
        /// index passed as data, then cycles them on the banner texture every five seconds. With
        /// three banners the shown index goes 0, 1, 2, 0, and so on until _destroyed is set.
        /// </summary>
        private IEnumerator CoLoadAndShowActivityBanners()
        {
            _banners = new Texture2D[3];

            // 加载图片资源
            yield return this.StartCoroutine(SingletonMonoBehaviourBase<ResourceManager>.Instance.CoLoadResource<Texture2D, int>("activitybanner_0112_01", delegate(string id, Texture2D res, string version, ResourceLoadResult result, int index)
            {
                // useCache is false, so these textures are released with DestroyResource in
                // OnDestroyInternal.
                _banners[index] = res;
            }, useCache: false, data: 0));

            yield return this.StartCoroutine(SingletonMonoBehaviourBase<ResourceManager>.Instance.CoLoadResource<Texture2D, int>("activitybanner_0112_02", delegate(string id, Texture2D res, string version, ResourceLoadResult result, int index)
            {
                _banners[index] = res;
            }, useCache: false, data: 1));

            yield return this.StartCoroutine(SingletonMonoBehaviourBase<ResourceManager>.Instance.CoLoadResource<Texture2D, int>("activitybanner_0112_03", delegate(string id, Texture2D res, string version, ResourceLoadResult result, int index)
            {
                _banners[index] = res;
            }, useCache: false, data: 2));


            // 轮播图
            while (!_destroyed)
            {
                if (_currentBannerIndex >= _banners.Length)
                {
                    _currentBannerIndex = 0;
                }
                _activityBanner.mainTexture = _banners[_currentBannerIndex];
                _currentBannerIndex++;
                yield return new WaitForSeconds(5);
            }
        }

        #region NGUI Event Handler

        /// <summary>
        /// Reacts to any screen being shown. If another first-level screen appears, the main menu
        /// hides itself. Screens that set NeedMainMenuMask each add one to the mask count, and the
        /// mask is turned on and raised when the count first becomes positive.
        /// </summary>
        private void UIShowed(object ob, UIEventArgs args)
        {
            if (args.UI is FirstLevelUIBase && !(args.UI is UIMainMenu))
            {
                Manager.HideUI(Id);
                return;
            }

            var baseUI = args.UI as UIBase;
            if (baseUI != null && baseUI.NeedMainMenuMask)
            {
                _needMaskCount++;
            }

            if (_needMaskCount > 0 && !MaskBgUIPanel.gameObject.activeSelf)
            {
                MaskBgUIPanel.gameObject.SetActive(true);
                FixPanelDepth(MaskBgUIPanel);
            }
        }

        /// <summary>
        /// Mirrors UIShowed: each hidden screen that needs the mask takes one from the count. At
        /// zero or below, the count is reset to 0 and the mask is hidden, so a hide event with no
        /// matching show cannot leave the count negative.
        /// </summary>
        private void UIHidden(object ob, UIEventArgs args)
        {
            var baseUI = args.UI as UIBase;
            if (baseUI != null && baseUI.NeedMainMenuMask)
            {
                _needMaskCount--;
            }

            if (_needMaskCount < 1)
            {
                _needMaskCount = 0;
                MaskBgUIPanel.gameObject.SetActive(false);
            }
        }

        #endregion

        /// <summary>
        /// Event handlers that copy one player value into its header label.
        /// </summary>
        private void UpdateGameMoney()
        {
            this.GoldUILabel.text = ClientApplication.Instance.CurrentPlayer.GameMoney.ToString();
        }

        private void UpdateRealMoney()
        {
            this.DiamondUILabel.text = ClientApplication.Instance.CurrentPlayer.RealMoney.ToString();
        }

        private void UpdateLevel()
        {
            this.LevelUILabel.text = @"等级: ".@_() + ClientApplication.Instance.CurrentPlayer.Level;
        }

        private void UpdateVipLevel()
        {
            this.VipLevelUILabel.text = ClientApplication.Instance.CurrentPlayer.VipLevel.ToString();
        }

        /// <summary>
        /// Subscribes to all logic and UI events this menu reacts to and registers its server
        /// timers. Every subscription made here has a matching removal in UnBindEvent, so the two
        /// lists must change together.
        /// </summary>
        private void BindEvent()
        {
            EventCenter.UiEvents.UIShowed += UIShowed;
            EventCenter.UiEvents.UIHidden += UIHidden;
            // Several events, such as PlayerLevelChanged and PokemonInventroyChanged, have more
            // than one handler below; each handler refreshes a different hint.
            EventCenter.LogicEvents.GameMoneyChanged += UpdateGameMoney;
            EventCenter.LogicEvents.RealMoneyChanged += UpdateRealMoney;
            EventCenter.LogicEvents.PlayerLevelChanged += UpdateLevel;
            EventCenter.LogicEvents.PlayerVipLevelChanged += UpdateVipLevel;
            EventCenter.LogicEvents.PlayerExpChanged += UpdateExpBar;
            EventCenter.LogicEvents.ChangePlayerCurrentStage += SetFightBtnLabel;
            EventCenter.LogicEvents.NewStatusChange += NewStatusChanged;
            EventCenter.UiEvents.HideFriendTipInMainMenu += HideFriendTip;
            EventCenter.LogicEvents.PlayerTreeRipe += ShowFirendTip;
            EventCenter.UiEvents.ShowHideMailTipInMainMenu += ShowHideMailTip;
            EventCenter.UiEvents.ShowHideBackpackTipInMainMenu += ShowHideBackpackTip;
            EventCenter.UiEvents.ShowHindDepotFullTipInMainMenu += ShowHideDepotFullTip;
            EventCenter.UiEvents.ShowHindDepitNewItemTipInMainMenu += ShowHideDepotNewItemTip;
            EventCenter.UiEvents.ChangePlayerIcon += SetPlayerAvatarIcon;
            EventCenter.LogicEvents.PlayerFightPointChanged += UpdateFightPointLabel;
            EventCenter.UiEvents.ActivityDataResponse += ActivityDataResponse;
            EventCenter.LogicEvents.GotStrongerPlayerEquipment += PlayerEquipmentRelatedTeamHintTrue;
            EventCenter.LogicEvents.LostStrongerPlayerEquipment += PlayerEquipmentRelatedTeamHintFalse;
            EventCenter.LogicEvents.PokemonInventroyChanged += PokemonInBattleRelatedTeamHint;
            EventCenter.LogicEvents.PlayerLevelChanged += PokemonInBattleRelatedTeamHint;
            EventCenter.LogicEvents.FightPokemonsChanged += PokemonInBattleRelatedTeamHint;
            EventCenter.LogicEvents.PlayerLevelChanged += PlayerSkillRelatedTeamHint;
            EventCenter.LogicEvents.PlayerSkillRedTipChanged += PlayerSkillRelatedTeamHint;
            GameLogic.PlayerSkillLogic.LearnPlayerSkillAction += PlayerSkillRelatedTeamHint;
            // The shop refresh timer starts at today's midnight in server time and repeats every
            // day.
            DateTime now = GameLogic.ServerTimerLogic.GetCaculatedServerTime();
            DateTime firstDate = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
            _shopRefreshActionGuid = GameLogic.ServerTimerLogic.RegisterServerTimerEvent(firstDate, new System.TimeSpan(1, 0, 0, 0), ShowShopHint);
            EventCenter.LogicEvents.ShowFightQueueInfo += ShowFightQueueInfoTips;
            EventCenter.UiEvents.UITutorilStep2Finished += HideNewbeeFightTip;
            EventCenter.UiEvents.ShowBattlegroupsTipInMainMenu += ShowBattlegroupsTip;
            EventCenter.LogicEvents.PokemonInventroyChanged += TradeSpriteTutorial;
            EventCenter.UiEvents.UITutorialStepFinished += TradeSpriteTutorialevent;
            EventCenter.LogicEvents.MaxStageChanged += FristWinBoss;
            EventCenter.LogicEvents.AwardStageChanged += FristWinBoss;
            EventCenter.UiEvents.UITutorialStepFinished += HideGachaNewbeeTip;
            EventCenter.LogicEvents.PlayerLevelChanged += UpdateGachaNewbeeTip;
            EventCenter.LogicEvents.ItemInventoryChanged += UpdateGachaNewbeeTip;
            EventCenter.LogicEvents.NeedMoreRealMoney += OnJumpToRechargeUI;
            EventCenter.LogicEvents.VipBoxBuyFinished += UpdateVipBoxRedTip;
            // 高上高上竞技活动红点
            var time = GameLogic.ServerTimerLogic.GetCaculatedServerTime();
            // Match timers repeat every two days: one fires half a second after the next match
            // start, the other thirty minutes before the next match end.
            _magnificentMatchStartId = GameLogic.ServerTimerLogic.RegisterServerTimerEvent(GameLogic.MagnificentMatchLogic.GetNextMatchStartTime(time).AddSeconds(0.5), new TimeSpan(2, 0, 0, 0),
                                                                                                                  GameLogic.MagnificentMatchLogic.SetIsInTimeTrue);
            _magnificentMatchEndId = GameLogic.ServerTimerLogic.RegisterServerTimerEvent(GameLogic.MagnificentMatchLogic.GetNextMatchEndTime(time).AddMinutes(-30), new TimeSpan(2, 0, 0, 0),
                                                                                         GameLogic.MagnificentMatchLogic.SetIsInTimeTrue);
            GameLogic.MagnificentMatchLogic.CheckMorePlayRedPointActin += ShowHideMorePlayRedPoint;
            UIEventHolder.Instance.ShowHideDestinyTowerTip += ShowHideMoreRedPoint;
            // The level-change handler for the more-play red dot is added only while the match
            // level limit is not reached; ShowHideMorePlayRedPoint removes it once the limit is
            // reached.
            if (!GameLogic.MagnificentMatchLogic.IsReachMagnificentMatchLevelLimit())
            {
                LogicEventHolder.Instance.PlayerLevelChanged += ShowHideMorePlayRedPoint;
            }
            // 排行奖励由服务器定时激活
            _arenaRankAwardGuid = SingletonMonoBehaviourBase<GameManager>.Instance.ServerTimerLogic.RegisterServerTimerEvent(SingletonMonoBehaviourBase<GameManager>.Instance.ArenaLogic.GetRewardsAtRank(),
                                                                                                                               new TimeSpan(1, 0, 0, 0), RequestRankRewards);
            
            EventCenter.LogicEvents.NewStatusChange += GrabRedEnvelopeOnNewStatusChange;
            // Both show and hide events go to the same red-envelope handler, so the envelope is
            // repositioned whenever the set of visible screens changes.
            EventCenter.UiEvents.UIShowed += GrabRedEnvelopeOnShowUi;
            EventCenter.UiEvents.UIHidden += GrabRedEnvelopeOnShowUi;
        }

        /// <summary>
        /// Adapts the bool-taking tower tip event to the parameterless refresh; the bool is
        /// ignored.
        /// </summary>
        private void ShowHideMoreRedPoint(bool isShow)
        {
            ShowHideMorePlayRedPoint();
        }

        /// <summary>
        /// Starts with the red dot hidden and shows it if the match, the tower sweep or the tower
        /// fight button needs attention. Once the match level limit is reached, it also drops its
        /// own level-change subscription, since the level no longer affects the result.
        /// </summary>
        private void ShowHideMorePlayRedPoint()
        {
            UITools.Instance.HideGameObject(SprMorePlayRedPoint.gameObject);
            if (GameLogic.MagnificentMatchLogic.IsShowMatchRedPoint() || GameLogic.DestinyTowerLogic.GetSweepTowerRedTipState() || GameLogic.DestinyTowerLogic.ShowFightButtonRedTip)
            {
                UITools.Instance.ShowGameObject(SprMorePlayRedPoint.gameObject);
            }

            if (GameLogic.MagnificentMatchLogic.IsReachMagnificentMatchLevelLimit())
            {
                LogicEventHolder.Instance.PlayerLevelChanged -= ShowHideMorePlayRedPoint;
            }
        }

        /// <summary>
        /// The id argument is not read; the dot is recomputed from whether more VIP boxes are
        /// ready.
        /// </summary>
        private void UpdateVipBoxRedTip(string id)
        {
            var isMoreVipBoxsReady = GameLogic.RechargeLogic.IsMoreVipBoxsReady();
            VipBoxRedTipUISprite.enabled = isMoreVipBoxsReady;
        }

        public void OnClickBtnBoss()
        {
            if (_canGetAward)
            {
                this.StartCoroutine(SingletonMonoBehaviourBase<UIManager>.Instance.CoShowUI("UI_FirstBlood", this));
            }
            else
            {
                this.StartCoroutine(SingletonMonoBehaviourBase<UIManager>.Instance.CoShowUI("UI_FirstBlood", this));
            }
        }

        /// <summary>
        /// Calls SetActive only when the state differs from the current one.
        /// </summary>
        private void SetBtnActive(GameObject go, bool active)
        {
            if (go.activeSelf != active)
            {
                go.SetActive(active);
            }
        }

        /// <summary>
        /// Sets up the stage-clear award button. If the player's awarded stage count is past the
        /// configured maximum, the button is hidden. Otherwise, when awarded is below the player's
        /// max stage (for example 3 awarded, 5 reached), an award is claimable and the second
        /// background shows. When they are equal, the first background shows with the name of the
        /// max stage's map followed by "Boss".
        /// </summary>
        private void FristWinBoss()
        {
            //注释 如果完成副本and通关副本
            if (ClientApplication.Instance.CurrentPlayer.AwardedStageNum > OperatorBase.CoreSetting.MaxStageNum)
            {
                BossAwardBtn.SetActive(false);
                return;
            }

            //-------------------- 可领奖-------------------------//
            if (ClientApplication.Instance.CurrentPlayer.AwardedStageNum <
                ClientApplication.Instance.CurrentPlayer.MaxStageNum)
            {
                _canGetAward = true;
                SetBtnActive(BossBtnBg2, true);
                SetBtnActive(BossBtnBg1, false);
            }
                //-------------------- 尚未领奖-------------------------//  
                else
                {
                    _canGetAward = false;
                    SetBtnActive(BossBtnBg2, false);
                    SetBtnActive(BossBtnBg1, true);
                byte serialNum;
                  
                    serialNum = ClientApplication.Instance.CurrentPlayer.MaxStageNum;
                  

                    var templateId = FightOperations.GetMapTemplateBySerialNum(serialNum).Id;
                    BossBtnTip.text = TemplateManager.Instance.FindTemplateFromCache<StageTemplate>(templateId).Name + "\nBoss";
                }
        }

        /// <summary>
        /// Removes every subscription made by BindEvent and InitDate and cancels the match and
        /// arena timers; the shop timer is cancelled in OnDestroyInternal.
        /// </summary>
        private void UnBindEvent()
        {
            EventCenter.UiEvents.UIShowed -= UIShowed;
            EventCenter.UiEvents.UIHidden -= UIHidden;
            EventCenter.LogicEvents.GameMoneyChanged -= UpdateGameMoney;
            EventCenter.LogicEvents.RealMoneyChanged -= UpdateRealMoney;
            EventCenter.LogicEvents.PlayerLevelChanged -= UpdateLevel;
            EventCenter.LogicEvents.PlayerVipLevelChanged -= UpdateVipLevel;
            EventCenter.LogicEvents.PlayerExpChanged -= UpdateExpBar;
            EventCenter.LogicEvents.ChangePlayerCurrentStage -= SetFightBtnLabel;
            EventCenter.LogicEvents.NewStatusChange -= NewStatusChanged;
            EventCenter.UiEvents.HideFriendTipInMainMenu -= HideFriendTip;
            EventCenter.LogicEvents.PlayerTreeRipe -= ShowFirendTip;
            EventCenter.UiEvents.ShowHideMailTipInMainMenu -= ShowHideMailTip;
            EventCenter.UiEvents.ShowHideBackpackTipInMainMenu -= ShowHideBackpackTip;
            EventCenter.UiEvents.ShowHindDepotFullTipInMainMenu -= ShowHideDepotFullTip;
            EventCenter.UiEvents.ShowHindDepitNewItemTipInMainMenu -= ShowHideDepotNewItemTip;
            EventCenter.UiEvents.ChangePlayerIcon -= SetPlayerAvatarIcon;
            EventCenter.LogicEvents.PlayerFightPointChanged -= UpdateFightPointLabel;
            EventCenter.UiEvents.ActivityDataResponse -= ActivityDataResponse;
            EventCenter.LogicEvents.GotStrongerPlayerEquipment -= PlayerEquipmentRelatedTeamHintTrue;
            EventCenter.LogicEvents.LostStrongerPlayerEquipment -= PlayerEquipmentRelatedTeamHintFalse;    
            EventCenter.LogicEvents.PokemonInventroyChanged -= PokemonInBattleRelatedTeamHint;
            EventCenter.LogicEvents.PlayerLevelChanged -= PokemonInBattleRelatedTeamHint;
            EventCenter.LogicEvents.FightPokemonsChanged -= PokemonInBattleRelatedTeamHint;
            EventCenter.LogicEvents.PlayerLevelChanged -= PlayerSkillRelatedTeamHint;
            EventCenter.LogicEvents.PlayerSkillRedTipChanged -= PlayerSkillRelatedTeamHint;
            if (GameLogic.PlayerSkillLogic.LearnPlayerSkillAction != null)
            {
                GameLogic.PlayerSkillLogic.LearnPlayerSkillAction -= PlayerSkillRelatedTeamHint;
            }

            EventCenter.LogicEvents.ShowFightQueueInfo -= ShowFightQueueInfoTips;
            EventCenter.UiEvents.UITutorilStep2Finished -= HideNewbeeFightTip;
            EventCenter.UiEvents.ShowBattlegroupsTipInMainMenu -= ShowBattlegroupsTip;
            EventCenter.LogicEvents.PokemonInventroyChanged -= TradeSpriteTutorial;
            EventCenter.UiEvents.UITutorialStepFinished -= TradeSpriteTutorialevent;
            EventCenter.LogicEvents.MaxStageChanged -= FristWinBoss;
            EventCenter.LogicEvents.AwardStageChanged -= FristWinBoss;
            EventCenter.UiEvents.UITutorialStepFinished -= HideGachaNewbeeTip;
            EventCenter.LogicEvents.PlayerLevelChanged -= UpdateGachaNewbeeTip;
            EventCenter.LogicEvents.ItemInventoryChanged -= UpdateGachaNewbeeTip;
            EventCenter.LogicEvents.NeedMoreRealMoney -= OnJumpToRechargeUI;
            EventCenter.LogicEvents.VipBoxBuyFinished -= UpdateVipBoxRedTip;
            GameLogic.ServerTimerLogic.CancelEvent(_magnificentMatchStartId);
            GameLogic.ServerTimerLogic.CancelEvent(_magnificentMatchEndId);
            GameLogic.ServerTimerLogic.CancelEvent(_arenaRankAwardGuid);
            if (GameLogic.MagnificentMatchLogic.CheckMorePlayRedPointActin != null)
            {
                GameLogic.MagnificentMatchLogic.CheckMorePlayRedPointActin -= ShowHideMorePlayRedPoint;
            }
            UIEventHolder.Instance.ShowHideDestinyTowerTip -= ShowHideMoreRedPoint;
            UIEventHolder.Instance.CloseAllPanelAndOpenOne -= CloseAllPanelAndOpenOne;
            // Uses the same condition as BindEvent to decide whether the level-change handler is
            // still attached.
            if (!GameLogic.MagnificentMatchLogic.IsReachMagnificentMatchLevelLimit())
            {
                LogicEventHolder.Instance.PlayerLevelChanged -= ShowHideMorePlayRedPoint;
            }
            
            EventCenter.LogicEvents.NewStatusChange -= GrabRedEnvelopeOnNewStatusChange;
            EventCenter.UiEvents.UIShowed -= GrabRedEnvelopeOnShowUi;
            EventCenter.UiEvents.UIHidden -= GrabRedEnvelopeOnShowUi;
        }

       
        /// <summary>
        /// Fills the experience bar with the fraction of the current level's cap; with 300 exp and
        /// a cap of 1200 the bar shows 0.25. Both values are cast to float so the division is not
        /// integer division.
        /// </summary>
        private void UpdateExpBar()
        {
            var lv = ClientApplication.Instance.CurrentPlayer.Level;
            var data = PlayerConfig.GetPlayerLevelUpTemplate(lv);
            float val = (float)ClientApplication.Instance.CurrentPlayer.Exp / (float)data.CurrentLevelMaxExp;
            this.ExpBar.value = val;
        }

        /// <summary>
        /// Starts loading the player's avatar photo with SetPlayerAvatarIcon as the callback; the
        /// coroutine itself ends at once and does not wait for the photo.
        /// </summary>
        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            SingletonMonoBehaviourBase<UpLoadFileManager>.Instance.LoadPhoto(ClientApplication.Instance.CurrentPlayer.Id, ClientApplication.Instance.CurrentPlayer.AvatarIconId,
                ClientApplication.Instance.CurrentPlayer.UploadAvatarTime, SetPlayerAvatarIcon);
            yield break;
        }

        /// <summary>
        /// Finds the popup, fight-button label and banner by fixed child paths, hooks their
        /// handlers, then binds events. A renamed prefab child makes Find return null here.
        /// </summary>
        protected override void InitializeComponents()
        {
            _cdKeyPopup = transform.Find("CdKeyPopup").GetComponent<UIPanel>();
            _iptCdkey = transform.Find("CdKeyPopup/iptCDKey").GetComponent<UIInput>();
            _lblTitle = transform.Find("CdKeyPopup/Window/TitleBg/lblTitle").GetComponent<UILabel>();
            _iptCdkey.defaultText = @"请输入兑换码".@_();
            _lblTitle.text = @"礼包兑换".@_();
            // the handlers the popup's prefab wired
            EventDelegate.Set(transform.Find("CdKeyPopup/Window/btnOk").GetComponent<UIButton>().onClick, OnCdkeyOk);
            EventDelegate.Set(transform.Find("CdKeyPopup/Window/btnCancel").GetComponent<UIButton>().onClick, OnCdkeyCancel);
            _lbfightBtn = transform.Find("BottomArea/Bottom1/ButtonCircle/Label").GetComponent<UILabel>();
            _activityBanner = transform.Find("TopBg/AdvBg/Texture").GetComponent<UITexture>();
            // Clicking the banner behaves like clicking the activity button.
            _activityBanner.GetComponent<UIEventListener>().onClick += o => ButtonActivity_Click(ButtonActivity.gameObject);
            // the handlers the screen's prefab wired
            UIEventListener.Get(BossAwardBtn).onClick = go => OnClickBtnBoss();
            EventDelegate.Set(AnnounceGameObject.transform.Find("BtnAnnounceClose").GetComponent<UIButton>().onClick, OnClickBtnAnnounceClose);

            BindEvent();
        }

        /// <summary>
        /// Runs InitDate, applies the saved music state, then reports the player's id, name, level,
        /// server, guild, diamonds and VIP level to the SDK provider and updates the fight point
        /// label.
        /// </summary>
        protected override void OnStartInternal(IUIParameter param)
        {
            InitDate();

            CheckMusicState();

            var config = SDKConfigHelper.GetConfig();
            SdkProvider.Instance.SubmitExtendInfo(config.AppId, ClientApplication.Instance.CurrentPlayer.Id.ToString(),
                                                      ClientApplication.Instance.CurrentPlayer.Name,
                                                      ClientApplication.Instance.CurrentPlayer.Level,
                                                      SingletonMonoBehaviourBase<NetworkManager>.Instance.CurrentServerTemplate.Id,
                                                      SingletonMonoBehaviourBase<NetworkManager>.Instance.CurrentServerTemplate.ServerName,
                                                      CurrentPlayer.GuildName, (int)CurrentPlayer.RealMoney, CurrentPlayer.VipLevel);


            SdkProvider.Instance.SubmitGameProcessInfo(GameProcessStages.Enter, config.AppId, CurrentPlayer.Id.ToString(),
                                                       CurrentPlayer.Name, CurrentPlayer.Level, SingletonMonoBehaviourBase<NetworkManager>.Instance.CurrentServerTemplate.ServerId.ToString(),
                                                       SingletonMonoBehaviourBase<NetworkManager>.Instance.CurrentServerTemplate.ServerName,
                                                       CurrentPlayer.GuildName, (int)CurrentPlayer.RealMoney, CurrentPlayer.VipLevel);
            UpdateFightPointLabel();
        }

        protected override void OnEnableInternal()
        {
        }

        protected override void OnDisableInternal()
        {
        }

        /// <summary>
        /// Unbinds events first so no handler touches the menu while it is torn down, then ends the
        /// banner loop and releases the banner and avatar textures.
        /// </summary>
        protected override void OnDestroyInternal()
        {
            UnBindEvent();
            _destroyed = true;
            // Detaches the texture from the widget before destroying it.
            _activityBanner.mainTexture = null;
            foreach (var banner in _banners)
            {
                if (banner != null)
                {
                    SingletonMonoBehaviourBase<ResourceManager>.Instance.DestroyResource(banner);
                }
            }
            GameLogic.ServerTimerLogic.CancelEvent(_shopRefreshActionGuid);

            var tex = AvatorUITexture.mainTexture;
            AvatorUITexture.mainTexture = null;
            if (tex != null)
            {
                // The avatar is released through the cached or uncached path depending on how it
                // was loaded.
                if (_isCachePlayerIconTex)
                {
                    SingletonMonoBehaviourBase<ResourceManager>.Instance.DestroyCachedResource(tex);
                }
                else
                {
                    SingletonMonoBehaviourBase<ResourceManager>.Instance.DestroyResource(tex);
                }
            }

            FreeAnnounceRes();
        }

        /// <summary>
        /// Shows the map name of the player's current stage on the fight button.
        /// </summary>
        private void SetFightBtnLabel()
        {
            _lbfightBtn.text = FightOperations.GetMapTemplateBySerialNum(ClientApplication.Instance.CurrentPlayer.CurrentStageNum).Name;
           
        }

        /// <summary>
        /// Avatar setter for textures that may come from the cache; the flag decides how the
        /// texture is released later.
        /// </summary>
        private void SetPlayerAvatarIcon(Texture2D tex, bool iscache)
        {
            AvatorUITexture.mainTexture = tex;
            _isCachePlayerIconTex = iscache;
        }

        /// <summary>
        /// Avatar setter for uploaded pictures; these are always released as uncached.
        /// </summary>
        private void SetPlayerAvatarIcon(UpLoadFileArgs tex)
        {
            AvatorUITexture.mainTexture = tex.Picture;
            _isCachePlayerIconTex = false;
        }

        /// <summary>
        /// Makes the named screen the only child. Children are walked from last to first so Remove
        /// does not shift indexes still to be visited. The one whose GameObject name matches is
        /// kept; all others are hidden and removed. For children [A, UI_Shop, B] and uiName
        /// UI_Shop, B and A are closed and nothing new is opened; if no child matched, the screen
        /// is shown.
        /// </summary>
        private void OpenSoloUIByName(string uiName, IUIParameter param = null)
        {
            bool hasOpened = false;

            for (int i = Count - 1; i > -1; i--)
            {
                IUI child = GetChildByIndex(i);
                if (child.gameObject.name == uiName)
                {
                    hasOpened = true;
                    continue;
                }

                Manager.HideUI(child.Id);
                Remove(child);
            }

            if (!hasOpened)
            {
                StartCoroutine(SingletonMonoBehaviourBase<UIManager>.Instance.CoShowUI(uiName, this, param));
            }
        }
        /// <summary>
        /// For a player in a guild, fetches guild data first and shows a three-second error tip and
        /// stops if that fails. GuildId is read again after the request, and its value at that
        /// point picks between the guild screen and the recommendation screen.
        /// </summary>
        private IEnumerator CoShowGuildUI()
        {
            if (ClientApplication.Instance.CurrentPlayer.GuildId != Guid.Empty)
            {
                GameErrorCode err = GameErrorCode.Ok;
                yield return this.StartCoroutine(GameLogic.GuildLogic.CoGetGuildInfo(delegate(GameErrorCode e)
                {
                    err = e;
                }));
                if (err != GameErrorCode.Ok)
                {
                    Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 3);
                    yield break;
                }
            }
            if (ClientApplication.Instance.CurrentPlayer.GuildId != Guid.Empty)
            {
                yield return this.StartCoroutine(Manager.CoShowUI("UI_Guild", this));
            }
            else
            {
                yield return this.StartCoroutine(Manager.CoShowUI("UI_GuildRecommend", this));
            }
        }
        /// <summary>
        /// Opens the player details screen for the current player, flagged as self, online and not
        /// blacklisted.
        /// </summary>
        private void ViewSelfDetail(GameObject go)
        {
            var param = new ViewPlayerDetailParameter()
            {
                Player = ClientApplication.Instance.CurrentPlayer,
                IsInBlackList = false,
                IsOnline = true,
                IsSelf = true
            };
            this.StartCoroutine(SingletonMonoBehaviourBase<UIManager>.Instance.CoShowUI("UI_ViewPlayerDetails", this, param));
        }
        /// <summary>
        /// 跳转充值界面
        /// </summary>
        private void OnJumpToRechargeUI()
        {
            this.StartCoroutine(SingletonMonoBehaviourBase<UIManager>.Instance.CoShowUI("UI_RechargeVip", this));
        }

        #region CDKey

        /// <summary>
        /// Shows the gift-code popup at depth 1500 so it draws above other panels, with the input
        /// cleared.
        /// </summary>
        public void OnCdkeyExchangeClicked()
        {
            _cdKeyPopup.gameObject.SetActive(true);
            _cdKeyPopup.depth = 1500;
            _iptCdkey.value = string.Empty;
        }

        /// <summary>
        /// The code is lowercased and trimmed before sending; an empty code shows a two-second tip
        /// and sends nothing.
        /// </summary>
        public void OnCdkeyOk()
        {
            var code = _iptCdkey.value.ToLower().Trim();
            if (string.IsNullOrEmpty(code))
            {
                Manager.ShowTipBox(@"请先输入兑换码".@_(), 2);
                return;
            }

            GameLogic.PlayerLogic.RedeemCode(code, RedeemCallback);
        }

        /// <summary>
        /// On success the message says to check mail and the mail red dot is turned on; on failure
        /// a non-empty server message replaces the text for the error code. The popup closes in
        /// both cases.
        /// </summary>
        private void RedeemCallback(GameErrorCode code, string errMessage)
        {
            string message = GameLogic.GetGameErrorCodeString(code);

            if (code == GameErrorCode.Ok)
            {
                message = "兑换成功，请检查邮件领取".@_();
                EventSenders.UIEventHolder.OnShowHideMailTipInMainMenu(true);
            }
            else
            {
                if (!string.IsNullOrEmpty(errMessage))
                {
                    message = errMessage;
                }
            }

            Manager.ShowTipBox(message, 2);
            OnCdkeyCancel();
        }

        public void OnCdkeyCancel()
        {
            _cdKeyPopup.gameObject.SetActive(false);
        }

        #endregion

        #region 好友

        /// <summary>
        /// Shows the friend tip when there are new friend requests or the friend tree is ripe,
        /// hides it otherwise, and shows the mail tip only when there is new personal mail.
        /// </summary>
        private void NewStatusChanged(StatusChangeArgs obj)
        {
            if (obj.NewFriendRequestCount != 0 || SingletonMonoBehaviourBase<GameManager>.Instance.FriendLogic.TreeIsRipe)
            {
                ShowFirendTip();
            }else
            {
                HideFriendTip(null, null);
            }
            ShowHideMailTip(obj.NewIndividualMailCount!=0);
        }

        /// <summary>
        /// The friend tip is only turned on once the player has reached the friend system's unlock
        /// level.
        /// </summary>
        private void ShowFirendTip()
        {
            if (ClientApplication.Instance.CurrentPlayer.Level >= OperatorBase.CoreSetting.ActiveFriendSystemLevel)
            {
                this.TipFriendUISprite.enabled = true;
            }
        }

        private void HideFriendTip(object sender, EventArgs e)
        {
            this.TipFriendUISprite.enabled = false;
        }

        #endregion

        #region 邮件

        #region 背包
        /// <summary>
        /// A full pet bag lights both the pet tip and the trade tip.
        /// </summary>
        private void ShowHideDepotFullTip(bool isShow)
        {
            this.TipFullPetUISprite.gameObject.SetActive(isShow);
            this.TipTradeSpriteUISprite.gameObject.SetActive(isShow);
        }

        private void ShowHideDepotNewItemTip(bool isShow)
        {
            this.TipNewPetUISprite.gameObject.SetActive(isShow);
        }

        /// <summary>
        /// Stores the activity JSON for the activity logic, then asks the Lua script to re-evaluate
        /// its tip, but only once the Lua component exists and is initialised.
        /// </summary>
        private void ActivityDataResponse(string json)
        {
            SingletonMonoBehaviourBase<GameManager>.Instance.ActivityLogic.StrJson = json;
            if (LuaActivity != null && LuaActivity.IsInited())
            {
                LuaActivity.CallMethod("judgeActivityTip");
            }

        }

        private void ButtonTower_Click(GameObject go)
        {
            OpenSoloUIByName("UI_MorePlay");
        }

        /// <summary>
        /// Locked features show a two-second tip with the required level and open nothing; the
        /// other level-gated buttons below follow the same pattern.
        /// </summary>
        private void ButtonArena_Click(GameObject go)
        {
            if (!GameLogic.ArenaLogic.CanAccessArenaUI())
            {
                Manager.ShowTipBox(string.Format(@"需要达到{0}级才能进入竞技场".@_(), OperatorBase.CoreSetting.ArenaOpenConditionLevel), 2);
                return;
            }
            OpenSoloUIByName("UI_Arena");
        }

        private void ButtonPark_Click(GameObject go)
        {
            if (!GameLogic.GachaLogic.CanAccessGachaUI())
            {
                Manager.ShowTipBox(string.Format(@"需要达到{0}级才能进入精灵乐园".@_(), OperatorBase.CoreSetting.GachaLevelLimited), 2);
                return;
            }
            OpenSoloUIByName("UI_ExtractCard");
        }

        private void ButtonExchange_Click(GameObject go)
        {
            if (!GameLogic.DepotLogic.CanAccessTradeUI())
            {
                Manager.ShowTipBox(string.Format(@"需要达到{0}级才能进入奇迹兑换".@_(), OperatorBase.CoreSetting.WonderTradeLevelLimited), 2);
                return;
            }
            OpenSoloUIByName("UI_TradeSprite");
        }

        /// <summary>
        /// Opens the equipment screen on its bag page, with the main menu as the page to return to,
        /// after clearing any previous equipment selection.
        /// </summary>
        private void ButtonSmelt_Click(GameObject go)
        {
            var parameter = new PlayerEquipmentUIParameter();
            parameter.ShowPage = PlayerEquipmentUIPages.Bag;
            parameter.PreviousPage = PlayerEquipmentUIPages.MainMenu; 
            GameLogic.PlayerEquipmentLogic.ClearCheckedEquipmentList();

            StartCoroutine(SingletonMonoBehaviourBase<UIManager>.Instance.CoShowUI("UI_PlayerEquipmentGroup", this, parameter));
        }

        private void ButtonOpenTreasureBox_Click(GameObject go)
        {
            StartCoroutine(SingletonMonoBehaviourBase<UIManager>.Instance.CoShowUI("UI_OpenTreasureBox", this));
        }
        private void ButtonGallery_Click(GameObject go)
        {
            OpenSoloUIByName("UI_Gallery");
        }

        private void ButtonRank_Click(GameObject go)
        {
            OpenSoloUIByName("UI_RankList");
        }

        private void ButtonGift_Click(GameObject go)
        {
            OnCdkeyExchangeClicked();
        }

        private void ButtonChat_Click(GameObject go)
        {
            OpenSoloUIByName("UI_Chat");
        }

        /// <summary>
        /// Hides the activity button's own red-dot child before opening the activity screen.
        /// </summary>
        private void ButtonActivity_Click(GameObject go)
        {
            var activityTip = go.transform.FindChild("Sprite").gameObject;
            if (activityTip != null)
            {
                activityTip.SetActive(false);
            }
            OpenSoloUIByName("UIActivity");
        }

        #endregion
        private void ButtonMail_Click(GameObject go)
        {
            OpenSoloUIByName("UI_MailBox");
        }

        /// <summary>
        /// Closes every child screen first, then lets CoShowGuildUI decide which guild screen to
        /// open.
        /// </summary>
        private void ButtonBattlegroups_Click(GameObject go)
        {
            if (!GameLogic.GuildLogic.CanAccessGuildUI())
            {
                Manager.ShowTipBox(string.Format(@"需要达到{0}级才能进入战团".@_(), OperatorBase.CoreSetting.JoinGuildLevelLimited), 2);
                return;
            }
            ButtonMainPage_Click(ButtonMainPage.gameObject);
            StartCoroutine(CoShowGuildUI());
        }

        private void ButtonFriend_Click(GameObject go)
        {
            if (!GameLogic.FriendLogic.CanAccessFriendUI())
            {
                Manager.ShowTipBox(string.Format(@"需要达到{0}级才能进入好友".@_(), OperatorBase.CoreSetting.ActiveFriendSystemLevel), 2);
                return;
            }
            OpenSoloUIByName("UI_Friend");
        }

        /// <summary>
        /// The shop red dot is cleared on click, before the level check.
        /// </summary>
        private void ButtonShop_Click(GameObject go)
        {
            UITools.Instance.HideGameObject(TipShop.gameObject);
            if (!GameLogic.ShopLogic.CanAccessShopUI())
            {
                Manager.ShowTipBox(string.Format(@"需要达到{0}级才能进入商店".@_(), OperatorBase.CoreSetting.OpenShopLevelLimited), 2);
                return;
            }
            OpenSoloUIByName("UI_Shop");
        }

        /// <summary>
        /// Hides and removes every child, last to first, leaving only the main menu itself.
        /// </summary>
        private void ButtonMainPage_Click(GameObject go)
        {
            for (int i = Count - 1; i > -1; i--)
            {
                IUI child = GetChildByIndex(i);
                Manager.HideUI(child.Id);
                Remove(child);
            }
        }

        /// <summary>
        /// The team red dot is hidden on click; any later hint refresh can turn it on again.
        /// </summary>
        private void ButtonTeam_Click(GameObject go)
        {
            UITools.Instance.HideGameObject(TipTeam.gameObject);
            var param = new PlayerEquipTeamParameter();
            OpenSoloUIByName("UI_EquipTeam", param);
        }

        private void ButtonPet_Click(GameObject go)
        {
            var parameter = new SpriteDepotParameter();
            parameter.IntoDepot = SpriteDepotParameter.EnterIntoDepot.MainMenu;

            OpenSoloUIByName("UI_Depot", parameter);
        }

        private void ButtonBag_Click(GameObject go)
        {
            OpenSoloUIByName("UI_Backpack");
        }

        private void ButtonCircle_Click(GameObject go)
        {
            OpenSoloUIByName("UI_Fight");
        }

        #region 音乐开关

        /// <summary>
        /// Passes the toggle's value to the audio manager, then reads back whether music is on and
        /// sets both this object's AudioSource and NGUI's sound volume to 1 or 0.
        /// </summary>
        private void ChkAudio_Click(GameObject go)
        {
            SingletonMonoBehaviourBase<AudioManager>.Instance.SwitchAudioListener(this.ChkAudio.value);

            var am = base.gameObject.GetComponent<AudioSource>();

            int musicValue = 1;
            if (SingletonMonoBehaviourBase<AudioManager>.Instance.GetMusicIsOpen())
            {
                musicValue = 1;
            }
            else
            {
                musicValue = 0;
            }

            am.volume = musicValue;
            this.SetSoundVolume(musicValue);       
        }

        #region 音乐开关

        /// <summary>
        /// Syncs the audio toggle with the saved music setting, applies the matching volume, and
        /// starts this object's AudioSource.
        /// </summary>
        private void CheckMusicState()
        {
            AudioSource am = base.gameObject.GetComponent<AudioSource>();

            int musicValue = 1;

            if (SingletonMonoBehaviourBase<AudioManager>.Instance.GetMusicIsOpen())
            {
                musicValue = 1;
                SetMusicIconState(true);
            }
            else
            {
                musicValue = 0;
                SetMusicIconState(false);

            }
            SetSoundVolume(musicValue);
            am.volume = musicValue;
            am.Play();          
        }

        #region 音乐、音效开关按钮逻辑

        private void SetMusicIconState(bool state)
        {
            ChkAudio.value = state;
        }

        private void SetSoundVolume(float value)
        {
            NGUITools.soundVolume = value;
        }

        #endregion
        #endregion

        #endregion

        #endregion

        
        #region  all Red Point
        #region Team

        /// <summary>
        /// A stronger item for a part turns the equipment hint on and records the part.
        /// </summary>
        private void PlayerEquipmentRelatedTeamHintTrue(PlayerEquipmentPart part)
        {
            _betterEquipmentParts.Add(part);
            _playerEquipmentRelatedTeamHint = true;
            ShowHideTeamHint();
        }

        /// <summary>
        /// The hint is turned off only when no recorded part remains; parts found by the checks in
        /// InitDate are not in this set.
        /// </summary>
        private void PlayerEquipmentRelatedTeamHintFalse(PlayerEquipmentPart part)
        {
            _betterEquipmentParts.Remove(part);
            if (_betterEquipmentParts.Count==0)
            {
                _playerEquipmentRelatedTeamHint = false;
                ShowHideTeamHint();
            }
        }

        /// <summary>
        /// The team hint is on when an unlocked slot is free and an owned entry is not in a slot.
        /// Six slots are checked: with 4 unlocked, 3 in battle and 5 owned, 4-3 and 5-3 are both
        /// positive, so the hint shows.
        /// </summary>
        private void PokemonInBattleRelatedTeamHint()
        {
            //有未上战斗的精灵
            int count = ClientApplication.Instance.CurrentPlayer.FightPokemons.Count;
            int unlockCount = 0;
            for (byte i = 0; i < 6; i++)
            {
                if (GameLogic.PlayerLogic.IsTeamSlotUnLocked(i))
                {
                    unlockCount++;
                }
            }
            if (unlockCount - count > 0 && ClientApplication.Instance.CurrentPlayer.PokemonInventory.Pokemons.Count - count > 0)
            {
                _pokemonInBattleRelatedTeamHint = true;
            }
            else
            {
                _pokemonInBattleRelatedTeamHint = false;
            }
            ShowHideTeamHint();
        }

        /// <summary>
        /// Starts from false and turns the hint on at the first skill in the template's level-limit
        /// table that can be learned, as long as skill tips are allowed.
        /// </summary>
        private void PlayerSkillRelatedTeamHint()
        {
            _playerSkillRelatedTeamHint = false;
            var playerTemplate = GameLogic.PlayerSkillLogic.GetCurrentPlayerTemplate();
            if (playerTemplate.LevelLimitOfSkill != null && playerTemplate.LevelLimitOfSkill.Count > 0)
            {
                foreach (var levelLimit in playerTemplate.LevelLimitOfSkill)
                {
                    if (GameLogic.PlayerSkillLogic.CanLearnPlayerSkill(levelLimit.Key) == GameErrorCode.Ok && GameLogic.PlayerLogic.CanShowSkillLearnTip())
                    {
                        _playerSkillRelatedTeamHint = true;
                        break;
                    }
                }
            }
            ShowHideTeamHint();
        }

        /// <summary>
        /// Shows the team red dot when any of the three hint flags is set.
        /// </summary>
        private void ShowHideTeamHint()
        {
            if (_playerEquipmentRelatedTeamHint || _pokemonInBattleRelatedTeamHint || _playerSkillRelatedTeamHint)
            {
                UITools.Instance.ShowGameObject(TipTeam.gameObject);
            }
            else
            {
                UITools.Instance.HideGameObject(TipTeam.gameObject);
            }
        }

        #endregion

        #region 商店
        private void ShowShopHint() //跨天刷新商店显示红点
        {
            if (ClientApplication.Instance.CurrentPlayer.Level < OperatorBase.CoreSetting.OpenShopLevelLimited)
            {
                return;
            }
            UITools.Instance.ShowGameObject(TipShop.gameObject);
        }

        #endregion

        #region 背包
        private void ShowHideBackpackTip(bool isShow)
        {
            TipFusionUISprite.gameObject.SetActive(isShow);
            if (isShow)
            { UITools.Instance.ShowGameObject(TipBagUISprite.gameObject); }
            else { UITools.Instance.HideGameObject(TipBagUISprite.gameObject); }
        }
        #endregion

        #region 战团
        /// <summary>
        /// The guild tip needs both the guild chat level and guild membership; beyond that it shows
        /// when the guild check-in conditions are met.
        /// </summary>
        private void ShowBattlegroupsTip()
        {
            if (ClientApplication.Instance.CurrentPlayer.Level < OperatorBase.CoreSetting.GuildChatLevelLimited || ClientApplication.Instance.CurrentPlayer.GuildId == Guid.Empty)
            {
                TipBattlegroupsUISprite.gameObject.SetActive(false);
                return;
            }
            GameErrorCode outerr;
            if (SingletonMonoBehaviourBase<GameManager>.Instance.GuildLogic.CheckCheckInConditions(out outerr))
            {
                TipBattlegroupsUISprite.gameObject.SetActive(true);
            }
            else
            {
                TipBattlegroupsUISprite.gameObject.SetActive(false);
            }
        }
        #endregion

        private void ShowHideMailTip(bool isShow)
        {
            TipMailUISprite.enabled = isShow;
        }

        #endregion
        /// <summary>
        /// Clears every child, then opens the requested screen with its parameter.
        /// </summary>
        private void CloseAllPanelAndOpenOne(ClosePanelEventArgs args)
        {
            ButtonMainPage_Click(ButtonMainPage.gameObject);
            StartCoroutine(SingletonMonoBehaviourBase<UIManager>.Instance.CoShowUI(args.AssetId, this, args.Param));
        }

        #region
        private void UpdateFightPointLabel()
        {
            LblFightPoint.text = CurrentPlayer.TotalFightPoint.ToString();
        }
        #endregion

        /// <summary>
        /// Two-second tip telling the player their position in the fight playback queue.
        /// </summary>
        private void ShowFightQueueInfoTips(int count)
        {
            Manager.ShowTipBox(string.Format(@"已加入战斗播放队列 第{0}位".@_(), count),2);
        }

        #region 游戏暂停状态处理

        /// <summary>
        ///  游戏暂停和暂停解除的时候处理的东西
        /// </summary>
        /// <param name="pauseStatus"> 是否将要暂停 </param>
        public void OnApplicationPause(bool pauseStatus)
        {
            // On pause, the record timer is cancelled and its handle is cleared.
            if (pauseStatus)
            {
                // 游戏暂停的时候
                SingletonMonoBehaviourBase<GameManager>.Instance.ServerTimerLogic.CancelEvent(ClientApplication.Instance.CurrentPlayer.RecordTimerGuid);
                ClientApplication.Instance.CurrentPlayer.RecordTimerGuid = Guid.Empty;
            }
            else
            {
                //游戏继续
            }
        }
        #endregion
        #region 捕捉引导
        /// <summary>
        /// Shows the capture hint only while tutorial step eight is not done, the player has
        /// reached the capture level, and at least one normal capture item is held.
        /// </summary>
        private void UpdateGachaNewbeeTip()
        {
            NewbeeGachaPark.SetActive(false);
            var playerLevel = ClientApplication.Instance.CurrentPlayer.Level;
            var yes = ClientApplication.Instance.CurrentPlayer.TutorialStatus.HasFlag(_tutorialEight);
            var count = ClientApplication.Instance.CurrentPlayer.ItemInventory.GetItemCount(OperatorBase.CoreSetting.NormalGachaItemTemplateId);
            if (!yes && playerLevel >= OperatorBase.CoreSetting.GachaLevelLimited && count > 0)
            {
                NewbeeGachaPark.SetActive(true);
            }
        }

        private void HideGachaNewbeeTip(object ob, UITutorialEventArgs args)
        {
            if (args.Step == _tutorialEight)
            {
                NewbeeGachaPark.SetActive(false);
            }
        }
        #endregion
        #region 新手引导
        #region 战斗
        public void OnClickTip1Btn()
        {
            // Reports tutorial step one finished; the callback does nothing.
            StartCoroutine(SingletonMonoBehaviourBase<GameManager>.Instance.PlayerLogic.CoTutorialFinished(_tutorialOne, SetTutorilCallBack));
        }

        private void SetTutorilCallBack()
        {
        }

        /// <summary>
        /// The fight hint stays visible, and is raised above other panels, until tutorial step two
        /// is recorded; the step-two event hides it.
        /// </summary>
        private void ShowNewbeeTip()
        {
            NewbeeFightTipGameObject.SetActive(false);
            var utorilTwoYes =
                CurrentPlayer.TutorialStatus.HasFlag(_tutorialTwo);
            if (!utorilTwoYes)
            {
                NewbeeFightTipGameObject.SetActive(true);
                FixPanelDepth(NewbeeFightUIPanel);
            }
        }

        private void HideNewbeeFightTip(object ob, EventArgs args)
        {
            NewbeeFightTipGameObject.SetActive(false);
        }
        #endregion

        #region 欢迎界面

        /// <summary>
        /// Starts the welcome sequence for players who have not finished the award process. Step
        /// transforms are looked up once and cached; if the root is missing an error is logged and
        /// the sequence does not start. Step one's text and button are set up and the root shown.
        /// </summary>
        private void WelcomeNewPlayer()
        {
            if (ClientApplication.Instance.CurrentPlayer.FinishAwardProcess)
            {
                return;
            }

            InitWelcomeData();

            if (welcome_root == null)
            {
                var trans = gameObject.transform.Find("WelcomeNewPlayer");
                if (trans != null)
                {
                    welcome_root = trans.gameObject;
                    welcome_step_1 = trans.Find("tutorial_step_1");
                    welcome_step_2 = trans.Find("tutorial_step_2");
                    welcome_step_3 = trans.Find("tutorial_step_3");
                    welcome_step_4 = trans.Find("tutorial_step_4");
                    welcome_step_5 = trans.Find("tutorial_step_5");
                    welcome_step_6 = trans.Find("tutorial_step_6");
                    welcome_step_7 = trans.Find("tutorial_step_7");
                    welcome_step_8 = trans.Find("tutorial_step_8");

                    // The flash masks of step three are cached along with the steps for
                    // CoShowSpriteBorthAnimaiton.
                    welcome_step_3_black_mask = welcome_step_3.Find("black_mask");
                    welcome_step_3_white_mask = welcome_step_3.Find("white_mask");
                }
                else
                {
                    Debug.LogError("tutorial_root can't find !");
                    return;
                }
            }

            // step1
            var txt_trans = welcome_root.transform.Find("tutorial_step_1/txt");
            var txt_label = txt_trans.GetComponent<UILabel>();
            if (txt_label != null)
            {
                txt_label.text = "[000000]欢迎来到皮卡丘2015的世界，我是尼奥.布拉丝博士。简单来说，我们制造了这个精灵的世界，但是目前出了一点……额小问题，也就是世界被邪恶势力侵占啦，虽然听起来很俗套，但是你还是被选为了……额……[-]\n[00cc00]第883758名世界救世主。[-]\n[000000]之前大多救世主都抱怨打怪升级什么的最累了，放弃了拯救世界。所以我研制了这个东西，口袋智能模拟器XL-23型，简单解释就是……[-]\n[cc0000]完全自动打怪！自动升级系统！[-]\n[000000]你睡觉时在打怪，吃饭在打怪，上厕所在打怪……很酷吧！[-]".@_();
            }
            var button_trans = welcome_root.transform.Find("tutorial_step_1/button");
            UIEventListener.Get(button_trans.gameObject).onClick = OnClickWelcomeStep1;
            welcome_root.SetActive(true);
        }
        /// <summary>
        /// Picks the starter from the player template and two neighbouring alternatives at random.
        /// Unity's int Random.Range excludes its upper bound, so with 5 alternatives count is 3,
        /// rdm is 0, 1 or 2, and the pair is (rdm, rdm + 1).
        /// </summary>
        private void InitWelcomeData()
        {
            var temp = TemplateManager.Instance.FindTemplateFromCache<PlayerTemplate>(CurrentPlayer.TemplateId);
            select_sprite_id = temp.InitPokemonId;
            var count = temp.InitAlternativePokemonIds.Count - 2;
            var rdm = UnityEngine.Random.Range(0, count);
            other_sprite_id_1 = temp.InitAlternativePokemonIds[rdm];
            other_sprite_id_2 = temp.InitAlternativePokemonIds[rdm + 1];
        }

        /// <summary>
        /// Each step handler clears its own click listener first so a second click cannot run the
        /// step again, fades the current step out and the next one in, and arms the next button.
        /// </summary>
        public void OnClickWelcomeStep1(GameObject go)
        {
            UIEventListener.Get(go).onClick = null;
            welcome_step_1.GetComponent<PanelFade>().PanelClose = true;

            welcome_step_2.gameObject.SetActive(true);
            welcome_step_2.GetComponent<PanelFade>().PanelOpen = true;
            Transform ball = null;
            ball = welcome_step_2.Find("balls/left_ball");
            UIEventListener.Get(ball.gameObject).onClick = OnClickWelcomeSelectBall;
            ball = welcome_step_2.Find("balls/mid_ball");
            UIEventListener.Get(ball.gameObject).onClick = OnClickWelcomeSelectBall;
            ball = welcome_step_2.Find("balls/right_ball");
            UIEventListener.Get(ball.gameObject).onClick = OnClickWelcomeSelectBall;

            var txt_trans = welcome_step_2.Find("txt");
            var txt_label = txt_trans.GetComponent<UILabel>();
            if (txt_label != null)
            {
                txt_label.text = "[000000]想要拯救世界必须要有精灵的帮助[-]\n[000000]你来选一枚精灵球，看看里面藏着哪个可爱的小家伙[-]".@_();
            }
        }

        /// <summary>
        /// Records which ball was clicked by its name, plays its opening animation, disarms all
        /// three balls so no second pick is possible, and starts the reveal.
        /// </summary>
        public void OnClickWelcomeSelectBall(GameObject go)
        {
            if (go.name.Equals("left_ball"))
            {
                welcome_step_2_select_idx = 0;
            }
            if (go.name.Equals("mid_ball"))
            {
                welcome_step_2_select_idx = 1;
            }
            if (go.name.Equals("right_ball"))
            {
                welcome_step_2_select_idx = 2;
            }

            var ball = go.transform.Find("ball");
            if (ball != null)
            {
                Animator ani = ball.GetComponent<Animator>();
                ani.Play("tutorial_ball_ani");

                Transform ball1 = null;
                ball1 = welcome_step_2.Find("balls/left_ball");
                UIEventListener.Get(ball1.gameObject).onClick = null;
                ball1 = welcome_step_2.Find("balls/mid_ball");
                UIEventListener.Get(ball1.gameObject).onClick = null;
                ball1 = welcome_step_2.Find("balls/right_ball");
                UIEventListener.Get(ball1.gameObject).onClick = null;

                StartCoroutine(CoShowSpriteBorthAnimaiton());
            }
        }

        /// <summary>
        /// Reveals the starters after a one-second wait: step three opens with both masks on, the
        /// white one goes off after 0.1 s and the black one 0.3 s later. The chosen slot shows the
        /// starter with the border light; the other two keep their balls for a second and then show
        /// the alternatives. For a pick of 2 (right), left gets the first alternative and middle
        /// the second. The button appears after one more second.
        /// </summary>
        private IEnumerator CoShowSpriteBorthAnimaiton()
        {
            yield return new WaitForSeconds(1);
            welcome_step_2.gameObject.SetActive(false);
            welcome_step_3_white_mask.gameObject.SetActive(true);
            welcome_step_3_black_mask.gameObject.SetActive(true);
            welcome_step_3.gameObject.SetActive(true);

            Transform tr_txt = welcome_step_3.Find("txt");
            UILabel label_txt = tr_txt.GetComponent<UILabel>();
            if (label_txt != null)
            {
                label_txt.text = @"[000000]运气不错，看来你很有救世主的范儿[-]".@_();
            }

            yield return new WaitForSeconds(0.1f);
            welcome_step_3_white_mask.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.3f);
            welcome_step_3_black_mask.gameObject.SetActive(false);

            Transform tr_item = null;
            Transform tr_ball = null;
            Transform tr_sprite = null;

            Transform tr_other_sprite_1 = null;
            Transform tr_other_ball_1 = null;
            Transform tr_other_sprite_2 = null;
            Transform tr_other_ball_2 = null;

            string[] items = new string[]{"balls/left_item","balls/mid_item","balls/right_item"};
            for (int i = 0; i < items.Length;i++ )         
            {
                tr_item = welcome_step_3.Find(items[i]);
                tr_ball = tr_item.Find("ball");
                tr_sprite = tr_item.Find("Item");
                // Whatever ball is picked, the chosen slot shows the template's starter.
                if (welcome_step_2_select_idx == i)
                {
                    tr_ball.gameObject.SetActive(false);
                    tr_sprite.gameObject.SetActive(true);
                    Welcome_SetSpriteDetail(tr_sprite, select_sprite_id,true);
                    Animator ani = tr_sprite.GetComponent<Animator>();
                    ani.Play("tutorial_sprite_ani");
                }
                else
                {
                    tr_ball.gameObject.SetActive(true);
                    tr_sprite.gameObject.SetActive(false);
                    // The two slots that were not chosen are assigned in order, left to right.
                    if (tr_other_sprite_1 == null)
                    {
                        tr_other_ball_1 = tr_ball;
                        tr_other_sprite_1 = tr_sprite;
                    }
                    else
                    {
                        tr_other_ball_2 = tr_ball;
                        tr_other_sprite_2 = tr_sprite;
                    }
                }
            }

            yield return new WaitForSeconds(1);

            tr_other_ball_1.gameObject.SetActive(false);
            tr_other_sprite_1.gameObject.SetActive(true);
            Welcome_SetSpriteDetail(tr_other_sprite_1, other_sprite_id_1);
            tr_other_ball_2.gameObject.SetActive(false);
            tr_other_sprite_2.gameObject.SetActive(true);
            Welcome_SetSpriteDetail(tr_other_sprite_2, other_sprite_id_2);

            yield return new WaitForSeconds(1);
            var tr_button = welcome_step_3.Find("button");
            tr_button.gameObject.SetActive(true);

            UIEventListener.Get(tr_button.gameObject).onClick = OnClickWelcomeStep3;
        }

        /// <summary>
        /// Fills a starter card from its template: icon, rarity stars and border colour, attribute
        /// icon, name and colour, a fixed "Lv.5" label, and name plus evolution suffix. Cards
        /// without the light have their border light hidden and are scaled to 0.9.
        /// </summary>
        public void Welcome_SetSpriteDetail(Transform tr, string id, bool showLight = false)
        {
            Transform light_gameobj = tr.FindChild("Border_Light");
            if (!showLight)
            {
                light_gameobj.gameObject.SetActive(false);
            }

            UITexture texture = tr.FindChild("Texture").GetComponent<UITexture>();
            UITexture lightTexture = tr.FindChild("Light").GetComponent<UITexture>(); //背景光晕
            UISprite light2Texture = tr.FindChild("Light2").GetComponent<UISprite>(); //人物光晕
            UITexture attributeTex = tr.FindChild("Attrib").GetComponent<UITexture>(); //属性图标
            UILabel attributeLabel = tr.FindChild("Attrib/Label").GetComponent<UILabel>(); //属性名

            GameObject starContainer = tr.FindChild("StarBg").gameObject;

            UILabel levelLabel = tr.FindChild("Level").GetComponent<UILabel>();
            UILabel nameLabel = tr.FindChild("Name").GetComponent<UILabel>();

            List<UISprite> spriteStarList = starContainer.transform.GetComponentsInChildren<UISprite>().ToList();

            var template = TemplateManager.Instance.FindTemplateFromCache<PokemonTemplate>(id);

            StartCoroutine(CoLoadPokemonIcon(texture, template.PictureLittle));

            PokemonAttributes attribute = template.Attribute;

            CommonUtility.SetSpriteListEnable(spriteStarList, template.Rarity);
            CommonUtility.SetBorderColor(UIBase.HSBShader, lightTexture, light2Texture, template.Rarity);
            CommonUtility.SetTextureHSB(attributeTex, UIBase.HSBShader, CommonUtility.GetHSB(attribute));
            attributeLabel.text = CommonUtility.GetPokemonAttribName(attribute);
            attributeLabel.color = CommonUtility.GetColorByPokemonAttributes(attribute);
            levelLabel.text = "Lv.5";
            nameLabel.text = template.Name + template.EvolvePostfix;
            if (!showLight)
            {
                tr.localScale = new Vector3(0.9f,0.9f,0.9f);
            }
        }

        /// <summary>
        /// Loads the icon texture and assigns whatever the load callback delivered once the load
        /// coroutine ends.
        /// </summary>
        private IEnumerator CoLoadPokemonIcon(UITexture texture, string assetId)
        {
            Texture2D tex = null;
            yield return
                StartCoroutine(
                    SingletonMonoBehaviourBase<ResourceManager>.Instance.CoLoadResource<Texture2D, string>(assetId,
                                                                                                           (id, o, v, result, data) => tex = o,
                                                                                                           true));

            
            texture.mainTexture = tex;
        }

        public void OnClickWelcomeStep3(GameObject go)
        {
            UIEventListener.Get(go).onClick = null;

            welcome_step_3.gameObject.SetActive(false);

            welcome_step_4.gameObject.SetActive(true);
            welcome_step_4.GetComponent<PanelFade>().PanelOpen = true;

            Transform txt_trans = welcome_step_4.Find("txt");
            UILabel txt_label = txt_trans.GetComponent<UILabel>();
            if (txt_label != null)
            {
                txt_label.text = @"[000000]出发前你还有什么愿望？[-]".@_();
            }
            Transform button_trans = welcome_step_4.Find("button");
            UIEventListener.Get(button_trans.gameObject).onClick = OnClickWelcomeStep4;
        }

        /// <summary>
        /// Shows the falling coins and moves on to step five after 1.5 seconds.
        /// </summary>
        public void OnClickWelcomeStep4(GameObject go)
        {
            UIEventListener.Get(go).onClick = null;

            var coins_trans = welcome_step_4.Find("coins");
            coins_trans.gameObject.SetActive(true);

            StartCoroutine(CoWaitCoinsDrop());
        }

        private IEnumerator CoWaitCoinsDrop()
        {
            yield return new WaitForSeconds(1.5f);

            welcome_step_4.GetComponent<PanelFade>().PanelClose = true;
            welcome_step_5.gameObject.SetActive(true);
            welcome_step_5.GetComponent<PanelFade>().PanelOpen = true;
            Transform tr_txt = welcome_step_5.Find("txt");
            UILabel label_txt = tr_txt.GetComponent<UILabel>();
            if (label_txt != null)
            {
                label_txt.text = @"[000000]获得10万金币[-]".@_();
            }

            var tr_button = welcome_step_5.Find("button");
            UIEventListener.Get(tr_button.gameObject).onClick = OnClickWelcomeStep5;
        }

        public void OnClickWelcomeStep5(GameObject go)
        {
            UIEventListener.Get(go).onClick = null;

            welcome_step_5.GetComponent<PanelFade>().PanelClose = true;

            welcome_step_6.gameObject.SetActive(true);
            welcome_step_6.GetComponent<PanelFade>().PanelOpen = true;
            Transform txt_trans = welcome_step_6.Find("txt");
            UILabel txt_label = txt_trans.GetComponent<UILabel>();
            if (txt_label != null)
            {
                txt_label.text = @"[000000]还有什么需要的？[-]".@_();
            }
            Transform button_trans = welcome_step_6.Find("button");
            UIEventListener.Get(button_trans.gameObject).onClick = OnClickWelcomeStep6;
        }

        public void OnClickWelcomeStep6(GameObject go)
        {
            UIEventListener.Get(go).onClick = null;

            welcome_step_6.GetComponent<PanelFade>().PanelClose = true;

            welcome_step_7.gameObject.SetActive(true);
            welcome_step_7.GetComponent<PanelFade>().PanelOpen = true;
            Transform button_trans = welcome_step_7.Find("button");
            UIEventListener.Get(button_trans.gameObject).onClick = OnClickWelcomeStep7;
        }

        public void OnClickWelcomeStep7(GameObject go)
        {
            UIEventListener.Get(go).onClick = null;

            welcome_step_7.GetComponent<PanelFade>().PanelClose = true;

            welcome_step_8.gameObject.SetActive(true);
            welcome_step_8.GetComponent<PanelFade>().PanelOpen = true;
            Transform txt_trans = welcome_step_8.Find("txt");
            UILabel txt_label = txt_trans.GetComponent<UILabel>();
            if (txt_label != null)
            {
                txt_label.text = @"[000000]之后每天我都还会为你准备一些好东西的！那么拯救世界这种小事就交给你咯![-]".@_();
            }
            Transform button_trans = welcome_step_8.Find("button");
            UIEventListener.Get(button_trans.gameObject).onClick = OnClickWelcomeStep8;
        }

        /// <summary>
        /// Starts the server call that records the welcome as done, whose callback hides the
        /// welcome root. The announcement check runs immediately without waiting for that callback,
        /// and the offline-fight report opens if there is no announcement.
        /// </summary>
        public void OnClickWelcomeStep8(GameObject go)
        {
            StartCoroutine(SingletonMonoBehaviourBase<GameManager>.Instance.PlayerLogic.CoWelcomeFinished(WelcomeFinishCallBack));
            var hasGameAnnounce = CheckGameAnnounce();
            if (!hasGameAnnounce)
            {
                OpenFightResult();
            }
        }

        private void WelcomeFinishCallBack()
        {
            this.welcome_root.SetActive(false);
        }
        #endregion
        
        #endregion

        /// <summary>
        /// Shows the trade finger hint when the player owns at least four entries, has reached the
        /// trade level, has not done tutorial step four, and the depot's auto filter reports true;
        /// it is hidden otherwise.
        /// </summary>
        private void TradeSpriteTutorial()
        {
            if (CurrentPlayer.PokemonInventory.Pokemons.Count >= 4 &&
                CurrentPlayer.Level >= OperatorBase.CoreSetting.WonderTradeLevelLimited &&
                !CurrentPlayer.TutorialStatus.HasFlag(_tutorialFour) &&
                SingletonMonoBehaviourBase<GameManager>.Instance.DepotLogic.AutoFilter())
            {
                ExchangeFingerTip.SetActive(true);
            }
            else
            {
                ExchangeFingerTip.SetActive(false);
            }
        }

        private void TradeSpriteTutorialevent(object sender, UITutorialEventArgs e)
        {
            // Only the step-four tutorial event refreshes the trade hint.
            if (e.Step != this._tutorialFour) return;
            TradeSpriteTutorial();
        }

        #region 红包提示界面处理

        /// <summary>
        /// ui显示状态改变时，调用该方法
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void GrabRedEnvelopeOnShowUi(object sender, UIEventArgs e)
        {
            // Reuses the status handler with a blank status; the handler does not read its
            // argument.
            GrabRedEnvelopeOnNewStatusChange(new StatusChangeArgs(false, false, 0, 0));
        }

        
        /// <summary>
        ///  主UI界面状态变化的时候，执行这部分函数
        /// </summary>
        /// <param name="statusChangeArgs"> The status change args. </param>
        private void GrabRedEnvelopeOnNewStatusChange(StatusChangeArgs statusChangeArgs)
        {
            // With pending red envelopes, the panel is repositioned after a short delay; otherwise
            // it is reset right away for the first visible child that has an entry.
            if (SingletonMonoBehaviourBase<GameManager>.Instance.RedEnvelopeLogic.RedEnvelopeList != null
                && SingletonMonoBehaviourBase<GameManager>.Instance.RedEnvelopeLogic.RedEnvelopeList.Count > 0)
            {
                StartCoroutine(CoDelayShowRedEnvelopePanel());
            }
            else
            {
                GameLogic.RedEnvelopeLogic.OnResetRedEnvelopeUi(GetCanShowRedEnvelopePanelDictRedEnvolopeLocalPosition());
            }
        }

        
        /// <summary>
        ///  执行这个函数，判断当前哪个ui可以显示红包界面
        /// </summary>
        /// <returns></returns>
        private RedEnvolopeLocalPosition GetCanShowRedEnvelopePanelDictRedEnvolopeLocalPosition()
        {
            // Checks children in index order and returns the position for the first child whose
            // GameObject name is a key in the dictionary, or null if none matches.
            for (int i = 0; i < Count; i++)
            {
                if (SingletonMonoBehaviourBase<GameManager>.Instance.RedEnvelopeLogic.CanShowRedEnvelopePanelDict.ContainsKey(this.GetChildByIndex(i).gameObject.name))
                {
                    return
                        SingletonMonoBehaviourBase<GameManager>.Instance.RedEnvelopeLogic.CanShowRedEnvelopePanelDict[
                            this.GetChildByIndex(i).gameObject.name];
                }
            }
            return null;
        }

        private IEnumerator CoDelayShowRedEnvelopePanel()
        {
            yield return new WaitForSeconds(0.5f);

            // With no child screens open, the position falls back to the "UI_MainMenu" entry,
            // which must exist in the dictionary or the lookup throws.
            GameLogic.RedEnvelopeLogic.OnResetRedEnvelopeUi(Count > 0 ? GetCanShowRedEnvelopePanelDictRedEnvolopeLocalPosition()
                : SingletonMonoBehaviourBase<GameManager>.Instance.RedEnvelopeLogic.CanShowRedEnvelopePanelDict["UI_MainMenu"]);
        }
        #endregion


        /// <summary>
        /// Timer callback that asks the arena logic for the daily rank rewards.
        /// </summary>
        private void RequestRankRewards()
        {
            StartCoroutine(SingletonMonoBehaviourBase<GameManager>.Instance.ArenaLogic.CoRequestRankRewards());
        }
    }
}
