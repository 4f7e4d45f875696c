/*
 * Drives the friend screen's four tabs: the friend list, the fruit tree, adding friends
 * (recommendations, incoming requests and search) and the blacklist. It sends requests through
 * FriendOperations and draws the results into NGUI widgets. Setup runs in a fixed order:
 * InitializeComponents finds the widgets and wires the click handlers, CoOnLoad fetches the friend
 * list and then the player's own tree, and OnStartInternal fills the first page from that data.
 * Most server requests clear the shared _serverDataReadComplete flag, their callbacks set it
 * again, and coroutines poll it before redrawing. Friend lists use recycled wrap-content cells
 * whose icons load asynchronously, while the other rows are instantiated from prefabs and
 * destroyed on refresh or teardown.
 */
using Assets.Scripts.Platform;
using Assets.Scripts.UI.NGuiExtend;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using static Dalnolio.Pokemon.ServerClientShared.Core.OperatorBase;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using Entities = Dalnolio.Pokemon.ClientLibrary.Core.Entities;

namespace Assets.Scripts.UI.Friend
{
    /// <summary>
    /// Detail-view subclass that holds all friend-screen state. The page and sub-page enums below
    /// stop a tab or sub-tab that is already shown from being reloaded.
    /// </summary>
    class UIFriend : UIViewDetailsBase
    {
        public override bool NeedMainMenuMask
        {
            get
            {
                return true;
            }
        }
        
        /// <summary>
        /// Loads in two rounds, one after the other: the friend list first, then the player's own
        /// tree. Each round waits on _serverDataReadComplete by yielding one frame at a time.
        /// </summary>
        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            RequestMyFriendList();
          
            while (!_serverDataReadComplete)
            {
                yield return null;
            }
            // _networkIsConnect is cleared only in SetFriendListDataToUI's error branch, so a
            // failed friend list skips the tree request entirely.
            if (!_networkIsConnect)
            {
                yield break;
            }
            
            // RequestTreeMsgRefreshTreeFriend clears the flag itself before it starts the request.
            // The loop below therefore waits for the tree reply instead of passing straight
            // through on the true value left by the friend-list round.
            RequestTreeMsgRefreshTreeFriend();
            
            while (!_serverDataReadComplete)
            {
                yield return null;
            }
        }

        #region Declear

        /// <summary>
        /// Sprite names given to every fruit icon in _treeFruitList. SetTreeInfoToUI picks one of
        /// them from the tree's IsRipe value.
        /// </summary>
        private const string fruitIsRipe="ripe";
        private const string fruitIsNotRipe="notRipe";

        /// <summary>
        /// Icon textures returned by LoadPhoto, kept in two lists by the callback's cache flag.
        /// OnDestroyInternal releases each list through the matching ResourceManager call:
        /// DestroyCachedResource for cached textures and DestroyResource for the rest.
        /// </summary>
        private List<Texture2D> _cacheIcon = new List<Texture2D>();
        private List<Texture2D> _notCacheIcon = new List<Texture2D>(); 
        /// <summary>
        /// Tree currently drawn on the tree page, either the player's own or a friend's. The
        /// tree-info callbacks and SetTreeInfoToUI set it, and its Id is the target of watering and
        /// stealing.
        /// </summary>
        private Entities.Tree _CurrentTree;
        /// <summary>
        /// Id of the friend whose tree was last opened, either from the tree friend list or by the
        /// ripening countdown. It is passed to CheckCanStealTree.
        /// </summary>
        private Guid _currentViewFrientId;
        private FriendOperations _friendOperations;
        /// <summary>
        /// Private copy of FriendLogic.MyFriendsList. Each friend-list callback and the
        /// FriendListChanged handler rebuild it. The my-friend wrap content is sized from its Count
        /// and reads its cells from it.
        /// </summary>
        private List<Entities.Friend> _severDataMyFriendsList=new List<Entities.Friend>();
        /// <summary>
        /// Source list for the tree page's friend cells. SetTreeFriendListDataToUI stores the
        /// caller's list itself, not a copy.
        /// </summary>
        private List<Entities.Friend> _treeFriendsList = new List<Entities.Friend>(); 
        /// <summary>
        /// Seven fixed cell components under the my-friend grid, filled by name in InitGameObject.
        /// A cell index from the wrap content indexes this array.
        /// </summary>
        private MyFriendListItem[] _myFriendItem = new MyFriendListItem[7];
        /// <summary>
        /// InitGameObject replaces this list with every active TreeFriendItem under the tree friend
        /// grid, so the capacity of six given here does not carry over.
        /// </summary>
        private List<TreeFriendItem> _TreeFriendItem = new List<TreeFriendItem>(6);
        /// <summary>
        /// Tab currently shown. Each tab handler returns early when its own state is already set,
        /// so clicking the open tab sends no request.
        /// </summary>
        private FriendPageState _pageState;
        public enum FriendPageState
        {
            MyFriend,
            TreePage,
            AddFriend,
            Blacklist,
        }
        /// <summary>
        /// Sub-page of the add-friend tab. It guards the recommend and request toggles the same way
        /// _pageState guards the main tabs, and its values are also passed to
        /// AddFriendItem.SetItemInfo for each row built.
        /// </summary>
        private ApplyFriendState _applyFriendState;
        /// <summary>
        /// Rows instantiated for recommendations and for incoming requests. Each list is destroyed
        /// and cleared before its page is rebuilt.
        /// </summary>
        private List<GameObject> _addFriendItemGameObject;
        private List<GameObject> _applyFriendItemGameObjects;
        public enum ApplyFriendState
        {
            Recommend,
            Apply,
            Recent,
            Blacklist
        }
        /// <summary>
        /// Cleared only when the initial friend-list request fails. This tells CoOnLoad to stop
        /// before the tree request.
        /// </summary>
        private bool _networkIsConnect = true;
        /// <summary>
        /// Shared handshake flag. Request methods set it false, the matching callbacks set it true,
        /// and CoOnLoad and the WaitFor coroutines spin on it. It is a single bool, so when
        /// requests overlap, the first callback to arrive releases every waiter.
        /// </summary>
        private bool _serverDataReadComplete = false;
        /// <summary>
        /// Fruit sprites on the tree. InitGameObject replaces this list with the active UISprite
        /// components found under TreeContent/TreeFruitIcon.
        /// </summary>
        private List<UISprite> _treeFruitList = new List<UISprite>(5);
        #endregion
        
        #region UI Elements Acquire
        
        /// <summary>
        /// Panel on this view's root object, passed to FixPanelDepth when the request sub-page
        /// opens.
        /// </summary>
        private UIPanel _FriendPanel;
        #region Bottom Toggle Button
        private UIToggle _myFriendToggle;
        private UIToggle _treeToggle;
        private UIToggle _addFriendToggle;
        private UIToggle _blacklistToggle;
        /// <summary>
        /// Badge objects on the add-friend and tree tabs. They are shown when FriendLogic reports
        /// new applications or a ripe tree, and hidden when those are dealt with.
        /// </summary>
        private GameObject _tipHaveNewFriend;
        private GameObject _tipTreeRipe;
        
        //HardCode
        private UILabel _myFriendToggleLabel;
        private UILabel _treeToggleLabel;
        private UILabel _addFriendToggleLabel;
        private UILabel _blacklistToggleLabel;
        #endregion
        
        #region Content
        /// <summary>
        /// Tab content roots. InitPage lists each one in its toggle's UIToggledObjects, so
        /// selecting a tab shows its content.
        /// </summary>
        private GameObject MyFriendContent;
        private GameObject TreeContent;
        private GameObject AddFriendContent;
        private UIButton closeFriendUIButton;
        #endregion

        #region MyFriendContent
        /// <summary>
        /// Recycling grid for the friend list. It raises ItemUpdateEvent with a cell index and an
        /// item index whenever a cell must show a different friend.
        /// </summary>
        private UIWrapContentItemExt _wcieMyFriend;
        #endregion

        #region AddFriendContent

        #region Second Toggle

        /// <summary>
        /// Copy of FriendOperations.BeAppliedFriendsList, refreshed in GetApplyDataToUI.
        /// </summary>
        private List<ApplyFriend> _applyFriendList;

        private UIToggle _recommendToggle;
        private UILabel _recommendToggleLabel;
        private UIToggle _requestToggle;
        private UILabel _requestToggleLabel;
        #endregion
        #region SearchPage
        private UIButton _searchButton;
        private UILabel _searchButtonLabel;
        private UIButton _seachBackButton;
        private UILabel _seachBackButtonLabel;
        private UIScrollView _recommendScrollView;
        private UIScrollView _requestsScrollView;
        private UIGrid _recommendGrid;
        private UIGrid _requestGrid;
        /// <summary>
        /// Prefab for every recommendation, request, search-result and blacklist row. It is set on
        /// the component, not looked up in the hierarchy.
        /// </summary>
        public GameObject AddFriendItemPrefab;
        private UIButton _recommendOtherButton;
        private UILabel _recommendOtherBtnLabel;
        private UIInput _searchInput;
        private GameObject _searchResultPage;
        private GameObject _searchResultItemPos;
        /// <summary>
        /// Holds the single search-result row while the search page is open. SeachBackBtn_Click
        /// destroys it.
        /// </summary>
        private List<GameObject> _searchResultItem;
        #endregion

        #region BlackList
        /// <summary>
        /// Rows built for the blacklist page, destroyed and rebuilt on each GetBlacklist call.
        /// </summary>
        private List<GameObject> _blacklistItemGameObject;
        #endregion
        #endregion

        #region BlacklistPage

        private GameObject BlacklistContent;
        private UIScrollView _blacklistScrollView;
        
        private UIGrid _blacklistGrid;
        

        #endregion
        #region TreePageContent

        private UILabel _treeTittle;
      
        private UITexture _treeSprite;

        private UILabel _fruitLabel;
        private UISlider _fruitSlider;
        private UILabel _fruitSliderLabel;
        private UIButton _harvestButton;
        private UILabel _harvestBtnLabel;
        private UIButton _waterButton;
        private UILabel _waterBtnLabel;
        private UIButton _stealButton;
        private UILabel _stealBtnLabel;
        private UIButton _growthRecordButton;
        private UILabel _recordBtnLabel;
        private UIButton _myTreeButton;
        private UILabel _myTreeBtnLabel;
        //与MyFriendContent类似，使用UIWrapContent来自动加载与好友系统中已有好友数据相关的好友项
        //使用NGUi提供的一个“id”复用好友项内容（类似于数组覆盖）
        private UIWrapContentItemExt _wcieTreeFriend;
        private UILabel _remainRipeTime;
        /// <summary>
        /// Prefab for each line of the growth record list, instantiated under
        /// _growthRecordDetailsTable.
        /// </summary>
        public GameObject GrowthDetailsItemPrefab;
        private GameObject _growthRecordDetails;
        private UIScrollView _growthRecordDetailsScrollView;
        private UITable _growthRecordDetailsTable;
        private UIButton _growthRecordDetailsEnterButton;
        private UILabel _growthRecordDetailsBtnLabel;
        private UILabel _growthRecordDetailsHint;
        /// <summary>
        /// Record lines from the last GrowthRecordInfo call, destroyed before the next list is
        /// built.
        /// </summary>
        private List<GameObject> _growthRecordDetailsItemGoList;
        private UILabel _waterTip;
        private UILabel _surplusStealTimes;
        //升级Content
        private List<GameObject> _LevelUpContentItemsGoList;
        public GameObject LevelUpContentItemsPrefab;
        /// <summary>
        /// Popup reused for harvest results, steal results and the message shown after watering
        /// one's own tree. Its EnterButton closes it.
        /// </summary>
        private GameObject HarvestFruitDetails;
        private UILabel HarvestFruitContentUILabel;
        private UIButton EnterButtonUIButton;
        private UILabel FruitDetailsEnterButtonUILabel;
        /// <summary>
        /// Handle of the one-second ripening countdown registered with ServerTimerLogic. Guid.Empty
        /// means no countdown is running.
        /// </summary>
        private Guid _countdownTreeRipeEventGuid = Guid.Empty;
        //陪友果树剩余成熟时间
        private TimeSpan _currentTreeRipeTimeSpan;
        #endregion
        #endregion

