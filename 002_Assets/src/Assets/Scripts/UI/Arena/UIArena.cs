/*
 * Runs the arena window, which has four tabs: challenge, exchange shop, fight record and rank
 * rewards. _pageState tracks the open tab, so clicking that tab again does nothing.
 * InitializeComponents finds the widgets and wires clicks once. CoOnLoad asks the server for arena
 * data and cancels the load if that fails, and OnStartInternal then fills the labels and builds
 * the challenge list from that data. Each list lives in a recycled wrap grid: Init(0) empties it,
 * a server coroutine refills the backing list, Init(count) redraws it, and per-cell callbacks load
 * pictures asynchronously, dropping any result whose cell has since been reused. Loaded textures,
 * the shop timer and event handlers are all released in OnDestroyInternal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Platform;
using Assets.Scripts.UI.NGuiExtend;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
using static Dalnolio.Pokemon.ServerClientShared.Core.OperatorBase;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Assets.Scripts.UI.Arena
{
    #pragma warning disable 0414
    class UIArena : UIBase
    {
        #region private members

        /// <summary>
        /// Row avatar textures that LoadPhoto reported as coming from the cache; OnDestroyInternal
        /// releases them with DestroyCachedResource. A texture that arrives after its cell was
        /// reused is neither added here nor shown.
        /// </summary>
        List<Texture2D> _cacheIcon = new List<Texture2D>();
        /// <summary>
        /// Row avatar textures that LoadPhoto did not take from the cache; OnDestroyInternal
        /// releases these with DestroyResource instead of DestroyCachedResource.
        /// </summary>
        List<Texture2D> _notCacheIcon = new List<Texture2D>();
        /// <summary>
        /// The local player's avatar, written together with _isCachePlayerIconTex by
        /// SetPlayerAvatarIcon so OnDestroyInternal can pick the release call that matches how it
        /// was loaded.
        /// </summary>
        private Texture2D _currentPlayerIconCache;
        private bool _isCachePlayerIconTex;
        /// <summary>
        /// Tab now shown. Each Open...Page_Click returns early when this already equals its own
        /// tab, so clicking the open tab again sends no request and rebuilds nothing.
        /// </summary>
        private ArenaTabsState _pageState;
        /// <summary>
        /// Opponents copied from ArenaLogic.ArenaEnemys and sorted by ArenaRank ascending; the
        /// challenge grid's itemIndex indexes directly into this list.
        /// </summary>
        private List<BasePlayer> _serverArenaEnemys = new List<BasePlayer>();
        /// <summary>
        /// Snapshot of ArenaLogic.ArenaInfo taken by SetChallengeListData; InitChallengePage reads
        /// rank, honor and today's fight count from it.
        /// </summary>
        private ArenaPlayer _serverArenaInfo;
        private List<Pokemon> _pokemons = new List<Pokemon>();
        private List<FightWithPlayerEntity> _serverFightingRecord = new List<FightWithPlayerEntity>();
        private List<ArenaShopItemInfo> _serverArenaShop = new List<ArenaShopItemInfo>();
        /// <summary>
        /// Defences suffered today and how many of them were won, recomputed by
        /// SetFightingRecordList and shown by InitRecordPage.
        /// </summary>
        private int todayFightCount;
        private int TodayWinFightCount;
        /// <summary>
        /// Next automatic shop refresh at server time. It sets both the hour shown in the notice
        /// label and the first firing time of the refresh timer.
        /// </summary>
        private DateTime _nextRefreshTime;
        /// <summary>
        /// Handle of the repeating shop refresh timer. It is cancelled before each new registration
        /// and in OnDestroyInternal, so at most one such timer stays registered.
        /// </summary>
        private Guid _autoRefreshEventId;

        #endregion private members

        #region ui member variable

        
        #region private gameobject and components

        private UITexture _avatarUITexture;
        private UILabel _residueTimesUILabel;
        private UIToggle _challengeTogUIToggle;
        private UIToggledObjects _challengeTogUIToggledObjects;
        private UIToggle _exchangeTogUIToggle;
        private UIToggledObjects _exchangeTogUIToggledObjects;
        private UIToggle _recordTogUIToggle;
        private UIToggledObjects _recordTogUIToggledObjects;
        private UIToggle _rankTogUIToggle;
        private UIToggledObjects _rankTogUIToggledObjects;
        private UILabel _challengeUILabel;
        private UILabel _exchangeUILabel;
        private UILabel _recordUILabel;
        private UILabel _rankUIlabel;
        private UIButton _closeArenaUIButton;

        private GameObject _challengeContent;
        private UIScrollView _challengeScrollViewUIScrollView;
        private UIWrapContentItemExt _wcieChallengeGrid;
        /// <summary>
        /// InitGameObject replaces this array with every ArenaItems found under the challenge grid,
        /// so the row count comes from the hierarchy, not from this size.
        /// </summary>
        private ArenaItems[] _challengeItems = new ArenaItems[6];
        private UIButton _refreshButton;
        private UILabel _refreshButtonLabel;
        private UIButton _challengeFightItem1Btn;
        private UIButton _challengeFightItem2Btn;
        private UIButton _challengeFightItem3Btn;
        private UIButton _challengeFightItem4Btn;
        private UIButton _challengeFightItem5Btn;
        private UIButton _challengeFightItem6Btn;

        private GameObject _exchangeContent;
        private UIScrollView _exchangeScrollView;
        private UIWrapContentItemExt _wcieExchangeGrid;
        /// <summary>
        /// Replaced in InitGameObject by every ExchangeItem under the shop grid, just like the
        /// challenge rows.
        /// </summary>
        private ExchangeItem[] _exchangeItem = new ExchangeItem[6];
        private UIButton _exchangeBtn1UIButton;
        private UIButton _exchangeBtn2UIButton;
        private UIButton _exchangeBtn3UIButton;
        private UIButton _exchangeBtn4UIButton;
        private UIButton _exchangeBtn5UIButton;
        private UIButton _exchangeBtn6UIButton;
        private UILabel _exchangeNoticeUILabel;
        private UIButton _exchangeRefreshBtnUIButton;
        private UILabel _exchangeRefreshUILabel;

        private GameObject _exchangeAwardPage;
        private UILabel _exchangeAwardName;
        private UITexture _exchangeAwardIcon;
        private UITexture _exchangeAwardIconBorderTexture;
        private UISprite _exchangeAwardIconBorderSprite;
        private UILabel _exchangeAwardDescription;
        private UIButton _exchangeAwardEnterBtn;
        private UILabel _exchangeAwardEnterBtnLabel;
        private GameObject _exchangeAwardStarGameObject;
        /// <summary>
        /// Star sprites under AwardPage/StarBg; the detail popup passes them to SetSpriteListEnable
        /// with the Pokemon's rarity, or 0 for items.
        /// </summary>
        List<UISprite> _exchangeAwardStarList;

        private GameObject _recordContent;
        private UIScrollView _recordScrollViewUIScrollView;
        private UIWrapContentItemExt _wcieRecordGrid;

        /// <summary>
        /// Rank reward rows made by OpenRankPage_Click. The list is created in InitValue, and its
        /// rows are destroyed before each rebuild and in OnDestroyInternal.
        /// </summary>
        private List<GameObject> _arenaAwardDescItemGameObject;
        /// <summary>
        /// Public so it can be set in the inspector; each instance must carry an
        /// ArenaAwardDescription, which OpenRankPage_Click fills from one ArenaDailyTemplate.
        /// </summary>
        public GameObject ArenaAwardDescPrefab;
        private GameObject _rankContent;
        private UILabel _rankContentRankLabel;
        private UILabel _rankContentAwardLabel;
        private UIScrollView _rankContentScrollView;
        private UIGrid _rankContentGrid;

        private GameObject _personalInformation;
        private UITexture[] _defenseItemIconUITexture = new UITexture[3];
        private UILabel _personalName;
        private UILabel _personalRank;
        private UILabel _personalHonor;
        private UILabel _personalAwardLabel;
        private UILabel _awardDiamonCount;
        private UILabel _awardHonorCount;
        private UILabel _awardItemDes;
        private UILabel _awardNotice;
        private UISprite[] _formationTeamBG = new UISprite[4];
        #endregion private gameobject and components
        #endregion ui member variable

        public override bool NeedMainMenuMask
        {
            get
            {
                return false;
            }
        }


        protected override void OnEnableInternal()
        {
        }

        protected override void OnDisableInternal()
        {
        }

        /// <summary>
        /// Tear-down undoes setup. It cancels the shop timer, removes the grid and honor handlers
        /// added in AddEvent, then releases each texture this window loaded and the rank reward
        /// rows.
        /// </summary>
        protected override void OnDestroyInternal()
        {
            SingletonMonoBehaviourBase<GameManager>.Instance.ServerTimerLogic.CancelEvent(_autoRefreshEventId);
            // The grids are found only in InitGameObject, so each one is null-checked before its
            // handler is removed.
            if (_wcieChallengeGrid != null)
            _wcieChallengeGrid.ItemUpdateEvent -= ItemUpdateChallengeList;
            if (_wcieRecordGrid != null)
            _wcieRecordGrid.ItemUpdateEvent -= ItemUpdateRecordList;
            if (_wcieExchangeGrid != null)
            _wcieExchangeGrid.ItemUpdateEvent -= ItemUpdateAreanShopList;
            EventCenter.LogicEvents.PlayerHonorChanged -= UpdateHonor;

            #region destroy resource
            // Row avatars are released by the path they were loaded through; null entries are
            // skipped.
            if (_cacheIcon != null)
            {
                for (int i = 0; i < _cacheIcon.Count; i++)
                {
                    if (_cacheIcon[i] == null) continue;
                    SingletonMonoBehaviourBase<ResourceManager>.Instance.DestroyCachedResource(_cacheIcon[i]);
                }
            }
            if (_notCacheIcon != null)
            {
                for (int i = 0; i < _notCacheIcon.Count; i++)
                {
                    if (_notCacheIcon[i] == null) continue;
                    SingletonMonoBehaviourBase<ResourceManager>.Instance.DestroyResource(_notCacheIcon[i]);
                }
            }
            // The widget stops referencing the avatar before the texture itself is released.
            _avatarUITexture.mainTexture = null;
            if (_currentPlayerIconCache != null)
            {
                if (_isCachePlayerIconTex)
                {
                    SingletonMonoBehaviourBase<ResourceManager>.Instance.DestroyCachedResource(_currentPlayerIconCache);
                }
                else
                {
                    SingletonMonoBehaviourBase<ResourceManager>.Instance.DestroyResource(_currentPlayerIconCache);
                }
            }
            #endregion

            // _arenaAwardDescItemGameObject is null until InitValue runs, hence the check.
            if (_arenaAwardDescItemGameObject != null)
            {
                DestroyNewItemGameObject(_arenaAwardDescItemGameObject);
            }
        }

        /// <summary>
        /// Lookup runs before wiring, because every listener is attached to a component that
        /// InitGameObject found.
        /// </summary>
        protected override void InitializeComponents()
        {
            InitGameObject();
            AddUIEventListener();
        }

        /// <summary>
        /// The order matters. InitValue creates the reward row list and sets _pageState, InitPage
        /// sets tab visibility, and AddEvent attaches the grid callbacks before InitChallengePage
        /// sizes the grid. InitChallengePage also needs _serverArenaInfo, which only a successful
        /// SetChallengeListData sets.
        /// </summary>
        protected override void OnStartInternal(IUIParameter param)
        {
            InitValue();
            InitPage();
            AddEvent();
            InitChallengePage();
        }

        /// <summary>
        /// The window load waits for the arena request to finish; on failure
        /// CoSendArenaRequestToServerOnLoad shows the error and cancels the load.
        /// </summary>
        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            yield return StartCoroutine(CoSendArenaRequestToServerOnLoad());
        }

        /// <summary>
        /// Each widget is found by its path under this object. FindChild returns null for a path
        /// that does not exist, and the following .gameObject then throws, so the prefab hierarchy
        /// must match these names exactly.
        /// </summary>
        private void InitGameObject()
        {
            //init gameobject
            _residueTimesUILabel = this.gameObject.transform.FindChild("BGLabel/ResidueTimes").gameObject.GetComponent<UILabel>();
            _challengeTogUIToggle = this.gameObject.transform.FindChild("ChallengeTog").gameObject.GetComponent<UIToggle>();
            _challengeTogUIToggledObjects = this.gameObject.transform.FindChild("ChallengeTog").gameObject.GetComponent<UIToggledObjects>();
            _challengeUILabel = this.gameObject.transform.FindChild("ChallengeTog/challenge").gameObject.GetComponent<UILabel>();
            _exchangeTogUIToggle = this.gameObject.transform.FindChild("ExchangeTog").gameObject.GetComponent<UIToggle>();
            _exchangeTogUIToggledObjects = this.gameObject.transform.FindChild("ExchangeTog").gameObject.GetComponent<UIToggledObjects>();
            _exchangeUILabel = this.gameObject.transform.FindChild("ExchangeTog/exchange").gameObject.GetComponent<UILabel>();
            _recordTogUIToggle = this.gameObject.transform.FindChild("RecordTog").gameObject.GetComponent<UIToggle>();
            _recordTogUIToggledObjects = this.gameObject.transform.FindChild("RecordTog").gameObject.GetComponent<UIToggledObjects>();
            _recordUILabel = this.gameObject.transform.FindChild("RecordTog/record").gameObject.GetComponent<UILabel>();
            _rankTogUIToggle = this.gameObject.transform.FindChild("RankTog").gameObject.GetComponent<UIToggle>();
            _rankTogUIToggledObjects = this.gameObject.transform.FindChild("RankTog").gameObject.GetComponent<UIToggledObjects>();
            _rankUIlabel = this.gameObject.transform.FindChild("RankTog/rank").gameObject.GetComponent<UILabel>();

            _challengeContent = this.gameObject.transform.FindChild("ChallengeContent").gameObject;
            _challengeScrollViewUIScrollView = this.gameObject.transform.FindChild("ChallengeContent/ChallengeScrollView").gameObject.GetComponent<UIScrollView>();
            _wcieChallengeGrid = this.gameObject.transform.FindChild("ChallengeContent/ChallengeScrollView/Grid").gameObject.GetComponent<UIWrapContentItemExt>();
            // Row components are gathered once from the grid's children; AddUIEventListener
            // attaches one fight handler and one detail handler to each.
            _challengeItems = _wcieChallengeGrid.GetComponentsInChildren<ArenaItems>().ToArray();
            _refreshButton = this.gameObject.transform.FindChild("ChallengeContent/RefreshButton").gameObject.GetComponent<UIButton>();
            _refreshButtonLabel = _refreshButton.gameObject.transform.FindChild("Label").gameObject.GetComponent<UILabel>();
            _avatarUITexture = this.gameObject.transform.FindChild("PersonalInformation/PlayerIcon").gameObject.GetComponent<UITexture>();

            _exchangeContent = this.gameObject.transform.FindChild("ExchangeContent").gameObject;
            _exchangeScrollView = this.gameObject.transform.FindChild("ExchangeContent/ExchangeScrollView").gameObject.GetComponent<UIScrollView>();
            _wcieExchangeGrid = this.gameObject.transform.FindChild("ExchangeContent/ExchangeScrollView/Grid").gameObject.GetComponent<UIWrapContentItemExt>();
            _exchangeItem = _wcieExchangeGrid.GetComponentsInChildren<ExchangeItem>().ToArray();
            _exchangeNoticeUILabel = _exchangeContent.transform.FindChild("RefreshNotice/Notice").gameObject.GetComponent<UILabel>();
            _exchangeRefreshBtnUIButton = _exchangeContent.transform.FindChild("RefreshNotice/RefreshBtn").gameObject.GetComponent<UIButton>();
            _exchangeRefreshUILabel = _exchangeContent.transform.FindChild("RefreshNotice/RefreshBtn/refresh").gameObject.GetComponent<UILabel>();

            _exchangeAwardPage = _exchangeContent.transform.FindChild("AwardPage").gameObject;
            _exchangeAwardName = _exchangeContent.transform.FindChild("AwardPage/ItemName").gameObject.GetComponent<UILabel>();
            _exchangeAwardIcon = _exchangeContent.transform.FindChild("AwardPage/ItemIcon").gameObject.GetComponent<UITexture>();
            _exchangeAwardIconBorderTexture = _exchangeContent.transform.FindChild("AwardPage/IconBorderTexture").gameObject.GetComponent<UITexture>();
            _exchangeAwardIconBorderSprite = _exchangeContent.transform.FindChild("AwardPage/IconBorderSprite").gameObject.GetComponent<UISprite>();
            _exchangeAwardDescription = _exchangeContent.transform.FindChild("AwardPage/description").gameObject.GetComponent<UILabel>();
            _exchangeAwardEnterBtn = _exchangeContent.transform.FindChild("AwardPage/enterButton").gameObject.GetComponent<UIButton>();
            _exchangeAwardEnterBtnLabel = _exchangeContent.transform.FindChild("AwardPage/enterButton/enter").gameObject.GetComponent<UILabel>();

            _exchangeAwardStarGameObject = _exchangeContent.transform.FindChild("AwardPage/StarBg").gameObject;
            // GetComponentsInChildren also returns a UISprite on StarBg itself if StarBg has one.
            _exchangeAwardStarList = _exchangeAwardStarGameObject.transform.GetComponentsInChildren<UISprite>().ToList();

            _recordContent = this.gameObject.transform.FindChild("RecordContent").gameObject;
            _recordScrollViewUIScrollView = this.gameObject.transform.FindChild("RecordContent/RecordScrollView").gameObject.GetComponent<UIScrollView>();
            _wcieRecordGrid = this.gameObject.transform.FindChild("RecordContent/RecordScrollView/Grid").gameObject.GetComponent<UIWrapContentItemExt>();

            _closeArenaUIButton = this.gameObject.transform.FindChild("CloseArena").gameObject.GetComponent<UIButton>();

            _rankContent = this.gameObject.transform.FindChild("RankContent").gameObject;
            _rankContentRankLabel = this.gameObject.transform.FindChild("RankContent/ranklabel").gameObject.GetComponent<UILabel>();
            _rankContentAwardLabel = this.gameObject.transform.FindChild("RankContent/awardlabel").gameObject.GetComponent<UILabel>();
            _rankContentScrollView = this.gameObject.transform.FindChild("RankContent/Scroll View").GetComponent<UIScrollView>();
            _rankContentGrid = this.gameObject.transform.FindChild("RankContent/Scroll View/Grid").GetComponent<UIGrid>();

            //right part
            _personalInformation = this.gameObject.transform.FindChild("PersonalInformation").gameObject;
            _personalName = _personalInformation.transform.FindChild("Name").gameObject.GetComponent<UILabel>();
            _personalRank = _personalInformation.transform.FindChild("Rank").gameObject.GetComponent<UILabel>();
            _personalHonor = _personalInformation.transform.FindChild("Honor").gameObject.GetComponent<UILabel>();
            _personalAwardLabel = _personalInformation.transform.FindChild("award").gameObject.GetComponent<UILabel>();
            _awardDiamonCount = _personalInformation.transform.FindChild("diamonCount").gameObject.GetComponent<UILabel>();
            _awardHonorCount = _personalInformation.transform.FindChild("honorCount").gameObject.GetComponent<UILabel>();
            _awardItemDes = _personalInformation.transform.FindChild("itemDes").gameObject.GetComponent<UILabel>();
            _awardNotice = _personalInformation.transform.FindChild("notice").gameObject.GetComponent<UILabel>();
        }

        /// <summary>
        /// UIEventListener.Get attaches a listener to the object or reuses one, and onClick is
        /// assigned with = rather than +=, so each object ends up with one click handler from this
        /// method.
        /// </summary>
        private void AddUIEventListener()
        {
            UIEventListener.Get(_challengeTogUIToggle.gameObject).onClick = OpenChallengePage_Click;
            UIEventListener.Get(_exchangeTogUIToggle.gameObject).onClick = OpenExchangePage_Click;
            UIEventListener.Get(_recordTogUIToggle.gameObject).onClick = OpenRecordPage_Click;
            UIEventListener.Get(_rankTogUIToggle.gameObject).onClick = OpenRankPage_Click;
            UIEventListener.Get(_closeArenaUIButton.gameObject).onClick = CloseArenaPage_Click;

            UIEventListener.Get(_refreshButton.gameObject).onClick = RefreshChallengePage_Click;
            // Each challenge row has two click targets: the nested FightWithPlayer/Fighting object
            // starts a fight, and the row root (wired in the loop at the end) opens the opponent's
            // details.
            for (int i = 0; i < _challengeItems.Count(); i++)
            {
                UIEventListener.Get(_challengeItems[i].gameObject.transform.FindChild("FightWithPlayer/Fighting").gameObject).onClick = FightWithPlayerBtn_Click;
            }

            for (int i = 0; i < _exchangeItem.Count(); i++)
            {
                // In each shop row the exchangeBtn child buys the item and the row root opens the
                // detail popup.
                UIEventListener.Get(_exchangeItem[i].gameObject.transform.FindChild("exchangeBtn").gameObject).onClick = BuyExchangeItemBtn_Click;
                UIEventListener.Get(_exchangeItem[i].gameObject).onClick = ViewExchangeDetail_Click;
            }
            UIEventListener.Get(_exchangeRefreshBtnUIButton.gameObject).onClick = RefreshArenaShopBtn_Click;
            UIEventListener.Get(_exchangeAwardEnterBtn.gameObject).onClick = ExchangeAwardEnterBtn_Click;
            foreach (var arenaItems in _challengeItems)
            {
                UIEventListener.Get(arenaItems.gameObject).onClick = ChallengeItem_Click;
            }
        }

        private void InitValue()
        {
            _arenaAwardDescItemGameObject = new List<GameObject>();
            _residueTimesUILabel.text = "今日剩余挑战次数：".@_();
            _challengeUILabel.text = "挑战".@_();
            _exchangeUILabel.text = "兑换".@_();
            _recordUILabel.text = "记录".@_();
            _rankUIlabel.text = "排名奖".@_();

            _refreshButtonLabel.text = "换一批".@_();
            _exchangeNoticeUILabel.text = "下次刷新时间：".@_();
            _exchangeAwardEnterBtnLabel.text = "确定".@_();
            _awardNotice.text = "每日[ff0000]22:00[-]结算排名奖励".@_();
            _personalAwardLabel.text = "排名奖励".@_();
            _rankContentRankLabel.text = "名次".@_();
            _rankContentAwardLabel.text = "奖励".@_();
            _pageState = ArenaTabsState.Challenge;
        }

        private void InitPage()
        {
            // Both the challenge and rank tabs list the personal information panel, so it shows
            // with either of them; the exchange and record tabs list only their own content.
            _challengeTogUIToggledObjects.activate = new List<GameObject>() { _challengeContent, _personalInformation };
            _exchangeTogUIToggledObjects.activate = new List<GameObject>() { _exchangeContent };
            _recordTogUIToggledObjects.activate = new List<GameObject>() { _recordContent };
            _rankTogUIToggledObjects.activate = new List<GameObject>() { _rankContent, _personalInformation };

            // Whatever state the toggles were saved with, the window opens on the challenge
            // content with every other page and the award popup hidden.
            _challengeTogUIToggle.startsActive = true;
            _challengeContent.SetActive(true);
            _exchangeContent.SetActive(false);
            _recordContent.SetActive(false);
            _rankContent.SetActive(false);
            _exchangeAwardPage.SetActive(false);

            // LoadPhoto answers asynchronously; SetPlayerAvatarIcon receives the texture later.
            LoadCurrentPlayerIcon();
        }

        /// <summary>
        /// Each handler added here is removed in OnDestroyInternal; adding them twice without
        /// removal would make every callback run twice.
        /// </summary>
        private void AddEvent()
        {
            _wcieChallengeGrid.ItemUpdateEvent += ItemUpdateChallengeList;
            _wcieRecordGrid.ItemUpdateEvent += ItemUpdateRecordList;
            _wcieExchangeGrid.ItemUpdateEvent += ItemUpdateAreanShopList;
            EventCenter.LogicEvents.PlayerHonorChanged += UpdateHonor;
        }

        private void LoadCurrentPlayerIcon()
        {
            // Asks for the current player's photo by id, avatar icon id and upload time; the
            // callback receives the texture and whether it came from the cache.
            SingletonMonoBehaviourBase<UpLoadFileManager>.Instance.LoadPhoto(SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.Id, SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.AvatarIconId, SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.UploadAvatarTime, SetPlayerAvatarIcon);
        }

        private void SetPlayerAvatarIcon(Texture2D tex, bool iscache)
        {
            _currentPlayerIconCache = tex;
            _avatarUITexture.mainTexture = _currentPlayerIconCache;
            _isCachePlayerIconTex = iscache;
        }

        /// <summary>
        /// Handler for PlayerHonorChanged. It reads honor straight from ArenaLogic.ArenaInfo rather
        /// than from the _serverArenaInfo snapshot, so it does not depend on a recent request.
        /// </summary>
        private void UpdateHonor()
        {
            _personalHonor.text = string.Format("当前荣誉 {0}".@_(), SingletonMonoBehaviourBase<GameManager>.Instance.ArenaLogic.ArenaInfo.Honor);
        }

        private IEnumerator CoSendArenaRequestToServerOnLoad()
        {
            // StartCoroutine<GameErrorCode> wraps the request so its result can be read from
            // ReturnValue once ActualCoroutine has finished.
            var co = StartCoroutine<GameErrorCode>(SingletonMonoBehaviourBase<GameManager>.Instance.ArenaLogic.CoSendArenaRequestToServer());
            yield return co.ActualCoroutine;
            if (co.ReturnValue == GameErrorCode.Success)
            {
                // On success only the data is stored; the page itself is drawn later by
                // InitChallengePage from OnStartInternal.
                SetChallengeListData();
            }
            else
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(GameLogic.GetGameErrorCodeString(co.ReturnValue), 2f);
                // CancelLoad aborts opening the window, so OnStartInternal never reads the missing
                // arena data.
                CancelLoad();
                yield break;
            }
        }

        /// <summary>
        /// Copies the opponent dictionary's values, then stores the arena info snapshot that the
        /// personal panel reads.
        /// </summary>
        private void SetChallengeListData()
        {
            _serverArenaEnemys.Clear();

            foreach (var template in GameLogic.ArenaLogic.ArenaEnemys)
            {
                _serverArenaEnemys.Add(template.Value);
            }
            // Subtracting ranks sorts in ascending order: opponents ranked 7, 2 and 4 end up as 2,
            // 4, 7, so the best-ranked opponent is row 0.
            _serverArenaEnemys.Sort((leftPlayer, rightPlayer) => leftPlayer.ArenaRank - rightPlayer.ArenaRank);
            _serverArenaInfo = GameLogic.ArenaLogic.ArenaInfo;
        }

        /// <summary>
        /// Empties the grid, fills the personal panel from _serverArenaInfo and the daily reward
        /// for its rank, then sizes the grid to the opponent count so rows are redrawn from the new
        /// list.
        /// </summary>
        private void InitChallengePage()
        {
            _wcieChallengeGrid.Init(0);
            _personalName.text = SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.Name;
            _personalRank.text = string.Format("排名 {0}".@_(), _serverArenaInfo.Rank);
            _personalHonor.text = string.Format("当前荣誉 {0}".@_(), _serverArenaInfo.Honor.ToString());

            // The daily reward template for the player's current rank gives the diamond and honor
            // amounts, and GetArenaAwardWeekDay picks the item shown as "description xcount".
            ArenaDailyTemplate temp = GameLogic.ArenaLogic.GetArenaDailyTemplate(_serverArenaInfo.Rank);
            _awardDiamonCount.text = temp.RealMoney.ToString();
            _awardHonorCount.text = temp.Honor.ToString();
            var arenaAward = GameLogic.ArenaLogic.GetArenaAwardWeekDay(temp);
            _awardItemDes.text = string.Format("{0} x{1}", arenaAward.Description, arenaAward.ItemCount);

            _residueTimesUILabel.gameObject.SetActive(true);
            // Free challenges left are MaxFreeFightWithPlayerCount minus FightCountOfToday; if the
            // maximum were 5 and 3 fights had been used, the label would show 2.
            _residueTimesUILabel.text = string.Format("今日剩余挑战次数：[f70200]{0}[-]次".@_(), (CoreSetting.MaxFreeFightWithPlayerCount - _serverArenaInfo.FightCountOfToday));
            _wcieChallengeGrid.Init(_serverArenaEnemys.Count);
        }

        private void SetFormationsIcon(int pokemonsCount)
        {
            int curIndex = 0;
            for (int i = 0; i < pokemonsCount; i++)
            {
                var pokemonIcon = SingletonMonoBehaviourBase<GameManager>.Instance.ArenaLogic.GetPokemonTempByTemplateId(_pokemons[i].TemplateId);
                StartCoroutine(ColoadPokemonIcon(pokemonIcon.PictureLittle, _defenseItemIconUITexture[i]));
                _defenseItemIconUITexture[curIndex].gameObject.SetActive(true);
                curIndex++;
            }
            for (; curIndex < 3; curIndex++)
            {
                _defenseItemIconUITexture[curIndex].mainTexture = null;
                _defenseItemIconUITexture[curIndex].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Loads a texture asset by id through ResourceManager; the load callback only captures the
        /// loaded object, which is then put on the given widget.
        /// </summary>
        private IEnumerator ColoadPokemonIcon(string assetId, UITexture icon)
        {
            Texture2D tex = null;
            yield return StartCoroutine(SingletonMonoBehaviourBase<ResourceManager>.Instance.CoLoadResource<Texture2D, string>(assetId, (id, o, v, result, data) => { tex = o; }));
            icon.mainTexture = tex;
        }
        /// <summary>
        /// Grid callback for one recycled cell. A negative itemIndex means the cell holds no data
        /// and is left as is; otherwise the row takes the opponent at that index and its avatar
        /// load starts.
        /// </summary>
        private void ItemUpdateChallengeList(int cellIndex, int itemIndex)
        {
            if (itemIndex < 0)
            {
                return;
            }
            var item = _wcieChallengeGrid.GetChildItem(cellIndex).GetComponent<ArenaItems>();
            item.UpdateData(_serverArenaEnemys[itemIndex], true);

            CoLoadFightPlayersIcon(item.EnemyInfo, false, itemIndex, cellIndex);
        }

        /// <summary>
        /// Opens the player detail window as a child of this UI. It passes whether the opponent is
        /// on the blacklist, whether they are online at calculated server time, and whether they
        /// are the current player.
        /// </summary>
        private void ChallengeItem_Click(GameObject go)
        {
            var arenaItems = go.GetComponent<ArenaItems>();

            var para = new ViewPlayerDetailParameter()
            {
                IsInBlackList = SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.Blacklist.Contains(arenaItems.EnemyInfo.Id),
                IsOnline = arenaItems.EnemyInfo.IsOnline(SingletonMonoBehaviourBase<GameManager>.Instance.ServerTimerLogic.GetCaculatedServerTime()),
                IsSelf = SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.Id == arenaItems.EnemyInfo.Id,
                Player = arenaItems.EnemyInfo,
                IsViewAttackInfo = false
            };
            StartCoroutine(SingletonMonoBehaviourBase<UIManager>.Instance.CoShowUI("UI_ViewPlayerDetails", this, para));
        }

        /// <summary>
        /// Not a coroutine: it starts LoadPhoto and carries the row's itemIndex and cellIndex into
        /// the callback so the result can be checked against the cell.
        /// </summary>
        private void CoLoadFightPlayersIcon(BasePlayer player, bool useGrayShader, int itemIndex, int cellIndex)
        {
            SingletonMonoBehaviourBase<UpLoadFileManager>.Instance.LoadPhoto(player.Id, player.AvatarIconId, player.UploadAvatarTime, (texture, isCache) =>
            {
                LoadFightPlayerIconCallback(itemIndex, cellIndex, texture, isCache);
            });
        }

        /// <summary>
        /// Cells are reused while scrolling, so when the photo arrives the cell may already show
        /// another opponent. If the cell's current itemIndex differs, the texture is dropped;
        /// otherwise it is kept for release by its cache flag and set on the row.
        /// </summary>
        private void LoadFightPlayerIconCallback(int itemIndex, int cellIndex, Texture2D tex, bool iscache)
        {
            if (_wcieChallengeGrid.GetItemIndexByCell(cellIndex) != itemIndex)
            {
                DebugLog.LogDebug("Has move out of window");
                return;
            }

            if (iscache)
            {
                _cacheIcon.Add(tex);
            }
            else
            {
                _notCacheIcon.Add(tex);
            }

            var arenaItems = _wcieChallengeGrid.GetChildItem(cellIndex).GetComponent<ArenaItems>();
            arenaItems.SetIcon(tex);
        }

        /// <summary>
        /// Returning to the challenge tab fetches the arena data again. The grid stays empty until
        /// the request succeeds and InitChallengePage rebuilds it, and on failure it stays empty
        /// with a tip shown.
        /// </summary>
        private void OpenChallengePage_Click(GameObject go)
        {
            if (_pageState == ArenaTabsState.Challenge)
            {
                return;
            }

            _pageState = ArenaTabsState.Challenge;
            _wcieChallengeGrid.Init(0);
            StartCoroutine(CoSendArenaRequestToServerOpenChallengePage(InitChallengePage));
        }

        /// <summary>
        /// Shared by the tab switch and the refresh button. On success the opponent list is
        /// reloaded and the callback, if not null, redraws the page.
        /// </summary>
        private IEnumerator CoSendArenaRequestToServerOpenChallengePage(Action initChallengePageCallback)
        {
            var co = StartCoroutine<GameErrorCode>(SingletonMonoBehaviourBase<GameManager>.Instance.ArenaLogic.CoSendArenaRequestToServer());
            yield return co.ActualCoroutine;
            if (co.ReturnValue == GameErrorCode.Success)
            {
                SetChallengeListData();
                if (initChallengePageCallback != null) initChallengePageCallback();
            }
            else
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(GameLogic.GetGameErrorCodeString(co.ReturnValue), 2f);
                yield break;
            }
        }

        /// <summary>
        /// Unlike the tab click this has no state guard, so each press sends a new request and
        /// empties the grid first.
        /// </summary>
        private void RefreshChallengePage_Click(GameObject go)
        {
            _wcieChallengeGrid.Init(0);
            StartCoroutine(CoSendArenaRequestToServerOpenChallengePage(InitChallengePage));
        }

        private void FightWithPlayerBtn_Click(GameObject go)
        {
            var _itemInfo = NGUITools.FindInParents<ArenaItems>(go);
            bool payForFight;
            // This check runs on the client before any server call. payForFight tells whether the
            // free attempts are used up and the fight would cost diamonds.
            var result = SingletonMonoBehaviourBase<GameManager>.Instance.ArenaLogic.CheckCanFightingWithPlayer(_itemInfo.EnemyInfo, out payForFight);
            if (result == GameErrorCode.Success)
            {
                if (payForFight)
                {
                    var needMoney = SingletonMonoBehaviourBase<GameManager>.Instance.ArenaLogic.FightingNeedMoney();
                    // A paid fight first asks for confirmation, showing the cost from
                    // FightingNeedMoney; only the confirm button continues, and cancel does
                    // nothing.
                    SingletonMonoBehaviourBase<UIManager>.Instance.ShowMessageBox("友情提示".@_(), string.Format("挑战次数不足，\n是否消耗{0}钻石继续挑战？".@_(), needMoney), "确定".@_(), "取消".@_(), false, false, false, () =>
                    {
                        EnterFightingPayMoney(_itemInfo.EnemyInfo.Id);
                    }, null);
                }
                else
                {
                    StartCoroutine(CoFightWithPlayer(_itemInfo.EnemyInfo.Id, false));
                }
            }
            else
            {
                // Any result other than Success shows the reason text for that code, and no fight
                // request is sent.
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowMessageBox("友情提示".@_(), string.Format("无法挑战该玩家，{0}".@_(), SingletonMonoBehaviourBase<GameManager>.Instance.GetGameErrorCodeString(result)), "确定".@_(), string.Empty.@_(), true, true, false, null, null);
            }
        }

        private void EnterFightingPayMoney(Guid enemyid)
        {
            StartCoroutine(CoFightWithPlayer(enemyid, true));
        }

        /// <summary>
        /// Asks the server to start the fight; on success it switches to the fight UI.
        /// GotoFightingScene only starts a coroutine, so for a paid fight FightingWithPlayer(true)
        /// runs before the fight UI has finished opening.
        /// </summary>
        private IEnumerator CoFightWithPlayer(Guid enemyid, bool needCostRealMoney)
        {
            var co = StartCoroutine<GameErrorCode>(SingletonMonoBehaviourBase<GameManager>.Instance.ArenaLogic.CoFightWithPlayer(enemyid));
            yield return co.ActualCoroutine;
            if (co.ReturnValue == GameErrorCode.Success)
            {
                GotoFightingScene();
                if (needCostRealMoney)
                {
                    SingletonMonoBehaviourBase<GameManager>.Instance.ArenaLogic.FightingWithPlayer(needCostRealMoney);
                }
            }
            else
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(GameLogic.GetGameErrorCodeString(co.ReturnValue), 2f);
                yield break;
            }
        }

        private void MoneyNotEnoughMsgBox()
        {
            SingletonMonoBehaviourBase<UIManager>.Instance.ShowMessageBox("友情提示".@_(), "钻石不足，是否去充值".@_(), "充值".@_(), "取消".@_(), false, false, false, GotoShopScene, null);
        }

        private void GotoShopScene()
        {
            StartCoroutine(CoShowShopUI());
        }

        private IEnumerator CoShowShopUI()
        {
            yield return StartCoroutine(Manager.CoShowUI("UI_Shop", Parent));
            SingletonMonoBehaviourBase<UIManager>.Instance.HideUI(Id);
        }

        private void GotoFightingScene()
        {
            StartCoroutine(CoShowFightUI());
        }

        /// <summary>
        /// Waits until UI_Fight is shown under the same parent before hiding this window, so the
        /// arena is never hidden before the fight view exists.
        /// </summary>
        private IEnumerator CoShowFightUI()
        {
            yield return StartCoroutine(Manager.CoShowUI("UI_Fight", Parent));
            SingletonMonoBehaviourBase<UIManager>.Instance.HideUI(Id);
        }

        /// <summary>
        /// Hides the remaining-challenges label, which the shop does not use, and empties the shop
        /// grid while the shop is requested.
        /// </summary>
        private void OpenExchangePage_Click(GameObject go)
        {
            if (_pageState == ArenaTabsState.Exchange)
            {
                return;
            }

            _pageState = ArenaTabsState.Exchange;
            _residueTimesUILabel.gameObject.SetActive(false);
            _wcieExchangeGrid.Init(0);
            StartCoroutine(CoOpenArenaShop());
        }

        /// <summary>
        /// On success it copies the shop data and redraws the page, which also arms the refresh
        /// timer.
        /// </summary>
        private IEnumerator CoOpenArenaShop()
        {
            var co = StartCoroutine<GameErrorCode>(SingletonMonoBehaviourBase<GameManager>.Instance.ArenaLogic.CoRequestOpenArenaShop());
            yield return co.ActualCoroutine;
            if (co.ReturnValue == GameErrorCode.Success)
            {
                SetArenaShopData();
                InitArenaShopPage();
            }
            else
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(GameLogic.GetGameErrorCodeString(co.ReturnValue), 2f);
                yield break;
            }
        }

        private void SetArenaShopData()
        {
            _serverArenaShop.Clear();
            // The next refresh time is computed from calculated server time before the items are
            // copied; the rows follow the enumeration order of ShopItems.
            _nextRefreshTime = SingletonMonoBehaviourBase<GameManager>.Instance.ArenaLogic.GetNextRefreshShopTime(SingletonMonoBehaviourBase<GameManager>.Instance.ServerTimerLogic.GetCaculatedServerTime());

            foreach (var item in GameLogic.ArenaLogic.AenaShopInfo.ShopItems)
            {
                _serverArenaShop.Add(item.Value);
            }
        }

        private void InitArenaShopPage()
        {
            // Only the hour is shown, so a refresh due at 21:00 reads as 21.
            _exchangeNoticeUILabel.text = string.Format("下次刷新时间：{0}点".@_(), _nextRefreshTime.Hour);
            _wcieExchangeGrid.Init(_serverArenaShop.Count);
            // Cancelling before registering keeps one timer even though this runs on every shop
            // open and every refresh. The new timer first fires at _nextRefreshTime and then every
            // 24 hours.
            SingletonMonoBehaviourBase<GameManager>.Instance.ServerTimerLogic.CancelEvent(_autoRefreshEventId);
            _autoRefreshEventId = SingletonMonoBehaviourBase<GameManager>.Instance.ServerTimerLogic.RegisterServerTimerEvent(_nextRefreshTime, new TimeSpan(1, 0, 0, 0), AutoRefreshShop);
        }

        /// <summary>
        /// Timer callback: empties the grid and asks for the refreshed shop; on success
        /// InitArenaShopPage replaces the timer with one based on the new next time.
        /// </summary>
        private void AutoRefreshShop()
        {
            _wcieExchangeGrid.Init(0);
            StartCoroutine(CoAutoRefreshShop());
        }

        private IEnumerator CoAutoRefreshShop()
        {
            var co = StartCoroutine<GameErrorCode>(SingletonMonoBehaviourBase<GameManager>.Instance.ArenaLogic.CoRequestAutoRefreshArenaShop());
            yield return co.ActualCoroutine;
            if (co.ReturnValue == GameErrorCode.Success)
            {
                SetArenaShopData();
                InitArenaShopPage();
            }
            else
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(GameLogic.GetGameErrorCodeString(co.ReturnValue), 2f);
                yield break;
            }
        }

        /// <summary>
        /// Same recycled-cell pattern as the challenge list: fill the row from _serverArenaShop,
        /// then load its icon from the template id.
        /// </summary>
        private void ItemUpdateAreanShopList(int cellIndex, int itemIndex)
        {
            if (itemIndex < 0)
            {
                return;
            }
            var item = _wcieExchangeGrid.GetChildItem(cellIndex).GetComponent<ExchangeItem>();
            item.UpdateData(_serverArenaShop[itemIndex]);
            StartCoroutine(CoLoadAreanShopIcon(ArenaOperations.GetItemOrPokemonIconByTempId(item.ShopInfo.TemplateId), false, itemIndex, cellIndex));
        }

        private IEnumerator CoLoadAreanShopIcon(string assetId, bool useGrayShader, int itemIndex, int cellIndex)
        {
            // A null asset id leaves the row without an icon.
            if (assetId == null) yield break;
            Texture2D tex = null;
            yield return StartCoroutine(SingletonMonoBehaviourBase<ResourceManager>.Instance.CoLoadResource<Texture2D, string>(assetId, (id, o, v, result, data) => { tex = o; }));

            // The resource load may finish after scrolling has reused the cell; in that case the
            // texture is not applied, so it cannot land on another item's row.
            if (_wcieExchangeGrid.GetItemIndexByCell(cellIndex) != itemIndex)
            {
                DebugLog.LogDebug("Has move out of window");
                yield break;
            }

            var item = _wcieExchangeGrid.GetChildItem(cellIndex).GetComponent<ExchangeItem>();
            item.SetIcon(tex);
        }

        /// <summary>
        /// Only two results are handled. Not enough honor shows a tip. Success sends the purchase
        /// and at once marks the slot sold and disables its button, without waiting for
        /// BuyArenaShopItemResult. Any other code does nothing.
        /// </summary>
        private void BuyExchangeItemBtn_Click(GameObject go)
        {
            var exchangeItem = NGUITools.FindInParents<ExchangeItem>(go);
            var result = SingletonMonoBehaviourBase<GameManager>.Instance.ArenaLogic.CheckCanBuyArenaShopItem(exchangeItem.ShopInfo.Slot);
            switch (result)
            {
                case GameErrorCode.NotEnoughArenaHonorToBuyItems:
                    SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox("荣誉点数不足，请努力积累。".@_(), 2f);
                    break;
                case GameErrorCode.Success:
                    SingletonMonoBehaviourBase<GameManager>.Instance.ArenaLogic.BuyArenaItemFromShop(exchangeItem.ShopInfo.Slot, BuyArenaShopItemResult);
                    exchangeItem.ShopInfo.HaveBeenSold = true;
                    exchangeItem.SetButton(false);
                    break;
            }
        }

        /// <summary>
        /// Fills the detail popup from the row's template. A Pokemon shows its little picture and
        /// rarity stars; an item shows its picture with zero stars. Both get a border coloured by
        /// rarity, and then the popup is shown.
        /// </summary>
        private void ViewExchangeDetail_Click(GameObject go)
        {
            var exchangeItem = NGUITools.FindInParents<ExchangeItem>(go);
            var tempId = exchangeItem.GetShopTemplateItemId(exchangeItem.ShopInfo.TemplateId);
            if (exchangeItem.IsPokemon)
            {
                var pokemon = ArenaOperations.GetPokemonByTempId(tempId);
                _exchangeAwardName.text = pokemon.Name;
                _exchangeAwardDescription.text = pokemon.Description;
                StartCoroutine(ColoadPokemonIcon(pokemon.PictureLittle, _exchangeAwardIcon));
                CommonUtility.SetSpriteListEnable(_exchangeAwardStarList, exchangeItem.GetItemOrPokemonRarityByTempId(pokemon.Id));
            }
            else
            {
                var item = ArenaOperations.GetPokemonItemByTempId(tempId);
                _exchangeAwardName.text = item.Name;
                _exchangeAwardDescription.text = item.Discribe;
                StartCoroutine(ColoadPokemonIcon(item.Picture, _exchangeAwardIcon));
                CommonUtility.SetSpriteListEnable(_exchangeAwardStarList, 0);
            }
            CommonUtility.SetBorderColor(HSBShader, _exchangeAwardIconBorderTexture, _exchangeAwardIconBorderSprite, exchangeItem.GetItemOrPokemonRarityByTempId(tempId));
            _exchangeAwardPage.SetActive(true);
        }

        /// <summary>
        /// Purchase callback; it only reports the outcome, because the row was already marked sold
        /// when the request was sent.
        /// </summary>
        private void BuyArenaShopItemResult(GameErrorCode err)
        {
            if (err == GameErrorCode.Success)
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox("兑换成功！", 2f);
            }
            else
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 2f);
            }
        }

        /// <summary>
        /// Clears the popup icon before hiding it; ViewExchangeDetail sets a new icon only after
        /// its load finishes.
        /// </summary>
        private void ExchangeAwardEnterBtn_Click(GameObject go)
        {
            _exchangeAwardIcon.mainTexture = null;
            _exchangeAwardPage.SetActive(false);
        }

        /// <summary>
        /// Asks for confirmation first, showing the honor cost from GetManualRefreshNeedMoney; the
        /// refresh check runs only if the player confirms.
        /// </summary>
        private void RefreshArenaShopBtn_Click(GameObject go)
        {
            SingletonMonoBehaviourBase<UIManager>.Instance.ShowMessageBox("友情提示".@_(), string.Format("是否花费{0}荣誉刷新商店？".@_(), SingletonMonoBehaviourBase<GameManager>.Instance.ArenaLogic.GetManualRefreshNeedMoney()), "确定".@_(), "取消".@_(), false, false, false, RefreshMsgBoxCallback, null);
        }

        /// <summary>
        /// Only insufficient honor and success are handled; any other result closes with no
        /// message.
        /// </summary>
        private void RefreshMsgBoxCallback()
        {
            var canRefreshShop = SingletonMonoBehaviourBase<GameManager>.Instance.ArenaLogic.CheckCanManualRefreshShop();
            switch (canRefreshShop)
            {
                case GameErrorCode.NotEnoughArenaHonorToRefreshShopItems:
                    SingletonMonoBehaviourBase<UIManager>.Instance.ShowMessageBox("友情提示".@_(), "荣誉不足".@_(), "关闭".@_(), string.Empty, true, true, true, null, null);
                    break;
                case GameErrorCode.Success:
                    StartCoroutine(CoManualRefreshArenaShop());
                    break;
            }
        }

        /// <summary>
        /// On success it redraws the grid from the new items but does not change the notice label
        /// or the timer.
        /// </summary>
        private IEnumerator CoManualRefreshArenaShop()
        {
            var co = StartCoroutine<GameErrorCode>(SingletonMonoBehaviourBase<GameManager>.Instance.ArenaLogic.CoRequestManualRefreshArenaShop());
            yield return co.ActualCoroutine;
            if (co.ReturnValue == GameErrorCode.Success)
            {
                SetArenaShopData();
                _wcieExchangeGrid.Init(_serverArenaShop.Count);
            }
            else
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(GameLogic.GetGameErrorCodeString(co.ReturnValue), 2f);
                yield break;
            }
        }

        /// <summary>
        /// Empties the record grid and fetches the records; the request is given
        /// SetFightingRecordList as its callback, and InitRecordPage runs only when the request
        /// returns Success.
        /// </summary>
        private void OpenRecordPage_Click(GameObject go)
        {
            if (_pageState == ArenaTabsState.Record)
            {
                return;
            }
            _pageState = ArenaTabsState.Record;
            _wcieRecordGrid.Init(0);
            StartCoroutine(CoGetFightRecords());
        }

        private IEnumerator CoGetFightRecords()
        {
            var co = StartCoroutine<GameErrorCode>(SingletonMonoBehaviourBase<GameManager>.Instance.ArenaLogic.CoGetFightRecords(SetFightingRecordList));
            yield return co.ActualCoroutine;
            if (co.ReturnValue == GameErrorCode.Success)
            {
                InitRecordPage();
            }
            else
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(GameLogic.GetGameErrorCodeString(co.ReturnValue), 2f);
                yield break;
            }
        }

        /// <summary>
        /// Sizes the grid to the stored records and shows today's defence totals in the shared
        /// label, which the shop and rank tabs hide.
        /// </summary>
        private void InitRecordPage()
        {
            _wcieRecordGrid.Init(_serverFightingRecord.Count);
            _residueTimesUILabel.gameObject.SetActive(true);
            _residueTimesUILabel.text = string.Format("[f70200]今日遭到了{0}次挑战，成功抵御对手{1}次[-]".@_(), todayFightCount, TodayWinFightCount);
        }

        /// <summary>
        /// Record rows reuse ArenaItems and load the avatar of each record's Enemy, with the same
        /// check against reused cells.
        /// </summary>
        private void ItemUpdateRecordList(int cellIndex, int itemIndex)
        {
            if (itemIndex < 0)
            {
                return;
            }

            var item = _wcieRecordGrid.GetChildItem(cellIndex).GetComponent<ArenaItems>();
            item.UpdateDataRecordMsg(_serverFightingRecord[itemIndex]);
            CoLoadRecordPlayersIcon(item.RecordInfo.Enemy, false, itemIndex, cellIndex);
        }

        private void CoLoadRecordPlayersIcon(BasePlayerEntity player, bool useGrayShader, int itemIndex, int cellIndex)
        {
            SingletonMonoBehaviourBase<UpLoadFileManager>.Instance.LoadPhoto(player.Id, player.AvatarIconId, player.UploadAvatarTime, (texture, iscache) =>
            {
                LoaeRecordPlayerIconCallback(itemIndex, cellIndex, texture, iscache);
            });
        }
        private void LoaeRecordPlayerIconCallback(int itemIndex, int cellIndex, Texture2D tex, bool iscache)
        {
            // If the cell now shows another record the texture is dropped, just as in
            // LoadFightPlayerIconCallback.
            if (_wcieRecordGrid.GetItemIndexByCell(cellIndex) != itemIndex)
            {
                DebugLog.LogDebug("Has move out of window");
                return;
            }

            if (iscache)
            {
                _cacheIcon.Add(tex);
            }
            else
            {
                _notCacheIcon.Add(tex);
            }

            var arenaItems = _wcieRecordGrid.GetChildItem(cellIndex).GetComponent<ArenaItems>();
            arenaItems.SetIcon(tex);
        }

        /// <summary>
        /// Replaces the stored records with the new result, sorts them by Time ascending and
        /// recounts today's defences.
        /// </summary>
        private void SetFightingRecordList(List<FightWithPlayerEntity> result)
        {
            _serverFightingRecord.Clear();

            foreach (var item in result)
            {
                _serverFightingRecord.Add(item);
            }
            _serverFightingRecord.Sort((entity, playerEntity) => entity.Time.CompareTo(playerEntity.Time));

            // Minutes since midnight of calculated server time set the cutoff: at 10:30 it is 630.
            var today = SingletonMonoBehaviourBase<GameManager>.Instance.ServerTimerLogic.GetCaculatedServerTime();
            var todayZero = new DateTime(today.Year, today.Month, today.Day);
            var todayTimeSpan = today.Subtract(todayZero).TotalMinutes;
            todayFightCount = 0;
            TodayWinFightCount = 0;
            foreach (var item in _serverFightingRecord)
            {
                // Only records where the player was not the attacker count. Time is compared as
                // minutes against the cutoff, so at 10:30 a record with Time of 2 hours (120)
                // counts and one of 12 hours (720) does not; a counted record that IsWin also adds
                // to the win total.
                if (item.Time.TotalMinutes < todayTimeSpan && !item.IsAttacker)
                {
                    todayFightCount++;
                    if (item.IsWin)
                    {
                        TodayWinFightCount++;
                    }
                }
            }
        }

        private void ViewRecordDetailsBtn_Click(GameObject go)
        {
        }

        /// <summary>
        /// Rebuilds the rank reward list each time the tab is entered. Earlier rows are destroyed,
        /// one row is made for each cached ArenaDailyTemplate, then the grid lays them out and the
        /// scroll view goes back to its start.
        /// </summary>
        private void OpenRankPage_Click(GameObject go)
        {
            if (_pageState == ArenaTabsState.Rank)
            {
                return;
            }
            _pageState = ArenaTabsState.Rank;
            if (_arenaAwardDescItemGameObject != null)
            {
                DestroyNewItemGameObject(_arenaAwardDescItemGameObject);
            }
            _residueTimesUILabel.gameObject.SetActive(false);
            var awards = SingletonMonoBehaviourBase<TemplateManager>.Instance.FindTemplateFromCache<ArenaDailyTemplate>();
            foreach (var di in awards)
            {
                var awardGo =
                    Instantiate(ArenaAwardDescPrefab) as GameObject;
                // Setting transform.parent keeps the object's world scale, so the local scale is
                // reset to one to match the grid.
                awardGo.transform.parent = _rankContentGrid.transform;
                awardGo.transform.localScale = Vector3.one;
                var arenaAwardDescription = awardGo.GetComponent<ArenaAwardDescription>();
                arenaAwardDescription.UpdateData(di);
                _arenaAwardDescItemGameObject.Add(awardGo);
            }
            _rankContentGrid.Reposition();
            _rankContentScrollView.ResetPosition();
        }

        /// <summary>
        /// Returns at once for an empty list. Destroy takes effect only at the end of the frame, so
        /// each object is deactivated first to vanish straight away; the list is then cleared so it
        /// can be refilled.
        /// </summary>
        private void DestroyNewItemGameObject(List<GameObject> listGo)
        {
            if (listGo.Count == 0)
            {
                return;
            }
            for (int i = 0; i < listGo.Count; i++)
            {
                listGo[i].SetActive(false);
                Destroy(listGo[i]);
            }
            listGo.Clear();
        }

        /// <summary>
        /// Hides this window through UIManager by its Id.
        /// </summary>
        private void CloseArenaPage_Click(GameObject go)
        {
            SingletonMonoBehaviourBase<UIManager>.Instance.HideUI(Id);
        }
    }
#pragma warning restore 0414
}
