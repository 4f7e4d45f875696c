/*
 * Runs the idle-battle screen. It binds child widgets by hierarchy path, subscribes to logic
 * events when started, and draws each incoming fight step onto two rows of seven FightPokemonItem
 * slots and a scrolling text log. A server-timer event, registered in StartGetFightShowInfo and
 * cancelled when the application pauses, triggers FightLogic.GetFightShowInfo, and the results
 * come back here through the PlayerFightRecord event. Side pages for statistics, quick fight, map
 * selection, fight settings, help and tutorial are toggled on the same object, and each calls
 * FightLogic or PlayerLogic through coroutines or callbacks. Slot icons are tracked in two lists
 * so OnDestroyInternal can release them and remove every handler AddEvent attached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Assets.Scripts.Platform;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Configuration;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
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
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;
using Dalnolio.Pokemon.ServerClientShared;
using Dalnolio.Pokemon.ServerClientShared.Definations;

using Dalnolio.Pokemon.ServerClientShared.Core;
using static Dalnolio.Pokemon.ServerClientShared.Core.OperatorBase;
using TemplateManager = Dalnolio.Pokemon.ClientLibrary.Core.Managers.TemplateManager;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using UnityEngine;
namespace Assets.Scripts.UI.Fight
{
    /// <summary>
    /// UIBase screen. InitializeComponents wires widgets and click handlers; OnStartInternal resets
    /// texts, hides pages, subscribes to logic events and draws the current record.
    /// </summary>
    internal class UIFight : UIBase
    {
        /// <summary>
        /// Hex colour handed to CommonUtility.GetColoredTextString for the value half of every
        /// statistics line.
        /// </summary>
        private const string RedColor = "ff0000";
        /// <summary>
        /// Sprite names that _effectSprite switches between when a fight starts, is lost or is won.
        /// </summary>
        private const string EffectSpriteBegin = "begin";
        private const string EffectSpriteLose = "lose";
        private const string EffectSpriteWin = "win";
        /// <summary>
        /// Prefab that OpenMapPage instantiates once for every entry in _stageTemp.
        /// </summary>
        public GameObject FightMapItemPrefab;
        #region 逻辑变量
        /// <summary>
        /// Textures whose loader reported them as cached; OnDestroyInternal returns them through
        /// DestroyCachedResource.
        /// </summary>
        private readonly List<Texture2D> _cacheIcon = new List<Texture2D>();
        /// <summary>
        /// Textures the loader reported as not cached; OnDestroyInternal frees them through
        /// DestroyResource instead.
        /// </summary>
        private readonly List<Texture2D> _notCacheIcon = new List<Texture2D>();
        /// <summary>
        /// Backing value returned by NeedMainMenuMask.
        /// </summary>
        private bool _needMainMenuMask;
        private UIButton _skadaButtonUIButton;
        private UILabel _skadaUILabel;
        private UIButton _fightButtonUIButton;
        private UILabel _fightButtonUILabel;
        private UIButton _chatButtonUIButton;
        private UILabel _chatButtonUILabel;
        private UIButton _quickFightButtonUIButton;
        private UILabel _qucikFightUILabel;
        private GameObject _tipQuickFightRed;
        private UIButton _changeMapButtonUIButton;
        private UILabel _changeMapUILabel;
        private GameObject _tipChangeMapRed;
        private UILabel _enemyNameUILabel;
        /// <summary>
        /// Player-side slots bound to pokemon0..pokemon6 by InitGameObject. SetAllFightPokemonInfo
        /// fills slot i from the i-th record entry and hides the slots past the end of the list.
        /// </summary>
        private readonly FightPokemonItem[] _myPokemon = new FightPokemonItem[7];
        /// <summary>
        /// Enemy-side counterpart of _myPokemon, filled from EnemyFightPokemonsInfos in the same
        /// way.
        /// </summary>
        private readonly FightPokemonItem[] _enemyPokemon = new FightPokemonItem[7];
        private GameObject _skadaPageUIPanel;
        private UILabel _tittleUILabel;
        private UILabel _fightTimesUILabel;
        private UILabel _winTimesUILabel;
        private UILabel _expSpeedUILabel;
        private UILabel _gameMoneySpeedUILabel;
        private UILabel _itemSpeedUILabel;
        private UILabel _fightSpeedUILabel;
        private UIButton _closeSkadaPageUIButton;
        private UILabel _infoTipsUILabel;
        private GameObject _quickFightResultPage;
        private UIButton _closeQuickFightUIButton;
        private UILabel _quickFightTittleUILabel;
        private UIButton _enterQuickFightResultPageUIButton;
        private UILabel _enterQuickFightResultPageLabelUILabel;
        private UIScrollView _quickFightResultUIScrollView;
        private GameObject _changeMapPage;
        private UILabel _fightWithBossTimesUILabel;
        private UILabel _vipBuyFighttWithBossTimesLabel;
        private UIButton _closeChangeMapUIButton;
        private UITable _tableChangeMap;
        private UITableExt _tableChangeMapExt;
        /// <summary>
        /// VipBuyCountIsNotEnough shows an "upgrade VIP" tip below this level and a "daily limit
        /// reached" tip at or above it.
        /// </summary>
        private int _maxVipLevel = 15;
        private UILabel _fightResulText;
        private UILabel _fightRecordText;
        private UICountDown _countDown;
        /// <summary>
        /// Set to true by InitValue and cleared as soon as any fight update reaches
        /// UpdateFightPokemonState.
        /// </summary>
        private bool _firstOpenFightPage;
        private UISprite _effectSprite;
        private UILabel _nextFightingWith;

        public GameObject FightSettingPage;
        public UILabel FightSettingTittleLabel;
        public UIButton CloseFightSetButton;
        public UILabel SetAutoSellLabel;
        /// <summary>
        /// Toggle i mirrors bit i (value 1 &lt;&lt; i) of the player's
        /// OnlineFightSellEquipmentSettings mask. Both FightSettingButton_OnClick and
        /// SaveFightSettingBtn_OnClick walk all four toggles.
        /// </summary>
        public UIToggle[] SetItemToggles = new UIToggle[4];
        public UILabel WhiteItemLabel;
        public UILabel GreenItemLabel;
        public UILabel BlueItemLabel;
        public UILabel PurpleItemLabel;
        public UIButton SaveFightSettingButton;
        public UILabel SaveFightSettingButtonLabel;
        
        #region 新手引导教程
        private GameObject _tutorialGameObject;
        private UIScrollView _tutorialScrollView;
        private UILabel _tutorialTextUiLabel;
        private UIButton _tutorialEnterButton;
        private UILabel _tutorialEnterBtnUILabel;
        private UILabel _tutorialTittleLabel;
        /// <summary>
        /// Tutorial step numbers tested with TutorialStatus.HasFlag. Step 2 is the idle-fight
        /// introduction dialog. Step 3 shows the change-map finger hint and is completed after a
        /// successful boss fight.
        /// </summary>
        private int _tutorialTwo = 2;
        private int _tutorialThree = 3;
        private int _tutorialSeven = 7;
        private GameObject _changeMapFingerTip;
        private GameObject _quickFightFingerTip;
        #endregion

        //帮助界面
        private UIButton _openHelpPageBtn;
        private GameObject _helpPage;
        private UIButton _closeHelpPageBtn;
        private UIScrollView _helpContentScrollView;
        private UITable _helpContentTable;
        private UILabel _oneTittleLabel;
        private UILabel _oneContentLabel;
        private UILabel _twoTittleLabel;
        private UILabel _twoContentLabel;
        private UILabel _threeTittleLabel;
        private UILabel _threeContentLabel;
        private UILabel _fourTittleLabel;
        private UILabel _fourContentLabel;
        private UILabel _fiveTittleLabel;
        private UILabel _fiveContentLabel;

        /// <summary>
        /// Replaced by the player's list from each record passed to SetAllFightPokemonInfo.
        /// </summary>
        private List<FightPokemonInfo> MyPokemonCurrentList;
        private List<FightPokemonInfo> EnemyPokemonCurrentList;
        /// <summary>
        /// Holds the fight log text, one message plus "\n" per call to FightRecordText.
        /// DeleteRecordText trims lines from the front.
        /// </summary>
        private readonly StringBuilder _fightBuilder = new StringBuilder();
        /// <summary>
        /// Lets WaitForFightText post the waiting message and start the countdown once per gap
        /// between fights. It is set back to true whenever a real fight step arrives.
        /// </summary>
        bool showText;
        /// <summary>
        /// Set when the empty "between fights" update arrives, so the next real step shows the
        /// begin sprite once and then clears it.
        /// </summary>
        bool fightIsBegin = false;

        //刷新页面记录条数
        private readonly int maxLine = 12;
        /// <summary>
        /// With maxLine (12), this is the rough count of characters per wrapped label line that
        /// GetParseStrCount assumes when estimating how many lines a message occupies.
        /// </summary>
        private readonly int maxStringLength = 25;
        /// <summary>
        /// Running estimate of rendered log lines since InitValue. Once it reaches maxLine,
        /// FightRecordText switches the label to bottom-anchored growth.
        /// </summary>
        private int mline;

        //快速战斗免费次数
        private int _freeQuickFightCount = 1;

        #region 关卡滚动列表
        /// <summary>
        /// 滚动面板
        /// </summary>
        public UIPanel ScrollPanel;
        /// <summary>
        /// Map list scroll view; SetMapPosition and OnPlayLastOneMove move it with SpringPanel.
        /// </summary>
        public UIScrollView ScrollView;
        /// <summary>
        /// 地图item列表
        /// </summary>
        List<GameObject> mapItemGameObjects = new List<GameObject>();
        /// <summary>
        /// 地图item展开动画列表
        /// </summary>
        public List<UIPlayTween> mapItemTweens = new List<UIPlayTween>();
        /// <summary>
        /// 上一个展开Item的Tween
        /// </summary>
        public GameObject PreviousTweenGo;
        /// <summary>
        /// UITableExt on the map grid, fetched in OpenMapPage. Its IsPlayTween flag is cleared
        /// right away in OnClickMapItem and again after the tween delay coroutines.
        /// </summary>
        UITableExt tableMove;
        /// <summary>
        /// Number of map items that fit without scrolling. SetMapPosition and OpenMapPage only move
        /// the scroll view when there are more items than this.
        /// </summary>
        int MaxItemInPage = 5;
        /// <summary>
        /// Seconds the tween coroutines wait before touching the table or scroll position.
        /// </summary>
        float playerTweenDueTime = 0.2f;
        /// <summary>
        /// 新手引导最大关卡
        /// </summary>
        private readonly int _noviceGuideMaxStage = 10;
        /// <summary>
        /// Stage templates for serials 1..N, rebuilt by SetMapTemplateInfo. Its index order matches
        /// mapItemTweens and mapItemGameObjects.
        /// </summary>
        private readonly List<StageTemplate> _stageTemp = new List<StageTemplate>();
        #endregion

        /// <summary>
        /// 是否打开过技能统计
        /// </summary>
        private bool _isOpenSkadaPage ;

        /// <summary>
        /// Tutorial step currently shown in the shared dialog. It is 0 when the dialog shows
        /// something else, so closing the dialog does not complete a step.
        /// </summary>
        private int _currentSeriaNum = 0;

        #endregion

        #region UIBase 方法定义
        /// <summary>
        /// Reports _needMainMenuMask to the UI manager.
        /// </summary>
        public override bool NeedMainMenuMask
        {
            get { return _needMainMenuMask; }
        }

        /// <summary>
        /// Nothing is done on enable or disable. Event subscriptions live from OnStartInternal
        /// until OnDestroyInternal.
        /// </summary>
        protected override void OnEnableInternal()
        {
        }

        protected override void OnDisableInternal()
        {
        }

        /// <summary>
        /// Removes the same six handlers AddEvent attached, then releases each loaded icon texture
        /// through the method matching how it was loaded. Null entries are skipped.
        /// </summary>
        protected override void OnDestroyInternal()
        {
            EventCenter.LogicEvents.PlayerFightRecord -= UpdateFightPokemonState;
            EventCenter.LogicEvents.ChangePlayerFightEnemy -= SetFightPageInfo;
            EventCenter.LogicEvents.SetNextPlayerFightInfo -= SetNextFightPlayerInfo;
            EventCenter.UiEvents.PauseGameCloseFightUI -= OnPauseGameCloseFightUI;
            EventCenter.LogicEvents.ShowChangeMapTip -= ChangeMapTip;
            EventCenter.LogicEvents.PlayerLevelChanged -= QucikFightTip;


            // Both lists are readonly and initialised at declaration, so these checks only guard
            // the loops; null items inside are skipped one by one.
            if (_cacheIcon != null)
            {
                for (int i = 0; i < _cacheIcon.Count; i++)
                {
                    if (_cacheIcon[i] == null) continue;

                    ResourceManager.Instance.DestroyCachedResource(_cacheIcon[i]);
                }
            }
            if (_notCacheIcon != null)
            {
                for (int i = 0; i < _notCacheIcon.Count; i++)
                {
                    if (_notCacheIcon[i] == null) continue;

                    ResourceManager.Instance.DestroyResource(_notCacheIcon[i]);
                }
            }

            // Runs after the textures are handed back, so Unity can unload assets that nothing
            // references any more.
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// InitGameObject must run first, because AddUIEventListener reads the button fields it
        /// fills.
        /// </summary>
        protected override void InitializeComponents()
        {
            InitGameObject();
            AddUIEventListener();
        }

        /// <summary>
        /// Unity pause callback. Pausing cancels the timer event stored on the player. Resuming
        /// registers a new one through StartGetFightShowInfo, so fight updates restart from the
        /// current server time.
        /// </summary>
        public void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                GameManager.Instance.ServerTimerLogic.CancelEvent(
                    ClientApplication.Instance.CurrentPlayer.RecordTimerGuid);
            }
            else
            {
                StartGetFightShowInfo();
            }
        }

        /// <summary>
        /// Requests the fight record only when the player has no cached FightResultInfos and
        /// FightLogic marks this as the first request. The nested yield makes the load wait for
        /// that request to finish.
        /// </summary>
        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            if (ClientApplication.Instance.CurrentPlayer.FightResultInfos.Count == 0)
            {
                if (GameLogic.FightLogic.FirstRequestFightRecord)
                {
                    yield return StartCoroutine(RequestFightRecord());
                }
            }
            yield return null;
        }

        /// <summary>
        /// Cancels whatever event RecordTimerGuid holds before registering a replacement, so
        /// repeated calls do not leave the earlier registration referenced by that guid.
        /// </summary>
        private void StartGetFightShowInfo()
        {
            GameManager.Instance.ServerTimerLogic.CancelEvent(
                    ClientApplication.Instance.CurrentPlayer.RecordTimerGuid);

            // The event is anchored at the calculated server time, uses a span of StageFightTime
            // seconds, and calls FightLogic.GetFightShowInfo.
            var time = GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime();
            ClientApplication.Instance.CurrentPlayer.RecordTimerGuid =
                GameManager.Instance.ServerTimerLogic.RegisterServerTimerEvent(time,
                    new TimeSpan(0, 0, GameManager.Instance.FightLogic.StageFightTime),
                    GameManager.Instance.FightLogic.GetFightShowInfo);
        }

        /// <summary>
        /// Order matters: InitValue resets texts and log state, InitPage hides pages and slots, and
        /// AddEvent subscribes before the first record is drawn, so events raised after this point
        /// reach the handlers.
        /// </summary>
        protected override void OnStartInternal(IUIParameter param)
        {
            InitValue();
            InitPage();
            AddEvent();

            // The guid is stored on CurrentPlayer rather than on this screen, so reopening the
            // screen keeps an existing registration. Only an empty guid starts one here.
            if (ClientApplication.Instance.CurrentPlayer.RecordTimerGuid == Guid.Empty)
            {
                StartGetFightShowInfo();
            }

            // Draws FightLogic.CurrentShowRecord right away with no next-opponent name.
            // SetFightPageInfo ignores a null record.
            SetFightPageInfo(new FightChangeEnemyEventArgs(GameManager.Instance.FightLogic.CurrentShowRecord, string.Empty));

            // With an ItemDropUIParameter whose StageNum is, for example, 3, the map page is
            // opened and item 3 is scrolled to and unfolded. StageNum 0 or another parameter type
            // skips this.
            var param1 = param as ItemDropUIParameter;
            if (param1 != null && param1.StageNum > 0)
            {
                OpenMapPage(param1.StageNum);
                SetMapPosition(param1.StageNum);
            }

            // Asks FightLogic to raise SetNextPlayerFightInfo, which SetNextFightPlayerInfo
            // handles now that AddEvent has run.
            GameLogic.FightLogic.SetNextPlayerInfoEvent();

            // Runs last, after InitPage has hidden the tutorial dialog and finger hints, so it can
            // reopen whichever one the player's progress needs.
            TutorialInfo();
        }
        #endregion

        #region 初始化方法

        //初始化游戏资源
        private void InitGameObject()
        {
            // Each path must match the prefab hierarchy. FindChild returns null for a missing
            // child, and reading .gameObject on it then throws.
            _skadaButtonUIButton = gameObject.transform.FindChild("SkadaButton").gameObject.GetComponent<UIButton>();
            _skadaUILabel =
                gameObject.transform.FindChild("SkadaButton/Skada").gameObject.GetComponent<UILabel>();

            _fightButtonUIButton = gameObject.transform.FindChild("FightButton").gameObject.GetComponent<UIButton>();
            _fightButtonUILabel =
                gameObject.transform.FindChild("FightButton/Fight").gameObject.GetComponent<UILabel>();

            _chatButtonUIButton = gameObject.transform.FindChild("ChatButton").gameObject.GetComponent<UIButton>();
            _chatButtonUILabel = gameObject.transform.FindChild("ChatButton/chat").gameObject.GetComponent<UILabel>();

            _quickFightButtonUIButton =
                gameObject.transform.FindChild("QucikFightButton").gameObject.GetComponent<UIButton>();
            _qucikFightUILabel =
                gameObject.transform.FindChild("QucikFightButton/qucikFight").gameObject.GetComponent<UILabel>();
            _tipQuickFightRed = gameObject.transform.FindChild("QucikFightButton/TipQuickFightRed").gameObject;

            _changeMapButtonUIButton =
                gameObject.transform.FindChild("ChangeMapButton").gameObject.GetComponent<UIButton>();
            _changeMapUILabel =
                gameObject.transform.FindChild("ChangeMapButton/changeMap").gameObject.GetComponent<UILabel>();
            _tipChangeMapRed = gameObject.transform.FindChild("ChangeMapButton/TipChangeMapRed").gameObject;

            _enemyNameUILabel = gameObject.transform.FindChild("EnemyName").gameObject.GetComponent<UILabel>();

            // The child index in "pokemonN" is the slot index SetAllFightPokemonInfo uses for the
            // N-th record entry.
            _myPokemon[0] =
                gameObject.transform.FindChild("Pokemons/MyPokemon/pokemon0").gameObject.GetComponent<FightPokemonItem>();
            _myPokemon[1] =
                gameObject.transform.FindChild("Pokemons/MyPokemon/pokemon1").gameObject.GetComponent<FightPokemonItem>();
            _myPokemon[2] =
                gameObject.transform.FindChild("Pokemons/MyPokemon/pokemon2").gameObject.GetComponent<FightPokemonItem>();
            _myPokemon[3] =
                gameObject.transform.FindChild("Pokemons/MyPokemon/pokemon3").gameObject.GetComponent<FightPokemonItem>();
            _myPokemon[4] =
                gameObject.transform.FindChild("Pokemons/MyPokemon/pokemon4").gameObject.GetComponent<FightPokemonItem>();
            _myPokemon[5] =
                gameObject.transform.FindChild("Pokemons/MyPokemon/pokemon5").gameObject.GetComponent<FightPokemonItem>();
            _myPokemon[6] =
                gameObject.transform.FindChild("Pokemons/MyPokemon/pokemon6").gameObject.GetComponent<FightPokemonItem>();

            _enemyPokemon[0] =
                gameObject.transform.FindChild("Pokemons/EnemyPokemon/pokemon0").gameObject.GetComponent<FightPokemonItem>();
            _enemyPokemon[1] =
                gameObject.transform.FindChild("Pokemons/EnemyPokemon/pokemon1").gameObject.GetComponent<FightPokemonItem>();
            _enemyPokemon[2] =
                gameObject.transform.FindChild("Pokemons/EnemyPokemon/pokemon2").gameObject.GetComponent<FightPokemonItem>();
            _enemyPokemon[3] =
                gameObject.transform.FindChild("Pokemons/EnemyPokemon/pokemon3").gameObject.GetComponent<FightPokemonItem>();
            _enemyPokemon[4] =
                gameObject.transform.FindChild("Pokemons/EnemyPokemon/pokemon4").gameObject.GetComponent<FightPokemonItem>();
            _enemyPokemon[5] =
                gameObject.transform.FindChild("Pokemons/EnemyPokemon/pokemon5").gameObject.GetComponent<FightPokemonItem>();
            _enemyPokemon[6] =
                gameObject.transform.FindChild("Pokemons/EnemyPokemon/pokemon6").gameObject.GetComponent<FightPokemonItem>();

            // Statistics page widgets; InitValue fills them with placeholders and OpenSkadaPage
            // fills them with computed rates.
            _skadaPageUIPanel = gameObject.transform.FindChild("SkadaPage").gameObject;
            _tittleUILabel = gameObject.transform.FindChild("SkadaPage/Tittle").gameObject.GetComponent<UILabel>();
            _fightTimesUILabel =
                gameObject.transform.FindChild("SkadaPage/FightTimes").gameObject.GetComponent<UILabel>();
            _winTimesUILabel = gameObject.transform.FindChild("SkadaPage/WinTimes").gameObject.GetComponent<UILabel>();
            _expSpeedUILabel = gameObject.transform.FindChild("SkadaPage/ExpSpeed").gameObject.GetComponent<UILabel>();
            _gameMoneySpeedUILabel =
                gameObject.transform.FindChild("SkadaPage/GameMoneySpeed").gameObject.GetComponent<UILabel>();
            _itemSpeedUILabel =
                gameObject.transform.FindChild("SkadaPage/ItemSpeed").gameObject.GetComponent<UILabel>();
            _fightSpeedUILabel =
                gameObject.transform.FindChild("SkadaPage/FightSpeed").gameObject.GetComponent<UILabel>();
            _closeSkadaPageUIButton =
                gameObject.transform.FindChild("SkadaPage/CloseButton").gameObject.GetComponent<UIButton>();
            _infoTipsUILabel = gameObject.transform.FindChild("SkadaPage/InfoTips").gameObject.GetComponent<UILabel>();

            // Quick fight summary page. Its close button and its confirm button are both routed to
            // EnterQuickFightResultBtn_OnClick.
            _quickFightResultPage = gameObject.transform.FindChild("QuickFightResultPage").gameObject;
            _closeQuickFightUIButton =
                gameObject.transform.FindChild("QuickFightResultPage/CloseButton").gameObject.GetComponent<UIButton>();
            _quickFightTittleUILabel =
                gameObject.transform.FindChild("QuickFightResultPage/Tittle").gameObject.GetComponent<UILabel>();
            _enterQuickFightResultPageUIButton =
                gameObject.transform.FindChild("QuickFightResultPage/EnterButton").gameObject.GetComponent<UIButton>();
            _enterQuickFightResultPageLabelUILabel =
                gameObject.transform.FindChild("QuickFightResultPage/EnterButton/Label").gameObject.GetComponent<UILabel>();
            _quickFightResultUIScrollView =
                gameObject.transform.FindChild("QuickFightResultPage/Scroll View").gameObject.GetComponent<UIScrollView>();
            // Single label that receives the whole multi-line summary built in QuickFightResult.
            _fightResulText =
                gameObject.transform.FindChild("QuickFightResultPage/Scroll View/Table/Text").gameObject.GetComponent<UILabel>();

            _changeMapPage = gameObject.transform.FindChild("ChangeMap").gameObject;
            _closeChangeMapUIButton =
                gameObject.transform.FindChild("ChangeMap/CloseButton").gameObject.GetComponent<UIButton>();
            _fightWithBossTimesUILabel =
                gameObject.transform.FindChild("ChangeMap/FightWithBossTimes").gameObject.GetComponent<UILabel>();
            _vipBuyFighttWithBossTimesLabel =
                gameObject.transform.FindChild("ChangeMap/VipBuyFighttWithBossTimes").gameObject.GetComponent<UILabel>();
            // The same Grid object carries both the UITable used for Reposition and the UITableExt
            // used for clearing, initialising and item size.
            _tableChangeMap =
                gameObject.transform.FindChild("ChangeMap/Scroll View/Grid").gameObject.GetComponent<UITable>();
            _tableChangeMapExt =
                gameObject.transform.FindChild("ChangeMap/Scroll View/Grid").gameObject.GetComponent<UITableExt>();

            // Label showing the contents of _fightBuilder.
            _fightRecordText = gameObject.transform.FindChild("FightRecordText/Table/Label").gameObject.GetComponent<UILabel>();

            _countDown = gameObject.transform.FindChild("CountDown").gameObject.GetComponent<UICountDown>();

            _effectSprite = gameObject.transform.FindChild("EffectSprite").gameObject.GetComponent<UISprite>();

            _nextFightingWith = gameObject.transform.FindChild("NextFightingWith").gameObject.GetComponent<UILabel>();

            //新手引导教程
            _tutorialGameObject = gameObject.transform.FindChild("TutorialInfo").gameObject;
            // The tutorial children are searched relative to _tutorialGameObject, so it has to be
            // assigned first.
            _tutorialScrollView = _tutorialGameObject.transform.FindChild("Scroll View").gameObject.GetComponent<UIScrollView>();
            _tutorialTextUiLabel = _tutorialGameObject.transform.FindChild("Scroll View/Text").gameObject.GetComponent<UILabel>();
            _tutorialEnterButton = _tutorialGameObject.transform.FindChild("btnOK").gameObject.GetComponent<UIButton>();
            _tutorialEnterBtnUILabel = _tutorialEnterButton.transform.FindChild("Label").gameObject.GetComponent<UILabel>();
            _tutorialTittleLabel = _tutorialGameObject.transform.FindChild("Window/TitleBg/lblTitle").gameObject.GetComponent<UILabel>();
            // The finger hints live under their buttons, so the two button fields must already be
            // set.
            _changeMapFingerTip = _changeMapButtonUIButton.transform.FindChild("FingerGo").gameObject;
            _quickFightFingerTip = _quickFightButtonUIButton.transform.FindChild("FingerGo").gameObject;

            //帮助界面
            _openHelpPageBtn = gameObject.transform.FindChild("HelpButton").gameObject.GetComponent<UIButton>();
            // Help page with five title/content label pairs inside a table, filled by InitValue.
            _helpPage = gameObject.transform.FindChild("HelpPage").gameObject;
            _closeHelpPageBtn = gameObject.transform.FindChild("HelpPage/CloseButton").gameObject.GetComponent<UIButton>();
            _helpContentScrollView = gameObject.transform.FindChild("HelpPage/Scroll View").gameObject.GetComponent<UIScrollView>();
            _helpContentTable = gameObject.transform.FindChild("HelpPage/Scroll View/Table").gameObject.GetComponent<UITable>();
            _oneTittleLabel = gameObject.transform.FindChild("HelpPage/Scroll View/Table/OneTittle").gameObject.GetComponent<UILabel>();
            _oneContentLabel = gameObject.transform.FindChild("HelpPage/Scroll View/Table/OneContent").gameObject.GetComponent<UILabel>();
            _twoTittleLabel = gameObject.transform.FindChild("HelpPage/Scroll View/Table/TwoTittle").gameObject.GetComponent<UILabel>();
            _twoContentLabel = gameObject.transform.FindChild("HelpPage/Scroll View/Table/TwoContent").gameObject.GetComponent<UILabel>();
            _threeTittleLabel = gameObject.transform.FindChild("HelpPage/Scroll View/Table/ThreeTittle").gameObject.GetComponent<UILabel>();
            _threeContentLabel = gameObject.transform.FindChild("HelpPage/Scroll View/Table/ThreeContent").gameObject.GetComponent<UILabel>();
            _fourTittleLabel = gameObject.transform.FindChild("HelpPage/Scroll View/Table/FourTittle").gameObject.GetComponent<UILabel>();
            _fourContentLabel = gameObject.transform.FindChild("HelpPage/Scroll View/Table/FourContent").gameObject.GetComponent<UILabel>();
            _fiveTittleLabel = gameObject.transform.FindChild("HelpPage/Scroll View/Table/FiveTittle").gameObject.GetComponent<UILabel>();
            _fiveContentLabel = gameObject.transform.FindChild("HelpPage/Scroll View/Table/FiveContent").gameObject.GetComponent<UILabel>();

        }

        //添加监听事件
        private void AddUIEventListener()
        {
            // onClick is assigned rather than added to, so running this twice replaces the
            // handlers instead of stacking them.
            UIEventListener.Get(_skadaButtonUIButton.gameObject).onClick = OpenSkadaPageBtn_OnClick;
            UIEventListener.Get(_fightButtonUIButton.gameObject).onClick = FightSettingButton_OnClick;
            UIEventListener.Get(_chatButtonUIButton.gameObject).onClick = ChatButton_OnClick;
            UIEventListener.Get(_quickFightButtonUIButton.gameObject).onClick = QuickFightButton_OnClick;
            UIEventListener.Get(_changeMapButtonUIButton.gameObject).onClick = ChangeMapButton_OnClick;
            UIEventListener.Get(_closeSkadaPageUIButton.gameObject).onClick = CloseSkadaPageBtn_OnClick;
            // Closing and confirming the quick fight summary do the same thing: hide the page.
            UIEventListener.Get(_closeQuickFightUIButton.gameObject).onClick = EnterQuickFightResultBtn_OnClick;
            UIEventListener.Get(_enterQuickFightResultPageUIButton.gameObject).onClick = EnterQuickFightResultBtn_OnClick;
            UIEventListener.Get(_closeChangeMapUIButton.gameObject).onClick = CloseChangeMapBtn_OnClick;
            // CloseFightSetButton and SaveFightSettingButton are public fields set on the
            // component, not found by path like the others.
            UIEventListener.Get(CloseFightSetButton.gameObject).onClick = CloseFightSetPageBtn_OnClick;
            UIEventListener.Get(_tutorialEnterButton.gameObject).onClick = CloseTutorialInfoPageBtn_OnClick;
            UIEventListener.Get(SaveFightSettingButton.gameObject).onClick = SaveFightSettingBtn_OnClick;

            //帮助界面
            UIEventListener.Get(_openHelpPageBtn.gameObject).onClick = OpenHelpPageBtn_OnClick;
            UIEventListener.Get(_closeHelpPageBtn.gameObject).onClick = CloseHelpPageBtn_OnClick;
        }

        //添加消息接收
        private void AddEvent()
        {
            // Each handler added here is removed in OnDestroyInternal. QucikFightTip also runs on
            // PlayerLevelChanged, so the quick fight red dot follows level-ups.
            EventCenter.LogicEvents.PlayerFightRecord += UpdateFightPokemonState;
            EventCenter.LogicEvents.ChangePlayerFightEnemy += SetFightPageInfo;
            EventCenter.LogicEvents.SetNextPlayerFightInfo += SetNextFightPlayerInfo;
            EventCenter.UiEvents.PauseGameCloseFightUI += OnPauseGameCloseFightUI;
            EventCenter.LogicEvents.ShowChangeMapTip += ChangeMapTip;
            EventCenter.LogicEvents.PlayerLevelChanged += QucikFightTip;
        }

        //新手引导教程
        private void TutorialInfo()
        {
            // Resets the dialog and both hints first, then checks step 2 before step 3. An
            // unfinished step 2 shows the introduction dialog; otherwise an unfinished step 3
            // shows only the change-map finger. With both finished nothing is shown.
            _currentSeriaNum = 0;
            _tutorialGameObject.SetActive(false);
            _changeMapFingerTip.SetActive(false);
            _quickFightFingerTip.SetActive(false);
            _tutorialTextUiLabel.text = string.Empty;

            //挂机界面
            if (!ClientApplication.Instance.CurrentPlayer.TutorialStatus.HasFlag(_tutorialTwo))
            {
                _tutorialGameObject.SetActive(true);
                _tutorialEnterBtnUILabel.text = _("确定");
                _tutorialTittleLabel.text = _("挂机介绍");
                _tutorialTextUiLabel.text =
                    _("从您已进入游戏后就已经在自动战斗了，即使[ff0000]退出游戏[-]甚至[ff0000]关闭手机[-]都[ff0000]不会停[-]（不消耗任何流量），只要您随时再回到游戏，就能收获一堆的宝贝！");
                // Recording the step lets CloseTutorialInfoPageBtn_OnClick report exactly this
                // step as done.
                _currentSeriaNum = _tutorialTwo;
                
            }
            else if (!ClientApplication.Instance.CurrentPlayer.TutorialStatus.HasFlag(_tutorialThree))
            {
                _changeMapFingerTip.SetActive(true);
            }
        }

        //完成教程回调
        private void CloseTutorialInfoPageBtn_OnClick(GameObject go)
        {
            // The dialog is shared with sweep rewards. When _currentSeriaNum is 0 only the dialog
            // closes. Step 2 also fires the step-2 UI event, and every non-zero step is sent to
            // CoTutorialFinished with TutorialInfo as the callback so the next hint appears.
            _tutorialGameObject.SetActive(false);

            if (_currentSeriaNum == 0) { return; }
            if (_currentSeriaNum == _tutorialTwo) { UIEventHolder.OnUITutorilStep2Finished(); }

            StartCoroutine(GameLogic.PlayerLogic.CoTutorialFinished(_currentSeriaNum,TutorialInfo));
        }

        //初始化页面
        private void InitPage()
        {
            // Hides every side page, all fourteen slots and the effect sprite, then recomputes
            // both red dots from current player data.
            _helpPage.SetActive(false);
            _skadaPageUIPanel.SetActive(false);
            _quickFightResultPage.SetActive(false);
            _changeMapPage.SetActive(false);
            FightSettingPage.SetActive(false);
            _countDown.gameObject.SetActive(false);

            foreach (FightPokemonItem pokemon in _myPokemon)
            {
                pokemon.gameObject.SetActive(false);
            }
            foreach (FightPokemonItem pokemon in _enemyPokemon)
            {
                pokemon.gameObject.SetActive(false);
            }

            _effectSprite.gameObject.SetActive(false);

            QucikFightTip();
            ChangeMapTip();

            _tutorialGameObject.SetActive(false);
            _changeMapFingerTip.SetActive(false);
            _quickFightFingerTip.SetActive(false);

        }

        //赋值
        private void InitValue()
        {
            // Texts go through _() for localisation. The statistics lines get placeholder values
            // until OpenSkadaPage computes real ones.
            _skadaUILabel.text = _("战斗统计");
            _fightButtonUILabel.text = _("战斗设置");
            _chatButtonUILabel.text = _("聊天频道");
            _qucikFightUILabel.text = _("快速战斗");
            _changeMapUILabel.text = _("切换地图");
            _enemyNameUILabel.text = _(string.Empty);

            _tittleUILabel.text = _("战斗统计");
            _fightTimesUILabel.text = CommonUtility.GetColoredTextString(_("战斗次数："), _("-/小时"), RedColor);
            _winTimesUILabel.text = CommonUtility.GetColoredTextString(_("胜率："), _("0%"), RedColor);
            _expSpeedUILabel.text = CommonUtility.GetColoredTextString(_("经验获得："), _("-/小时"), RedColor);
            _gameMoneySpeedUILabel.text = CommonUtility.GetColoredTextString(_("金币过得："), _("-/小时"), RedColor);
            _itemSpeedUILabel.text = CommonUtility.GetColoredTextString(_("物品掉落："), _("0%"), RedColor);
            _fightSpeedUILabel.text = CommonUtility.GetColoredTextString(_("平均战斗时长："), _("-秒/场"), RedColor);
            _infoTipsUILabel.text = string.Empty;

            _quickFightTittleUILabel.text = _("快速战斗结果");
            _enterQuickFightResultPageLabelUILabel.text = _("确定");

            _fightWithBossTimesUILabel.text = _("免费挑战BOSS次数:");
            _vipBuyFighttWithBossTimesLabel.text = _(string.Empty);

            // Resets the log view: top-left pivot, clamped content at height 555 and a zero line
            // estimate. FightRecordText switches the layout once mline reaches maxLine.
            showText = true;
            _fightRecordText.text = string.Empty;
            _fightRecordText.gameObject.transform.localPosition = Vector3.zero;
            _fightRecordText.pivot = UIWidget.Pivot.TopLeft;
            _fightRecordText.overflowMethod = UILabel.Overflow.ClampContent;
            _fightRecordText.height = 555;
            mline = 0;

            // Cleared again by UpdateFightPokemonState on the first fight update.
            _firstOpenFightPage = true;

            FightSettingTittleLabel.text = _("战斗设置");
            SetAutoSellLabel.text = _("自动卖出装备设置");
            WhiteItemLabel.text = _("白色装备");
            GreenItemLabel.text = _("[00ca18]绿色装备[-]");
            BlueItemLabel.text = _("[06b1f1]蓝色装备[-]");
            PurpleItemLabel.text = _("[8a3de5]紫色装备[-]");
            SaveFightSettingButtonLabel.text = _("保存设置");

            // Help page titles and bodies; OpenHelpPageBtn_OnClick re-lays them out each time it
            // opens.
            _oneTittleLabel.text = _("第1行标题");
            _oneContentLabel.text = _("第1行内容第1行内容第1行内容第1行内容第1行内容第1行内容第1行内容第1行内容第1行内容第1行内容第1行内容第1行内容第1行内容第1行内容");

            _twoTittleLabel.text = _("第2行标题");
            _twoContentLabel.text = _("第2行内容第2行内容第2行内容第2行内容第2行内容第2行内容第2行内容第2行内容第2行内容第2行内容第2行内容第2行内容第2行内容第2行内容");

            _threeTittleLabel.text = _("第3行标题");
            _threeContentLabel.text = _("第3行内容第3行内容第3行内容第3行内容第3行内容第3行内容第3行内容第3行内容第3行内容第3行内容第3行内容第3行内容第3行内容第3行内容");

            _fourTittleLabel.text = _("第4行标题");
            _fourContentLabel.text = _("第4行内容第4行内容第4行内容第4行内容第4行内容第4行内容第4行内容第4行内容第4行内容");

            _fiveTittleLabel.text = _("第5行标题");
            _fiveContentLabel.text = _("第5行内容第5行内容第5行内容第5行内容第5行内容第5行内容第5行内容第5行内容");
        }

        //请求战斗记录列表
        private IEnumerator RequestFightRecord()
        {
            // Wraps the FightLogic coroutine so CoOnLoad can yield until the request completes.
            yield return StartCoroutine(GameManager.Instance.FightLogic.CoGetFightRecordRequest(RequestFightRecordResult));
        }

        //请求战斗记录回调
        private void RequestFightRecordResult(bool isok, GameErrorCode err)
        {
            // An error code shows its text in a tip box; a success needs no action here.
            if (err != GameErrorCode.None)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err));
                return;
            }
        }

        #endregion

        #region 请求显示战斗消息

        //设置信息
        private void SetFightPageInfo(FightChangeEnemyEventArgs info)
        {
            // A null record is ignored. Otherwise the title is picked from the first enemy entry's
            // GroupType, so the record is expected to hold at least one enemy. Any group type not
            // listed keeps the previous title.
            if (info.RecordInfo == null)
            {
                return;
            }
            switch (info.RecordInfo.EnemyFightPokemonsInfos[0].GroupType)
            {
                case GroupTypes.Boss:
                    _enemyNameUILabel.text = _("BOSS");
                    break;
                case GroupTypes.Npc:
                    _enemyNameUILabel.text = _("竞技场");
                    break;
                case GroupTypes.Destiny:
                    _enemyNameUILabel.text = _("命运之塔");
                    break;
                case GroupTypes.Stage:
                    // For stage fights StageOrDestinyId is treated as a stage serial number and
                    // the map template's Name becomes the title.
                    var stage = FightOperations.GetMapTemplateBySerialNum(info.RecordInfo.StageOrDestinyId);
                    _enemyNameUILabel.text = stage.Name;
                    break;
            }
            // Redraws both rows, then hides the "next opponent" line, which SetNextFightPlayerInfo
            // may show again later.
            SetAllFightPokemonInfo(info.RecordInfo);
            _nextFightingWith.gameObject.SetActive(false);
        }

        //获取下次战斗信息回调
        private void SetNextFightPlayerInfo(FightChangeEnemyEventArgs info)
        {
            // A null record is ignored, and the label is only shown when a name is supplied. A
            // null name leaves the label in whatever state SetFightPageInfo left it.
            if (info.RecordInfo == null)
            {
                return;
            }
            if (info.NextFightPlayerName != null)
            {
                _nextFightingWith.gameObject.SetActive(true);
                _nextFightingWith.text = string.Format(_("接下来将挑战 {0}..."), info.NextFightPlayerName);
            }
        }

        //显示页面
        private void SetAllFightPokemonInfo(Record info)
        {
            // Fills each side from the record in order, slot i for entry i. Slots beyond the list
            // are reset and hidden. Both sides follow the same steps.
            MyPokemonCurrentList = info.PlayerFightPokemonInfos;
            EnemyPokemonCurrentList = info.EnemyFightPokemonsInfos;

            int k = 0;

            // HP comes from FightLogic's current-HP dictionary by Id. If the Id is missing,
            // SetPokeMonInfo is skipped and the slot keeps its previous info while still being
            // shown.
            for (int i = 0; i < MyPokemonCurrentList.Count; i++)
            {
                _myPokemon[i].gameObject.SetActive(true);

                int hp;
                // The dictionary is fetched again for every entry rather than once per call.
                if (GameManager.Instance.FightLogic.GetAllFightPokemonCurrentHp().TryGetValue(
                    MyPokemonCurrentList[i].Id, out hp))
                {
                    _myPokemon[i].SetPokeMonInfo(MyPokemonCurrentList[i], hp);
                }

                if (MyPokemonCurrentList[i].IsPlayer)
                {
                    // The UITexture is kept in a per-iteration local, so the lambda fills this
                    // slot's icon rather than reading the loop variable after it has moved on.
                    var icon = _myPokemon[i].SetIconTexture();

                    // Entries flagged IsPlayer load their avatar through UpLoadFileManager by Id
                    // and AvatarId. The callback also records the texture for release on destroy.
                    UpLoadFileManager.Instance.LoadLocalTexture(MyPokemonCurrentList[i].Id,
                        MyPokemonCurrentList[i].AvatarId, (tex, iscache) => SetIconTexture(tex, icon, iscache));
                }
                else
                {
                    // Other entries load AvatarId as a resource through ColoadPokemonIcon, which
                    // is not recorded in the release lists.
                    StartCoroutine(ColoadPokemonIcon(MyPokemonCurrentList[i].AvatarId,
                        _myPokemon[i].SetIconTexture()));
                }
                // k ends equal to the list count and marks where the cleanup loop starts.
                k++;
            }

            // With 4 player entries, slots 4, 5 and 6 get null info and are hidden. Null
            // PokemonInfo makes UpdateFightPokemonState skip them.
            for (; k < _myPokemon.Count(); k++)
            {
                _myPokemon[k].SetPokeMonInfo(null, 0);
                _myPokemon[k].gameObject.SetActive(false);
            }

            // Enemy row, filled with the same steps as the player row.
            int j = 0;

            for (int i = 0; i < EnemyPokemonCurrentList.Count; i++)
            {
                _enemyPokemon[i].gameObject.SetActive(true);

                int hp;
                if (GameManager.Instance.FightLogic.GetAllFightPokemonCurrentHp().TryGetValue(
                    EnemyPokemonCurrentList[i].Id, out hp))
                {
                    _enemyPokemon[i].SetPokeMonInfo(EnemyPokemonCurrentList[i], hp);
                }

                if (EnemyPokemonCurrentList[i].IsPlayer)
                {
                    var icon = _enemyPokemon[i].SetIconTexture();

                    UpLoadFileManager.Instance.LoadLocalTexture(EnemyPokemonCurrentList[i].Id,
                        EnemyPokemonCurrentList[i].AvatarId, (tex, iscache) => SetIconTexture(tex, icon, iscache));
                }
                else
                {
                    StartCoroutine(ColoadPokemonIcon(EnemyPokemonCurrentList[i].AvatarId,
                        _enemyPokemon[i].SetIconTexture()));
                }
                j++;
            }

            // Same tail cleanup as the player row: unused enemy slots get null info and are
            // hidden.
            for (; j < _enemyPokemon.Count(); j++)
            {
                _enemyPokemon[j].SetPokeMonInfo(null, 0);
                _enemyPokemon[j].gameObject.SetActive(false);
            }
        }

        //初始化头像
        private void SetIconTexture(Texture2D tex, UITexture icon, bool iscache)
        {
            // Puts the texture on the icon, then files it in the cached or not-cached list
            // according to the loader's flag, which decides how OnDestroyInternal frees it.
            icon.mainTexture = tex;
            if (iscache)
            {
                _cacheIcon.Add(tex);
            }
            else
            {
                _notCacheIcon.Add(tex);
            }
        }

        //初始化伙伴头像
        private IEnumerator ColoadPokemonIcon(string assetId, UITexture icon)
        {
            // Waits for ResourceManager's coroutine to finish and then assigns whatever texture
            // its callback delivered. If the callback never sets it, the icon gets null.
            // OpenMapPage also uses this for map backgrounds.
            Texture2D tex = null;

            yield return StartCoroutine(ResourceManager.Instance.CoLoadResource(assetId,
                (string id, Texture2D o, string v, ResourceLoadResult result, string data)=> { tex = o; }));

            icon.mainTexture = tex;
        }

        //获取伙伴模板
        private PokemonTemplate GetPokemonTemplate(string tempId)
        {
            // Looks a template up in TemplateManager's cache by id and returns it as found.
            var pokemonTemplate = TemplateManager.Instance.FindTemplateFromCache<PokemonTemplate>(tempId);

            return pokemonTemplate;
        }

        //设置显示文字
        private void WaitForFightText()
        {
            // Runs at most once per gap between fights: it posts the waiting line, starts the
            // countdown coroutine and, if the statistics page is open, refreshes it. showText goes
            // back to true only when a real fight step arrives.
            if (showText)
            {
                FightRecordText(_("正在寻觅精灵中,即将开始下一场战斗……"));
                StartCoroutine(_countDown.StartCountDown());

                if (_isOpenSkadaPage)
                {
                    StartCoroutine(GameManager.Instance.FightLogic.CoGetStageStatus(GetStageStatusResult));
                }

                showText = false;
            }
        }

        //获取技能统计回调
        private void GetStageStatusResult(GameErrorCode err)
        {
            // Shows the error text on failure; on success rebuilds and shows the statistics page.
            if (err != GameErrorCode.None)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err));
                return;
            }

            OpenSkadaPage();
        }

        //更新战斗精灵状态
        public void UpdateFightPokemonState(FightShowInfoArgs info)
        {
            // An update carrying neither show info nor a record marks a gap between fights. It
            // posts the waiting text and arms fightIsBegin, so the next real step shows the begin
            // sprite.
            if (info.FightShowInfo == null && info.RrcordInfo == null)
            {
                WaitForFightText();
                _firstOpenFightPage = false;
                fightIsBegin = true;
                return;
            }
            // Only the first step after a gap shows the begin sprite.
            if (fightIsBegin)
            {
                _effectSprite.spriteName = EffectSpriteBegin;
                _effectSprite.gameObject.SetActive(true);
                fightIsBegin = false;
            }

            showText = true;
            _firstOpenFightPage = false;
            // The message is appended to the log, and the win and lose sprites are chosen by
            // substring match against the localised result texts. The two checks are independent,
            // so a message containing both ends with the lose sprite.
            string fightText = info.FightShowInfo.Message;
            DebugLog.LogDebug("FightShowInfo.Message :   " + fightText);

            FightRecordText(fightText);

            if (fightText.Contains(_("战斗胜利")))
            {
                _effectSprite.spriteName = EffectSpriteWin;
                _effectSprite.gameObject.SetActive(true);
            }
            if (fightText.Contains(_("战斗失败")))
            {
                _effectSprite.spriteName = EffectSpriteLose;
                _effectSprite.gameObject.SetActive(true);
            }

            // Each occupied player slot is matched by Id. A team-wide heal (AllSelfTeam) sets HP,
            // plays the recover effect and shows the number. Otherwise a team-wide hit
            // (AllEnemyTeam) plays the hit animation for listed targets, and then the acting
            // creature and any single target are handled.
            foreach (FightPokemonItem pokemon in _myPokemon)
            {
                if (pokemon.PokemonInfo == null) continue;
                // Targets are matched by Id, so the team-wide entries affect whichever row holds
                // the listed Ids; TargetType does not restrict which array is scanned.
                if (info.FightShowInfo.AllPokemonInfos.Count != 0 && info.FightShowInfo.TargetType == PokemonTargetTypes.AllSelfTeam)
                {
                    foreach (var allPokemonInfo in info.FightShowInfo.AllPokemonInfos)
                    {
                        if (pokemon.PokemonInfo.Id == allPokemonInfo.TargetId)
                        {
                            pokemon.SetHp(allPokemonInfo.TargetHp);
                            pokemon.RecoverHp();
                            pokemon.PlayerChangeHpNum(allPokemonInfo.ChangeValue,false);
                        }
                    }
                }
                else
                {
                    if (info.FightShowInfo.AllPokemonInfos.Count != 0 && info.FightShowInfo.TargetType == PokemonTargetTypes.AllEnemyTeam)
                    {
                        foreach (var allPokemonInfo in info.FightShowInfo.AllPokemonInfos)
                        {
                            if (pokemon.PokemonInfo.Id == allPokemonInfo.TargetId)
                            {
                                DebugLog.LogDebug("allPokemonInfo.TargetHp.      " + allPokemonInfo.TargetHp);
                                // BeAttacked is given PokemonBeAttacked as its callback, so this
                                // target's HP is only applied later by CoWaitForSetHp.
                                pokemon.BeAttacked(info, pokemon, PokemonBeAttacked);
                                pokemon.PlayerChangeHpNum(allPokemonInfo.ChangeValue, false);
                            }
                        }
                    }
                    // The actor (SelfId) is marked dead when SelfHp is 0, shows a positive
                    // ChangeValue as healing, plays its skill effect, takes SelfHp and moves
                    // right. Enemy actors move left.
                    if (pokemon.PokemonInfo.Id == info.FightShowInfo.SelfId)
                    {
                        if (info.FightShowInfo.SelfHp == 0)
                        {
                            pokemon.SetPokemonIsDead(true);
                        }
                        if (info.FightShowInfo.ChangeValue > 0)
                        {
                            pokemon.PlayerChangeHpNum(info.FightShowInfo.ChangeValue, false);
                            pokemon.RecoverHp();
                        }
                        pokemon.ShowSkillEffect(info.FightShowInfo.SkillTempName);
                        pokemon.SetHp(info.FightShowInfo.SelfHp);
                        pokemon.MoveToRight(0f, false);
                    }
                    else if (pokemon.PokemonInfo.Id == info.FightShowInfo.TargetId && info.FightShowInfo.TargetType != PokemonTargetTypes.AllEnemyTeam)
                    {
                        // A single target that is not part of a team-wide hit shows its number in
                        // critical or normal style, then plays the hit animation with a delayed HP
                        // update.
                        if (info.FightShowInfo.Critical)
                        {
                            pokemon.PlayerChangeHpNum(info.FightShowInfo.ChangeValue, true);
                        }
                        else
                        {
                            pokemon.PlayerChangeHpNum(info.FightShowInfo.ChangeValue, false);
                        }
                        pokemon.BeAttacked(info, pokemon, PokemonBeAttacked);
                    }
                }
            }

            // Enemy row, with the same branches as the player row. Here the actor's HP is set
            // before the move and the skill effect, while the player row plays the skill effect
            // first.
            foreach (FightPokemonItem pokemon in _enemyPokemon)
            {
                if (pokemon.PokemonInfo == null) continue;

                if (info.FightShowInfo.AllPokemonInfos.Count != 0 &&
                    info.FightShowInfo.TargetType == PokemonTargetTypes.AllSelfTeam)
                {
                    foreach (var allPokemon in info.FightShowInfo.AllPokemonInfos)
                    {
                        if (pokemon.PokemonInfo.Id == allPokemon.TargetId)
                        {
                            pokemon.SetHp(allPokemon.TargetHp);
                            pokemon.RecoverHp();
                            pokemon.PlayerChangeHpNum(allPokemon.ChangeValue, false);
                        }
                    }
                }
                else
                {
                    if (info.FightShowInfo.AllPokemonInfos.Count != 0 &&
                        info.FightShowInfo.TargetType == PokemonTargetTypes.AllEnemyTeam)
                    {
                        foreach (var allPokemon in info.FightShowInfo.AllPokemonInfos)
                        {
                            if (pokemon.PokemonInfo.Id == allPokemon.TargetId)
                            {
                                pokemon.BeAttacked(info, pokemon, PokemonBeAttacked);
                                pokemon.PlayerChangeHpNum(allPokemon.ChangeValue, false);
                            }
                        }
                    }
                    if (pokemon.PokemonInfo.Id == info.FightShowInfo.SelfId)
                    {
                        if (info.FightShowInfo.SelfHp == 0)
                        {
                            pokemon.SetPokemonIsDead(true);
                        }
                        if (info.FightShowInfo.ChangeValue > 0)
                        {
                            pokemon.PlayerChangeHpNum(info.FightShowInfo.ChangeValue, false);
                            pokemon.RecoverHp();
                        }
                        pokemon.SetHp(info.FightShowInfo.SelfHp);
                        pokemon.MoveToLeft(0.0f, false);
                        pokemon.ShowSkillEffect(info.FightShowInfo.SkillTempName);
                    }
                    else if (pokemon.PokemonInfo.Id == info.FightShowInfo.TargetId &&
                             info.FightShowInfo.TargetType != PokemonTargetTypes.AllEnemyTeam)
                    {
                        if (info.FightShowInfo.Critical)
                        {
                            pokemon.PlayerChangeHpNum(info.FightShowInfo.ChangeValue, true);
                        }
                        else
                        {
                            pokemon.PlayerChangeHpNum(info.FightShowInfo.ChangeValue, false);
                        }
                        pokemon.BeAttacked(info, pokemon, PokemonBeAttacked);
                    }
                }
            }
        }

        //宠物受击回调
        private void PokemonBeAttacked(FightShowInfoArgs info, FightPokemonItem pokemonItem)
        {
            // Called back by FightPokemonItem.BeAttacked and starts the delayed HP update for that
            // slot.
            StartCoroutine(CoWaitForSetHp(info, pokemonItem));
        }

        private IEnumerator CoWaitForSetHp(FightShowInfoArgs info, FightPokemonItem pokemonItem)
        {
            // HP is applied 0.2 seconds after the hit callback. For team-wide hits the slot's own
            // entry is found by TargetId; for single hits TargetHp is used. HP 0 marks the slot
            // dead before the bar is set.
            yield return new WaitForSeconds(0.2f);
            if (info.FightShowInfo.AllPokemonInfos.Count != 0 && info.FightShowInfo.TargetType == PokemonTargetTypes.AllEnemyTeam)
            {
                foreach (var pokemon in info.FightShowInfo.AllPokemonInfos)
                {
                    if (pokemon.TargetId == pokemonItem.PokemonInfo.Id)
                    {
                        if (pokemon.TargetHp == 0)
                        {
                            pokemonItem.SetPokemonIsDead(true);
                        }
                        pokemonItem.SetHp(pokemon.TargetHp);
                    }
                }
            }
            else
            {
                if (info.FightShowInfo.TargetHp == 0)
                {
                    pokemonItem.SetPokemonIsDead(true);
                }
                pokemonItem.SetHp(info.FightShowInfo.TargetHp);
            }
        }
        #endregion
        #region 战斗记录方法集
        //出现新的战斗文字
        private void FightRecordText(string str)
        {
            // Appends the message, shows the whole buffer, and adds the estimated line count. At
            // 12 or more lines the label pivots bottom-left and resizes its height, so it grows
            // upward from a fixed bottom edge.
            _fightBuilder.Append(str + "\n");
            _fightRecordText.text = _fightBuilder.ToString();

            // mline is only ever increased here, so once the layout switches it stays switched
            // until InitValue resets it.
            mline = mline + GetParseStrCount(str);

            if (mline >= maxLine)
            {
                _fightRecordText.pivot = UIWidget.Pivot.BottomLeft;
                _fightRecordText.overflowMethod = UILabel.Overflow.ResizeHeight;
            }

            // Trimming runs after the label text was set, so removed lines disappear from view on
            // the next call.
            DeleteRecordText();
        }

        //删除记录的文字
        private void DeleteRecordText()
        {
            // Counts newlines and drops the oldest line while more than maxLine + 2 (14) remain.
            // Since every message ends in "\n", a buffer of 15 single-line messages loses its
            // first one.
            var n = 0;
            var builderString = _fightBuilder.ToString();
            foreach (var item in builderString)
            {
                if (item == '\n')
                {
                    n++;
                }
            }
            while (n > maxLine + 2)
            {
                var temp = _fightBuilder.ToString();
                // Removes everything up to and including the first newline, then rebuilds the
                // builder from the remainder.
                var findStrIndex = temp.IndexOf("\n");
                var str = temp.Remove(0, findStrIndex + 1);

                _fightBuilder.Remove(0, _fightBuilder.Length);
                _fightBuilder.Append(str);
                n--;
            }
        }

        //获取UILabel中换行+自动换行
        private int GetParseStrCount(string str)
        {
            // Estimates rendered lines for one message. NGUI "[...]" tags are stripped, and the
            // count is 1, plus one per embedded newline, plus length / 25 for text longer than 25
            // characters. Null or empty input counts as 1.
            var item = string.Empty;
            var mline = 1;//换行数
            var findStrIndex = 0;
            var findIndex = 0;
            if (string.IsNullOrEmpty(str)) return mline;

            // Each pass copies the text before the next "[" and drops the tag through its "]". An
            // unclosed "[" keeps the rest as text. For example, "[ff0000]abc[-]" reduces to "abc".
            while (str.Length > 0)
            {
                findStrIndex = str.IndexOf("[");
                if (findStrIndex >= 0)
                {
                    if (findStrIndex > 0)
                    {
                        item = item + str.Substring(0, findStrIndex);
                        str = str.Remove(0, findStrIndex);
                    }
                    findIndex = str.IndexOf("]");
                    if (findIndex > 0)
                    {
                        str = str.Remove(0, findIndex + 1);
                    }
                    else
                    {
                        item = item + str;
                        str = str.Remove(0, str.Length);
                    }
                }
                else
                {
                    item = item + str;
                    str = str.Remove(0, str.Length);
                }
            }

            var builderString = item;
            foreach (Char word in builderString)
            {
                if (word == '\n')
                {
                    mline++;
                }
            }

            // Integer division: 60 visible characters add 60 / 25 = 2 for a total of 3, while
            // exactly 25 characters stay at 1.
            if (item.Length > maxStringLength)
            {
                mline = mline + item.Length / maxStringLength;
            }

            return mline;
        }

        #endregion

        #region 点击回调方法集
        //战斗设置按钮点击回调
        private void FightSettingButton_OnClick(GameObject go)
        {
            // Sets toggle i from bit i of the saved mask. A mask of 5 (binary 101) turns toggles 0
            // and 2 on and 1 and 3 off.
            int onlineVisitorType = ClientApplication.Instance.CurrentPlayer.OnlineFightSellEquipmentSettings;
            for (int i = 0; i < SetItemToggles.Count(); i++)
            {
                if ((onlineVisitorType & (1 << i)) == (1 << i))
                {
                    onlineVisitorType -= 1 << i;
                    SetItemToggles[i].value = true;
                    continue;
                }
                SetItemToggles[i].value = false;
            }

            FightSettingPage.SetActive(true);
        }

        //关闭战斗设置界面按钮点击回调
        private void CloseFightSetPageBtn_OnClick(GameObject go)
        {
            FightSettingPage.SetActive(false);
        }

        //保存战斗设置界面按钮点击回调
        private void SaveFightSettingBtn_OnClick(GameObject go)
        {
            // Rebuilds the mask from the toggles. Toggles 1 and 3 on give 2 + 8 = 10, and four
            // bits never exceed 15, so the byte cast keeps the value. The page stays open until
            // SaveSettingPage reports success.
            int onlineVisitorType = 0;
            for (int i = 0; i < SetItemToggles.Count(); i++)
            {
                if (SetItemToggles[i].value)
                {
                    onlineVisitorType += 1 << i;
                }
            }
            StartCoroutine(GameLogic.FightLogic.CoSetOnlineFightSellEquipment((byte)onlineVisitorType, SaveSettingPage));
        }

        //保存战斗设置回调
        private void SaveSettingPage(GameErrorCode err)
        {
            // On failure the page stays open with an error tip; on success it closes and shows a
            // short confirmation.
            if (err != GameErrorCode.None)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err));
                return;
            }
            FightSettingPage.SetActive(false);
            Manager.ShowTipBox(_("保存成功！"), 2);
        }


        //聊天按钮点击回调
        private void ChatButton_OnClick(GameObject go)
        {
            // Opens the chat UI through the manager coroutine, passing this screen as the caller.
            StartCoroutine(Manager.CoShowUI("UI_Chat", this));
        }

        //检测快速战斗红点
        private void QucikFightTip()
        {
            // The red dot shows while the player has used fewer than _freeQuickFightCount (1)
            // quick fights and is at or above CoreSetting.QuickFightLevelLimited.
            if (ClientApplication.Instance.CurrentPlayer.UseQuickFightCount < _freeQuickFightCount &&
                ClientApplication.Instance.CurrentPlayer.Level >= CoreSetting.QuickFightLevelLimited)
            {
                _tipQuickFightRed.SetActive(true);
            }
            else
            {
                _tipQuickFightRed.SetActive(false);
            }
        }

        //快速战斗按钮点击回调
        private void QuickFightButton_OnClick(GameObject go)
        {
            // Below the level limit only a tip is shown. Otherwise the dialog shows remaining
            // purchases as the VIP template's BuyFastFightCount minus used quick fights, for
            // example 5 − 2 = 3, or a free-use message when the cost is 0.
            if (ClientApplication.Instance.CurrentPlayer.Level < CoreSetting.QuickFightLevelLimited)
            {
                Manager.ShowTipBox(_("未达到快速战斗开放等级！"), 2);
                return;
            }

            // The same check is repeated in CheckCanQuickFight, which acts on its result after the
            // player confirms.
            GameManager.Instance.FightLogic.CheckCanQuickFightInStage();

            var vipTemp = GameManager.Instance.FightLogic.GetVipTemplateByLevel(ClientApplication.Instance.CurrentPlayer.VipLevel);

            int buyTimes = vipTemp.BuyFastFightCount - ClientApplication.Instance.CurrentPlayer.UseQuickFightCount;
            if (GameManager.Instance.FightLogic.QuickFightRealMoney() == 0)
            {
                Manager.ShowMessageBox(_("快速战斗"), _("快速战斗将立即完成[ff0000]2小时[-]的战斗\n本次免费"), _("确认"), _("取消"),
                    false, false, false, CheckCanQuickFight);
            }
            else
                Manager.ShowMessageBox(_("快速战斗"),
                    string.Format(
                        _("快速战斗将立即完成[ff0000]2小时[-]的战斗\n但这将消耗{0}钻石\n[ff0000](您是VIP{1}级用户，您还可以快速战斗{2}次)[-]"),
                        GameManager.Instance.FightLogic.QuickFightRealMoney(),
                        ClientApplication.Instance.CurrentPlayer.VipLevel, buyTimes), _("确认"), _("取消"),
                    false, false, false, CheckCanQuickFight);
        }

        //检测是否能进行战斗
        private void CheckCanQuickFight()
        {
            // Only these three codes are handled. Any other code closes the dialog without a
            // message or a request.
            var code = GameManager.Instance.FightLogic.CheckCanQuickFightInStage();
            switch (code)
            {
                case GameErrorCode.DiamondNotEnough:
                    Manager.ShowTipBox(
                        GameManager.Instance.GetGameErrorCodeString(GameErrorCode.DiamondNotEnough), 2);
                    EventSenders.LogicEventHolder.OnNeedMoreRealMoney();
                    break;
                case GameErrorCode.NotCostRealMoneyEnough:
                    Manager.ShowTipBox(
                        GameManager.Instance.GetGameErrorCodeString(GameErrorCode.NotCostRealMoneyEnough), 2);
                    break;
                case GameErrorCode.None:
                    GameManager.Instance.FightLogic.QuickFightInStage(QuickFightResult);
                    break;
            }
        }

        //快速战斗结果回调
        private void QuickFightResult(MutipleFightRecord mutipleFightRecord,
            PlayerChangesAfterFight playerChangesAfterFight, GameErrorCode err)
        {
            // Builds the summary from the server's result: fight totals, experience, any level-up,
            // gold, auto-sold equipment, new creatures by rarity, items and equipment. It then
            // shows the page and refreshes the red dot, since the used count may have changed.
            if (err != GameErrorCode.None)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err));
                return;
            }
            // The stage name comes from the player's CurrentStageNum, looked up first as a map
            // template and then as the cached StageTemplate with that Id.
            var stageTemplate = TemplateManager.Instance.FindTemplateFromCache<StageTemplate>(
            FightOperations.GetMapTemplateBySerialNum(ClientApplication.Instance.CurrentPlayer.CurrentStageNum).Id);
            var text = new StringBuilder();
            int totalFightCount = mutipleFightRecord.WinCount + mutipleFightRecord.LossCount;
            text.Append("在2小时时间内\n");
            text.Append(string.Format(_("在{0}地图中战斗了{1}次\n"),stageTemplate.Name,totalFightCount));
            text.Append(string.Format(_("胜利：{0}次\n"), mutipleFightRecord.WinCount));
            text.Append(string.Format(_("失败：{0}次\n"), mutipleFightRecord.LossCount));
            text.Append(string.Format(_("获得经验：{0}\n"), playerChangesAfterFight.PlayerAddExp.AddExp));

            if (playerChangesAfterFight.PlayerAddExp.AddLevel != 0)
            {
                // The previous level is Level − AddLevel; a result at level 12 with AddLevel 2
                // reads "from 10 to 12".
                uint prelevel = playerChangesAfterFight.PlayerAddExp.Level -
                                playerChangesAfterFight.PlayerAddExp.AddLevel;
                text.Append(string.Format(_("训练师从{0}级升到了{1}级\n"), prelevel, playerChangesAfterFight.PlayerAddExp.Level));
            }
            text.Append(
                string.Format(
                    _("获得金币：{0}\n"),
                    playerChangesAfterFight.PlayerIncreaseGameMoney.AddGameMoney));

            // The sold-equipment line is added only when GameMoneyIncreasement is positive. Its
            // count is the sum of all SellCount values.
            if (playerChangesAfterFight.GameMoneyIncreasement > 0)
            {
                int n = 0;
                foreach (int value in playerChangesAfterFight.SellCount.Values)
                {
                    n += value;
                }
                text.Append(
                    string.Format(_("自动售出装备{0}件，获得金币：{1}\n"), n,playerChangesAfterFight.GameMoneyIncreasement));
            }

            if (playerChangesAfterFight.AddPokemons.PokemonEntities.Count != 0)
            {
                int n1 = 0, n2 = 0,n3=0;
                foreach (var pokemon in playerChangesAfterFight.AddPokemons.PokemonEntities)
                {
                    var addPokemonTemplate = TemplateManager.Instance.FindTemplateFromCache<PokemonTemplate>(pokemon.TemplateId);
                    // Only rarities 1, 2 and 3 are counted. Creatures of any other rarity are left
                    // out of the summary lines.
                    switch (addPokemonTemplate.Rarity)
                    {
                        case 1:
                            n1++;
                            break;
                        case 2:
                            n2++;
                            break;
                        case 3:
                            n3++;
                            break;
                    }
                }
                if (n1 != 0)
                {
                    text.Append(string.Format(_("获得1星精灵：{0}只\n"), n1));
                }
                if (n2 != 0)
                {
                    text.Append(string.Format(_("获得2星精灵：{0}只\n"), n2));
                }
                if (n3 != 0)
                {
                    text.Append(string.Format(_("获得3星精灵：{0}只\n"), n3));
                }
            }

            if (playerChangesAfterFight.AddItems.Items.Count != 0)
            {
                var items = playerChangesAfterFight.AddItems.Items;

                // Items are listed in key order, so the summary order does not depend on the
                // dictionary's order.
                var q = from s in items orderby s.Key select s;

                foreach (var pair in q)
                {
                    var addItemTemplate = TemplateManager.Instance.FindTemplateFromCache<PokemonItemTemplate>(pair.Key);

                    text.Append(string.Format(_("获得{0}：{1}件\n"), addItemTemplate.Name, pair.Value));
                }
            }

            int k = playerChangesAfterFight.AddPlayerEquipments.PlayerEquipmentEntities.Count;
            if (k != 0)
            {
                text.Append(string.Format(_("获得装备：{0}件\n"),k));
            }
            _quickFightResultPage.SetActive(true);
            _fightResulText.text = text.ToString();

            QucikFightTip();
        }

        
        //切换地图按钮点击回调
        private void ChangeMapButton_OnClick(GameObject go)
        {
            // stageNum 0 asks for no stage to be singled out; OpenMapPage itself never unfolds an
            // item.
            OpenMapPage(0);
        }

        //打开关卡地图页面
        private void OpenMapPage(int stageNum)
        {
            // Rebuilds the whole list on every open: it clears the tween list, destroys old items,
            // clears the table extension, resets the scroll offset and rereads the stage templates
            // before instantiating new items.
            _changeMapPage.SetActive(true);
            mapItemTweens.Clear();
            DestroyNewItemGo(mapItemGameObjects);
            _tableChangeMapExt.ClearTableGo();
            ScrollView.gameObject.transform.localPosition = Vector3.zero;
            ScrollPanel.clipOffset = Vector2.zero;
            // tableMove is first set here, so OnClickMapItem and its coroutines rely on the map
            // page having been opened.
            tableMove = _tableChangeMap.gameObject.GetComponent<UITableExt>();
            //存储地图列表
            SetMapTemplateInfo();
            foreach (var item in _stageTemp)
            {
                var go = Instantiate(FightMapItemPrefab) as GameObject;
                go.transform.parent = _tableChangeMap.transform;
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
                var mapItem = go.GetComponent<UIMapItem>();
                // maxStageNum here holds CurrentStageNum. SetItemInfo receives the template,
                // MaxStageNum, CurrentStageNum and the requested stage in that order.
                var maxStageNum = ClientApplication.Instance.CurrentPlayer.CurrentStageNum;
                mapItem.SetItemInfo(item,ClientApplication.Instance.CurrentPlayer.MaxStageNum, maxStageNum, stageNum);

                // Each item wires its background, boss button and detail button to this screen's
                // handlers, which find the item again through FindInParents or
                // GetComponentInParent.
                UIEventListener.Get(mapItem.MapBgTexture.gameObject).onClick = ChangeStageBtn_OnClick;
                UIEventListener.Get(mapItem.FightBossButton.gameObject).onClick = FightWithBossBtn_OnClick;
                UIEventListener.Get(mapItem.ViewDetailButton.gameObject).onClick = OnClickMapItem;

                StartCoroutine(ColoadPokemonIcon(item.Background, mapItem.GetMapItemTexture()));

                // Tweens are added in template order, so mapItemTweens[StageNum − 1] belongs to
                // stage StageNum; SetMapPosition relies on this.
                mapItemTweens.Add(go.GetComponentInChildren<UIPlayTween>());
                mapItemGameObjects.Add(go);
            }

            // Plays every tween backwards so all items start collapsed before the table is
            // repositioned.
            foreach (var mapItemTween in mapItemTweens)
            {
                mapItemTween.Play(false);
            }

            _tableChangeMap.Reposition();

            UpdateLeftFightBossCount();

            // Only when more stages are unlocked than fit on a page does the view jump to
            // MaxStageNum, without unfolding it.
            if (ClientApplication.Instance.CurrentPlayer.MaxStageNum > MaxItemInPage)
            {
                ScrollView.ResetPosition();
                SetMapPosition(ClientApplication.Instance.CurrentPlayer.MaxStageNum, false);
            }

            _tableChangeMapExt.Initalize();
        }

        //更新挑战BOSS剩余次数
        private void UpdateLeftFightBossCount()
        {
            // Shows the free boss attempts and remaining VIP purchases from PlayerLogic; called
            // when the map opens and after each sweep reward.
            _fightWithBossTimesUILabel.text = string.Format(_("免费挑战BOSS次数:{0}"), GameManager.Instance.PlayerLogic.GetFightBossCount());
            _vipBuyFighttWithBossTimesLabel.text = string.Format(_("VIP剩余购买次数：{0}"), GameManager.Instance.PlayerLogic.GetLeftBuyFightCount());
        }

        /// <summary>
        /// 切换地图按钮闪烁红点
        /// </summary>
        private void ChangeMapTip()
        {
            // The dot shows while MaxStageNum is below 10 and the player's TotalFightPoint exceeds
            // that stage's BossFightPoint. For example, stage 4 with boss power 5000 and player
            // power 6000 shows it. A missing template leaves the dot unchanged.
            var stageTemplate = TemplateManager.Instance.FindTemplateFromCache<StageTemplate>(FightOperations.GetMapTemplateBySerialNum(
                ClientApplication.Instance.CurrentPlayer.MaxStageNum).Id); //当前场景模板
            if (stageTemplate == null) return;
            if ((ClientApplication.Instance.CurrentPlayer.MaxStageNum < _noviceGuideMaxStage) &&
                (stageTemplate.BossFightPoint < (long)ClientApplication.Instance.CurrentPlayer.TotalFightPoint))
            {
                _tipChangeMapRed.SetActive(true);
            }
            else
            {
                _tipChangeMapRed.SetActive(false);
            }
        }


        /// <summary>
        ///设置地图位置
        /// </summary>
        /// <param name="StageNum"></param>
        /// <param name="isUnfold"></param>
        public void SetMapPosition(int StageNum, bool isUnfold = true)
        {
            // Scrolls only when there are more than 5 items. With 12 items and itemSize 100, stage
            // 3 gives y = (3 − 1) × 100 = 200. Stage 10 fails 12 − 5 > 9 and clamps to (12 − 5 −
            // 0.5) × 100 = 650.
            if (mapItemGameObjects.Count > MaxItemInPage)
            {
                if (mapItemGameObjects.Count - MaxItemInPage > StageNum - 1)
                {
                    SpringPanel.Begin(ScrollView.gameObject,
                        new Vector3(0, (StageNum - 1) * _tableChangeMap.gameObject.GetComponent<UITableExt>().itemSize, 0),
                        200);
                }
                else
                {
                    SpringPanel.Begin(ScrollView.gameObject,
                        new Vector3(
                            0,
                            (mapItemGameObjects.Count - MaxItemInPage - 0.5f) * _tableChangeMap.gameObject.GetComponent<UITableExt>().itemSize,
                            0), 200);
                }
            }

            // Unfolding plays the item's tween forward and routes it through OnClickMapItem, so it
            // becomes PreviousTweenGo. StageNum must lie between 1 and the item count.
            if (isUnfold)
            {
                mapItemTweens[StageNum - 1].Play(true);
                OnClickMapItem(mapItemTweens[StageNum - 1].gameObject);
            }
        }

        /// <summary>
        /// 关卡itemUI点击
        /// </summary>
        /// <param name="obj"></param>
        private void OnClickMapItem(GameObject obj)
        {
            // Collapses the previously open item. Clicking that same item again leaves everything
            // closed. The new item is recorded as PreviousTweenGo, then a delayed coroutine clears
            // IsPlayTween or, for the last stage opened with nothing else open, scrolls down by
            // its content height.
            var previousPlay = false;
            tableMove.IsPlayTween = false;
            //当上一个UI是被打开状态时或无其他打开状态时自动收缩
            if (PreviousTweenGo != null)
            {
                PreviousTweenGo.GetComponent<UIPlayTween>().Play(false);
                previousPlay = true;
            }
            //如果点击的是同一个UI则关闭这个UI
            if (PreviousTweenGo == obj)
            {
                obj = null;
                previousPlay = false;
            }
            PreviousTweenGo = obj;
            if (PreviousTweenGo != null)
            {
                // With fewer than 5 stages the list never scrolls, so no follow-up coroutine is
                // started.
                if (_stageTemp.Count < MaxItemInPage)
                    return;
                // A stage whose serial equals _stageTemp.Count is the last item in the list; any
                // other stage only needs the delayed flag reset.
                if (obj.GetComponentInParent<UIMapItem>().StageInfo.SerialNum != _stageTemp.Count)
                {
                    StartCoroutine(OnPlayNomalTweenFinish());
                }
                else if (obj.GetComponentInParent<UIMapItem>().StageInfo.SerialNum == _stageTemp.Count &&
                         previousPlay == true)
                {
                    StartCoroutine(OnPlayNomalTweenFinish());
                }
                else if (!previousPlay)
                {
                    StartCoroutine(OnPlayLastOneMove(obj.GetComponentInParent<UIMapItem>().ContentLabel.height));
                }
            }
            else
            {
                StartCoroutine(waitSecondForTweenFinish());
            }
        }

        //稍微等下 动画开始, 在动画的完成后做动画(stop,play)会导致table排序错误
        private IEnumerator waitSecondForTweenFinish()
        {
            // Waits playerTweenDueTime before clearing the flag, as the comment above notes about
            // table ordering.
            yield return new WaitForSeconds(playerTweenDueTime);
            tableMove.IsPlayTween = false;
        }

        //最后一个并且关闭了 往下移动点
        private IEnumerator OnPlayLastOneMove(float height)
        {
            // After the delay, springs the view down by the opened label's height at strength 20,
            // so the expanded last item's text comes into view.
            yield return new WaitForSeconds(playerTweenDueTime);
            SpringPanel.Begin(ScrollView.gameObject,
                new Vector3(0, ScrollView.transform.localPosition.y + height, 0), 20);
            tableMove.IsPlayTween = false;
        }

        //点击的item是最后一个 或者打开状态是最后一个
        public IEnumerator OnPlayNomalTweenFinish()
        {
            // Same delayed reset of IsPlayTween, used when the clicked item is not the last one or
            // another item was open.
            yield return new WaitForSeconds(playerTweenDueTime);
            tableMove.IsPlayTween = false;
        }

        /// <summary>
        /// 设置地图模板
        /// </summary>
        private void SetMapTemplateInfo()
        {
            // Lists one stage past the player's best unless it is already the last. With 20
            // templates, MaxStageNum 6 lists serials 1..7, while MaxStageNum 20 lists 1..20.
            var playerMaxStage = ClientApplication.Instance.CurrentPlayer.MaxStageNum;
            var stageTemplates = TemplateManager.Instance.FindTemplateFromCache<StageTemplate>();
            var count = stageTemplates.Count();
            if (playerMaxStage < count)
            {
                playerMaxStage += 1;
            }

            _stageTemp.Clear();
            for (int i = 0; i < playerMaxStage; i++)
            {
                _stageTemp.Add(TemplateManager.Instance.FindTemplateFromCache<StageTemplate>(FightOperations.GetMapTemplateBySerialNum((byte)(i + 1)).Id));
            }
        }

        //销毁保存的Item
        private void DestroyNewItemGo(List<GameObject> listGo)
        {
            // DestroyImmediate removes the objects at once rather than at frame end, so the grid
            // holds only the new items when OpenMapPage calls Reposition.
            if (listGo.Count == 0) { return; }

            for (int i = 0; i < listGo.Count; i++)
            {
                listGo[i].SetActive(false);
                DestroyImmediate(listGo[i]);
            }
            listGo.Clear();
        }


        //挑战BOSS按钮点击回调
        private void FightWithBossBtn_OnClick(GameObject go)
        {
            // Boss button handler. At the player's MaxStageNum, the level requirement and the
            // retry cooldown are checked first. Stages at or above MaxStageNum start a real boss
            // fight, and lower stages are swept, possibly for diamonds.
            var clickMapItem = NGUITools.FindInParents<UIMapItem>(go);
            var serialNum = clickMapItem.StageInfo.SerialNum;
            uint useRealMoney=0;
            var leftTimes = 0;

            if (serialNum == ClientApplication.Instance.CurrentPlayer.MaxStageNum)
            {
                if (ClientApplication.Instance.CurrentPlayer.Level < clickMapItem.StageInfo.PlayerLevelLimit)
                {
                    Manager.ShowTipBox(_("未达到等级"), 2);
                    return;
                }

                // PlayerPrefs.GetInt returns 0 when the key is missing, so the first attempt
                // always passes. With ChallengeInterval 300, a stored time of 1000 and a current
                // time of 1200, the difference of 200 blocks the attempt.
                var recordTime = PlayerPrefs.GetInt("FightBossTime");
                var current = GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime().ToUnixTimestamp();
                if (current - recordTime < clickMapItem.StageInfo.ChallengeInterval)
                {
                    Manager.ShowTipBox(string.Format(_("上次挑战BOOS失败，{0}秒之后再来尝试"), clickMapItem.StageInfo.ChallengeInterval), 5f);
                    return;
                }
            }
            if (serialNum >= ClientApplication.Instance.CurrentPlayer.MaxStageNum)
            {
                // Only DailyFightBossCostRealMoneyCountIsNotEnough and None are handled; any other
                // code does nothing visible.
                var code=GameManager.Instance.FightLogic.CheckCanFightWithStageBoss(serialNum);
                switch (code)
                {
                    case GameErrorCode.DailyFightBossCostRealMoneyCountIsNotEnough:
                        Manager.ShowTipBox(GameManager.Instance.GetGameErrorCodeString(GameErrorCode.DailyFightBossCostRealMoneyCountIsNotEnough),5f);
                        break;
                    case GameErrorCode.None:
                        GameManager.Instance.FightLogic.FightWithStageBoss(serialNum,false, FightWithStageBossResult);
                        break;
                }
            }
            else
            {
                // The out values give the diamond price and remaining VIP purchases shown in the
                // confirmation dialogs.
                var code =
                    GameManager.Instance.FightLogic.CheckCanSweepStageBoss(serialNum,
                        out useRealMoney, out leftTimes);
                switch (code)
                {
                    case GameErrorCode.DailyFightBossCostRealMoneyCountIsNotEnough:
                        Manager.ShowTipBox(GameManager.Instance.GetGameErrorCodeString(GameErrorCode.DailyFightBossCostRealMoneyCountIsNotEnough),5f);
                        break;
                    case GameErrorCode.VipBuyCountIsNotEnough:
                        if (ClientApplication.Instance.CurrentPlayer.VipLevel < _maxVipLevel)
                        {
                            Manager.ShowTipBox(_("提升VIP等级可增加购买次数"), 2);
                        }
                        else
                        {
                            Manager.ShowTipBox(_("今日购买次数已达上限"), 2);
                        }
                        break;
                    case GameErrorCode.None:
                        // A priced sweep asks first and then pays through EnterFightingPayMoney; a
                        // free sweep starts immediately.
                        if (useRealMoney > 0)
                        {
                            Manager.ShowMessageBox(_("提 示"), string.Format(_("是否花费{0}钻石进行BOSS挑战\n您是VIP{1}用户，今日还可购买{2}次"),
                            useRealMoney,
                            ClientApplication.Instance.CurrentPlayer.VipLevel, leftTimes), _("确认"), _("取消"), false,
                            false,
                            false, () => { EnterFightingPayMoney(useRealMoney, serialNum); });
                        }
                        else
                        {
                            GameManager.Instance.FightLogic.SweepStageBoss(serialNum, false,ShowSweepStageAwardPage);
                        }

                        break;
                    // Shows the same confirmation text, but confirming only leads to the "not
                    // enough diamonds" tip.
                    case GameErrorCode.DiamondNotEnough:
                        if (useRealMoney > 0)
                        {
                            Manager.ShowMessageBox(_("提 示"), string.Format(_("是否花费{0}钻石进行BOSS挑战\n您是VIP{1}用户，今日还可购买{2}次"),
                            useRealMoney,
                            ClientApplication.Instance.CurrentPlayer.VipLevel, leftTimes), _("确认"), _("取消"), false,
                            false,
                            false, MoneyNotEnoughMsgBox);
                        }
                        break;
                    default:
                        Manager.ShowTipBox(GameManager.Instance.GetGameErrorCodeString(code), 2);
                        break;
                }
            }
        }


        //挑战boss结果回调
        private void FightWithStageBossResult(GameErrorCode err)
        {
            // On success, if the stored FightBossMaxStageNum already equals the current
            // MaxStageNum, the current time is saved as FightBossTime, which starts the cooldown
            // checked in FightWithBossBtn_OnClick. For example, stored 5 and still 5 starts it,
            // while stored 5 and now 6 does not.
            if (err != GameErrorCode.None)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err));
                return;
            }

            var lastStageCount = PlayerPrefs.GetInt("FightBossMaxStageNum");
            if (lastStageCount == ClientApplication.Instance.CurrentPlayer.MaxStageNum)
            {
                PlayerPrefs.SetInt("FightBossTime",
                    GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime().ToUnixTimestamp());
            }

            _changeMapPage.gameObject.SetActive(false);
            // Stored after the comparison above, so the next result compares against this fight's
            // MaxStageNum.
            PlayerPrefs.SetInt("FightBossMaxStageNum", ClientApplication.Instance.CurrentPlayer.MaxStageNum);
            // The first successful boss fight completes tutorial step 3, and TutorialInfo then
            // refreshes the hints.
            if (!ClientApplication.Instance.CurrentPlayer.TutorialStatus.HasFlag(_tutorialThree))
            {
                StartCoroutine(GameLogic.PlayerLogic.CoTutorialFinished(_tutorialThree,TutorialInfo));
            }
        }

        //扫荡战斗的奖励回调
        private void ShowSweepStageAwardPage(PlayerChangesAfterFight playerChangesAfterFight, ulong gamemoney, GameErrorCode err)
        {
            // Reuses the tutorial dialog to list rewards: experience, gold, items in key order,
            // creatures by rarity and any level-up. Closing it goes through
            // CloseTutorialInfoPageBtn_OnClick, which only reports a step when _currentSeriaNum is
            // non-zero.
            if (err != GameErrorCode.None)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err));
                return;
            }
             _tutorialGameObject.SetActive(true);
            _tutorialTittleLabel.text = _("获得奖励");
            var text = string.Format(_("获得经验：{0}\n"), playerChangesAfterFight.PlayerAddExp.AddExp);
            text += string.Format(
                    _("获得金币：{0}\n"),
                    playerChangesAfterFight.PlayerIncreaseGameMoney.AddGameMoney);

            if (playerChangesAfterFight.AddItems.Items.Count != 0)
            {
                var items = playerChangesAfterFight.AddItems.Items;

                var q = from s in items orderby s.Key select s;

                foreach (var pair in q)
                {
                    var addItemTemplate = TemplateManager.Instance.FindTemplateFromCache<PokemonItemTemplate>(pair.Key);

                    text += string.Format(_("获得{0}：{1}件\n"), addItemTemplate.Name, pair.Value);
                }
            }

            if (playerChangesAfterFight.AddPokemons.PokemonEntities.Count != 0)
            {
                int n1 = 0, n2 = 0, n3 = 0;
                foreach (var pokemon in playerChangesAfterFight.AddPokemons.PokemonEntities)
                {
                    var addPokemonTemplate = TemplateManager.Instance.FindTemplateFromCache<PokemonTemplate>(pokemon.TemplateId);
                    switch (addPokemonTemplate.Rarity)
                    {
                        case 1:
                            n1++;
                            break;
                        case 2:
                            n2++;
                            break;
                        case 3:
                            n3++;
                            break;
                    }
                }
                if (n1 != 0)
                {
                    text += string.Format(_("获得1星精灵：{0}只\n"), n1);
                }
                if (n2 != 0)
                {
                    text += string.Format(_("获得2星精灵：{0}只\n"), n2);
                }
                if (n3 != 0)
                {
                    text += string.Format(_("获得3星精灵：{0}只\n"), n3);
                }
            }

            if (playerChangesAfterFight.PlayerAddExp.AddLevel != 0)
            {
                uint prelevel = playerChangesAfterFight.PlayerAddExp.Level -
                                playerChangesAfterFight.PlayerAddExp.AddLevel;
                text += string.Format(_("训练师从{0}级升到了{1}级\n"), prelevel, playerChangesAfterFight.PlayerAddExp.Level);
            }

            
            // Resets the scroll after setting the text so a long reward list starts at its top,
            // then refreshes the remaining boss counts.
            _tutorialTextUiLabel.text = text;
            _tutorialScrollView.ResetPosition();

            UpdateLeftFightBossCount();
        }

        //关卡item点击回调
        private void ChangeStageBtn_OnClick(GameObject go)
        {
            // Stages past MaxStageNum are refused with a tip. Otherwise the change is requested
            // and the page closes at once; ChangeStageResult shows an error tip if the server
            // refuses.
            var stageBtn = NGUITools.FindInParents<UIMapItem>(go);
            var serialNum = stageBtn.StageInfo.SerialNum;

            if (serialNum > ClientApplication.Instance.CurrentPlayer.MaxStageNum)
            {
                Manager.ShowTipBox(_("战胜前一关BOSS后才可进入"), 2);
                return;
            }

            GameManager.Instance.FightLogic.ChangeStage(serialNum, ChangeStageResult);
            _changeMapPage.SetActive(false);
        }

        //切换关卡回调
        private void ChangeStageResult(GameErrorCode err)
        {
            if (err != GameErrorCode.None)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err));
                return;
            }
            _changeMapPage.SetActive(false);
        }

        //关闭切换地图界面按钮点击回调
        private void CloseChangeMapBtn_OnClick(GameObject go)
        {
            _changeMapPage.SetActive(false);
        }

        //进入扫荡等级需要花费钻石
        private void EnterFightingPayMoney(uint useRealMoney, byte serialNum)
        {
            // Checks the player's local RealMoney against the price and deducts it locally before
            // requesting the sweep.
            if (ClientApplication.Instance.CurrentPlayer.RealMoney < useRealMoney)
            {
                MoneyNotEnoughMsgBox();
            }
            else
            {
                ClientApplication.Instance.CurrentPlayer.RealMoney -= useRealMoney;

                GameManager.Instance.FightLogic.SweepStageBoss(serialNum,false, ShowSweepStageAwardPage);
            }
        }

        //钻石不够消息框
        private void MoneyNotEnoughMsgBox()
        {
            // Shows the error text and raises OnNeedMoreRealMoney, the same response
            // CheckCanQuickFight gives for DiamondNotEnough.
            Manager.ShowTipBox(GameManager.Instance.GetGameErrorCodeString(GameErrorCode.DiamondNotEnough), 2);
            EventSenders.LogicEventHolder.OnNeedMoreRealMoney();
        }


        //快速战斗结果界面按钮点击回调
        private void EnterQuickFightResultBtn_OnClick(GameObject go)
        {
            _quickFightResultPage.SetActive(false);
        }

        //打开技能统计页面
        private void OpenSkadaPageBtn_OnClick(GameObject go)
        {
            // The flag blocks repeat requests while the page is open. It also makes
            // WaitForFightText refresh the statistics between fights.
            if (_isOpenSkadaPage)
            {
                return;
            }
            _isOpenSkadaPage = true;

            StartCoroutine(GameManager.Instance.FightLogic.CoGetStageStatus(GetStageStatusResult));
        }

        //打开战斗技能统计页面
        private void OpenSkadaPage()
        {
            // All rates use the current stage's template. Fights per hour are 3600 /
            // OnlineFightDelay, and winrate is wins / (wins + losses), capped at 1. With a delay
            // of 30 the rate is 120 fights per hour; with minion Exp 10 and winrate 0.5,
            // experience is 120 × 10 × 0.5 = 600 per hour.
            var stageTemplate =
                TemplateManager.Instance.FindTemplateFromCache<StageTemplate>(
                    FightOperations.GetMapTemplateBySerialNum(ClientApplication.Instance.CurrentPlayer.CurrentStageNum)
                        .Id);

            var actualFightCountSecond = stageTemplate.OnlineFightDelay;

            var winrate = (float)GameLogic.FightLogic.StageWinCount / (GameLogic.FightLogic.StageWinCount + GameLogic.FightLogic.StageLossCount);
            if (winrate > 1f)
            {
                winrate = 1f;
            }
            string winRateText = string.Format("{0:N2}", winrate * 100);

            var secondCountOneHour = 3600 / actualFightCountSecond;

            var getExp = (int)(secondCountOneHour * stageTemplate.Minion.Exp * winrate);
            var getGameMoney = (int)(secondCountOneHour * (int)stageTemplate.Minion.GameMoney * winrate);

            var currentFightPokemons = ClientApplication.Instance.CurrentPlayer.FightPokemons;
            var countPokemons = new List<Pokemon>();
            foreach (var pokemonId in currentFightPokemons)
            {
                // Each fight-team id is looked up in PokemonInventory.Pokemons by indexer.
                countPokemons.Add(ClientApplication.Instance.CurrentPlayer.PokemonInventory.Pokemons[pokemonId]);
            }
            float fightPointAverage = ClientApplication.Instance.CurrentPlayer.Level;
            foreach (var pokemon in countPokemons)
            {
                fightPointAverage += pokemon.Level;
            }
            // Division happens before the +1: player level 10 with team levels 8 and 12 gives 30 /
            // 2 + 1 = 16.
            fightPointAverage = fightPointAverage / countPokemons.Count + 1;


            // The loot rate is the minion's LootRate scaled by winrate and shown as a percentage
            // with two decimals.
            var lootRate = stageTemplate.Minion.LootRate * winrate * 100f;
            var lootRateText = string.Format("{0:N2}", lootRate);

            var nxetLevel = ClientApplication.Instance.CurrentPlayer.Level + 1;
            var leftExp = PlayerConfig.GetPlayerLevelUpTemplate(ClientApplication.Instance.CurrentPlayer.Level).CurrentLevelMaxExp -
                          ClientApplication.Instance.CurrentPlayer.Exp;
            // Hours to level up are remaining experience divided by hourly experience, or 0 when
            // no experience is gained. For example, 30000 remaining at 600 per hour gives 50
            // hours.
            var costTime = getExp > 0 ? (long)leftExp / getExp : 0;
            string leftdayText;
            string lefthourText;

            // More than 24 hours is split into days and hours: 50 becomes 2 days and 2 hours. 24
            // or less is shown as hours only.
            if (costTime > (1 * 24))
            {
                leftdayText = (int)(costTime / (1 * 24)) + _("天");
                lefthourText = (int)(costTime % (1 * 24)) + _("小时");
            }
            else
            {
                leftdayText = string.Empty;
                lefthourText = costTime + _("小时");
            }

            _fightTimesUILabel.text = CommonUtility.GetColoredTextString(_("战斗次数："), secondCountOneHour + _("场/小时"), RedColor);
            _winTimesUILabel.text = CommonUtility.GetColoredTextString(_("胜率："), winRateText + _("%"), RedColor);
            _expSpeedUILabel.text = CommonUtility.GetColoredTextString(_("经验获得："), getExp + _("/小时"), RedColor);
            _gameMoneySpeedUILabel.text = CommonUtility.GetColoredTextString(_("金币获得："), getGameMoney + _("/小时"), RedColor);
            _itemSpeedUILabel.text = CommonUtility.GetColoredTextString(_("物品掉落："), lootRateText + _("%"), RedColor);
            _fightSpeedUILabel.text = CommonUtility.GetColoredTextString(_("平均战斗时长："), actualFightCountSecond + _("秒/场"), RedColor);
            _infoTipsUILabel.text = string.Format(_("人物升级至LV{0}还需{1}经验，约需要{2}{3}"), nxetLevel, leftExp, leftdayText,
                lefthourText);

            // Shown only after every label is filled.
            _skadaPageUIPanel.SetActive(true);
        }

        //关闭技能统计页面回调
        private void CloseSkadaPageBtn_OnClick(GameObject go)
        {
            // Resetting the flag lets the button open the page again and stops the between-fight
            // refresh.
            _skadaPageUIPanel.SetActive(false);
            _isOpenSkadaPage = false;
        }

        #endregion

        //帮助界面
        private void CloseHelpPageBtn_OnClick(GameObject go)
        {
            _helpPage.SetActive(false);
        }

        private void OpenHelpPageBtn_OnClick(GameObject go)
        {
            // Repositions the table before resetting the scroll, so the scroll bounds use the
            // laid-out content.
            _helpPage.SetActive(true);
            _helpContentTable.Reposition();
            _helpContentScrollView.ResetPosition();
        }

        //切换场景时回调
        private void OnPauseGameCloseFightUI()
        {
            // Raised through PauseGameCloseFightUI; hides this screen by its Id through the
            // manager.
            Manager.HideUI(Id);
        }
    }
}