        #region Initialize
        /// <summary>
        /// 1、初始化
        /// 2、添加UI事件分发
        /// 3、添加全局回调事件
        /// 4、初始化进入页面数据
        /// </summary>

        protected override void InitializeComponents()
        {
            InitGameObject();
            // Toggles that share a nonzero NGUI group act as radio buttons. The four bottom tabs
            // form one group and the two add-friend sub-tabs form another, so turning one on turns
            // its siblings off.
            _myFriendToggle.group = _treeToggle.group = _addFriendToggle.group = _blacklistToggle.group = 91;
            _recommendToggle.group = _requestToggle.group = 92;
            // Handlers are wired once here, after InitGameObject has found every button they
            // attach to.
            AddUIEventListener();
        }
        /// <summary>
        /// Runs after CoOnLoad, so _CurrentTree already holds the player's own tree when
        /// InitTreePageInfo draws it. InitPage must come before InitTreePageInfo, because InitPage
        /// hides TreeContent and the tree draw turns it back on. AddEvent comes before the friend
        /// list is bound, so the item update handler is already attached when the grid is
        /// initialised.
        /// </summary>
        protected override void OnStartInternal(IUIParameter param)
        {
            InitValue();
            InitPage();
            AddEvent();
            InitTreePageInfo();
            SetTreeFriendListDataToUI(GameLogic.FriendLogic.MyFriendsList);
        }
        /// <summary>
        /// Acquire field parameters
        /// </summary>
        private void InitGameObject()
        {
            // Every lookup below uses a fixed child path under this view's root. If an object in
            // the prefab is renamed or moved, FindChild returns null and the GetComponent call
            // that follows throws.
            _FriendPanel = gameObject.GetComponent<UIPanel>();
            closeFriendUIButton = gameObject.transform.FindChild("CloseButton").GetComponent<UIButton>();
            #region Bottom Toggle Button
            MyFriendContent = gameObject.transform.FindChild("MyFriendContent").gameObject;
            TreeContent = gameObject.transform.FindChild("TreeContent").gameObject;
            AddFriendContent = gameObject.transform.FindChild("AddFriendContent").gameObject;
            BlacklistContent = gameObject.transform.FindChild("BlacklistContent").gameObject;
            _myFriendToggle = gameObject.transform.FindChild("MyFriendTog").GetComponent<UIToggle>();
            _treeToggle = gameObject.transform.FindChild("TreeTog").GetComponent<UIToggle>();
            _addFriendToggle = gameObject.transform.FindChild("AddFriendTog").GetComponent<UIToggle>();
            _blacklistToggle = gameObject.transform.FindChild("BlacklistTog").GetComponent<UIToggle>();
            // Both badges are children named NoticeBG under their tab objects.
            _tipHaveNewFriend = _addFriendToggle.transform.FindChild("NoticeBG").gameObject;
            _tipTreeRipe = _treeToggle.transform.FindChild("NoticeBG").gameObject;

            _myFriendToggleLabel = gameObject.transform.FindChild("MyFriendTog/Label").GetComponent<UILabel>();
            _treeToggleLabel = gameObject.transform.FindChild("TreeTog/Label").GetComponent<UILabel>();
            _addFriendToggleLabel = gameObject.transform.FindChild("AddFriendTog/Label").GetComponent<UILabel>();
            _blacklistToggleLabel = gameObject.transform.FindChild("BlacklistTog/Label").GetComponent<UILabel>();
            #endregion

            #region AddFriendContent
            _recommendScrollView = gameObject.transform.FindChild("AddFriendContent/RecommendAndRequest/RecommendPage/Scroll View").GetComponent<UIScrollView>();
            _requestsScrollView = gameObject.transform.FindChild("AddFriendContent/RecommendAndRequest/RequestPage/Scroll View").GetComponent<UIScrollView>();
            _recommendGrid = gameObject.transform.FindChild("AddFriendContent/RecommendAndRequest/RecommendPage/Scroll View/Grid").GetComponent<UIGrid>();

            _requestGrid = gameObject.transform.FindChild("AddFriendContent/RecommendAndRequest/RequestPage/Scroll View/Grid").GetComponent<UIGrid>();

            _recommendToggle = gameObject.transform.FindChild("AddFriendContent/RecommendAndRequest/RecommendTog").GetComponent<UIToggle>();
            _recommendToggleLabel = _recommendToggle.transform.FindChild("Label").GetComponent<UILabel>();
            _requestToggle = gameObject.transform.FindChild("AddFriendContent/RecommendAndRequest/RequestTog").GetComponent<UIToggle>();
            _requestToggleLabel = _requestToggle.transform.FindChild("Label").GetComponent<UILabel>();

            _searchButton = AddFriendContent.transform.FindChild("SearchButton").GetComponent<UIButton>();
            _searchButtonLabel = _searchButton.transform.FindChild("Label").GetComponent<UILabel>();
            _seachBackButton = AddFriendContent.transform.FindChild("SearchBackButton").GetComponent<UIButton>();
            _seachBackButtonLabel = _seachBackButton.transform.FindChild("Label").GetComponent<UILabel>();
            _searchResultPage = AddFriendContent.transform.FindChild("SearchResultPage").gameObject;
            _searchResultItemPos = _searchResultPage.transform.FindChild("ItemPos").gameObject;

            _recommendOtherButton = AddFriendContent.transform.FindChild("RecommendAndRequest/RecommendOtherButton").GetComponent<UIButton>();
            _recommendOtherBtnLabel = _recommendOtherButton.transform.FindChild("Label").GetComponent<UILabel>();
            _searchInput = AddFriendContent.transform.FindChild("SearchInput").GetComponent<UIInput>();


            #endregion

            #region MyFriendContent
            _wcieMyFriend = gameObject.transform.FindChild("MyFriendContent/Scroll View/Grid").GetComponent<UIWrapContentItemExt>();
            // Cells are found by name, one per array slot. The grid must have all seven children,
            // because AddUIEventListener's loop reaches each slot.
            _myFriendItem[0] = _wcieMyFriend.gameObject.transform.FindChild("MyFriendItem1").GetComponent<MyFriendListItem>();
            _myFriendItem[1] = _wcieMyFriend.gameObject.transform.FindChild("MyFriendItem2").GetComponent<MyFriendListItem>();
            _myFriendItem[2] = _wcieMyFriend.gameObject.transform.FindChild("MyFriendItem3").GetComponent<MyFriendListItem>();
            _myFriendItem[3] = _wcieMyFriend.gameObject.transform.FindChild("MyFriendItem4").GetComponent<MyFriendListItem>();
            _myFriendItem[4] = _wcieMyFriend.gameObject.transform.FindChild("MyFriendItem5").GetComponent<MyFriendListItem>();
            _myFriendItem[5] = _wcieMyFriend.gameObject.transform.FindChild("MyFriendItem6").GetComponent<MyFriendListItem>();
            _myFriendItem[6] = _wcieMyFriend.gameObject.transform.FindChild("MyFriendItem7").GetComponent<MyFriendListItem>();
            #endregion

            #region TreeContent
            _treeTittle = gameObject.transform.FindChild("TreeContent/Tittle").GetComponent<UILabel>();

            _treeSprite = gameObject.transform.FindChild("TreeContent/TreeSprite").GetComponent<UITexture>();
            _fruitLabel = gameObject.transform.FindChild("TreeContent/Label").GetComponent<UILabel>();
            _fruitSlider = gameObject.transform.FindChild("TreeContent/ProgressBar").GetComponent<UISlider>();
            _fruitSliderLabel = gameObject.transform.FindChild("TreeContent/ProgressBar/Label").GetComponent<UILabel>();
            _harvestButton = gameObject.transform.FindChild("TreeContent/HarvestButton").GetComponent<UIButton>();
            _harvestBtnLabel = gameObject.transform.FindChild("TreeContent/HarvestButton/Label").GetComponent<UILabel>();
            _waterButton = gameObject.transform.FindChild("TreeContent/WaterButton").GetComponent<UIButton>();
            _waterBtnLabel = gameObject.transform.FindChild("TreeContent/WaterButton/Label").GetComponent<UILabel>();
            _stealButton = gameObject.transform.FindChild("TreeContent/StealButton").GetComponent<UIButton>();
            _stealBtnLabel = gameObject.transform.FindChild("TreeContent/StealButton/Label").GetComponent<UILabel>();
            _growthRecordButton = gameObject.transform.FindChild("TreeContent/GrowthRecordButton").GetComponent<UIButton>();
            _recordBtnLabel = _growthRecordButton.gameObject.transform.FindChild("Label").GetComponent<UILabel>();
            _myTreeButton = gameObject.transform.FindChild("TreeContent/MyTreeButton").GetComponent<UIButton>();
            _myTreeBtnLabel = _myTreeButton.gameObject.transform.FindChild("Label").GetComponent<UILabel>();

            //树的好友列表
            _wcieTreeFriend = gameObject.transform.FindChild("TreeContent/FriendList/Scroll View/Grid").GetComponent<UIWrapContentItemExt>();
            // GetComponentsInChildren without includeInactive returns only active objects. Tree
            // friend cells that are disabled at this point get no click handler in
            // AddUIEventListener.
            _TreeFriendItem = _wcieTreeFriend.transform.GetComponentsInChildren<TreeFriendItem>().ToList();
            _remainRipeTime = gameObject.transform.FindChild("TreeContent/RemainRipeTime").GetComponent<UILabel>();
            _growthRecordDetails = gameObject.transform.FindChild("TreeContent/GrowthRecordDetails").gameObject;
            _growthRecordDetailsScrollView = _growthRecordDetails.gameObject.transform.FindChild("Scroll View").GetComponent<UIScrollView>();
            _growthRecordDetailsTable = _growthRecordDetailsScrollView.gameObject.transform.FindChild("Table").GetComponent<UITable>();
            _growthRecordDetailsEnterButton = _growthRecordDetails.gameObject.transform.FindChild("EnterButton").GetComponent<UIButton>();
            _growthRecordDetailsBtnLabel = _growthRecordDetailsEnterButton.gameObject.transform.FindChild("Label").GetComponent<UILabel>();
            _growthRecordDetailsHint = _growthRecordDetails.gameObject.transform.FindChild("Label").GetComponent<UILabel>();

            // The same active-only rule applies here: only fruit sprites that are active now later
            // have their sprite names switched between ripe and not ripe.
            _treeFruitList = gameObject.transform.FindChild("TreeContent/TreeFruitIcon").gameObject.GetComponentsInChildren<UISprite>().ToList();
            _waterTip = gameObject.transform.FindChild("TreeContent/WaterTip").GetComponent<UILabel>();
            _surplusStealTimes = gameObject.transform.FindChild("TreeContent/SurplusStealTimes").GetComponent<UILabel>();
            
            //领取按钮
            HarvestFruitDetails= gameObject.transform.FindChild("TreeContent/HarvestFruitDetails").gameObject;
            HarvestFruitContentUILabel = HarvestFruitDetails.transform.FindChild("Scroll View/Content").gameObject.GetComponent<UILabel>();
            EnterButtonUIButton = HarvestFruitDetails.transform.FindChild("EnterButton").gameObject.GetComponent<UIButton>();
            FruitDetailsEnterButtonUILabel = HarvestFruitDetails.transform.FindChild("EnterButton/Label").gameObject.GetComponent<UILabel>();
            #endregion

            #region BlacklistPage
            _blacklistScrollView = BlacklistContent.transform.FindChild("Scroll View").GetComponent<UIScrollView>();
            _blacklistGrid = _blacklistScrollView.transform.FindChild("Grid").GetComponent<UIGrid>();
            #endregion
        }
        /// <summary>
        /// Initialize constant values
        /// </summary>
        private void InitValue()
        {
            // Starting on the tree page matches _treeToggle.startsActive in InitPage, so the first
            // click on that tab is ignored.
            _pageState = FriendPageState.TreePage;
            _applyFriendState = ApplyFriendState.Recommend;
            // This is the same object as GameLogic.FriendLogic, and the file reaches it by both
            // names.
            _friendOperations = GameLogic.FriendLogic;
            _addFriendItemGameObject = new List<GameObject>();
            _applyFriendItemGameObjects = new List<GameObject>();
            _growthRecordDetailsItemGoList = new List<GameObject>();
            _LevelUpContentItemsGoList = new List<GameObject>();
            _applyFriendList = new List<ApplyFriend>();
            _searchResultItem = new List<GameObject>();
            _blacklistItemGameObject = new List<GameObject>();
            
            // These captions are set once. The water button caption is rewritten later by
            // SetTreeInfoToUI and by the watering callbacks.
            _myFriendToggleLabel.text = _("我的好友");
            _treeToggleLabel.text = _("友情果树");
            _addFriendToggleLabel.text = _("添加好友");
            _blacklistToggleLabel.text = _("黑名单");
            _harvestBtnLabel.text = _("收获");
            _recordBtnLabel.text = _("成长记录");
            _myTreeBtnLabel.text = _("我的果树");
            _growthRecordDetailsBtnLabel.text = _("确定");
            FruitDetailsEnterButtonUILabel.text = _("确定");


            _recommendToggleLabel.text = _("好友推荐");
            _requestToggleLabel.text = _("好友请求");
            _searchButtonLabel.text = _("搜索");
            _recommendOtherBtnLabel.text = _("换一批");
            _seachBackButtonLabel.text = _("返回");

            _waterTip.text = _("快去呼唤好友们帮忙浇水");
            // SetSurplusStealTimes replaces this text when the first tree is drawn.
            _surplusStealTimes.text = _("剩余偷取次数--/--");
        }
        /// <summary>
        /// Initialize constant pages settings
        /// </summary>
        private void InitPage()
        {
            // Every tab root starts inactive and _treeToggle is marked to start active, so the
            // tree content appears only when SetTreeInfoToUI activates it.
            _growthRecordDetails.SetActive(false);
            // UIToggledObjects switches the listed objects along with its toggle, which binds each
            // tab to one content root.
            _myFriendToggle.GetComponent<UIToggledObjects>().activate = new List<GameObject> { MyFriendContent };
            _treeToggle.GetComponent<UIToggledObjects>().activate = new List<GameObject> { TreeContent };
            _addFriendToggle.GetComponent<UIToggledObjects>().activate = new List<GameObject> { AddFriendContent };
            _blacklistToggle.GetComponent<UIToggledObjects>().activate = new List<GameObject> { BlacklistContent };

            _treeToggle.startsActive = true;
            MyFriendContent.SetActive(false);
            TreeContent.SetActive(false);
            AddFriendContent.SetActive(false);
            BlacklistContent.SetActive(false);
            _searchResultPage.SetActive(false);
            _seachBackButton.gameObject.SetActive(false);
            _tipHaveNewFriend.SetActive(false);
            _tipTreeRipe.SetActive(false);
            _waterTip.gameObject.SetActive(false);
            // InitTreePage hides the harvest, water and steal buttons and the result popup, and
            // empties the tree friend grid until data arrives.
            InitTreePage();
        }
        /// <summary>
        /// Add events
        /// </summary>
        private void AddEvent()
        {
            // The grids call back into this view whenever a cell needs new data. OnDestroyInternal
            // removes these handlers.
            _wcieMyFriend.ItemUpdateEvent += ItemUpdateFriendList;
            _wcieTreeFriend.ItemUpdateEvent += ItemUpdateTreeFriendList;
            // Global logic events. If they were not removed in OnDestroyInternal, the event center
            // would keep a reference to this view and call it after destruction.
            EventCenter.LogicEvents.ApplyFriendChanged += UpdateApplyFriendButtonState;
            EventCenter.LogicEvents.FriendListChanged +=DeleteFriendUpdateMyFriendList;
        }
        /// <summary>
        /// Add UI event response
        /// </summary>
        private void AddUIEventListener()
        {
            //关闭按钮与图标点击事件
            UIEventListener.Get(closeFriendUIButton.gameObject).onClick = CloseUIButton_Click;
            UIEventListener.Get(_myFriendToggle.gameObject).onClick = MyFriendPageBtn_Click;
            UIEventListener.Get(_treeToggle.gameObject).onClick = TreePageBtn_Click;
            UIEventListener.Get(_addFriendToggle.gameObject).onClick = AddFriendPageBtn_Click;
            UIEventListener.Get(_blacklistToggle.gameObject).onClick = BlacklistPageBtn_Click;
            UIEventListener.Get(_recommendToggle.gameObject).onClick = RecommendFriendPageBtn_Click;
            UIEventListener.Get(_requestToggle.gameObject).onClick = ApplyFriendPageBtn_Click;
            UIEventListener.Get(_searchButton.gameObject).onClick = SearchFriendBtn_Click;
            UIEventListener.Get(_seachBackButton.gameObject).onClick = SeachBackBtn_Click;
            UIEventListener.Get(_recommendOtherButton.gameObject).onClick = recommendOtherBtn_Click;
            UIEventListener.Get(_harvestButton.gameObject).onClick = HarvestFruitsBtn_Click;
            UIEventListener.Get(_waterButton.gameObject).onClick = WaterFruitsBtn_Click;
            UIEventListener.Get(_stealButton.gameObject).onClick = StealFruitsBtn_Click;
            UIEventListener.Get(_growthRecordButton.gameObject).onClick = GrowUpRecordBtn_Click;
            UIEventListener.Get(_myTreeButton.gameObject).onClick = BackToMyTreeBtn_Click;
            UIEventListener.Get(_growthRecordDetailsEnterButton.gameObject).onClick = GrowthRecordDetailsEnterBtn_Click;

            // Clicking either a friend cell or its view button opens the same detail screen.
            // ViewMyFriendDetails_Click works out the cell from whichever object was clicked.
            foreach (var myFriendListItem in _myFriendItem)
            {
                
                UIEventListener.Get(myFriendListItem.gameObject).onClick = ViewMyFriendDetails_Click;
                UIEventListener.Get(myFriendListItem.ViewButton.gameObject).onClick = ViewMyFriendDetails_Click;
            }

            foreach (TreeFriendItem treeItem in _TreeFriendItem)
            {
                // Each tree friend cell opens that friend's tree when clicked.
                UIEventListener.Get(treeItem.gameObject).onClick = ViewFriendTree_Click;
            }
            // Closes the shared result popup used by harvesting, stealing and watering.
            UIEventListener.Get(EnterButtonUIButton.gameObject).onClick = CloseHarvestFruitDetails_Click;

        }
        #endregion
        
