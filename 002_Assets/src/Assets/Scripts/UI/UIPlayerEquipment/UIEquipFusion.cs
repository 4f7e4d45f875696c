/*
 * Drives a three-part equipment screen: a fusion page where chosen equipment is melted for fusion
 * points, a forge page that shows one server-supplied equipment offer that can be refreshed or
 * forged, and an honor forge list whose entries cost fusion and honor points and open a detail
 * view of the result. Slot contents live in
 * GameLogic.PlayerEquipmentLogic.CurrentCheckedEquipmentsList, which the page caches and redraws
 * slot by slot through UpdateShowCheckedEquipment. Server work runs as coroutines on
 * PlayerEquipmentLogic that call back into handlers here; each handler checks the GameErrorCode
 * first and only then switches pages or redraws. InitializeComponents must find the child controls
 * and wire click handlers before OnStartInternal fills labels, and InitCallbacks must supply the
 * close and page-switch delegates before those buttons are used. OnDestroyInternal detaches icon
 * textures and releases every texture this page loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.UI.Tools;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations.Filters;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using PlayerEquipment = Dalnolio.Pokemon.ClientLibrary.Core.Entities.PlayerEquipment;

namespace Assets.Scripts.UI.UIPlayerEquipment
{
    internal class UIEquipFusion : UIBase, IPlayerEquipmentUIGroupMember
    {
        #region "IPlayerEquipmentUIGroupMember部分"

        public override bool NeedMainMenuMask { get { return false; } }

        #endregion "IPlayerEquipmentUIGroupMember部分"

        protected override void OnEnableInternal()
        {
        }

        /// <summary>
        /// Runs on each start: an incoming equipment goes into slot 0, labels and slots are
        /// redrawn, and the three secondary pages are hidden so the fusion page is the one left
        /// showing.
        /// </summary>
        protected override void OnStartInternal(IUIParameter param)
        {
            // Defaults to Equip so that a start without a PlayerEquipmentUIParameter skips the
            // auto-fill further down.
            PlayerEquipmentUIPages fromwhichPage = PlayerEquipmentUIPages.Equip;
            var paramter = param as PlayerEquipmentUIParameter;
            if (paramter != null)
            {
                if (paramter.Equipment != null)
                    GameLogic.PlayerEquipmentLogic.CurrentCheckedEquipmentsList[0] = paramter.Equipment;
                fromwhichPage = paramter.PreviousPage;
            }
            InitLabelTextValue();
            UpdateFusionPageValue();
            _forgePage.SetActive(false);
            _honorForgePage.SetActive(false);
            _honorForgeDetailPage.SetActive(false);
            // Auto-fill runs only when arriving from some other page; a start from the equipment
            // picker (ShowEquipmentList) or with the Equip default keeps the current slots instead
            // of refilling them from the filter.
            if (fromwhichPage != PlayerEquipmentUIPages.ShowEquipmentList
                && fromwhichPage != PlayerEquipmentUIPages.Equip)
            {
                AutoFilterEquipmentBtn_Click(gameObject);
            }
        }

        protected override void OnDisableInternal()
        {
        }

        /// <summary>
        /// Detaches every icon texture before the cached ones are released, so no UITexture keeps
        /// drawing a texture the ResourceManager has destroyed.
        /// </summary>
        protected override void OnDestroyInternal()
        {
            _iconTextureUITexture.mainTexture = null;
            _detailIconTextureUITexture.mainTexture = null;
            foreach (UIEquipFusionItem uiEquipFusionItem in _euqipFusionItems)
            {
                uiEquipFusionItem.Icon.mainTexture = null;
            }
            for (int i = 0; i < _iconTextureCaches.Count; i++)
            {
                // Entries are nulled after release so a later pass skips them; the list keeps its
                // length.
                if (_iconTextureCaches[i] != null)
                {
                    SingletonMonoBehaviourBase<ResourceManager>.Instance.DestroyCachedResource(_iconTextureCaches[i]);
                    _iconTextureCaches[i] = null;
                }
            }
        }

        /// <summary>
        /// Controls are looked up first because AddUIEventListener attaches handlers to those same
        /// references.
        /// </summary>
        protected override void InitializeComponents()
        {
            InitGameObject();
            AddUIEventListener();
        }

        #region "初始化UI上各个控件"

        #region "装备熔炼部分"

        /// <summary>
        /// The fusion page is toggled against _forgePage and _honorForgePage with SetActive, so one
        /// of them is shown at a time.
        /// </summary>
        private UnityEngine.GameObject _equipFusionPage;
        private bool _needMainMenuMask;
        private UILabel _descLabelUILabel;
        private UILabel _currentFusionValueLabelUILabel;
        private UIButton _closeButtonUIButton;
        private UIButton _toForgePageButtonUIButton;
        private UILabel _toForgePageButtonUILabel;
        private UIButton _honorForgeButtonUIButton;
        private UILabel _honorForgeLabelUILabel;
        private UIButton _autoFilterButtonUIButton;
        private UILabel _autoFilterLabelUILabel;
        private UIButton _fusionButtonUIButton;
        private UILabel _fusionLabelUILabel;

        /// <summary>
        /// Slot views, index-aligned with CurrentCheckedEquipmentsList; this capacity-6 list is
        /// replaced by the components found under ChooseItemList in InitGameObject.
        /// </summary>
        private List<UIEquipFusionItem> _euqipFusionItems = new List<UIEquipFusionItem>(6);


        #endregion "装备熔炼部分"

        #region "神器打造部分"

        /// <summary>
        /// Forge page controls, filled by UpdateForgePageInfo and blanked by ResetForgePage.
        /// </summary>
        private UnityEngine.GameObject _forgePage;
        private UILabel _forgeDescLabelUILabel;
        private UILabel _freeRefreshCountUILabel;
        private UILabel _needFusionPointUILabel;
        private UIButton _closeForgeButtonUIButton;
        private UIButton _refreshButtonUIButton;
        private UILabel _refreshLabelUILabel;
        private UIButton _forgeButtonUIButton;
        private UILabel _forgeLabelUILabel;
        private UITable _attributeTableUITable;
        private UILabel _fightPointUILabel;
        private UILabel _fixedAttributeUILabel;
        private UILabel _changeAttributeUILabel;
        private UILabel _artifactAttributeUILabel;
        private UILabel _equipNameUILabel;
        private UILabel _equipTypeUILabel;
        private UILabel _equipLevelUILabel;
        private UISprite _iconFrameSpriteUISprite;
        private UITexture _iconTextureUITexture;
        private UITexture _iconFrameUITexture;
        private UISprite _forgeIconBG;
        private UISprite _iconEffectFrameSprite;
        private UISprite _iconEffectCentreSprite;
        private UILabel _enhanceLevelUILabel;
        #endregion "神器打造部分"

        #region "荣誉打造神器列表部分"

        /// <summary>
        /// Object cloned once per honor forge entry in ShowHonorForgeEquipList; it is public so it
        /// can be assigned on the component rather than found in the hierarchy.
        /// </summary>
        public UnityEngine.GameObject HonorForgeItem;
        /// <summary>
        /// Honor list page; its rows are created under _honorForgeListgridUIGrid and tracked in
        /// _honorForgeListItemGameObjects.
        /// </summary>
        private UnityEngine.GameObject _honorForgePage;
        private UIButton _closeHonorForgeButtonUIButton;
        private UILabel _honorForgeDescLabelUILabel;
        private UILabel _honorAndFusionPointLabelUILabel;
        private UIPanel _honorForgeListPanelUIPanel;
        private UIScrollView _honorForgeListPanelUIScrollView;
        private UIGrid _honorForgeListgridUIGrid;
        #endregion "荣誉打造神器列表部分"

        #region "打造神器详细属性部分"

        /// <summary>
        /// Controls of the detail page for honor-forged equipment, filled by ShowNewPlayerEquipment
        /// and blanked by ResetNewPlayerEquipmentPage.
        /// </summary>
        private UnityEngine.GameObject _honorForgeDetailPage;
        private UIButton _detailCloseButtonUIButton;
        private UITable _detailAttributeTableUITable;
        private UILabel _detailFightPointUILabel;
        private UILabel _detailFixedAttributeUILabel;
        private UILabel _detailChangeAttributeUILabel;
        private UILabel _detailArtifactAttributeUILabel;
        private UILabel _detailEquipNameUILabel;
        private UILabel _detailEquipTypeUILabel;
        private UILabel _detailEquipLevelUILabel;
        private UISprite _detailIconFrameSpriteUISprite;
        private UITexture _detailIconTextureUITexture;
        private UITexture _detailIconFrameUITexture;
        private UISprite _detailIconBGUISprite;
        private UISprite _detailIconEffectFrameSprite;
        private UISprite _detailIconEffectCentreSprite;
        #endregion "打造神器详细属性部分"

        /// <summary>
        /// Reference taken from PlayerEquipmentLogic in UpdateFusionPageValue; slot clicks and slot
        /// redraws index into it, so it stays null until that method has run once.
        /// </summary>
        private List<PlayerEquipment> _currentCheckedEquipmentsList;
        /// <summary>
        /// Supplied by InitCallbacks; the close button invokes it without a null check.
        /// </summary>
        private System.Action _closeCallback;
        /// <summary>
        /// Supplied by InitCallbacks; a click on an empty slot invokes it without a null check to
        /// open the equipment picker.
        /// </summary>
        private System.Action<IUIParameter> _showOtherPageCallback;

        /// <summary>
        /// Resolves every control by its path below this object; Transform.Find returns null for a
        /// missing path, so a renamed child makes the following .gameObject access throw during
        /// initialization.
        /// </summary>
        private void InitGameObject()
        {
            _equipFusionPage = transform.Find("EquipFusion").gameObject;
            _descLabelUILabel = transform.FindChild("EquipFusion/DescLabel").gameObject.GetComponent<UILabel>();
            _currentFusionValueLabelUILabel = transform.FindChild("EquipFusion/CurrentFusionValueLabel").gameObject.GetComponent<UILabel>();
            _closeButtonUIButton = transform.FindChild("EquipFusion/CloseButton").gameObject.GetComponent<UIButton>();
            _toForgePageButtonUIButton = transform.FindChild("EquipFusion/ForgeButton").gameObject.GetComponent<UIButton>();
            _toForgePageButtonUILabel = transform.FindChild("EquipFusion/ForgeButton/ForgeLabel").gameObject.GetComponent<UILabel>();
            _honorForgeButtonUIButton = transform.FindChild("EquipFusion/HonorForgeButton").gameObject.GetComponent<UIButton>();
            _honorForgeLabelUILabel = transform.FindChild("EquipFusion/HonorForgeButton/HonorForgeLabel").gameObject.GetComponent<UILabel>();
            _autoFilterButtonUIButton = transform.FindChild("EquipFusion/AutoFilterButton").gameObject.GetComponent<UIButton>();
            _autoFilterLabelUILabel = transform.FindChild("EquipFusion/AutoFilterButton/AutoFilterLabel").gameObject.GetComponent<UILabel>();
            _fusionButtonUIButton = transform.FindChild("EquipFusion/FusionButton").gameObject.GetComponent<UIButton>();
            _fusionLabelUILabel = transform.FindChild("EquipFusion/FusionButton/FusionLabel").gameObject.GetComponent<UILabel>();
            // GetComponentsInChildren returns the items in hierarchy order; the item at position i
            // should carry index i, because handlers use that index to address both this list and
            // the slot list.
            _euqipFusionItems =
                transform.FindChild("EquipFusion/ChooseItemList").gameObject.GetComponentsInChildren
                    <UIEquipFusionItem>().ToList();

            _forgePage = transform.Find("Forge").gameObject;
            _forgeDescLabelUILabel = _forgePage.transform.FindChild("ForgeDescLabel").gameObject.GetComponent<UILabel>();
            _freeRefreshCountUILabel = _forgePage.transform.FindChild("FreeRefreshCount").gameObject.GetComponent<UILabel>();
            _needFusionPointUILabel = _forgePage.transform.FindChild("NeedFusionPoint").gameObject.GetComponent<UILabel>();
            _closeForgeButtonUIButton = _forgePage.transform.FindChild("CloseForgeButton").gameObject.GetComponent<UIButton>();
            _refreshButtonUIButton = _forgePage.transform.FindChild("RefreshButton").gameObject.GetComponent<UIButton>();
            _refreshLabelUILabel = _forgePage.transform.FindChild("RefreshButton/RefreshLabel").gameObject.GetComponent<UILabel>();
            _forgeButtonUIButton = _forgePage.transform.FindChild("ForgeButton").gameObject.GetComponent<UIButton>();
            _forgeLabelUILabel = _forgePage.transform.FindChild("ForgeButton/ForgeLabel").gameObject.GetComponent<UILabel>();
            _attributeTableUITable = _forgePage.transform.FindChild("AttributeTable").gameObject.GetComponent<UITable>();
            _fightPointUILabel = _forgePage.transform.FindChild("AttributeTable/FightPoint").gameObject.GetComponent<UILabel>();
            _fixedAttributeUILabel = _forgePage.transform.FindChild("AttributeTable/FixedAttribute").gameObject.GetComponent<UILabel>();
            _changeAttributeUILabel = _forgePage.transform.FindChild("AttributeTable/ChangeAttribute").gameObject.GetComponent<UILabel>();
            _artifactAttributeUILabel = _forgePage.transform.FindChild("AttributeTable/ArtifactAttribute").gameObject.GetComponent<UILabel>();
            _equipNameUILabel = _forgePage.transform.FindChild("EquipName").gameObject.GetComponent<UILabel>();
            _equipTypeUILabel = _forgePage.transform.FindChild("EquipType").gameObject.GetComponent<UILabel>();
            _equipLevelUILabel = _forgePage.transform.FindChild("EquipLevel").gameObject.GetComponent<UILabel>();
            _iconFrameSpriteUISprite = _forgePage.transform.FindChild("IconFrameSprite").gameObject.GetComponent<UISprite>();
            _iconTextureUITexture = _forgePage.transform.FindChild("IconTexture").gameObject.GetComponent<UITexture>();
            _forgeIconBG = _forgePage.transform.FindChild("IconBG").gameObject.GetComponent<UISprite>();
            _iconEffectFrameSprite = _forgePage.transform.FindChild("EffectFrameSprite").gameObject.GetComponent<UISprite>();
            _iconEffectCentreSprite = _forgePage.transform.FindChild("EffectCentreSprite").gameObject.GetComponent<UISprite>();
            _iconFrameUITexture = _forgePage.transform.FindChild("IconFrame").gameObject.GetComponent<UITexture>();
            _enhanceLevelUILabel = _forgePage.transform.FindChild("EnhanceLevel").gameObject.GetComponent<UILabel>();
            
            _honorForgePage = transform.Find("HonorForge").gameObject;
            _closeHonorForgeButtonUIButton = _honorForgePage.transform.FindChild("CloseHonorForgeButton").gameObject.GetComponent<UIButton>();
            _honorForgeDescLabelUILabel = _honorForgePage.transform.FindChild("honorForgeDescLabel").gameObject.GetComponent<UILabel>();
            _honorAndFusionPointLabelUILabel = _honorForgePage.transform.FindChild("honorAndFusionPointLabel").gameObject.GetComponent<UILabel>();
            _honorForgeListPanelUIPanel = _honorForgePage.transform.FindChild("HonorForgeListPanel").gameObject.GetComponent<UIPanel>();
            // The panel object carries both the UIPanel and the UIScrollView; the scroll view is
            // reset after the honor list is rebuilt.
            _honorForgeListPanelUIScrollView = _honorForgePage.transform.FindChild("HonorForgeListPanel").gameObject.GetComponent<UIScrollView>();
            _honorForgeListgridUIGrid = _honorForgePage.transform.FindChild("HonorForgeListPanel/Grid").gameObject.GetComponent<UIGrid>();
            
            _honorForgeDetailPage = transform.Find("HonorForgeDetail").gameObject;
            _detailCloseButtonUIButton = _honorForgeDetailPage.transform.FindChild("DetailCloseButton").gameObject.GetComponent<UIButton>();
            _detailAttributeTableUITable = _honorForgeDetailPage.transform.FindChild("DetailAttributeTable").gameObject.GetComponent<UITable>();
            _detailFightPointUILabel = _honorForgeDetailPage.transform.FindChild("DetailAttributeTable/DetailFightPoint").gameObject.GetComponent<UILabel>();
            _detailFixedAttributeUILabel = _honorForgeDetailPage.transform.FindChild("DetailAttributeTable/DetailFixedAttribute").gameObject.GetComponent<UILabel>();
            _detailChangeAttributeUILabel = _honorForgeDetailPage.transform.FindChild("DetailAttributeTable/DetailChangeAttribute").gameObject.GetComponent<UILabel>();
            _detailArtifactAttributeUILabel = _honorForgeDetailPage.transform.FindChild("DetailAttributeTable/DetailArtifactAttribute").gameObject.GetComponent<UILabel>();
            _detailEquipNameUILabel = _honorForgeDetailPage.transform.FindChild("DetailEquipName").gameObject.GetComponent<UILabel>();
            _detailEquipTypeUILabel = _honorForgeDetailPage.transform.FindChild("DetailEquipType").gameObject.GetComponent<UILabel>();
            _detailEquipLevelUILabel = _honorForgeDetailPage.transform.FindChild("DetailEquipLevel").gameObject.GetComponent<UILabel>();
            _detailIconFrameSpriteUISprite = _honorForgeDetailPage.transform.FindChild("DetailIconFrameSprite").gameObject.GetComponent<UISprite>();
            _detailIconTextureUITexture = _honorForgeDetailPage.transform.FindChild("DetailIconTexture").gameObject.GetComponent<UITexture>();
            _detailIconFrameUITexture = _honorForgeDetailPage.transform.FindChild("DetailIconFrame").gameObject.GetComponent<UITexture>();
            _detailIconBGUISprite = _honorForgeDetailPage.transform.FindChild("DetailIconBG").gameObject.GetComponent<UISprite>();
            _detailIconEffectFrameSprite = _honorForgeDetailPage.transform.FindChild("DetailEffectFrameSprite").gameObject.GetComponent<UISprite>();
            _detailIconEffectCentreSprite = _honorForgeDetailPage.transform.FindChild("DetailEffectCentreSprite").gameObject.GetComponent<UISprite>();
        }

        /// <summary>
        /// Assigning onClick replaces any handler already on those objects, so running this again
        /// does not double up clicks.
        /// </summary>
        private void AddUIEventListener()
        {
            UIEventListener.Get(_closeButtonUIButton.gameObject).onClick = CloseEquipFusionBtn_Click;
            UIEventListener.Get(_toForgePageButtonUIButton.gameObject).onClick = GotoForgeEquipmentPageBtn_Click;
            UIEventListener.Get(_honorForgeButtonUIButton.gameObject).onClick = GotoHonorForgeEquipmentPageBtn_Click;
            UIEventListener.Get(_autoFilterButtonUIButton.gameObject).onClick = AutoFilterEquipmentBtn_Click;
            UIEventListener.Get(_fusionButtonUIButton.gameObject).onClick = FusionEquipmentBtn_Click;
            // All slots share one handler, which tells them apart through the UIEquipFusionItem on
            // the clicked object.
            foreach (var equip in _euqipFusionItems)
            {
                UIEventListener.Get(equip.gameObject).onClick = EquipmentFusionItem_Click;
            }
            UIEventListener.Get(_closeForgeButtonUIButton.gameObject).onClick = CloseForgePageBtn_Click;
            UIEventListener.Get(_refreshButtonUIButton.gameObject).onClick = RefreshForgeEquipBtn_Click;
            UIEventListener.Get(_forgeButtonUIButton.gameObject).onClick = ForgeEquipBtn_Click;
            UIEventListener.Get(_closeHonorForgeButtonUIButton.gameObject).onClick = CloseHonorForgePageBtn_Click;
            UIEventListener.Get(_detailCloseButtonUIButton.gameObject).onClick = CloseDetailPageBtn_Click;
        }
        #endregion "初始化UI上各个控件"

        /// <summary>
        /// Sets fixed captions and the placeholder '--' values shown before any forge or honor data
        /// arrives, and hides the forge icon frame and background until an offer is drawn.
        /// </summary>
        private void InitLabelTextValue()
        {
            _descLabelUILabel.text = _("熔炼装备将获得熔炼值，同时可能获得高品质装备");
            _toForgePageButtonUILabel.text = _("打造装备");
            _honorForgeLabelUILabel.text = _("荣誉打造");
            _autoFilterLabelUILabel.text = _("自动筛选");
            _fusionLabelUILabel.text = _("熔炼");
            _currentFusionValueLabelUILabel.text = _("当前熔炼值：");
            _forgeDescLabelUILabel.text = _("当前可以打造的装备：");
            _freeRefreshCountUILabel.text = _("今日免费刷新次数：--");
            _needFusionPointUILabel.text = _("打造所需要的熔炼值：--");
            _refreshLabelUILabel.text = _("刷新");
            _forgeLabelUILabel.text = _("打造");
            _enhanceLevelUILabel.text = string.Empty;
            _iconFrameSpriteUISprite.enabled = false;
            _forgeIconBG.gameObject.SetActive(false);
            _iconFrameUITexture.enabled = false;
            _honorForgeDescLabelUILabel.text = _("打造神器消耗熔炼值和荣誉值\n竞技场等活动可以获得荣誉值");
            _honorAndFusionPointLabelUILabel.text = _("当前熔炼值：---\n当前荣誉值：---");
        }

        #region "装备熔炼"

        /// <summary>
        /// Re-reads the shared slot list and the player's fusion point total, then redraws all
        /// slots; each path back to the fusion page calls this so the numbers reflect the latest
        /// server result.
        /// </summary>
        private void UpdateFusionPageValue()
        {
            _currentCheckedEquipmentsList = GameLogic.PlayerEquipmentLogic.CurrentCheckedEquipmentsList;
            _currentFusionValueLabelUILabel.text = string.Format(_("当前熔炼值：{0}"),
                SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.PlayerEquipmentInventory.FusionPoint);
            UpdateShowCheckedEquipment();
        }
        
        /// <summary>
        /// Hands closing to the owner through the delegate set in InitCallbacks.
        /// </summary>
        private void CloseEquipFusionBtn_Click(GameObject go)
        {
            _closeCallback();
        }

        /// <summary>
        /// Validates on the client before sending anything: an empty slot list shows a hint, and
        /// only a Succeeded check starts the fusion coroutine.
        /// </summary>
        private void FusionEquipmentBtn_Click(GameObject go)
        {
            if (GameLogic.PlayerEquipmentLogic.CheckCurrentCheckedEquipmentsListIsEmpty())
            {
                Manager.ShowTipBox(_("请添加物品后熔炼！"), 2.0f);
                return;
            }
            var result = GameLogic.PlayerEquipmentLogic.CheckCanFusionPlayerEquipment();
            // Codes other than the three cases shown produce no message and no request.
            switch (result)
            {
                case GameErrorCode.FusionItemsHaveBestOwner:
                    Manager.ShowTipBox(_("已装备物品不能熔炼！"), 2.0f);
                    break;

                case GameErrorCode.FusionItemsHaveRelic:
                    Manager.ShowTipBox(_("神器物品不能熔炼！"), 2.0f);
                    break;
                case GameErrorCode.Succeeded:
                    // The coroutine reports back through FusionSucceed with the points gained and
                    // any bonus equipment.
                    StartCoroutine(GameLogic.PlayerEquipmentLogic.CoFusionEquipment(FusionSucceed));
                    break;
            }
        }

        /// <summary>
        /// Callback for CoFusionEquipment with the points gained, any bonus equipment and the
        /// result code; on failure the error text shows for 4 seconds and the page is left as it
        /// was.
        /// </summary>
        private void FusionSucceed(uint FusionPoint, List<PlayerEquipment> Equipments, GameErrorCode err)
        {
            if (err != GameErrorCode.Succeeded)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 4);
                return;
            }
            Manager.ShowAttributeChangeTipBox(
             string.Format(_("成功！获得{0}点熔炼值！"), FusionPoint),
             new Color(0 / (float)255, 202 / (float)255, 24 / (float)255), 2.5f);
            // Started before the page refresh so the bonus-equipment tips follow the points tip
            // while the slots are redrawn and auto-filled with what is left.
            StartCoroutine(waitForSecond(Equipments));
            UpdateFusionPageValue();
            // Refills the emptied slots from the remaining candidates; it calls
            // UpdateFusionPageValue again itself.
            AutoFilterEquipmentBtn_Click(gameObject);
        }

        /// <summary>
        /// Shows one tip per bonus equipment, lowest rarity first, waiting
        /// CommonUtility.TipsWaitForSeconds before each one; three items take three waits.
        /// </summary>
        private IEnumerator waitForSecond(List<PlayerEquipment> Equipments)
        {
            // Sorts the caller's list in place, ascending by Template.Rarity.
            Equipments.Sort(
                (PlayerEquipment x, PlayerEquipment y) => x.Template.Rarity.CompareTo(y.Template.Rarity)
                );
            // Iterates a snapshot array, so changes to the list during the waits do not disturb
            // the loop.
            foreach (var equipment in Equipments.ToArray())
            {
                yield return new WaitForSeconds(CommonUtility.TipsWaitForSeconds);
                Manager.ShowAttributeChangeTipBox(
                    string.Format(_("意外获得新装备Lv{0} {1}"), equipment.Template.Level, equipment.Template.Name),
                    CommonUtility.GetColorByRarity(equipment.Template.Rarity), 2.5f);
            }
        }

        /// <summary>
        /// Fills the fusion slots from a filtered, relic-sorted candidate list, overwriting from
        /// slot 0 upward. The number written is the smaller of the slot count and the candidate
        /// count: with 6 slots and 4 candidates, slots 0–3 are overwritten and slots 4 and 5 keep
        /// their previous contents.
        /// </summary>
        private void AutoFilterEquipmentBtn_Click(GameObject go)
        {
            // Starts as the number of slots, not the number of filled slots, so auto-fill may
            // overwrite slots that already hold equipment.
            int count = GameLogic.PlayerEquipmentLogic.CurrentCheckedEquipmentsList.Count;
            // Filters wrap one another, each new filter taking the previous one as its source;
            // EmptyFilter is the innermost start of the chain.
            IFilter<PlayerEquipment> filter = new EmptyFilter();
            //过滤掉神器
            filter = new RelicFilter(filter, PlayerEquipmentOperations.RelicType.AfterRelic);
            filter = new SortFilterByRelic(filter, true);
            var list = GameLogic.PlayerEquipmentLogic.GetFilterPlayerEquipmentList(filter);
            // An empty result shows a hint but does not return; count drops to 0 below and no slot
            // is changed.
            if (list.Count == 0)
            {
                Manager.ShowTipBox(_("无可熔炼装备！"), 2.0f);
            }
            DebugLog.LogDebug("FilterPlayerEquipment.count :" + list.Count);
            if (list.Count < count)
            {
                count = list.Count;
            }
            for (int i = 0; i < count; i++)
            {
                GameLogic.PlayerEquipmentLogic.CurrentCheckedEquipmentsList[i] = list[i];
            }
            UpdateFusionPageValue();
        }



        /// <summary>
        /// Fetches arena data first because the honor page label and the honor cost check read
        /// ArenaPlayerForHonor; GetArenaInfoFromServer opens the list only after a successful
        /// fetch.
        /// </summary>
        private void GotoHonorForgeEquipmentPageBtn_Click(GameObject go)
        {
            StartCoroutine(GameLogic.PlayerEquipmentLogic.CoGetArenaInfoForHonor(GetArenaInfoFromServer));
        }

        #endregion "装备熔炼"

        #region "打造装备"
        

        /// <summary>
        /// Asks the server for the current forge offer; ShowForgetEquipmentItem switches to the
        /// forge page only if the request succeeds.
        /// </summary>
        private void GotoForgeEquipmentPageBtn_Click(GameObject go)
        {
            StartCoroutine(GameLogic.PlayerEquipmentLogic.CoGetForgePlayerEquipmentInfo(ShowForgetEquipmentItem));

        }

        /// <summary>
        /// An empty slot opens the equipment picker for that slot; an occupied slot is emptied and
        /// redrawn alone.
        /// </summary>
        private void EquipmentFusionItem_Click(GameObject go)
        {
            UIEquipFusionItem fusionItem = go.GetComponent<UIEquipFusionItem>();
            if (_currentCheckedEquipmentsList[fusionItem.index] == null)
            {
                // Stores the clicked slot index on the shared logic before leaving this page.
                GameLogic.PlayerEquipmentLogic.CurrentChooseGrid = fusionItem.index;
                // Rebuilt from scratch on each click so it holds exactly the IDs of the equipment
                // now in slots, keeping the picker from offering an item that is already chosen.
                _exceptEquipmentIds.Clear();
                foreach (var equi in _currentCheckedEquipmentsList)
                {
                    if (equi != null)
                    {
                        _exceptEquipmentIds.Add(equi.Id);
                    }
                }
                IFilter<PlayerEquipment> filter = new EmptyFilter();
                //过滤掉神器
                filter = new RelicFilter(filter, PlayerEquipmentOperations.RelicType.AfterRelic);
                filter = new ExcludeFilter(filter, _exceptEquipmentIds);
                filter = new SortFilter(filter, true);
                // The page switch goes through the owner's delegate; this page does not hide
                // itself here.
                _showOtherPageCallback(new PlayerEquipmentUIParameter
                {
                    ShowPage = PlayerEquipmentUIPages.ShowEquipmentList,
                    PreviousPage = PlayerEquipmentUIPages.ListOptional,
                    EquipmentFilter = filter
                });
            }
            else
            {
                // Clears only this slot and redraws it alone, leaving the other slots untouched.
                _currentCheckedEquipmentsList[fusionItem.index] = null;
                UpdateShowCheckedEquipment(fusionItem.index);
            }

        }

        /// <summary>
        /// Draws slot views from the cached slot list: index -1, the default, redraws every slot,
        /// any other value redraws only that slot. An occupied slot gets its level text, rarity
        /// border and background, an icon loaded asynchronously and gem info; an empty slot has its
        /// icon, border, background and level cleared and gem info turned off.
        /// </summary>
        private void UpdateShowCheckedEquipment(int index = -1)
        {
            if (index != -1)
            {
                if (_currentCheckedEquipmentsList[index] != null)
                {
                    _euqipFusionItems[index].LVLabel.text = string.Format(_("LV{0}"), _currentCheckedEquipmentsList[index].Template.Level);
                    CommonUtility.SetBorderColor(HSBShader, _euqipFusionItems[index].IconBorderTexture, _euqipFusionItems[index].IconBorderSprite,
                       _currentCheckedEquipmentsList[index].Template.Rarity);
                    _euqipFusionItems[index].IconBG.gameObject.SetActive(false); 
                    SpriteTools.Instance.SetIconBGByRarity(_euqipFusionItems[index].IconBG, _currentCheckedEquipmentsList[index].Template.Rarity);
                    StartCoroutine(CoLoadEquipIcon(_currentCheckedEquipmentsList[index].Template.PictureSmall, _euqipFusionItems[index].Icon));
                    CommonUtility.SetEquipDiamondInfo(_euqipFusionItems[index].JewelTable, true, _currentCheckedEquipmentsList[index]);
                }
                else
                {
                    _euqipFusionItems[index].Icon.mainTexture = null;
                    _euqipFusionItems[index].IconBorderSprite.enabled = false;
                    _euqipFusionItems[index].IconBorderTexture.enabled = false;
                    _euqipFusionItems[index].IconBG.gameObject.SetActive(false);
                    SpriteTools.Instance.SetIconBGByRarity(_euqipFusionItems[index].IconBG, 0);
                    _euqipFusionItems[index].LVLabel.text = string.Empty;
                    CommonUtility.SetEquipDiamondInfo(_euqipFusionItems[index].JewelTable, false, null);
                }
            }
            else
            {
                // Loops over the slot list's length and indexes the slot views with the same i, so
                // there must be at least as many slot views as list entries.
                for (int i = 0; i < _currentCheckedEquipmentsList.Count; i++)
                {
                    if (_currentCheckedEquipmentsList[i] != null)
                    {
                        _euqipFusionItems[i].LVLabel.text = string.Format(_("LV{0}"), _currentCheckedEquipmentsList[i].Template.Level);
                        CommonUtility.SetBorderColor(HSBShader, _euqipFusionItems[i].IconBorderTexture, _euqipFusionItems[i].IconBorderSprite,
                      _currentCheckedEquipmentsList[i].Template.Rarity);
                        _euqipFusionItems[i].IconBG.gameObject.SetActive(true);
                        SpriteTools.Instance.SetIconBGByRarity(_euqipFusionItems[i].IconBG, _currentCheckedEquipmentsList[i].Template.Rarity);
                        // Each redraw starts a fresh icon load, and every successful load is added
                        // to _iconTextureCaches until the page is destroyed.
                        StartCoroutine(CoLoadEquipIcon(_currentCheckedEquipmentsList[i].Template.PictureSmall, _euqipFusionItems[i].Icon));
                        CommonUtility.SetEquipDiamondInfo(_euqipFusionItems[i].JewelTable, true, _currentCheckedEquipmentsList[i]);
                    }
                    else
                    {
                        _euqipFusionItems[i].Icon.mainTexture = null;
                        _euqipFusionItems[i].IconBorderSprite.enabled = false;
                        _euqipFusionItems[i].IconBorderTexture.enabled = false;
                        SpriteTools.Instance.SetIconBGByRarity(_euqipFusionItems[i].IconBG, 0);
                        _euqipFusionItems[i].IconBG.gameObject.SetActive(false);
                        _euqipFusionItems[i].LVLabel.text = string.Empty;
                        CommonUtility.SetEquipDiamondInfo(_euqipFusionItems[i].JewelTable, false, null);
                    }
                }
            }
        }


        /// <summary>
        /// Returns the forge page to its blank state with '--' counters; ShowForgetEquipmentItem
        /// calls it before drawing an offer.
        /// </summary>
        private void ResetForgePage()
        {
            // Attribute labels go back to fixed starting positions 100 units apart before the
            // table's Reposition lays them out again.
            _fightPointUILabel.gameObject.transform.localPosition = new Vector3(0, -100, 0);
            _fixedAttributeUILabel.gameObject.transform.localPosition = new Vector3(0, -200, 0);
            _changeAttributeUILabel.gameObject.transform.localPosition = new Vector3(0, -300, 0);
            _artifactAttributeUILabel.gameObject.transform.localPosition = new Vector3(0, -400, 0);
            _equipNameUILabel.text = string.Empty;
            _fightPointUILabel.text = string.Empty;
            _fixedAttributeUILabel.text = string.Empty;
            _changeAttributeUILabel.text = string.Empty;
            _artifactAttributeUILabel.text = string.Empty;
            _equipTypeUILabel.text = string.Empty;
            _equipLevelUILabel.text = string.Empty;
            _iconFrameUITexture.enabled = false;
            _iconFrameSpriteUISprite.enabled = false;
            _forgeIconBG.gameObject.SetActive(false);
            _freeRefreshCountUILabel.text = string.Format(_("今日免费刷新次数：{0}"), "--");
            _needFusionPointUILabel.text = string.Format(_("打造所需要的熔炼值：{0}(当前拥有：{1})"), "--", "--");
            _attributeTableUITable.Reposition();
        }
        /// <summary>
        /// Draws an offered equipment on the forge page: name, base fight point, three attribute
        /// blocks, effect sprites by attribute type, icon, rarity frame, and the refresh and
        /// fusion-point counters. ShowNewPlayerEquipment repeats the same layout for the detail
        /// page, so a format change here usually needs the same change there.
        /// </summary>
        private void UpdateForgePageInfo(PlayerEquipment equip)
        {
            _fightPointUILabel.gameObject.transform.localPosition = new Vector3(0, -100, 0);
            _fixedAttributeUILabel.gameObject.transform.localPosition = new Vector3(0, -200, 0);
            _changeAttributeUILabel.gameObject.transform.localPosition = new Vector3(0, -300, 0);
            _artifactAttributeUILabel.gameObject.transform.localPosition = new Vector3(0, -400, 0);
            _equipNameUILabel.text = string.Format("LV{0} {1}", equip.Template.Level, equip.Template.Name);
            _fightPointUILabel.text = string.Format("[f2d800]基础战斗力 {0}[-]", equip.BaseFightPoint);
            var str1 = string.Empty;
            // Fixed attributes go one per line; the first is assigned and later ones are prefixed
            // with a newline, so the text has no leading blank line.
            foreach (var item in equip.FixedAttributes)
            {
                string attrName = CommonUtility.GetFightAttributeName(item.Key);
                if (str1 == string.Empty)
                {
                    str1 = string.Format("{0} +{1}", attrName, item.Value.TotalAttributeValue);
                }
                else
                {
                    str1 += string.Format("\n{0} +{1}", attrName, item.Value.TotalAttributeValue);
                }
            }
            _fixedAttributeUILabel.text = str1;
            var str2 = string.Empty;
            var i = 1;
            // Random attributes go two per line: i starts at 1, odd entries add no break and even
            // ones end the line. Each value is left-aligned in 11 characters so the second column
            // lines up; attributes A, B, C give 'A +v' padded, 'B +v' padded plus a line break,
            // then 'C +v' padded.
            foreach (var item in equip.RandomAttributes)
            {
                string attrName = CommonUtility.GetFightAttributeName(item.Key);
                if (i % 2 != 0)
                {
                    str2 += string.Format("{0} +{1,-11}", attrName, item.Value.TotalAttributeValue);
                }
                else
                {
                    str2 += string.Format("{0} +{1,-11}\n", attrName, item.Value.TotalAttributeValue);
                }
                i++;
            }
            _changeAttributeUILabel.text = str2;

            var str3 = string.Empty;
            // The first relic attribute adds a header line with the relic level and shows its
            // value with a percent sign; later ones are appended as plain 'name +value' lines.
            foreach (var item in equip.RelicAttributes)
            {
                RelicAttributeTemplate relicAttributeTemplate = SingletonMonoBehaviourBase<TemplateManager>.Instance.FindTemplateFromCache<RelicAttributeTemplate>(item.Key);
                if (str3 == string.Empty)
                {
                    str3 = string.Format("{0}星神器\n{1} +{2}%", item.Value.Level, relicAttributeTemplate.Description, item.Value.AttributeValue);
                }
                else
                {
                    str3 += string.Format("\n{0} +{1}", relicAttributeTemplate.Description, item.Value.AttributeValue);
                }
            }
            _artifactAttributeUILabel.text = str3;
            // Fixed shows neither effect sprite, OneValue shows the frame only and TwoVaule shows
            // frame and centre; any other value leaves both as they were.
            switch (equip.GetAttribType())
            {
                case EquipAttribType.Fixed:
                    _iconEffectFrameSprite.gameObject.SetActive(false);
                    _iconEffectCentreSprite.gameObject.SetActive(false);
                    break;
                case EquipAttribType.OneValue:
                    _iconEffectFrameSprite.gameObject.SetActive(true);
                    _iconEffectCentreSprite.gameObject.SetActive(false);
                    break;
                case EquipAttribType.TwoVaule:
                    _iconEffectFrameSprite.gameObject.SetActive(true);
                    _iconEffectCentreSprite.gameObject.SetActive(true);
                    break;
            }
            _equipTypeUILabel.text = CommonUtility.GetEquipPartName(equip.Template.Part);
            _equipLevelUILabel.text = string.Format("LV{0}", equip.Template.Level);
            // The icon loads asynchronously, so it may appear after the rest of the page is drawn.
            StartCoroutine(CoLoadEquipIcon(equip.Template.PictureSmall, _iconTextureUITexture));
            CommonUtility.SetBorderColor(HSBShader, _iconFrameUITexture, _iconFrameSpriteUISprite,
             equip.Template.Rarity);
            _forgeIconBG.gameObject.SetActive(true);
            SpriteTools.Instance.SetIconBGByRarity(_forgeIconBG, equip.Template.Rarity);
            // Shows the VIP tier's forge refresh allowance minus the refreshes already counted in
            // the inventory, for example an allowance of 5 with 2 used shows 3; the else branch
            // prints 0 instead of the difference.
            if (Player.FindVipTemplateByVipLevel(SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.VipLevel).ForgePlayerEquipmentCount -
                      SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.PlayerEquipmentInventory.RefreshForgeTemplateCount >= 0)
            {
                _freeRefreshCountUILabel.text = string.Format(_("今日免费刷新次数：{0}"),

                 Player.FindVipTemplateByVipLevel(SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.VipLevel).ForgePlayerEquipmentCount -
                     SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.PlayerEquipmentInventory.RefreshForgeTemplateCount);

            }
            else
            {
                _freeRefreshCountUILabel.text = string.Format(_("今日免费刷新次数：{0}"), 0);
            }
            // The cost comes from the offer's template; the current fusion point total is shown
            // beside it for comparison.
            _needFusionPointUILabel.text = string.Format(_("打造所需要的熔炼值：{0}(当前拥有：{1})"), equip.Template.NormalForgeConsumeFusionPoint,
               SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.PlayerEquipmentInventory.FusionPoint);
            // Reposition runs after all label text is set so the table measures the final text
            // heights.
            _attributeTableUITable.Reposition();
        }
        /// <summary>
        /// Returns to the fusion page and redraws it, since forging may have changed the fusion
        /// point total.
        /// </summary>
        private void CloseForgePageBtn_Click(GameObject go)
        {
            _forgePage.gameObject.SetActive(false);
            _equipFusionPage.gameObject.SetActive(true);
            UpdateFusionPageValue();

        }

        /// <summary>
        /// Shared result handler for opening, refreshing and forging: on error it shows the error
        /// text and leaves the pages as they are; on success it shows the forge page, resets it and
        /// draws the returned offer.
        /// </summary>
        private void ShowForgetEquipmentItem(PlayerEquipment equip, GameErrorCode err)
        {
            if (err != GameErrorCode.Succeeded)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 4);
                return;
            }
            _forgePage.gameObject.SetActive(true);
            _equipFusionPage.gameObject.SetActive(false);
            ResetForgePage();
            UpdateForgePageInfo(equip);
            // When the logic holds a newly forged item, its name is announced once; clearing it
            // afterwards keeps later refresh results from announcing the same item again.
            if (GameLogic.PlayerEquipmentLogic.NewForgedEquip != null)
            {
                GetNewPlayerEquipment();
                GameLogic.PlayerEquipmentLogic.NewForgedEquip = null;
            }
        }

        /// <summary>
        /// realMoneyCost is filled by the check: NotEnoughRealMoney offers a box whose confirm runs
        /// NoMoneyMessageBox, Succeeded goes on to RefreshOrShowMsgBox, and any other code does
        /// nothing.
        /// </summary>
        private void RefreshForgeEquipBtn_Click(GameObject go)
        {
            uint realMoneyCost = 0;
            var result = GameLogic.PlayerEquipmentLogic.CheckCanRefreshForgePlayerEquipmentTemplate(out realMoneyCost);
            switch (result)
            {
                case GameErrorCode.NotEnoughRealMoney:
                    SingletonMonoBehaviourBase<UIManager>.Instance.ShowMessageBox(_("友情提示"), string.Format(_("免费刷新次数用尽，\n是否花费{0}钻石继续刷新？"),realMoneyCost), _("确定"),
                     _("取消"), false, false, false, NoMoneyMessageBox, null);
                    break;
                case GameErrorCode.Succeeded:
                    RefreshOrShowMsgBox(realMoneyCost);
                    break;
            }
        }
        /// <summary>
        /// A zero cost refreshes at once; a nonzero cost first asks for confirmation, and the
        /// lambda carries the same cost into the request.
        /// </summary>
        private void RefreshOrShowMsgBox(uint realMoneyCost)
        {
            if (realMoneyCost != 0)
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowMessageBox(_("友情提示"), string.Format(_("免费刷新次数用尽，\n是否花费{0}钻石继续刷新？"), realMoneyCost), _("确定"),
                      _("取消"), false, false, false, () => RefreshForgePlayerEquipment(realMoneyCost), null);
            }
            else
            {
                RefreshForgePlayerEquipment(realMoneyCost);
            }
        }

        /// <summary>
        /// The result reaches ShowForgetEquipmentItem, which redraws the forge page with the new
        /// offer.
        /// </summary>
        private void RefreshForgePlayerEquipment(uint realMoneyCost)
        {
            GameLogic.PlayerEquipmentLogic.RefreshForgePlayerEquipmentInfo(realMoneyCost, ShowForgetEquipmentItem);
        }

        /// <summary>
        /// Confirm action of the box shown when diamonds are short: shows the error text for 2
        /// seconds and raises the OnNeedMoreRealMoney event.
        /// </summary>
        private void NoMoneyMessageBox()
        {
            SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(SingletonMonoBehaviourBase<GameManager>.Instance.GetGameErrorCodeString(GameErrorCode.NotEnoughRealMoney), 2);
            Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders.LogicEventHolder.OnNeedMoreRealMoney();
        }

        /// <summary>
        /// Only Succeeded starts the forge coroutine; NotEnoughFusionPoint shows a hint and other
        /// codes do nothing.
        /// </summary>
        private void ForgeEquipBtn_Click(GameObject go)
        {
            var result = GameLogic.PlayerEquipmentLogic.CheckCanForgePlayerEquipment();
            switch (result)
            {
                case GameErrorCode.NotEnoughFusionPoint:
                    Manager.ShowTipBox(_("熔炼值不足！"), 2);
                    break;
                case GameErrorCode.Succeeded:
                    StartCoroutine(GameLogic.PlayerEquipmentLogic.CoForgePlayerEquipment(ShowForgetEquipmentItem));
                    break;
            }
        }

        /// <summary>
        /// Reads NewForgedEquip, so it must run before ShowForgetEquipmentItem clears that field.
        /// </summary>
        private void GetNewPlayerEquipment()
        {
            Manager.ShowTipBox(string.Format(_("获得 {0}"), GameLogic.PlayerEquipmentLogic.NewForgedEquip.Template.Name), 2);
        }

        #endregion "打造装备"

        #region "荣誉锻造神器"

        /// <summary>
        /// Callback of the arena info request; the honor list is built only after a successful
        /// response, since its label reads the fetched honor value.
        /// </summary>
        private void GetArenaInfoFromServer(GameErrorCode err)
        {
            if (err != GameErrorCode.Succeeded)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 4);
                return;
            }
            ShowHonorForgeEquipList();
        }

        /// <summary>
        /// Destroys the list rows before leaving so the next visit, which instantiates rows again,
        /// does not stack them on top of the old ones.
        /// </summary>
        private void CloseHonorForgePageBtn_Click(GameObject go)
        {
            DestroyHonorForgeItemGo(_honorForgeListItemGameObjects);
            _honorForgePage.gameObject.SetActive(false);
            _equipFusionPage.gameObject.SetActive(true);
            UpdateFusionPageValue();
        }

        /// <summary>
        /// Switches to the honor page and creates one row per entry from
        /// CreatHonorForgeItemFromTemplate, each sharing the same forge click handler, then lays
        /// out the grid and resets the scroll position.
        /// </summary>
        private void ShowHonorForgeEquipList()
        {
            _honorForgePage.gameObject.SetActive(true);
            _equipFusionPage.gameObject.SetActive(false);
            UpdateHonorForgePageLabel();
            var list = GameLogic.PlayerEquipmentLogic.CreatHonorForgeItemFromTemplate();
            foreach (var item in list)
            {
                var itemGo = Instantiate(HonorForgeItem) as GameObject;
                // Setting transform.parent keeps the world transform, so the local scale is reset
                // to one afterwards to undo the change the new parent's scale would cause.
                itemGo.transform.parent = _honorForgeListgridUIGrid.transform;
                itemGo.transform.localScale = Vector3.one;
                UIHonorForgeItem honorItem = itemGo.GetComponent<UIHonorForgeItem>();
                honorItem.SetItemInfo(item);
                UIEventListener.Get(honorItem.ForgeButtonUIButton.gameObject).onClick = HonorForgeBtn_OnClick;
                // Tracked so CloseHonorForgePageBtn_Click can destroy exactly these rows.
                _honorForgeListItemGameObjects.Add(itemGo);
            }
            // Reposition lays out the rows once all of them exist; ResetPosition then moves the
            // scroll view back to its start.
            _honorForgeListgridUIGrid.Reposition();
            _honorForgeListPanelUIScrollView.ResetPosition();
        }

        /// <summary>
        /// Reads ArenaPlayerForHonor, so it needs the arena info fetched by
        /// GotoHonorForgeEquipmentPageBtn_Click.
        /// </summary>
        private void UpdateHonorForgePageLabel()
        {
            _honorAndFusionPointLabelUILabel.text = string.Format(
                _("当前熔炼值：{0}\n当前荣誉值：{1}"), SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.PlayerEquipmentInventory.FusionPoint,
                GameLogic.PlayerEquipmentLogic.ArenaPlayerForHonor.Honor);
        }

        /// <summary>
        /// The clicked object is the row's forge button, so the row's UIHonorForgeItem is found by
        /// searching its parents. The confirm box lists level, name and both costs; only confirming
        /// goes on to EnterHonorForgePlayerEquipment with the entry's template Id.
        /// </summary>
        private void HonorForgeBtn_OnClick(GameObject go)
        {
            UIHonorForgeItem _currentHonorForgeItem = NGUITools.FindInParents<UIHonorForgeItem>(go);
            Manager.ShowMessageBox(_("确认提示"),
                string.Format(_("打造LV{0}{1}需要花费\n熔炼值：{2} 荣誉值：{3}"),
                    _currentHonorForgeItem.HonorForgePlayerEquipmentInfo.Level,
                    _currentHonorForgeItem.HonorForgePlayerEquipmentInfo.Name,
                    _currentHonorForgeItem.HonorForgePlayerEquipmentInfo.HonorForgeConsumeFusionPoint,
                    _currentHonorForgeItem.HonorForgePlayerEquipmentInfo.HonorForgeConsumeHonorPoint)
                ,
                _("确定"),
                _("取消"), false, false, false,
                () => EnterHonorForgePlayerEquipment(_currentHonorForgeItem.HonorForgePlayerEquipmentInfo.Id), null);
        }

        /// <summary>
        /// Checks costs against the arena player data before any request; each shortfall gets its
        /// own hint, Succeeded starts the honor forge coroutine, and other codes do nothing.
        /// </summary>
        private void EnterHonorForgePlayerEquipment(string tempId)
        {
            var result = GameLogic.PlayerEquipmentLogic.CheckCanHonorForgePlayerEquipment(GameLogic.PlayerEquipmentLogic.ArenaPlayerForHonor, tempId);
            switch (result)
            {
                case GameErrorCode.NotEnoughFusionPoint:
                    Manager.ShowTipBox(_("熔炼值不足！"), 2);
                    break;
                case GameErrorCode.NotEnoughHonorPoint:
                    Manager.ShowTipBox(_("荣誉值不足！"), 2);
                    break;
                case GameErrorCode.Succeeded:
                    StartCoroutine(GameLogic.PlayerEquipmentLogic.CoHonorForgePlayerEquipment(tempId, HonorForgePlayerEquipmentSuccess));
                    break;
            }
        }

        /// <summary>
        /// On success the new equipment is read from NewPlayerEquipmentFromHonorForge and drawn on
        /// the detail page; on failure the honor list stays open with the error text.
        /// </summary>
        private void HonorForgePlayerEquipmentSuccess(GameErrorCode err)
        {
            if (err != GameErrorCode.Succeeded)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 4);
                return;
            }
            ShowNewPlayerEquipment(GameLogic.PlayerEquipmentLogic.NewPlayerEquipmentFromHonorForge);
        }

        /// <summary>
        /// Hides the honor list and draws the new equipment on the detail page with the same layout
        /// as UpdateForgePageInfo: fixed attributes one per line, random attributes two per line in
        /// 11-character columns, and a relic header on the first relic line.
        /// </summary>
        private void ShowNewPlayerEquipment(PlayerEquipment newEquip)
        {
            _honorForgePage.SetActive(false);
            ResetNewPlayerEquipmentPage();
            _honorForgeDetailPage.SetActive(true);
            _detailIconFrameSpriteUISprite.enabled = false;
            _detailIconBGUISprite.gameObject.SetActive(false);
            _detailIconFrameUITexture.enabled = false;
            _detailFightPointUILabel.gameObject.transform.localPosition = new Vector3(0, -100, 0);
            _detailFixedAttributeUILabel.gameObject.transform.localPosition = new Vector3(0, -200, 0);
            _detailChangeAttributeUILabel.gameObject.transform.localPosition = new Vector3(0, -300, 0);
            _detailArtifactAttributeUILabel.gameObject.transform.localPosition = new Vector3(0, -400, 0);
            _detailEquipNameUILabel.text = string.Format("LV{0} {1}", newEquip.Template.Level, newEquip.Template.Name);
            _detailFightPointUILabel.text = string.Format("[f2d800]基础战斗力 {0}[-]", newEquip.BaseFightPoint);
            var str1 = string.Empty;
            foreach (var item in newEquip.FixedAttributes)
            {
                string attrName = CommonUtility.GetFightAttributeName(item.Key);
                if (str1 == string.Empty)
                {
                    str1 = string.Format("{0} +{1}", attrName, item.Value.TotalAttributeValue);
                }
                else
                {
                    str1 += string.Format("\n{0} +{1}", attrName, item.Value.TotalAttributeValue);
                }
            }
            _detailFixedAttributeUILabel.text = str1;
            var str2 = string.Empty;
            var i = 1;
            foreach (var item in newEquip.RandomAttributes)
            {
                string attrName = CommonUtility.GetFightAttributeName(item.Key);
                if (i % 2 != 0)
                {
                    str2 += string.Format("{0} +{1,-11}", attrName, item.Value.TotalAttributeValue);
                }
                else
                {
                    str2 += string.Format("{0} +{1,-11}\n", attrName, item.Value.TotalAttributeValue);
                }
                i++;
            }
            _detailChangeAttributeUILabel.text = str2;
            var str3 = string.Empty;
            foreach (var item in newEquip.RelicAttributes)
            {
                RelicAttributeTemplate relicAttributeTemplate = SingletonMonoBehaviourBase<TemplateManager>.Instance.FindTemplateFromCache<RelicAttributeTemplate>(item.Key);
                if (str3 == string.Empty)
                {
                    str3 = string.Format("{0}星神器\n{1} +{2}%", item.Value.Level, relicAttributeTemplate.Description, item.Value.AttributeValue);
                }
                else
                {
                    str3 += string.Format("\n{0} +{1}", relicAttributeTemplate.Description, item.Value.AttributeValue);
                }
            }
            _detailArtifactAttributeUILabel.text = str3;
            switch (newEquip.GetAttribType())
            {
                case EquipAttribType.Fixed:
                    _detailIconEffectFrameSprite.gameObject.SetActive(false);
                    _detailIconEffectCentreSprite.gameObject.SetActive(false);
                    break;
                case EquipAttribType.OneValue:
                    _detailIconEffectFrameSprite.gameObject.SetActive(true);
                    _detailIconEffectCentreSprite.gameObject.SetActive(false);
                    break;
                case EquipAttribType.TwoVaule:
                    _detailIconEffectFrameSprite.gameObject.SetActive(true);
                    _detailIconEffectCentreSprite.gameObject.SetActive(true);
                    break;
            }
            _detailEquipTypeUILabel.text = CommonUtility.GetEquipPartName(newEquip.Template.Part);
            _detailEquipLevelUILabel.text = string.Format("LV{0}", newEquip.Template.Level);
            StartCoroutine(CoLoadEquipIcon(newEquip.Template.PictureSmall, _detailIconTextureUITexture));
            CommonUtility.SetBorderColor(HSBShader, _detailIconFrameUITexture, _detailIconFrameSpriteUISprite,
             newEquip.Template.Rarity);
            SpriteTools.Instance.SetIconBGByRarity(_detailIconBGUISprite, newEquip.Template.Rarity);
            // Reposition runs after all texts are in place so the table measures their final
            // sizes.
            _detailAttributeTableUITable.Reposition();
        }

        /// <summary>
        /// Blanks the detail page and returns its labels to their starting positions;
        /// ShowNewPlayerEquipment calls it before filling the page.
        /// </summary>
        private void ResetNewPlayerEquipmentPage()
        {
            _detailIconFrameSpriteUISprite.enabled = false;
            _detailIconBGUISprite.gameObject.SetActive(false);
            _detailIconFrameUITexture.enabled = false;
            _detailFightPointUILabel.gameObject.transform.localPosition = new Vector3(0, -100, 0);
            _detailFixedAttributeUILabel.gameObject.transform.localPosition = new Vector3(0, -200, 0);
            _detailChangeAttributeUILabel.gameObject.transform.localPosition = new Vector3(0, -300, 0);
            _detailArtifactAttributeUILabel.gameObject.transform.localPosition = new Vector3(0, -400, 0);
            _detailEquipNameUILabel.text = string.Empty;
            _detailFightPointUILabel.text = string.Empty;
            _detailEquipTypeUILabel.text = string.Empty;
            _detailEquipLevelUILabel.text = string.Empty;
            _detailAttributeTableUITable.Reposition();
        }

        /// <summary>
        /// Goes back to the honor list and refreshes its point label, since a successful honor
        /// forge spent fusion and honor points; the rows themselves are not rebuilt.
        /// </summary>
        private void CloseDetailPageBtn_Click(GameObject go)
        {
            _honorForgeDetailPage.SetActive(false);
            _honorForgePage.SetActive(true);
            UpdateHonorForgePageLabel();
        }

        #endregion "荣誉锻造神器"

        #region "其他方法"
        /// <summary>
        /// Destroy is carried out at the end of the frame, so each row is deactivated first to
        /// vanish at once; the list is then cleared so it no longer holds the destroyed objects.
        /// </summary>
        private void DestroyHonorForgeItemGo(List<GameObject> listGo)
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
        /// Every texture that finished loading for an icon is kept here so OnDestroyInternal can
        /// release it through the ResourceManager.
        /// </summary>
        private List<UnityEngine.Texture2D> _iconTextureCaches = new List<UnityEngine.Texture2D>();


        /// <summary>
        /// Loads a texture by resource id and, on success, puts it on the given UITexture and
        /// records it for release; a failed load returns from the callback and leaves the icon as
        /// it was.
        /// </summary>
        private IEnumerator CoLoadEquipIcon(string resId, UITexture icon)
        {
            yield return StartCoroutine(SingletonMonoBehaviourBase<ResourceManager>.Instance.CoLoadResource(resId,
                delegate(string id, UnityEngine.Texture2D o, string v, ResourceLoadResult result, string data)
                {
                    if (result != ResourceLoadResult.Succeeded)
                    {
                        return;
                    }
                    icon.mainTexture = o;
                    _iconTextureCaches.Add(o);
                }));
        }

        /// <summary>
        /// Reused set of IDs excluded from the picker; it is cleared before each use in
        /// EquipmentFusionItem_Click.
        /// </summary>
        private HashSet<Guid> _exceptEquipmentIds = new HashSet<Guid>();
        /// <summary>
        /// Honor rows created by ShowHonorForgeEquipList, destroyed and cleared by
        /// DestroyHonorForgeItemGo.
        /// </summary>
        private List<UnityEngine.GameObject> _honorForgeListItemGameObjects = new List<UnityEngine.GameObject>();
        #endregion "其他方法"

        #region Implementation of IUIGroupMember

        /// <summary>
        /// Nothing is loaded ahead of time; it yields once and ends.
        /// </summary>
        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            yield return null;
        }

        /// <summary>
        /// Stores the owner's delegates; it must run before the close button or an empty slot is
        /// clicked, since those invoke the delegates directly.
        /// </summary>
        public void InitCallbacks(
            Action closeCallback,
            Action<IUIParameter> showOtherPageCallback
        )
        {
            _closeCallback = closeCallback;
            this._showOtherPageCallback = showOtherPageCallback;
        }
        #endregion Implementation of IUIGroupMember
    }
}