        #region BlacklistPage
        /// <summary>
        /// 刷新黑名单内容
        /// </summary>
        /// <param name="go"></param>
        private void BlacklistPageBtn_Click(GameObject go)
        {
            // Nothing is requested when the blacklist tab is already shown.
            if (_pageState == FriendPageState.Blacklist)
            {
                return;
            }
            // GetBlacklist destroys the old rows before requesting, so the page is rebuilt from
            // scratch on every entry.
            GetBlacklist();
            _pageState = FriendPageState.Blacklist;
        }
        #endregion

        #region AddFriendPage
        /// <summary>
        /// 当好友申请显示标记打开时，进入页面默认进入的为好友申请页面。
        /// </summary>
        /// <param name="go"></param>
        private void AddFriendPageBtn_Click(GameObject go)
        {
            if (_pageState == FriendPageState.AddFriend)
            {
                return;
            }
            // Pending applications take the user straight to the request sub-page.
            // ApplyFriendPageBtn_Click is called with null because it does not read its argument,
            // and it returns early if the request sub-page is already the stored state.
            if (GameLogic.FriendLogic.NewApplyFriendCount != 0)
            {
                _requestToggle.value = true;
                ApplyFriendPageBtn_Click(null);
                _tipHaveNewFriend.SetActive(false);
                // With the count zeroed, the next visit opens on recommendations unless more
                // applications arrive.
                GameLogic.FriendLogic.NewApplyFriendCount = 0;
                //检测下（好友有无成熟果实）是否清除显示打开标记，以免好友请求和成熟果实提示冲突
                if (!GameLogic.FriendLogic.TreeIsRipe)
                {
                    UIEventHolder.OnHideFriendTipInMainMenu();
                }
            }
            else
            {
                // No pending applications: select recommendations and load a fresh batch.
                _recommendToggle.value = true;
                _applyFriendState = ApplyFriendState.Recommend;
                RecommendFriendsList();
            }
            // Any open search result is closed each time this tab is entered.
            SeachBackBtn_Click(null);
            _pageState = FriendPageState.AddFriend;
        }
        #endregion

        #region TreePage
        /// <summary>
        /// 当有成熟果实显示标记打开时，进入页面默认进入的为自己的果树。
        /// 刷新树节数据
        /// </summary>
        /// <param name="go"></param>
        private void TreePageBtn_Click(GameObject go)
        {
            if (_pageState == FriendPageState.TreePage)
            {
                return;
            }

            // Fetches the player's own tree every time, even if a friend's tree was shown last.
            // The flag is cleared again before the coroutine starts so the coroutine waits for
            // this reply. Passing true rebinds the tree friend list to FriendLogic.MyFriendsList
            // after the draw.
            RequestMyTreeMsg();
            _serverDataReadComplete = false;
            StartCoroutine(WaitForTreeDataFromServer(true));
            _pageState = FriendPageState.TreePage;
        }

      #endregion

        #region MyFriendListPage
        /// <summary>
        /// Refresh friend list content
        /// </summary>
        /// <param name="go"></param>
        private void MyFriendPageBtn_Click(GameObject go)
        {
            if (_pageState == FriendPageState.MyFriend)
            {
                return;
            }
            // Emptying the grid first hides stale cells while the new list is fetched.
            // WaitForFriendSeverData then resizes the grid to the fetched count.
            _wcieMyFriend.Init(0);
            SwitchToggleRequestMyFriendList();
            _serverDataReadComplete = false;
            StartCoroutine(WaitForFriendSeverData());

            _pageState = FriendPageState.MyFriend;
        }

        /// <summary>
        /// 关闭好友界面
        /// </summary>
        /// <param name="go"></param>
        private void CloseUIButton_Click(GameObject go)
        {
            Manager.HideUI(Id);
        }

        /// <summary>
        /// Wait for getting all the friends from severe 
        /// </summary>
        /// <returns></returns>
        private IEnumerator WaitForFriendSeverData()
        {
            // Polls the shared flag every frame. SetFriendListFromToggle sets it on success, and
            // then the page is built.
            while (!_serverDataReadComplete)
            {
                yield return null;
            }

            InitMyFriendListPage();
        }

        /// <summary>
        /// Make a request of getting all friends list from severe
        /// </summary>
        private void SwitchToggleRequestMyFriendList()
        {
            // This callback closes the whole view on failure, unlike the load-time request, which
            // cancels loading instead.
            GameLogic.FriendLogic.GetFriendList(SetFriendListFromToggle);
        }

        /// <summary>
        /// Get friends list from severe when switch MyFriendToggle
        /// </summary>
        /// <param name="err"></param>
        private void SetFriendListFromToggle(GameErrorCode err)
        {
            // On failure an error tip is shown and the friend view is hidden. The flag is not set
            // in this branch.
            if (err != GameErrorCode.Ok)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err),
                  4);
                Manager.HideUI(this.Id);
                return;
            }
            // Copies each friend into the local list instead of keeping FriendLogic's list. Cell
            // updates therefore read a snapshot that changes only when a callback or
            // FriendListChanged rebuilds it.
            _serverDataReadComplete = true;
            _severDataMyFriendsList.Clear();
            foreach (var basePlayer in GameLogic.FriendLogic.MyFriendsList)
            {
                _severDataMyFriendsList.Add(basePlayer);
            }
        }
        #endregion
        #region MyFriendPage
        /// <summary>
        /// 进入好友界面时请求所有好友信息
        /// </summary>
        ///
        private void RequestMyFriendList()
        {
            // Callback path for the initial load in CoOnLoad.
            GameLogic.FriendLogic.GetFriendList(SetFriendListDataToUI);
        }
     
        /// <summary>
        /// Get friend list from severe
        /// </summary>
        /// <param name="err"></param>
        private void SetFriendListDataToUI(GameErrorCode err)
        {
            // On failure the flag is still set so that CoOnLoad stops waiting. _networkIsConnect
            // is cleared so that CoOnLoad ends before the tree request, and then CancelLoad is
            // called.
            if (err != GameErrorCode.Ok)
            {
                _serverDataReadComplete = true;
                _networkIsConnect = false;

                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err),
                    4);
                CancelLoad();
                return;
            }
            _serverDataReadComplete = true;
            _severDataMyFriendsList.Clear();
            foreach (var basePlayer in GameLogic.FriendLogic.MyFriendsList)
            {
                _severDataMyFriendsList.Add(basePlayer);
            }

        }

        /// <summary>
        /// Sizes the friend grid to the snapshot and shows tab badges for pending applications or a
        /// ripe tree. This method only turns badges on; it never turns them off.
        /// </summary>
        public void InitMyFriendListPage()
        {
            _wcieMyFriend.Init(_severDataMyFriendsList.Count);
            if (GameLogic.FriendLogic.NewApplyFriendCount != 0)
            {
                _tipHaveNewFriend.SetActive(true);
            }
            if (GameLogic.FriendLogic.TreeIsRipe)
            {
                _tipTreeRipe.SetActive(true);
            }

        }

        /// <summary>
        /// Handler for FriendListChanged. It rebuilds the snapshot and resizes the grid in place
        /// with UpdateItemNum instead of a full Init; for example, deleting one of 12 friends
        /// leaves 11 items.
        /// </summary>
        private void DeleteFriendUpdateMyFriendList()
        {
            _severDataMyFriendsList.Clear();

            foreach (var basePlayer in GameLogic.FriendLogic.MyFriendsList)
            {
                _severDataMyFriendsList.Add(basePlayer);
            }
            _wcieMyFriend.UpdateItemNum(_severDataMyFriendsList.Count);
        }

        /// <summary>
        /// If a friend item needs updating, this will be called
        /// </summary>
        /// <param name="cellIndex">the instance id of the item</param>
        /// <param name="itemIndex">the index of the item in the data source list</param>
        private void ItemUpdateFriendList(int cellIndex, int itemIndex)
        {
            // Negative item indexes are ignored. Otherwise the friend at itemIndex in the snapshot
            // is written into the cell, and its avatar load starts tagged with both indexes so
            // that a late callback can tell whether the cell has been reused.
            if (itemIndex < 0)
            {
                return;
            }
            _myFriendItem[cellIndex].UpdateData(_severDataMyFriendsList[itemIndex]);
            // The component fetched from the grid supplies FriendInfo, whose player entity
            // identifies the avatar to load.
            var o = _wcieMyFriend.GetChildItem(cellIndex).GetComponent<MyFriendListItem>();

            o.UpdateData(_severDataMyFriendsList[itemIndex]);
            CoLoadMyFriendIcon(o.FriendInfo.PlayerEntity, false, itemIndex, cellIndex);
        }
        /// <summary>
        /// Laod friend icon
        /// </summary>
        /// <param name="player"></param>
        /// <param name="useGrayShader"></param>
        /// <param name="itemIndex"></param>
        /// <param name="cellIndex"></param>
        private void CoLoadMyFriendIcon(BasePlayer player, bool useGrayShader,
            int itemIndex, int cellIndex)
        {
            // LoadPhoto is given the player id, avatar icon id and upload time. The lambda
            // captures both indexes for the stale-cell check in LoadMyFriendIconCallback.
            SingletonMonoBehaviourBase<UpLoadFileManager>.Instance.LoadPhoto(player.Id,player.AvatarIconId,
                player.UploadAvatarTime, (tex, iscache) => LoadMyFriendIconCallback(itemIndex, cellIndex,
                tex, iscache));
        }

        private void LoadMyFriendIconCallback(int itemIndex, int cellIndex, Texture2D tex, bool iscache)
        {
            // The wrap content reuses cells while scrolling. If this cell now maps to another
            // item, the texture belongs to a friend no longer in that cell and is not set.
            // Example: a load started for item 3 in cell 0 is discarded once cell 0 maps to item
            // 10.
            if (_wcieMyFriend.GetItemIndexByCell(cellIndex) != itemIndex)
            {
                DebugLog.LogDebug("Has move out of window");
                return;
            }
            // The texture is recorded for release in OnDestroyInternal, in the list that matches
            // how it was loaded.
            if (iscache)
            {
                _cacheIcon.Add(tex);
            }
            else
            {
                _notCacheIcon.Add(tex);
            }
            var o = _wcieMyFriend.GetChildItem(cellIndex).GetComponent<MyFriendListItem>();
            o.SetIcon(tex);
        }
        /// <summary>
        /// 查看好友详情
        /// </summary>
        /// <param name="go"></param>
        private void ViewMyFriendDetails_Click(GameObject go)
        {
            // FindInParents returns the MyFriendListItem on the clicked object or on its nearest
            // ancestor, so a click on the cell body and a click on its view button reach the same
            // item.
            var item = NGUITools.FindInParents<MyFriendListItem>(go);

            // The detail screen receives the friend, their blacklist state, and an online flag
            // worked out from the calculated server time. This view is passed as the second
            // argument to CoShowUI.
            ViewPlayerDetailParameter playerDetailPara = new ViewPlayerDetailParameter()
            {
                Player = item.FriendInfo.PlayerEntity,
                IsInBlackList = IsInBlackList(item.FriendInfo.PlayerEntity.Id),
                IsOnline = item.FriendInfo.PlayerEntity.IsOnline(GameLogic.ServerTimerLogic.GetCaculatedServerTime()),
                IsSelf = false,
                IsViewAttackInfo = true
            };
            StartCoroutine(Manager.CoShowUI("UI_ViewPlayerDetails",
              this,
              playerDetailPara));
        }

        /// <summary>
        /// 是否已在自己的黑名单中
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private bool IsInBlackList(Guid id)
        {
            // Linear scan of the current player's blacklist ids. It returns true on the first
            // match and false when nothing matches, including for an empty list.
            var blackId = ClientApplication.Instance.CurrentPlayer.Blacklist;
            foreach (var temp in blackId)
            {
                if (temp == id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// change the state of "IsInBlackList" in watching player Panel.
        /// </summary>
        /// <param name="isInBlack"></param>
        protected override void ChangePlayerDetailsBtnState(bool isInBlack)
        {
        }

        protected override void ChangeDetailsAddBtnState(bool IsAdd)
        {
        }
        /// <summary>
        /// When this override is called, the blacklist rows are destroyed and requested again.
        /// </summary>
        protected override void UpdateBlacklistUI()
        {
            GetBlacklist();
        }
        #endregion
        #region FruitsPage
        /// <summary>
        /// Init tree page 
        /// </summary>
        private void InitTreePage()
        {

            // The action buttons stay hidden until SetTreeInfoToUI chooses which ones a given tree
            // shows.
            _harvestButton.gameObject.SetActive(false);
            _waterButton.gameObject.SetActive(false);
            _stealButton.gameObject.SetActive(false);
            HarvestFruitDetails.SetActive(false);
            // Init(0) empties the tree friend grid until SetTreeFriendListDataToUI gives it a
            // count.
            _wcieTreeFriend.Init(0);
        }

        private void RequestTreeMsgRefreshTreeFriend()
        {
            // Load-time request for the current player's own tree. Its callback cancels loading on
            // failure instead of hiding the view.
            _serverDataReadComplete = false;
            // GetMyTreeInformation is a coroutine, so it runs through StartCoroutine and reports
            // to SetTreeInfoSeverData.
            StartCoroutine(GameLogic.FriendLogic.GetMyTreeInformation(ClientApplication.Instance.CurrentPlayer.Id, SetTreeInfoSeverData));
        }

        private IEnumerator WaitForTreeDataFromServer(bool resetTreeFriendDate)
        {
            // Waits for the pending tree reply, then redraws the tree page. Only the tree tab
            // passes true to rebind the tree friend list as well. Harvesting, returning to one's
            // own tree, opening a friend's tree and the countdown all pass false and keep the
            // current list.
            while (!_serverDataReadComplete)
            {
                yield return null;
            }
            InitTreePageInfo();

            if (resetTreeFriendDate)
                SetTreeFriendListDataToUI(GameLogic.FriendLogic.MyFriendsList);
        }
        /// <summary>
        /// 请求到我的树信息后初始化树节目
        /// </summary>
        private void RequestMyTreeMsg()
        {
            // Tab-switch variant of the own-tree request. Failures hide the view through
            // SetTreeinfoFromSwithToggle.
            _serverDataReadComplete = false;
            StartCoroutine(GameLogic.FriendLogic.GetMyTreeInformation(ClientApplication.Instance.CurrentPlayer.Id, SetTreeinfoFromSwithToggle));
        }
        /// <summary>
        /// 请求好友的果树信息
        /// </summary>
        /// <param name="friendGuid"></param>
        public void RequestFriendTreeMsg(Guid friendGuid)
        {
            // Requests a friend's tree using the current player's id and the friend's id. The
            // reply arrives in the same callback as the own-tree request, so _CurrentTree then
            // holds the friend's tree.
            _serverDataReadComplete = false;
            StartCoroutine(GameLogic.FriendLogic.GetFriendTreeInfo(ClientApplication.Instance.CurrentPlayer.Id, friendGuid, SetTreeinfoFromSwithToggle));
        }
        /// <summary>
        /// 收到果树信息从服务器
        /// </summary>
        /// <param name="err"></param>
        private void SetTreeinfoFromSwithToggle(GameErrorCode err)
        {
            // The flag is set before the error check, so a waiting WaitForTreeDataFromServer
            // resumes after a failure as well as after a success.
            _serverDataReadComplete = true;
            if (err != GameErrorCode.Ok)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err),
                   4);
                Manager.HideUI(Id);
                return;
            }

            // Whichever tree was requested last, own or friend's, becomes _CurrentTree here.
            _CurrentTree = GameLogic.FriendLogic.TreeInfomation;
        }
        /// <summary>
        /// 收到果树信息从服务器
        /// </summary>
        /// <param name="err"></param>
        private void SetTreeInfoSeverData(GameErrorCode err)
        {
            // Unlike the tab-switch callback, a failure here cancels loading the view instead of
            // hiding it.
            if (err != GameErrorCode.Ok)
            {
                _serverDataReadComplete = true;
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err),
                   4);
                CancelLoad();
                return;
            }
            _serverDataReadComplete = true;
            _CurrentTree = GameLogic.FriendLogic.TreeInfomation;
        }

        /// <summary>
        /// 初始化树页面
        /// </summary>
        private void InitTreePageInfo()
        {
            // Badges are shown here but never hidden. Harvesting and opening the add-friend tab
            // are what clear them.
            if (GameLogic.FriendLogic.NewApplyFriendCount != 0)
            {
                _tipHaveNewFriend.SetActive(true);
            }
            if (GameLogic.FriendLogic.TreeIsRipe)
            {
                _tipTreeRipe.SetActive(true);
            }

            // Draws whatever _CurrentTree holds from the last completed tree request.
            SetTreeInfoToUI(_CurrentTree);
        }
        private void SetTreeInfoToUI(Entities.Tree treeInfo)
        {
            // Any running countdown is stopped first. The unripe branches below therefore always
            // register a fresh one, and at most one timer is active.
            if (_countdownTreeRipeEventGuid != Guid.Empty)
            {
                GameLogic.ServerTimerLogic.CancelEvent(_countdownTreeRipeEventGuid);
                _countdownTreeRipeEventGuid = Guid.Empty;
            }
            // The tree content is re-activated on every draw, because InitPage leaves it inactive.
            TreeContent.SetActive(true);
            _CurrentTree = treeInfo;
            // The steal counter is redrawn for both own and friend trees.
            SetSurplusStealTimes(GameLogic.FriendLogic.StealHistoryCount);
            // The tree counts as one's own when its id equals the current player's id. Any other
            // id is treated as a friend's tree.
            if (treeInfo.Id == ClientApplication.Instance.CurrentPlayer.Id)
            {
                _treeTittle.text = _("我的果树");
                // Ripe own tree: only harvesting is offered, every fruit sprite shows ripe, and
                // the bar shows remaining berries over total berries.
                if (treeInfo.IsRipe)
                {
                    _fruitLabel.text = _("剩余果实：");
                     _harvestButton.gameObject.SetActive(true);
                    _waterButton.gameObject.SetActive(false);
                    _stealButton.gameObject.SetActive(false);
                    foreach (var fruit in _treeFruitList)
                    {
                        fruit.spriteName = fruitIsRipe;
                    }
                    _harvestBtnLabel.text = _("收获");
                    SetSliderValueAndLabel(
                        _friendOperations.SharedTreeOperator.TargetRemainBerryCount,
                        _friendOperations.SharedTreeOperator.TargetTotalBerryCount);
                    _remainRipeTime.enabled = false;
                    _waterTip.gameObject.SetActive(false);
                }
                else
                {
                    _harvestButton.gameObject.SetActive(false);
                    _waterButton.gameObject.SetActive(true);
                    _stealButton.gameObject.SetActive(false);
                       
                    foreach (var fruit in _treeFruitList)
                    {
                        fruit.spriteName = fruitIsNotRipe;
                    }
                    // Unripe own tree: the countdown starts from the server-given RemainRipeTime
                    // and ticks once per second of server time.
                    _remainRipeTime.enabled = true;
                    if (_countdownTreeRipeEventGuid == Guid.Empty)
                    {
                        _currentTreeRipeTimeSpan = treeInfo.RemainRipeTime;
                        _countdownTreeRipeEventGuid = GameLogic.ServerTimerLogic.RegisterServerTimerEvent(GameLogic.ServerTimerLogic.GetCaculatedServerTime(), new TimeSpan(0, 0, 0, 1), () => SetTreeRipeCountDown(treeInfo.Id));
                    }
                    // The bar counts waterings done so far, computed as total minus remaining. For
                    // example, a total of 10 with 4 remaining shows 6/10, a fill of 0.6.
                    SetSliderValueAndLabel(
                        _friendOperations.SharedTreeOperator.TotalWaterCount -
                        _friendOperations.SharedTreeOperator.TargetRemainWaterCount,
                        _friendOperations.SharedTreeOperator.TotalWaterCount);
                    // Once the tree has been watered, the water button is hidden and the watering
                    // hint label appears; otherwise the button is shown and enabled.
                    if (_friendOperations.SharedTreeOperator.IsWateredTarget())
                    {
                        _waterButton.isEnabled = false;
                        _waterBtnLabel.text = _("已浇灌");
                        _fruitLabel.text = _("浇水次数：");
                        _waterButton.gameObject.SetActive(false);
                        _waterTip.gameObject.SetActive(true);
                    }
                    else
                    {
                        _waterButton.isEnabled = true;
                        _waterBtnLabel.text = _("浇灌");
                        _fruitLabel.text = _("浇水次数：");
                        _waterButton.gameObject.SetActive(true);
                        _waterTip.gameObject.SetActive(false);
                    }

                }
                //自己的时候操作按钮栏
                _myTreeButton.gameObject.SetActive(false);
                // On one's own tree the back-to-my-tree button is hidden and the growth record
                // button is offered. Friend trees swap the two.
                _growthRecordButton.gameObject.SetActive(true);
            }
            else
            {
                // Friend's tree: the title uses the friend's name from MyFriendsList. If the id is
                // not found there, the title keeps its previous text.
                _waterTip.gameObject.SetActive(false);
                List<Entities.Friend> friendList = _friendOperations.MyFriendsList;
                foreach (var friend in friendList)
                {
                    if (friend.PlayerEntity.Id == treeInfo.Id)
                    {
                        _treeTittle.text = string.Format(_("{0}的果树"), friend.PlayerEntity.Name);
                        break;
                    }
                }
                // Harvesting is never offered on a friend's tree. Ripe trees offer stealing and
                // unripe ones offer watering.
                _harvestButton.gameObject.SetActive(false);
                if (treeInfo.IsRipe)
                {
                    _fruitLabel.text = _("剩余果实：");
                    _waterButton.gameObject.SetActive(false);
                    _stealButton.gameObject.SetActive(true);
              
                    foreach (var fruit in _treeFruitList)
                    {
                        fruit.spriteName = fruitIsRipe;
                    }
                    // A tree that has already been stolen from keeps the steal button visible but
                    // disabled.
                    if (_friendOperations.SharedTreeOperator.IsStoleTarget())
                    {
                        _stealBtnLabel.text = _("已偷取");
                        _stealButton.isEnabled = false;
                    }
                    else
                    {
                        _stealBtnLabel.text = _("偷取");
                        _stealButton.isEnabled = true;
                    }
                    SetSliderValueAndLabel(
                        _friendOperations.SharedTreeOperator.TargetRemainBerryCount,
                        _friendOperations.SharedTreeOperator.TargetTotalBerryCount);
                    _remainRipeTime.enabled = false;
                }
                else
                {
                    _waterButton.gameObject.SetActive(true);
                    _stealButton.gameObject.SetActive(false);
                
                    foreach (var fruit in _treeFruitList)
                    {
                        fruit.spriteName = fruitIsNotRipe;
                    }

                    if (_friendOperations.SharedTreeOperator.IsWateredTarget())
                    {
                        _waterBtnLabel.text = _("已浇灌");
                        _waterButton.isEnabled = false;
                    }
                    else
                    {
                        _waterBtnLabel.text = _("浇灌");
                        _waterButton.isEnabled = true;
                    }

                    SetSliderValueAndLabel(
                        _friendOperations.SharedTreeOperator.TotalWaterCount -
                        _friendOperations.SharedTreeOperator.TargetRemainWaterCount,
                        _friendOperations.SharedTreeOperator.TotalWaterCount);
                    // Friend trees count down as well. When the count reaches zero,
                    // SetTreeRipeCountDown reopens that friend's tree.
                    _remainRipeTime.enabled = true;
                    if (_countdownTreeRipeEventGuid == Guid.Empty)
                    {
                        _currentTreeRipeTimeSpan = treeInfo.RemainRipeTime;
                        _countdownTreeRipeEventGuid = GameLogic.ServerTimerLogic.RegisterServerTimerEvent(GameLogic.ServerTimerLogic.GetCaculatedServerTime(), new TimeSpan(0, 0, 0, 1), () => SetTreeRipeCountDown(treeInfo.Id));

                    }
                }
                _myTreeButton.gameObject.SetActive(true);
                _growthRecordButton.gameObject.SetActive(false);

            }
        }
        /// <summary>
        /// Runs once per second of server time. It subtracts one second, and at zero or below it
        /// cancels the timer; if the tree tab is still open, it reloads one's own tree or the
        /// friend's tree so the ripe state is drawn. Otherwise it writes hours, minutes and seconds
        /// with two digits each, so 1:05:09 left shows 01, 05 and 09. The handle stays set after
        /// the cancel and is cleared the next time SetTreeInfoToUI runs.
        /// </summary>
        private void SetTreeRipeCountDown(Guid treeId)
        {
            _currentTreeRipeTimeSpan = _currentTreeRipeTimeSpan.Add(new TimeSpan(0, 0, 0, -1));
            if (_currentTreeRipeTimeSpan.TotalSeconds <= 0)
            {
                GameLogic.ServerTimerLogic.CancelEvent(_countdownTreeRipeEventGuid);
                // If the tree tab has been left, the countdown ends without any reload.
                if (_pageState != FriendPageState.TreePage)
                {
                    return;
                }
                if (treeId == ClientApplication.Instance.CurrentPlayer.Id)
                {
                    // gameObject is passed only to fit the click handler's signature;
                    // BackToMyTreeBtn_Click does not read it.
                    BackToMyTreeBtn_Click(gameObject);
                }
                else
                {
                    UpdateFriendTree(treeId);
                }
            }
            else
            {
                _remainRipeTime.text = string.Format(_("{0:00}小时{1:00}分{2:00}秒后果实成熟"), _currentTreeRipeTimeSpan.Hours, _currentTreeRipeTimeSpan.Minutes, _currentTreeRipeTimeSpan.Seconds);
            }
        }
        private void SetSurplusStealTimes(int stealCount)
        {
            // Shows remaining steals over the maximum from CoreSetting.MaxStealTreeCount. With a
            // maximum of 5 and 2 steals recorded, it reads 3/5.
            _surplusStealTimes.text = string.Format(_("剩余偷取次数{0}/{1}"), CoreSetting.MaxStealTreeCount - stealCount, CoreSetting.MaxStealTreeCount);
        }
        /// <summary>
        /// 设置slider的数值和标签
        /// </summary>
        /// <param name="RemainCount"></param>
        /// <param name="TotalCount"></param>
        private void SetSliderValueAndLabel(int RemainCount, int TotalCount)
        {
            // Multiplying by 1.0f forces float division, so 3 of 10 gives 0.3 where integer
            // division would give 0. A total of zero makes the float division return a non-finite
            // value instead of throwing.
            _fruitSlider.value = RemainCount * 1.0f / TotalCount;
            _fruitSliderLabel.text = string.Format("{0}/{1}", RemainCount, TotalCount);
        }
        /// <summary>
        /// 将好友数据绑定到树的好友列表
        /// </summary>
        /// <param name="TreeFriendsList"></param>
        public void SetTreeFriendListDataToUI(List<Entities.Friend> TreeFriendsList)
        {
            // Keeps the given list by reference and re-initialises the grid to its count. Cells
            // read from this list later through ItemUpdateTreeFriendList.
            _treeFriendsList = TreeFriendsList;
            _wcieTreeFriend.Init(this._treeFriendsList.Count);
        }
        /// <summary>
        /// 更新树的好友列表
        /// </summary>
        /// <param name="cellIndex"></param>
        /// <param name="itemIndex"></param>
        private void ItemUpdateTreeFriendList(int cellIndex, int itemIndex)
        {
            // Same flow as the friend-list cells: skip negative indexes, fill the reused cell from
            // _treeFriendsList, then start the avatar load tagged with both indexes.
            if (itemIndex < 0)
            {
                return;
            }
           var o = _wcieTreeFriend.GetChildItem(cellIndex).GetComponent<TreeFriendItem>();
            o.UpdateData(this._treeFriendsList[itemIndex]);
            CoLoadTreeFriendIcon(o.FriendInfo.PlayerEntity, false, itemIndex, cellIndex);
        }
        private void CoLoadTreeFriendIcon(BasePlayer player, bool useGrayShader,
           int itemIndex, int cellIndex)
        {
            SingletonMonoBehaviourBase<UpLoadFileManager>.Instance.LoadPhoto(player.Id,player.AvatarIconId,
                player.UploadAvatarTime, (tex, iscache) => LoadTreeFriendIconCallback(itemIndex, cellIndex,
                tex, iscache));
        }
        private void LoadTreeFriendIconCallback(int itemIndex, int cellIndex, Texture2D tex, bool iscache)
        {
            // Drops textures for cells that have scrolled on to another friend, as
            // LoadMyFriendIconCallback does.
            if (_wcieTreeFriend.GetItemIndexByCell(cellIndex) != itemIndex)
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

            var o = _wcieTreeFriend.GetChildItem(cellIndex).GetComponent<TreeFriendItem>();
            o.SetIcon(tex);
        }
        /// <summary>
        /// 收获果树浆果
        /// </summary>
        /// <param name="go"></param>
        private void HarvestFruitsBtn_Click(GameObject go)
        {
            // GatherFruit checks locally first. Only Ok sends the gather request to the server,
            // the level-limit error shows a tip, and any other code ends the click with no
            // message.
            var err = _friendOperations.GatherFruit();
            switch (err)
            {
                case GameErrorCode.Ok:
                    StartCoroutine(_friendOperations.SendGatherFruitMsgToSever(HarvestFruitsResult));
                    break;
                case GameErrorCode.FriendTreeHarvestedLevelLowLimit:
                    Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 2);
                    break;
            }
        }
        /// <summary>
        /// 收获浆果的结果
        /// </summary>
        /// <param name="err"></param>
        private void HarvestFruitsResult(GameErrorCode err)
        {
            if (err != GameErrorCode.Ok)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err),
                    4);
                return;
            }

            //清除成熟果实显示标记，提示下有无好友申请
            _tipTreeRipe.SetActive(false);

            // The shared main-menu tip is hidden only when no friend applications are pending,
            // mirroring the check in AddFriendPageBtn_Click.
            if (GameLogic.FriendLogic.NewApplyFriendCount == 0)
            {
                UIEventHolder.OnHideFriendTipInMainMenu();
            }

            // The summary starts with a newline and adds one line per berry type, naming each
            // berry by the item template looked up with its key. Gold is appended only when
            // IncreasedGameMoney is nonzero, so two berry entries and no gold give two text lines
            // after the leading newline.
            string info = "\n";
            foreach (var berry in GameLogic.FriendLogic.GatherBerryInfo.Berries)
            {
                info +=
                    string.Format(
                        _("获得了{0}个{1}\n"),
                        berry.Value,
                        SingletonMonoBehaviourBase<TemplateManager>.Instance.FindTemplateFromCache<PokemonItemTemplate>(berry.Key).Name);
            }
            if (GameLogic.FriendLogic.GatherBerryInfo.IncreasedGameMoney != 0)
            {
                info +=
                    string.Format(
                        _("获得了金币： {0}"),
                        GameLogic.FriendLogic.GatherBerryInfo.IncreasedGameMoney);
            }

            HarvestFruitContentUILabel.text = info;
            HarvestFruitDetails.SetActive(true);
            // One's own tree is reloaded after harvesting. Passing false leaves the tree friend
            // list as it is.
            RequestMyTreeMsg();
            StartCoroutine(WaitForTreeDataFromServer(false));
        }

        /// <summary>
        /// Loads a texture resource by id and assigns it to the given UITexture only when loading
        /// succeeds. The outer coroutine yields until the inner load has finished.
        /// </summary>
        public IEnumerator LoadTex(string iconid, UITexture tex)
        {
            yield return StartCoroutine(SingletonMonoBehaviourBase<ResourceManager>.Instance.CoLoadResource<Texture2D, string>(iconid, (id, o, v, result, data) =>
            {
                if (result != ResourceLoadResult.Successful)
                {
                    return;
                }
                tex.mainTexture = o;
            }));

            
        }
        /// <summary>
        /// 浇水
        /// </summary>
        /// <param name="go"></param>
        private void WaterFruitsBtn_Click(GameObject go)
        {
            // Checks locally first. On Ok the button is disabled and relabelled before the server
            // answers, and SetWaterBtnState undoes both if the request fails.
            GameErrorCode errorCode = _friendOperations.SharedTreeOperator.CheckCanWaterTree();
            if (errorCode == GameErrorCode.Ok)
            {
                _waterButton.isEnabled = false;
                _waterBtnLabel.text = _("已浇灌");
                // Watering targets _CurrentTree, so it acts on whichever tree is drawn, one's own
                // or a friend's.
                StartCoroutine(_friendOperations.WaterTree(_CurrentTree.Id, SetWaterBtnState));
            }
            else
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(
                    SingletonMonoBehaviourBase<GameManager>.Instance.GetGameErrorCodeString(errorCode), 2);
            }
        }

        private void SetWaterBtnState(GameErrorCode result)
        {
            if (result != GameErrorCode.Ok)
            {
                _waterButton.isEnabled = true;
                _waterBtnLabel.text = _("浇灌");
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(GameLogic.GetGameErrorCodeString(result), 4);
            }
            else
            {
                // On success the bar adds one to the done-count read from the operator, for the
                // watering just confirmed; a total of 10 with 4 remaining then shows 7/10.
                // UpdateCurrentCellNum then redraws the visible friend cells.
                SetSliderValueAndLabel(
                    _friendOperations.SharedTreeOperator.TotalWaterCount -
                    _friendOperations.SharedTreeOperator.TargetRemainWaterCount + 1,
                    _friendOperations.SharedTreeOperator.TotalWaterCount);
                UpdateCurrentCellNum();
                // Only on one's own tree is the water button hidden in favour of the hint and the
                // popup message shown.
                if (_CurrentTree.Id == ClientApplication.Instance.CurrentPlayer.Id)
                {
                    _waterButton.gameObject.SetActive(false);
                    _waterTip.gameObject.SetActive(true);
                    HarvestFruitContentUILabel.text = _("\n\n果树感受到了你的呵护，励\n志结出更好的果实来报答你");
                    HarvestFruitDetails.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Update the number of current cell instances
        /// </summary>
        private void UpdateCurrentCellNum()
        {
            // Re-runs the item update for each live cell with the item it currently shows. This
            // refreshes the cell data and starts a new icon load for every cell.
            int cellNum = _wcieTreeFriend.GetCellNum();
            for (int i = 0; i < cellNum; i++)
            {
                int itemIndex = _wcieTreeFriend.GetItemIndexByCell(i);
                ItemUpdateTreeFriendList(i, itemIndex);
            }
        }

        /// <summary>
        /// 偷果实
        /// </summary>
        /// <param name="go"></param>
        private void StealFruitsBtn_Click(GameObject go)
        {
            // The steal check uses the current player and _currentViewFrientId, the friend most
            // recently opened from the list or by the countdown.
            GameErrorCode error = _friendOperations.SharedTreeOperator.CheckCanStealTree(ClientApplication.Instance.CurrentPlayer.Id, _currentViewFrientId);
            if (error != GameErrorCode.Ok)
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(GameLogic.GetGameErrorCodeString(error), 2);
                return;
            }
            // Disabled before the server answers, as with watering. SetStealBerriesResult
            // re-enables the button if the request fails.
            _stealButton.isEnabled = false;
            _stealBtnLabel.text = _("已偷取");
            StartCoroutine(_friendOperations.StealFruit(_CurrentTree.Id, SetStealBerriesResult));
        }
        /// <summary>
        /// 显示偷果实后获得果子的信息
        /// </summary>
        /// <param name="StealBerries"></param>
        /// <param name="stealCount"></param>
        /// <param name="stealMoney"></param>
        /// <param name="errorCode"></param>
        private void SetStealBerriesResult(Dictionary<string, short> StealBerries, int stealCount, ulong stealMoney, GameErrorCode errorCode)
        {
            // On success the popup states how many were stolen, lists one line per berry type with
            // its template name, and adds gold only when stealMoney is nonzero. The bar subtracts
            // stealCount from the remaining berries read from the operator; for example, 8
            // remaining of 20 with 3 stolen shows 5/20.
            if (errorCode == GameErrorCode.Ok)
            {
                string info = string.Format(_("\n成功偷取{0}个\n"), stealCount);
                foreach (var berry in StealBerries)
                {
          
                    info +=
                       string.Format(
                           _("获得了{0}个{1}\n"),
                           berry.Value,
                           SingletonMonoBehaviourBase<TemplateManager>.Instance.FindTemplateFromCache<PokemonItemTemplate>(berry.Key).Name);
                }
                if (stealMoney != 0)
                {
                    info +=
                      string.Format(
                          _("获得了金币： {0}"),
                          stealMoney);
                }
                HarvestFruitContentUILabel.text = info;
                HarvestFruitDetails.SetActive(true);
                SetSliderValueAndLabel(
                    _friendOperations.SharedTreeOperator.TargetRemainBerryCount - stealCount,
                    _friendOperations.SharedTreeOperator.TargetTotalBerryCount);
                UpdateCurrentCellNum();
                // The steal counter is redrawn from FriendLogic.StealHistoryCount.
                SetSurplusStealTimes(GameLogic.FriendLogic.StealHistoryCount);
            }
            else
            {
                _stealButton.isEnabled = true;
                _stealBtnLabel.text = _("偷取");
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(GameLogic.GetGameErrorCodeString(errorCode), 4);
            }
        }
        /// <summary>
        /// 进入领取记录确定按钮
        /// </summary>
        /// <param name="go"></param>
        private void CloseHarvestFruitDetails_Click(GameObject go)
        {
            HarvestFruitDetails.SetActive(false);
        }

        /// <summary>
        /// 成长记录
        /// </summary>
        /// <param name="go"></param>
        private void GrowUpRecordBtn_Click(GameObject go)
        {
            // The record request runs as a coroutine and reports to GrowthRecordInfo.
            StartCoroutine(_friendOperations.SendTreeGrowthRecordRequest(GrowthRecordInfo));
        }

        /// <summary>
        /// 创建好友浆果生长信息Item
        /// </summary>
        /// <param name="err"></param>
        private void GrowthRecordInfo(GameErrorCode err)
        {
            if (err != GameErrorCode.Ok)
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 2);
                return;
            }
            // Old record lines are destroyed before new ones are built, so opening the records
            // again does not stack them.
            DestroyNewItemGo(_growthRecordDetailsItemGoList);
            // With no stolen entries and no watered entries, the hint text is set; otherwise the
            // hint object is hidden.
            if (GameLogic.FriendLogic.GrowthRecord.BeStolenHistory.Count == 0 &&
                GameLogic.FriendLogic.GrowthRecord.BeWateredHistory.Count == 0)
            {
                _growthRecordDetailsHint.text = _("暂无数据记录");
            }
            else
            {
                _growthRecordDetailsHint.gameObject.SetActive(false);
            }
            // Stolen entries are listed first, then watered ones. Each line shows the player name
            // inside NGUI colour markup and only the hour and minute of the time, so 9:05 reads
            // 09:05.
            foreach (var stealRecord in GameLogic.FriendLogic.GrowthRecord.BeStolenHistory)
            {

                GameObject go = Instantiate(GrowthDetailsItemPrefab) as GameObject;
                go.transform.parent = _growthRecordDetailsTable.transform;
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
                UILabel title = go.GetComponent<UILabel>();
                title.text = string.Format(_("[f4d447]{0}[-]:\n {1:00}:{2:00}时偷取了{3}个果实。"), stealRecord.PlayerName,
                    stealRecord.StealTime.Hour,
                    stealRecord.StealTime.Minute,
                    stealRecord.Count);
                _growthRecordDetailsItemGoList.Add(go);
            }

            foreach (var waterRecord in GameLogic.FriendLogic.GrowthRecord.BeWateredHistory)
            {
                GameObject go = Instantiate(GrowthDetailsItemPrefab) as GameObject;
                go.transform.parent = _growthRecordDetailsTable.transform;
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
                UILabel title = go.GetComponent<UILabel>();
                title.text = string.Format(_("[f4d447]{0}[-]:\n {1:00}:{2:00}时来进行了浇水。"), waterRecord.PlayerName,
                    waterRecord.WaterTime.Hour, waterRecord.WaterTime.Minute);
                _growthRecordDetailsItemGoList.Add(go);
            }
            // The popup is shown first; then Reposition lays out the table and ResetPosition
            // returns the scroll view to its start, with the new lines in place.
            _growthRecordDetails.SetActive(true);
            _growthRecordDetailsTable.Reposition();
            _growthRecordDetailsScrollView.ResetPosition();
        }
        /// <summary>
        /// 进入领取浆果记录确定按钮
        /// </summary>
        /// <param name="go"></param>
        private void GrowthRecordDetailsEnterBtn_Click(GameObject go)
        {
            _growthRecordDetails.SetActive(false);
        }

        /// <summary>
        /// 回到我的果树界面
        /// </summary>
        /// <param name="go"></param>
        private void BackToMyTreeBtn_Click(GameObject go)
        {
            // Reloads and redraws one's own tree without rebinding the tree friend list.
            // _pageState is not changed; the countdown also uses this path.
            RequestMyTreeMsg();
            _serverDataReadComplete = false;
            StartCoroutine(WaitForTreeDataFromServer(false));
        }
        /// <summary>
        /// 查看好友的果树页面
        /// </summary>
        /// <param name="go"></param>
        private void ViewFriendTree_Click(GameObject go)
        {
            // The clicked cell's friend becomes the steal target and their tree is requested. The
            // redraw waits for the reply.
            TreeFriendItem treeFriendItem = NGUITools.FindInParents<TreeFriendItem>(go);

            RequestFriendTreeMsg(treeFriendItem.FriendInfo.PlayerEntity.Id);
            _currentViewFrientId = treeFriendItem.FriendInfo.PlayerEntity.Id;
            _serverDataReadComplete = false;
            StartCoroutine(WaitForTreeDataFromServer(false));
        }
        private void UpdateFriendTree(Guid friendGuid)
        {
            // Countdown path for a friend's tree that has reached zero. It repeats
            // ViewFriendTree_Click's steps for an id already known.
            RequestFriendTreeMsg(friendGuid);
            _currentViewFrientId = friendGuid;
            _serverDataReadComplete = false;
            StartCoroutine(WaitForTreeDataFromServer(false));
        }
        #endregion
        #region AddFriendPage
        /// <summary>
        /// 好友推荐界面开关
        /// </summary>
        /// <param name="go"></param>
        private void RecommendFriendPageBtn_Click(GameObject go)
        {
            // Ignores the click when recommendations are already the stored sub-page.
            if (_applyFriendState == ApplyFriendState.Recommend)
            {
                return;
            }
            _applyFriendState = ApplyFriendState.Recommend;
            RecommendFriendsList();
        }
        /// <summary>
        /// 好友推荐列表
        /// </summary>
        private void RecommendFriendsList()
        {
            // Old recommendation rows are destroyed before the new batch is requested. The refresh
            // button uses this same path.
            DestroyNewItemGo(_addFriendItemGameObject);
            StartCoroutine(_friendOperations.CoGetRecommendFriendFromSever(GetRecommendResult));
        }

        private void GetRecommendResult(GameErrorCode err)
        {
            if (err != GameErrorCode.Ok)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err),
                    4);
                return;
            }
            // One prefab row per recommended player, parented under the recommend grid at unit
            // scale. The apply button and the row body are hooked, and each row is tracked so it
            // can be destroyed later.
            foreach (var friend in _friendOperations.RecommendFriendsList)
            {
                GameObject addFriendItem = (GameObject)Instantiate(AddFriendItemPrefab);
                addFriendItem.transform.parent = _recommendGrid.transform;
                addFriendItem.transform.localScale = Vector3.one;
                AddFriendItem addFriendItemScript = addFriendItem.GetComponent<AddFriendItem>();
                addFriendItemScript.SetItemInfo(friend.PlayerEntity, ApplyFriendState.Recommend);
                UIEventListener.Get(addFriendItemScript.ApplyButton.gameObject).onClick = ApplyButton_Click;
                UIEventListener.Get(addFriendItemScript.gameObject).onClick = ViewAddFriendDetails_Click;
                _addFriendItemGameObject.Add(addFriendItem);
            }
            // Reposition lays the new rows out in the grid, and ResetPosition scrolls back to the
            // start.
            _recommendGrid.Reposition();
            _recommendScrollView.ResetPosition();
        }
        /// <summary>
        /// 查看好友详情
        /// </summary>
        /// <param name="go"></param>
        private AddFriendItem _currentViewDetailAddFriendItem;
        /// <summary>
        /// Remembers the clicked row in _currentViewDetailAddFriendItem, which
        /// UpdateApplyFriendButtonState updates when ApplyFriendChanged fires. It then opens the
        /// detail screen with that player's blacklist and online state.
        /// </summary>
        private void ViewAddFriendDetails_Click(GameObject go)
        {
            _currentViewDetailAddFriendItem = NGUITools.FindInParents<AddFriendItem>(go);

            ViewPlayerDetailParameter playerDetailPara = new ViewPlayerDetailParameter()
            {
                Player = _currentViewDetailAddFriendItem.FriendInfo,
                IsInBlackList = IsInBlackList(_currentViewDetailAddFriendItem.FriendInfo.Id),
                IsOnline = _currentViewDetailAddFriendItem.FriendInfo.IsOnline(GameLogic.ServerTimerLogic.GetCaculatedServerTime()),
                IsSelf = false,
                IsViewAttackInfo = true
            };
            StartCoroutine(Manager.CoShowUI("UI_ViewPlayerDetails",
              this,
              playerDetailPara));
        }
        /// <summary>
        /// Apply friend request
        /// </summary>
        /// <param name="go"></param>
        private void ApplyFriendPageBtn_Click(GameObject go)
        {
            if (_applyFriendState == ApplyFriendState.Apply)
            {
                return;
            }
            FixPanelDepth(_FriendPanel, -1);
            _applyFriendState = ApplyFriendState.Apply;
            ApplyAddFriendList();
        }
        /// <summary>
        /// 检测是否已添加申请好友
        /// </summary>
        /// <returns></returns>
        private bool CheckIdInMyAppliedFriend()
        {
            // Linear search of the ids the current player has applied to, looking for the
            // remembered row's player.
            List<Guid> appliedId = ClientApplication.Instance.CurrentPlayer.AppliedFriendList;

            foreach (var temp in appliedId)
            {
                if (temp == _currentViewDetailAddFriendItem.FriendInfo.Id)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 申请好友列表
        /// </summary>
        private void ApplyAddFriendList()
        {
            DestroyNewItemGo(_applyFriendItemGameObjects);
            StartCoroutine(_friendOperations.GetApplyFriendList(GetApplyDataToUI));
        }
        private void UpdateApplyFriendButtonState()
        {
            // Handler for ApplyFriendChanged. It needs a row remembered by a detail view or an
            // apply click. That row's apply button is disabled when its player is among the
            // applied ids and enabled otherwise.
            if (CheckIdInMyAppliedFriend())
            {
                _currentViewDetailAddFriendItem.SetApplyBtnStateCanClick(false);
            }
            else
            {
                _currentViewDetailAddFriendItem.SetApplyBtnStateCanClick(true);
            }
        }

        private void GetApplyDataToUI(GameErrorCode err)
        {
            if (err != GameErrorCode.Ok)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err),
                    4);
                return;
            }
            // _applyFriendList is refilled from BeAppliedFriendsList, and the rows below are built
            // from that same source.
            _applyFriendList.Clear();
            foreach (var friend in _friendOperations.BeAppliedFriendsList)
            {
                _applyFriendList.Add(friend);
            }
            foreach (ApplyFriend friend in _friendOperations.BeAppliedFriendsList)
            {
                GameObject addFriendItem = (GameObject)Instantiate(AddFriendItemPrefab);
                addFriendItem.transform.parent = _requestGrid.transform;
                addFriendItem.transform.localScale = Vector3.one;
                AddFriendItem addFriendItemScript = addFriendItem.GetComponent<AddFriendItem>();
                addFriendItemScript.SetItemInfo(friend.PlayerEntity, ApplyFriendState.Apply);
                // Request rows are built with the Apply state and hook the apply, agree, reject
                // and cancel buttons as well as the row body.
                UIEventListener.Get(addFriendItemScript.ApplyButton.gameObject).onClick = ApplyButton_Click;
                UIEventListener.Get(addFriendItemScript.AgreeButton.gameObject).onClick = AgreeButton_Click;
                UIEventListener.Get(addFriendItemScript.DeleteButton.gameObject).onClick = RejectButton_Click;
                UIEventListener.Get(addFriendItemScript.CancelButton.gameObject).onClick = CancelButton_Click;
                UIEventListener.Get(addFriendItemScript.gameObject).onClick = ViewAddFriendDetails_Click;
                _applyFriendItemGameObjects.Add(addFriendItem);
            }

            _requestGrid.Reposition();
            _requestsScrollView.ResetPosition();
        }
        /// <summary>
        /// 好友推荐刷新
        /// </summary>
        /// <param name="go"></param>
        private void recommendOtherBtn_Click(GameObject go)
        {
            RecommendFriendsList();
        }
        /// <summary>
        /// 搜索好友
        /// </summary>
        /// <param name="go"></param>
        private void SearchFriendBtn_Click(GameObject go)
        {
            // An empty input shows a tip and sends nothing. The input is cleared right after the
            // search starts, so the field is already empty when the result arrives.
            if (_searchInput.value == string.Empty)
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(
                    _("搜索内容不能为空"), 2);
                return;
            }
            StartCoroutine(_friendOperations.SearchFriend(_searchInput.value, SearchResult));
            _searchInput.value = string.Empty;
        }

        private void SearchResult(GameErrorCode err)
        {
            if (err != GameErrorCode.Ok)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 4);
                return;
            }

            // A successful reply can still report no match, which gets its own tip.
            if (!_friendOperations.SearchFriendResultInfo.IsFoundFriend)
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(
                _("未找到此人"), 2);
                return;
            }

            // A match swaps the search button for the back button and shows a single row at
            // ItemPos.
            _searchButton.gameObject.SetActive(false);
            _seachBackButton.gameObject.SetActive(true);
            _searchResultPage.SetActive(true);

            GameObject addFriendItem = (GameObject)Instantiate(AddFriendItemPrefab);
            addFriendItem.transform.parent = _searchResultItemPos.transform;
            addFriendItem.transform.localScale = Vector3.one;
            addFriendItem.transform.localPosition = Vector3.zero;
            AddFriendItem addFriendItemScript = addFriendItem.GetComponent<AddFriendItem>();

            _searchResultItem.Add(addFriendItem);
            addFriendItemScript.SetItemInfo(BasePlayer.FromServer(_friendOperations.SearchFriendResultInfo.Player), ApplyFriendState.Recommend);
            // The apply button stays clickable for players who are neither friends nor applied to,
            // and for players already applied to. It is disabled for existing friends, and
            // blacklisted players get SetApplyBtnLabel instead.
            switch (_friendOperations.SearchFriendResultInfo.Type)
            {
                case FriendType.DoNothing:
                    {
                        addFriendItemScript.SetApplyBtnStateCanClick(true);
                    }
                    break;
                case FriendType.MyFriend:
                    {
                        addFriendItemScript.SetApplyBtnStateCanClick(false);
                    }
                    break;
                case FriendType.MyAppliedFriend:
                    {
                        addFriendItemScript.SetApplyBtnStateCanClick(true);
                    }
                    break;
                case FriendType.InMyBlacklist:
                    {
                        addFriendItemScript.SetApplyBtnLabel();
                    }
                    break;
            }
            UIEventListener.Get(addFriendItemScript.ApplyButton.gameObject).onClick = ApplyButton_Click;
            UIEventListener.Get(addFriendItemScript.gameObject).onClick = ViewAddFriendDetails_Click;
        }

        /// <summary>
        /// Destroys the search row and restores the search button. It is also called with null each
        /// time the add-friend tab opens.
        /// </summary>
        private void SeachBackBtn_Click(GameObject go)
        {
            DestroyNewItemGo(_searchResultItem);
            _seachBackButton.gameObject.SetActive(false);
            _searchButton.gameObject.SetActive(true);
            _searchResultPage.SetActive(false);
        }
        /// <summary>
        /// 申请添加好友按钮
        /// </summary>
        /// <param name="go"></param>
        private void ApplyButton_Click(GameObject go)
        {
            _currentViewDetailAddFriendItem = NGUITools.FindInParents<AddFriendItem>(go);
            // Checks run in this order: the daily application limit, the other player's level
            // limit, then applying to oneself. The first check that matches shows its tip and
            // stops. Any other code from CheckCanApplyFriendState goes on to the request.
            GameErrorCode canApplyError = _friendOperations.CheckCanApplyFriendState(_currentViewDetailAddFriendItem.FriendInfo);
            if (canApplyError == GameErrorCode.AddFriendLimited)
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(
                    _("今日申请好友次数已到上限"), 2);
                return;
            }

            if (canApplyError == GameErrorCode.FriendPrivateLevelLimited)
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(
                 _("对方好友系统未达到开放等级"), 2);
                return;
            }

            if (_currentViewDetailAddFriendItem.FriendInfo.Id == ClientApplication.Instance.CurrentPlayer.Id)
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(
                _("不能将自己添加为好友！"), 2);
                return;
            }

            // The clicked object travels with the request so that SetApplyBtnState can find its
            // row again.
            StartCoroutine(_friendOperations.ApplyFriend(
                _currentViewDetailAddFriendItem.FriendInfo.Id,
                SetApplyBtnState,
                go));
        }
        private void SetApplyBtnState(GameErrorCode error, GameObject go)
        {
            // Three known refusals show their own tips, success disables the row's apply button,
            // and any other code shows the generic error text.
            switch (error)
            {
                case GameErrorCode.AlreadyInBlackList:
                    SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(
                     _("此人已在黑名单中"), 2);
                    break;
                case GameErrorCode.FriendsListCountOverFlow:
                    SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(
                     _("对方好友已到上限"), 2);
                    break;
                case GameErrorCode.AlreadySendRequest:
                    SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(
                     _("已向此人发送申请，等待同意中"), 2);
                    break;
                case GameErrorCode.Ok:
                    var item = NGUITools.FindInParents<AddFriendItem>(go);
                    item.SetApplyBtnStateCanClick(false);
                    SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(
                        _("申请已发出！"), 2);
                    break;
                default:
                    Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(error),
                        4);
                    break;
            }
        }
        /// <summary>
        /// 接受添加好友
        /// </summary>
        /// <param name="go"></param>
        private void AgreeButton_Click(GameObject go)
        {
            var item = NGUITools.FindInParents<AddFriendItem>(go);

            // The row is captured in the lambda, so the callback removes exactly the row that was
            // agreed.
            StartCoroutine(_friendOperations.AgreeFriend(
                item.FriendInfo,
                err => AgreeResultCallback(err, item)));
        }
        private void AgreeResultCallback(GameErrorCode err, AddFriendItem item)
        {
            if (err != GameErrorCode.Ok)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err),
                        4);
                return;

            }
            SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(
                        _("已成功添加好友"), 2);
            // The row is hidden, dropped from the tracking list and destroyed at once with
            // DestroyImmediate, so the grid's Reposition right after no longer includes it.
            item.gameObject.SetActive(false);
            _applyFriendItemGameObjects.Remove(item.gameObject);
            DestroyImmediate(item.gameObject);
            _requestGrid.Reposition();
            _requestsScrollView.ResetPosition();
        }
        /// <summary>
        /// 拒绝添加好友
        /// </summary>
        /// <param name="go"></param>
        private void RejectButton_Click(GameObject go)
        {
            var item = NGUITools.FindInParents<AddFriendItem>(go);

            StartCoroutine(_friendOperations.RejectFriend(
                item.FriendInfo.Id,
                err => RejectResultCallback(err, item)));
        }
        private void RejectResultCallback(GameErrorCode error, AddFriendItem item)
        {
            if (error != GameErrorCode.Ok)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(error),
                        4);
                return;
            }

            SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(
                        _("已拒绝添加此好友"), 2);
            // Same immediate removal and relayout as AgreeResultCallback, for a rejected
            // application.
            item.gameObject.SetActive(false);
            _applyFriendItemGameObjects.Remove(item.gameObject);
            DestroyImmediate(item.gameObject);
            _requestGrid.Reposition();
            _requestsScrollView.ResetPosition();
            
        }
        /// <summary>
        /// 从黑名单中移除
        /// </summary>
        /// <param name="go"></param>
        private void CancelButton_Click(GameObject go)
        {

            // Also wired on blacklist rows. It asks for the row's player to be removed from the
            // blacklist, and the captured row is passed to the callback.
            var item = NGUITools.FindInParents<AddFriendItem>(go);
          
            StartCoroutine(_friendOperations.CoRemoveFromBlacklist(item.FriendInfo.Id, error => CancelResultCallback(error, item)));
        }

        private void CancelResultCallback(GameErrorCode err, AddFriendItem item)
        {
            if (err != GameErrorCode.Ok)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err),
                        4);
                return;
            }

            SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(
                        _("已从黑名单中移除"), 2);
            item.gameObject.SetActive(false);
            // Same immediate removal and relayout as the other row callbacks, applied to the
            // blacklist grid and its list.
            _blacklistItemGameObject.Remove(item.gameObject);
            DestroyImmediate(item.gameObject);
            _blacklistGrid.Reposition();
            _blacklistScrollView.ResetPosition();
        }
        #endregion
        #region blacklist
        /// <summary>
        /// 请求黑名单
        /// </summary>
        private void GetBlacklist()
        {
            DestroyNewItemGo(_blacklistItemGameObject);
            // Called directly, not through StartCoroutine. SetBlacklistDataToUI rebuilds the rows
            // when the reply arrives.
            _friendOperations.GetBlacklistRequest(SetBlacklistDataToUI);
        }
        /// <summary>
        /// 设置黑名单内容
        /// </summary>
        public void SetBlacklistDataToUI(GameErrorCode err)
        {
            if (err != GameErrorCode.Ok)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err),
                        4);
                return;
            }
            else
            {
                // Each blacklisted player gets a row with only its cancel button and its body
                // hooked.
                foreach (var friend in _friendOperations.ViewBlacklistList)
                {
                    GameObject addFriendItem = (GameObject)Instantiate(AddFriendItemPrefab);
                    addFriendItem.transform.parent = _blacklistGrid.transform;
                    addFriendItem.transform.localScale = Vector3.one;
                    addFriendItem.transform.localPosition = Vector3.zero;
                    AddFriendItem addFriendItemScript = addFriendItem.GetComponent<AddFriendItem>();
                    addFriendItemScript.SetItemInfo(friend, ApplyFriendState.Blacklist);
                    UIEventListener.Get(addFriendItemScript.CancelButton.gameObject).onClick = CancelButton_Click;
                    UIEventListener.Get(addFriendItemScript.gameObject).onClick = ViewAddFriendDetails_Click;
                    _blacklistItemGameObject.Add(addFriendItem);
                }
                _blacklistGrid.Reposition();
                _blacklistScrollView.ResetPosition();
            }
        }

        #endregion
        #region Destroy
        /// <summary>
        /// Destroy newly generated game object
        /// </summary>
        /// <param name="listGo"></param>
        private void DestroyNewItemGo(List<GameObject> listGo)
        {
            // An empty list returns at once. Each object is deactivated before Destroy because
            // Destroy only takes effect after the current frame, so the rows disappear
            // immediately. The list is then cleared so the references are dropped.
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
        #endregion
        protected override void OnDestroyInternal()
        {
            // Teardown detaches the grid and event-center handlers, destroys every list of
            // instantiated rows, releases loaded icons through the ResourceManager call that
            // matches how each was loaded, and cancels the ripening countdown. The null checks
            // cover a view destroyed before InitGameObject found the grids or before InitValue
            // created the lists.
            if (_wcieMyFriend != null)
            {
                _wcieMyFriend.ItemUpdateEvent -= ItemUpdateFriendList;
            }
            if (_wcieTreeFriend != null)
            {
                _wcieTreeFriend.ItemUpdateEvent -= ItemUpdateTreeFriendList;
            }
            EventCenter.LogicEvents.ApplyFriendChanged -= UpdateApplyFriendButtonState;
            EventCenter.LogicEvents.FriendListChanged -= DeleteFriendUpdateMyFriendList;
            
            if (_searchResultItem != null)
            {
                DestroyNewItemGo(_searchResultItem);
            }
            if (_growthRecordDetailsItemGoList != null)
            {
                DestroyNewItemGo(_growthRecordDetailsItemGoList);
            }
            
            if (_addFriendItemGameObject != null)
            {
                DestroyNewItemGo(_addFriendItemGameObject);
            }
            if (_applyFriendItemGameObjects != null)
            {
                DestroyNewItemGo(_applyFriendItemGameObjects);
            }
            if (_blacklistItemGameObject != null)
            {
                DestroyNewItemGo(_blacklistItemGameObject);
            }
            if (_cacheIcon != null)
            {
                for (int i = 0; i < _cacheIcon.Count; i++)
                {
                    // Unity's overloaded == treats a destroyed texture as null, so textures
                    // already destroyed elsewhere are skipped.
                    if (_cacheIcon[i] == null)
                    {
                        continue;
                    }
                    SingletonMonoBehaviourBase<ResourceManager>.Instance.DestroyCachedResource(_cacheIcon[i]);
                }
            }
            if (_notCacheIcon != null)
            {
                for (int i = 0; i < _notCacheIcon.Count; i++)
                {
                    if (_notCacheIcon[i] == null)
                    {
                        continue;
                    }
                    SingletonMonoBehaviourBase<ResourceManager>.Instance.DestroyResource(_notCacheIcon[i]);
                }
            }
            // Stops the countdown so the server timer no longer calls into this destroyed view.
            if (_countdownTreeRipeEventGuid != Guid.Empty)
            {
                GameLogic.ServerTimerLogic.CancelEvent(_countdownTreeRipeEventGuid);
                _countdownTreeRipeEventGuid = Guid.Empty;
            }
        }
        protected override void OnEnableInternal()
        {
        }

        protected override void OnDisableInternal()
        {
        }
    }
}
