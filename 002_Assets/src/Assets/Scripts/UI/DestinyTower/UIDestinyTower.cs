/*
 * Drives the tower page. Loading checks the entry level and sends the enter request, and a failed
 * request cancels the load. Starting the page looks up its child nodes, sets the labels and red
 * tips, and draws the five-layer window that holds the player's layer, with the avatar on that
 * layer's slot. The fight, auto-fight and sweep buttons each run a logic check and then a server
 * coroutine. A won fight or a sweep that drops items moves the avatar layer by layer, appends
 * award lines to the scroll label, then redraws the page. _awardText keeps growing across fights
 * and sweeps, and _isCanClickFightAndSweepButton blocks both buttons while the animation and award
 * text play.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;
using Assets.Scripts.Platform;
using static Dalnolio.Pokemon.ServerClientShared.Core.OperatorBase;
using TemplateManager = Dalnolio.Pokemon.ClientLibrary.Core.Managers.TemplateManager;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using System;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using Dalnolio.Utilities;
using Assets.Scripts.UI.Gallery;

namespace Assets.Scripts.UI.DestinyTower
{
    /// <summary>
    /// 命运之塔页面
    /// </summary>
    class UIDestinyTower : UIBase
    {   
        /// <summary>
        /// 挑战Boss的冷却时间
        /// </summary>
        private const int fightWithTowerDueTime = 20;
        /// <summary>
        /// 当前玩家头像是否是缓存
        /// </summary>
        private bool _isCachePlayerIconTex = false;
        /// <summary>
        /// 扫荡奖励列表
        /// </summary>
        private List<TemplateWithCount> _awardList = new List<TemplateWithCount>();
        /// <summary>
        /// 背景UI节点
        /// </summary>
        private UITexture _backgroundTowerUITexture;
        /// <summary>
        /// 标题UI节点
        /// </summary>
        private UILabel _tittleTowerLayerUILabel;
        /// <summary>
        /// Boss名称UI节点
        /// </summary>
        private UILabel _bossNameUILabel;
        /// <summary>
        /// 挑战奖励获得物品UI节点
        /// </summary>
        private UILabel _maybeDropLabelUILabel;
        /// <summary>
        /// Boss属性UI节点
        /// </summary>
        private UILabel _bossAttUILabel;
        /// <summary>
        /// 推荐阵容UI节点
        /// </summary>
        private UILabel _queueUILabel;
        /// <summary>
        /// Boss属性UI sprite节点
        /// </summary>
        private UISprite _bossAttributeUISprite;
        /// <summary>
        /// Boss属性UI label节点
        /// </summary>
        private UILabel _bossAttributeUILabel;
        /// <summary>
        /// 推荐阵容属性 UI sprite节点
        /// </summary>
        private UISprite _queueAttributeUISprite;
        /// <summary>
        /// 推荐阵容属性 UI label节点
        /// </summary>
        private UILabel _queueAttributeUILabel;
        /// <summary>
        /// 扫荡按钮
        /// </summary>
        private UIButton _sweepUIButton;
        /// <summary>
        /// 扫荡Text文字UI节点
        /// </summary>
        private UILabel _sweepUILabel;
        /// <summary>
        /// 挑战按钮
        /// </summary>
        private UIButton _fightUIButton;
        /// <summary>
        /// 挑战Text文字UI节点
        /// </summary>
        private UILabel _fightUILabel;

        /// <summary>
        /// 命运之塔信息
        /// </summary>
        private Dalnolio.Pokemon.ClientLibrary.Core.Entities.DestinyTower _towerInfo;
        /// <summary>
        /// 滚动UI节点
        /// </summary>
        private UIScrollView _awardScrollView;
        /// <summary>
        /// 滚动UIBar节点
        /// </summary>
        private UIScrollBar _awardScrollBar;
        /// <summary>
        /// 滚动文本显示UI节点
        /// </summary>
        private UILabel _awardLabel;
        /// <summary>
        /// 层控件集合
        /// </summary>
        private List<UITowerLayerItem> _towerLayerItems;
        /// <summary>
        /// 当前玩家头像图片节点
        /// </summary>
        private UITexture _currentPlayerIconTexture;
        /// <summary>
        /// 当前玩家头像Animation节点
        /// </summary>
        private Animation _playerAnimation;
        /// <summary>
        /// 扫荡红点
        /// </summary>
        private GameObject _sweepRedTips;
        /// <summary>
        /// 挑战红点
        /// </summary>
        private GameObject _fightRedTips;

        /// <summary>
        /// 显示奖励文字
        /// </summary>
        private string _awardText;
        /// <summary>
        /// 当前角色是否可以点击挑战和扫荡
        /// </summary>
        private bool _isCanClickFightAndSweepButton = true;

        public override bool NeedMainMenuMask
        {
            get
            {
                return true;
            }
        }

        protected override void OnEnableInternal()
        {
            
        }

        /// <summary>
        /// Only a PlayerLevelNotEnough result stops the load here with a tip; any other code from
        /// the check falls through to the server enter request.
        /// </summary>
        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            GameErrorCode err = GameManager.DestinyTowerLogic.CheckCanEnterDestinyTower();
            if (err == GameErrorCode.PlayerLevelNotEnough)
            {
                UIManager.ShowTipBox(_("进入命运之塔需等级达到10级"), 2);
                yield break;
            }
            // Waits for the enter request to finish before loading ends; on a non-Ok result that
            // coroutine shows the error and calls CancelLoad itself.
            yield return StartCoroutine(CoEnterDestinyTower());
        }

        protected override void InitializeComponents()
        {
            // Node lookup has to come first because AddUIEventListener reads _sweepUIButton and
            // _fightUIButton, which only InitGameObject fills.
            InitGameObject();
            AddUIEventListener();
        }
        
        protected override void OnStartInternal(IUIParameter param)
        {
	        // Order matters: labels are set, then award text and red tips are reset, then the
	        // red-tip event is subscribed, then the current layer is drawn, and last the avatar
	        // photo is requested.
	        InitValue();
	        InitPage();
            AddEvent();
            InitDestinyTowerPageInfo();
			// Not a coroutine despite its name; it only issues the photo request, and the texture
			// arrives later through SetPlayerAvatarIcon.
			CoLoadTreeFriendIcon();
        }

        public void InitGameObject()
        {
            // Each node is found by path under this transform; if a path is missing, FindChild
            // returns null and the following .gameObject access throws, so node names must match
            // the prefab.
            _backgroundTowerUITexture = transform.FindChild("BackgroundTower").gameObject.GetComponent<UITexture>();
            _tittleTowerLayerUILabel = transform.FindChild("TittleTowerLayer").gameObject.GetComponent<UILabel>();
            _bossNameUILabel = transform.FindChild("BossName").gameObject.GetComponent<UILabel>();
            _maybeDropLabelUILabel = transform.FindChild("MaybeDropLabel").gameObject.GetComponent<UILabel>();
            _bossAttUILabel = transform.FindChild("bossAtt").gameObject.GetComponent<UILabel>();
            _queueUILabel = transform.FindChild("Queue").gameObject.GetComponent<UILabel>();
            _bossAttributeUISprite = transform.FindChild("BossAttribute").gameObject.GetComponent<UISprite>();
            _bossAttributeUILabel = transform.FindChild("BossAttribute/Label").gameObject.GetComponent<UILabel>();
            _queueAttributeUISprite = transform.FindChild("queueAttribute1").gameObject.GetComponent<UISprite>();            
            _queueAttributeUILabel =  transform.FindChild("queueAttribute1/Label").gameObject.GetComponent<UILabel>();            
            _sweepUIButton = transform.FindChild("Sweep").gameObject.GetComponent<UIButton>();
            _sweepUILabel = transform.FindChild("Sweep/sweep").gameObject.GetComponent<UILabel>();
            _fightUIButton = transform.FindChild("Fight").gameObject.GetComponent<UIButton>();
            _fightUILabel = transform.FindChild("Fight/Fight").gameObject.GetComponent<UILabel>();
            _awardScrollView = transform.FindChild("Scroll View").gameObject.GetComponent<UIScrollView>();
            _awardScrollBar = transform.FindChild("Scroll Bar").gameObject.GetComponent<UIScrollBar>();
            _awardLabel = transform.FindChild("Scroll View/Label").gameObject.GetComponent<UILabel>();
            // The layer items are gathered from the children of TowerLayers; later code matches
            // them by their Index (1 to 5), not by their position in this list.
            _towerLayerItems = transform.FindChild("TowerLayers").gameObject.GetComponentsInChildren<UITowerLayerItem>().ToList();
            _currentPlayerIconTexture = transform.FindChild("CurrentPlayerIconTexture").gameObject.GetComponent<UITexture>();
            // The Animation on the avatar object holds the TowerNToN+1 clips that PlayAnimation
            // plays.
            _playerAnimation = _currentPlayerIconTexture.GetComponent<Animation>();
            _sweepRedTips = transform.FindChild("SweepRedTips").gameObject;
            _fightRedTips = transform.FindChild("FightRedTips").gameObject;
        }

        protected void AddUIEventListener()
        {
            UIEventListener.Get(_sweepUIButton.gameObject).onClick = SweepDestinyTower_Click;
            UIEventListener.Get(_fightUIButton.gameObject).onClick = FightingBtn_Click;
            // The AutoFight button is looked up here directly and kept in no field, so
            // CheckCanClickFightAndSweepButton never blocks it.
            UIEventListener.Get(transform.Find("AutoFight").gameObject).onClick = AutoFightingBtn_Click;
        }

        void AddEvent()
        {
            // Subscribed on start and removed in OnDestroyInternal; the two must stay paired or
            // the event keeps a handler on a destroyed page.
            EventCenter.UiEvents.ShowHideTowerFightButtonRedTip += SetFightButtonRedTips;
        }

        private void InitValue()
        {
            _maybeDropLabelUILabel.text = _("挑战奖励");
            _bossAttUILabel.text = _("BOSS属性:");
            _queueUILabel.text = _("推荐阵容:");
            _sweepUILabel.text = _("扫荡");
            _fightUILabel.text = _("挑战");
        }

        private void InitPage()
        {
            // Both the label and the backing text start empty, so the first award heading is
            // written without a leading newline.
            _awardLabel.text = string.Empty;
            _awardText = string.Empty;
            // The sweep tip comes from a logic query, while the fight tip reads a property and is
            // later updated through the ShowHideTowerFightButtonRedTip event.
            SetSweepButtonRedTips(GameLogic.DestinyTowerLogic.GetSweepTowerRedTipState());
            SetFightButtonRedTips(GameLogic.DestinyTowerLogic.ShowFightButtonRedTip);
        }

        void SetSweepButtonRedTips(bool state)
        {
            _sweepRedTips.SetActive(state);
        }

        void SetFightButtonRedTips(bool state)
        {
            _fightRedTips.SetActive(state);
        }

        protected override void OnDisableInternal()
        {
            
        }

        protected override void OnDestroyInternal()
        {

            // The texture is detached before it is destroyed, so the widget does not keep a
            // reference to a destroyed resource.
            var battlePlayerIconTex = _currentPlayerIconTexture.mainTexture;
            _currentPlayerIconTexture.mainTexture = null;
            if (battlePlayerIconTex != null)
            {
                // The cache flag recorded by SetPlayerAvatarIcon picks the destroy call that
                // matches how LoadPhoto delivered the texture.
                if (_isCachePlayerIconTex)
                {
                    ResourceManager.DestroyCachedResource(battlePlayerIconTex);
                }
                else
                {
                    ResourceManager.DestroyResource(battlePlayerIconTex);
                }
            }
            EventCenter.UiEvents.ShowHideTowerFightButtonRedTip -= SetFightButtonRedTips;
        }
        
        /// <summary>
        /// 进入塔
        /// </summary>
        /// <returns></returns>
        IEnumerator CoEnterDestinyTower()
        {
	        // EnterDestinyTower is passed as the callback that receives the tower info.
	        var co = StartCoroutine<GameErrorCode>(GameManager.DestinyTowerLogic.CoSendEnterDestinyTowerToServer(EnterDestinyTower));
	        yield return co.ActualCoroutine;
	        // Success needs no action here because the callback has already stored the info; only
	        // the error path acts.
	        if (co.ReturnValue == GameErrorCode.Ok)
            {   
            }
	        else
	        {
                UIManager.ShowTipBox(GameLogic.GetGameErrorCodeString(co.ReturnValue), 2);
                // Aborts the page load after the error tip, so the page does not finish opening.
                CancelLoad();
                yield break;
            }
        }

        /// <summary>
        /// 获取塔
        /// </summary>
        /// <param name="info"></param>
        void EnterDestinyTower(Dalnolio.Pokemon.ClientLibrary.Core.Entities.DestinyTower info)
        {
            _towerInfo = info;
        }

        /// <summary>
        /// 加载塔页面
        /// </summary>
        void InitDestinyTowerPageInfo()
        {
            // A layer above CoreSetting.MaxDestinyTowerLayer means every layer has been cleared.
            var layer = ClientApplication.Instance.CurrentPlayer.DestinyTowerLayer;
            if (layer > CoreSetting.MaxDestinyTowerLayer)
            {
                // In the cleared case only the title and the fight button change; the layer window
                // and avatar keep whatever they last showed.
                _tittleTowerLayerUILabel.text = string.Format(_("命运之塔闯关完成"));
                _fightUIButton.isEnabled = false;
            }
            else
            {
                var towerTemp = GameManager.DestinyTowerLogic.GetTowerTempByLayer(layer);
                var attTemp = GameManager.DestinyTowerLogic.GetPokemonAttributeTemplate(towerTemp.BossAttribute);
                _tittleTowerLayerUILabel.text = string.Format(_("当前位置：第{0}层"), layer);
                
                _bossNameUILabel.text = string.Format(_("{0}"), towerTemp.BossName);
                GalleryHelper.SetPokemonTypeLabel(towerTemp.BossAttribute, _bossAttributeUISprite, _bossAttributeUILabel);
                // The recommended lineup type is the DisadvantageAttribute of the boss's attribute
                // template, and it is drawn with the same helper as the boss type.
                var queueTempAttribute = attTemp.DisadvantageAttribute;
                GalleryHelper.SetPokemonTypeLabel(queueTempAttribute, _queueAttributeUISprite, _queueAttributeUILabel);
                // Both calls group layers into pages of five: the window shows the page and the
                // avatar sits on the layer's slot in it.
                SetTowerCurrentShowLayer(layer);
                SetCurrentPlayerState(layer);
            }
        }
        
        /// <summary>
        /// 设置当前显示层界面
        /// </summary>
        /// <param name="layer"></param>
        void SetTowerCurrentShowLayer(byte layer)
        {
            // Finds the first layer of the five-layer page that contains layer, mapping a
            // remainder of 0 to 5. For example, layer 7 gives 2 and page 6, so slots 1 to 5 show
            // layers 6 to 10; layer 10 gives 0, then 5, and also page 6; layer 5 gives page 1.
            int quotient = layer % 5;
            if (quotient == 0)
            {
                quotient = 5;
            }
            int page = layer - quotient + 1;
            // For each slot number 1 to 5 the list is searched for the item whose Index matches; a
            // slot with no item is skipped, and if two items share an Index only the first is
            // filled.
            for (var i = 0; i < 5; i++)
            {
                foreach (var item in _towerLayerItems)
                {
                    if (item.Index == i + 1)
                    {
                        item.SetLayerData((byte)(page + i));
                        break;
                    }                    
                }
            }
        }
        
        /// <summary>
        /// 设置当前显示层界面是否显示玩家头像
        /// </summary>
        /// <param name="layer"></param>
        void SetCurrentPlayerState(byte layer)
        {
            // Uses the same remainder mapping as SetTowerCurrentShowLayer to pick the slot: layer
            // 7 goes to slot 2, layer 10 to slot 5. The avatar takes that item's local position,
            // and nothing moves if no item has that Index.
            int quotient = layer % 5;
            if (quotient == 0)
            {
                quotient = 5;
            }
            foreach (var item in _towerLayerItems)
            {
                if (item.Index == quotient)
                {
                    _currentPlayerIconTexture.gameObject.transform.localPosition = item.gameObject.transform.localPosition;
                    break;
                }
            }
        }
        
        /// <summary>
        /// 去服务器加载用户头像
        /// </summary>
        void CoLoadTreeFriendIcon()
        {
			// The callback receives the texture and whether it came from the cache; both are
			// stored by SetPlayerAvatarIcon.
			SingletonMonoBehaviourBase<UpLoadFileManager>.Instance.LoadPhoto(
				ClientApplication.Instance.CurrentPlayer.Id,
				ClientApplication.Instance.CurrentPlayer.AvatarIconId,
				ClientApplication.Instance.CurrentPlayer.UploadAvatarTime, SetPlayerAvatarIcon);
        }
        
        /// <summary>
        /// 设置角色头像
        /// </summary>
        /// <param name="tex"></param>
        /// <param name="iscache"></param>
        void SetPlayerAvatarIcon(Texture2D tex, bool iscache)
        {
            _currentPlayerIconTexture.mainTexture = tex;
            // OnDestroyInternal reads this flag to choose between DestroyCachedResource and
            // DestroyResource.
            _isCachePlayerIconTex = iscache;
        }
        
        /// <summary>
        /// 挑战按钮被点击
        /// </summary>
        /// <param name="go"></param>
        void FightingBtn_Click(GameObject go)
        {
            // The key holds the server unix time of the last lost fight. When the key is absent
            // GetInt returns 0, so the difference is large and no cooldown applies. Example: a
            // loss at 1000 and a click at 1012 give 12, which is under 20, so the tip is shown.
            int time = PlayerPrefs.GetInt("FightWithTowerBoss");
            if (GameManager.ServerTimerLogic.GetCaculatedServerTime().ToUnixTimestamp() - time < fightWithTowerDueTime)
            {
                // The tip always shows the full fightWithTowerDueTime, not the seconds left.
                UIManager.ShowTipBox(string.Format(_("命运之塔冷却中，{0}秒之后再来尝试"), fightWithTowerDueTime), 5);
                return;
            }
            // Only ActionOrRequestTooFrequently and Ok are handled; every other result code ends
            // the click with no feedback.
            GameErrorCode ret = GameManager.DestinyTowerLogic.CheckCanFightWithDestinyTowerBoss();
            switch (ret)
            {
                case GameErrorCode.ActionOrRequestTooFrequently:
                    UIManager.ShowTipBox(_("挑战冷却时间未到！"), 2);
                    break;
                case GameErrorCode.Ok:
                    StartCoroutine(CoFightWithTowerBoss());
                    break;                
            }            
        }
        
        /// <summary>
        /// 挑战
        /// </summary>
        /// <returns></returns>
        IEnumerator CoFightWithTowerBoss()
        {
            var co = StartCoroutine<GameErrorCode>(GameManager.DestinyTowerLogic.CoSendFightWithTowerBossToServer());
            yield return co.ActualCoroutine;
            if (co.ReturnValue == GameErrorCode.Ok)
            {
                // On a win the code treats the player's DestinyTowerLayer as already advanced past
                // the cleared layer, so the animation starts one layer lower and the award heading
                // names that lower layer.
                if (GameLogic.DestinyTowerLogic.IsPassCurrentlayer)
                {
                    SetSweepButtonRedTips(GameLogic.DestinyTowerLogic.GetSweepTowerRedTipState());

                    UIManager.ShowTipBox(_("挑战成功！战斗详情已加入战斗队列"), 2);
                    // Both buttons are blocked until FightResultShowAwardMsgInAwardLabel finishes
                    // and re-enables them, so no second fight or sweep can start mid-animation.
                    _isCanClickFightAndSweepButton = false;
                    CheckCanClickFightAndSweepButton();
                    StartCoroutine(PlayAnimation((byte)(ClientApplication.Instance.CurrentPlayer.DestinyTowerLayer - 1), ClientApplication.Instance.CurrentPlayer.DestinyTowerLayer, () =>
                    {                       
                        StartCoroutine(FightResultShowAwardMsgInAwardLabel());
                    }));
                }
                else
                {
                    UIManager.ShowTipBox(_("挑战失败！战斗详情已加入战斗队列"), 2);
                    // Only a lost fight records the timestamp, so the cooldown in
                    // FightingBtn_Click follows losses and not wins.
                    PlayerPrefs.SetInt("FightWithTowerBoss", GameManager.ServerTimerLogic.GetCaculatedServerTime().ToUnixTimestamp());
                }
            }
            else
            {
                // A non-Ok server result shows its error text and neither starts the cooldown nor
                // changes the page.
                UIManager.ShowTipBox(GameLogic.GetGameErrorCodeString(co.ReturnValue), 2);
            }
        }

        /// <summary>
        /// 挑战播放动画
        /// </summary>
        /// <param name="fromLayer"></param>
        /// <param name="finishLayer"></param>
        /// <returns></returns>
        IEnumerator PlayAnimation(byte fromLayer, byte finishLayer, Action finishCallback)
        {
            // Each step plays the clip for leaving fromLayer's slot, waits 0.2 s, steps up one
            // layer, and then either finishes or redraws and starts itself again. A remainder of 0
            // (layers 5, 10 and so on) plays no clip; the next step redraws the next page of five.
            // Example, 3 to 6: Tower3To4 plays and slot 4 is shown, then Tower4To5 plays and slot
            // 5 is shown, then layer 5 plays nothing, reaches 6 and calls finishCallback.
            int ani = fromLayer % 5;
            // Starting from layer 1, as a sweep does, first puts the avatar at a fixed local
            // position before the first clip.
            if (fromLayer == 1)
            {
                _currentPlayerIconTexture.gameObject.transform.localPosition = new Vector3(-205, -42, 0);
            }
            switch (ani)
            {
                case 1:
                    _playerAnimation.Play("Tower1To2");
                    break;
                case 2:
                    _playerAnimation.Play("Tower2To3");
                    break;
                case 3:
                    _playerAnimation.Play("Tower3To4");
                    break;
                case 4:
                    _playerAnimation.Play("Tower4To5");
                    break;
                case 0:
                    break;
            }
            fromLayer++;
            yield return new WaitForSeconds(0.2f);
            // At least one step always runs before this check, so a call such as PlayAnimation(1,
            // 1) still plays Tower1To2 before calling finishCallback.
            if (fromLayer >= finishLayer)
            {
                finishCallback();
            }
            else
            {
                SetTowerCurrentShowLayer(fromLayer);
                SetCurrentPlayerState(fromLayer);
                // The next step is a new coroutine rather than a yielded one, so this coroutine
                // ends at once and only finishCallback signals that the whole chain is done.
                StartCoroutine(PlayAnimation(fromLayer, finishLayer, finishCallback));
            }
        }
        
        /// <summary>
        /// 奖励文字滚动显示
        /// </summary>
        /// <returns></returns>
        IEnumerator FightResultShowAwardMsgInAwardLabel()
        {
            // The award ids are copied into a local list before the loop, which then yields
            // between lines.
            var awardItemList = new List<string>();
            foreach (var fightWithTowerAwardItem in GameLogic.DestinyTowerLogic.FightWithTowerAwardItems)
            {
                awardItemList.Add(fightWithTowerAwardItem);
            }
            int _awardItemCount = awardItemList.Count;
            for (int i = 0; i < _awardItemCount; i++)
            {
                string itemTempId = awardItemList[i];
                PokemonItemTemplate temp = TemplateManager.FindTemplateFromCache<PokemonItemTemplate>(itemTempId);
                // A heading naming the cleared layer (the current layer minus one) goes in front
                // of the first item only; with no items there is no heading, but the page is still
                // redrawn and the buttons re-enabled.
                if (i == 0)
				{
					// The leading newline is added only when earlier fight or sweep text exists,
					// so the results stack in one scroll log.
					if (_awardText == string.Empty)
					{
						_awardText += (string.Format(_("[eee03e]第{0}层奖励[-]"), ClientApplication.Instance.CurrentPlayer.DestinyTowerLayer - 1));
					}
					else
					{
						_awardText += (string.Format(_("\n[eee03e]第{0}层奖励[-]"), ClientApplication.Instance.CurrentPlayer.DestinyTowerLayer - 1));
					}
				}
				// Each fight award line is written with a fixed count of 1, unlike sweep lines,
				// which use each item's Count.
				_awardText += string.Format(_("\n{0} x{1}"), temp.Name, 1);
                SetAwardLabelText(_awardText);
                yield return new WaitForSeconds(0.1f);
            }
            // Redraws the page at the new layer and only then re-enables both buttons that
            // CoFightWithTowerBoss blocked.
            InitDestinyTowerPageInfo();
            _isCanClickFightAndSweepButton = true;
            CheckCanClickFightAndSweepButton();
        }
          
        /// <summary>
        /// 显示挑战界面
        /// </summary>
        /// <returns></returns>
        IEnumerator CoShowFightUI()
        {
            yield return StartCoroutine(Manager.CoShowUI("UI_Fight", Parent, null, false));
            UIManager.HideUI(Id);
        }
        
        /// <summary>
        /// 自动挑战按钮被点击
        /// </summary>
        /// <param name="go"></param>
        void AutoFightingBtn_Click(GameObject go)
        {
            // Only three results are handled; any other code returns with no feedback.
            GameErrorCode ret = GameManager.DestinyTowerLogic.CheckCanAutoFightWithBoss();
            switch (ret)
            {
                case GameErrorCode.DestinyTowerAlreadyFinish:
                    UIManager.ShowTipBox(_("已达到最高层！"), 2);
                    break;
                case GameErrorCode.VipNeeded:
                    var needVipLevel = CoreSetting.VipLevelConditionOfAutoFightWithDestinyTowerBoss;
                    string text = string.Format(_("VIP等级达到{0}后开启自动挑战"), needVipLevel);
                    // No callback is passed, so this box only shows the VIP requirement.
                    UIManager.ShowMessageBox(_("友情提示"), text, _("确定"), _("取消"), false, false, false);
                    break;
                case GameErrorCode.Ok:
                    StartCoroutine(CoAutoFightWithTowerBoss());
                    break;
            }            
        }
        
        /// <summary>
        /// 自动挑战
        /// </summary>
        /// <returns></returns>
        IEnumerator CoAutoFightWithTowerBoss()
        {
            var co = StartCoroutine<GameErrorCode>(GameManager.DestinyTowerLogic.CoSendAutoFightWithTowerBossToServer());
            yield return co.ActualCoroutine;
            // Success takes no action here; only a failure shows its error text.
            if (co.ReturnValue == GameErrorCode.Ok)
            {
            }
            else
            {
                UIManager.ShowTipBox(GameLogic.GetGameErrorCodeString(co.ReturnValue), 2);
            }
        }
        
        /// <summary>
        /// 扫荡按钮监听
        /// </summary>
        void SweepDestinyTower_Click(GameObject go)
        {
            bool needBuySweepCount;
            // needBuySweepCount is read only in the Ok case; MoneyAreNotEnough offers the price
            // with NoMoneyMessageBox as the confirm action, and every other unhandled code shows
            // its error string.
            GameErrorCode ret = GameManager.DestinyTowerLogic.CheckCanSweepDestinyTower(out needBuySweepCount);
            switch (ret)
            {
                case GameErrorCode.NotFoundVipTemplate:
                    UIManager.ShowTipBox(_("提升VIP等级可增加扫荡次数"), 2);
                    break;
                case GameErrorCode.Ok:
                    SweepOrHint(needBuySweepCount);
                    break;
                case GameErrorCode.MoneyAreNotEnough:
                    uint totayMoney = GameManager.DestinyTowerLogic.GetRealMoneyOfBuySweepCount();
                    UIManager.ShowMessageBox(_("友情提示"), string.Format(_("扫荡次数用尽，\n是否话费{0}钻石进行挑战？"), totayMoney), _("确定"), _("取消"), false, false, false, NoMoneyMessageBox);
                    break;
                default:
                    UIManager.ShowTipBox(GameManager.GetGameErrorCodeString(ret), 2);
                    break;
            }
        }
        
        /// <summary>
        /// 扫荡或提示购买次数
        /// </summary>
        /// <param name="needBuySweepCount"></param>
        void SweepOrHint(bool needBuySweepCount)
        {
            // Both paths end in CoSweepDestinyTower; the paid path only adds a confirmation box
            // whose confirm action starts the sweep.
            uint totayMoney = GameManager.DestinyTowerLogic.GetRealMoneyOfBuySweepCount();
            if (needBuySweepCount)
            {
                UIManager.ShowMessageBox(_("友情提示"), string.Format(_("扫荡次数用尽，\n是否花费{0}钻石进行挑战？"), totayMoney), _("确定"), _("取消"), false, false, false, PayMoneySweepDestinyTower);
            }
            else
            {
                StartCoroutine(CoSweepDestinyTower());
            }
        }
        
        /// <summary>
        /// 用钻石购买扫荡次数
        /// </summary>
        void PayMoneySweepDestinyTower()
        {
            StartCoroutine(CoSweepDestinyTower());
		}

		/// <summary>
		/// 发送扫荡命运之塔
		/// </summary>
		/// <returns></returns>
		IEnumerator CoSweepDestinyTower()
		{
			// SetSweepDestinyTowerAward receives the sweep's award dictionary and starts the
			// animation and award text.
			var co = StartCoroutine<GameErrorCode>(GameManager.DestinyTowerLogic.CoSweepDestinyTowerToServer(SetSweepDestinyTowerAward));
			yield return co.ActualCoroutine;
			if (co.ReturnValue != GameErrorCode.Ok)
			{
				UIManager.ShowTipBox(GameLogic.GetGameErrorCodeString(co.ReturnValue), 2);
			}
        }
        
        /// <summary>
        /// 钻石不够提示
        /// </summary>
        void NoMoneyMessageBox()
        {
            // Raises the need-more-real-money event.
            EventSenders.LogicEventHolder.OnNeedMoreRealMoney();
        }
        
        /// <summary>
        /// 去商店
        /// </summary>
        void GotoShop()
        {

        }

        /// <summary>
        /// 设置扫荡命运之塔的所获得的物品到客户端缓存
        /// </summary>
        /// <param name="_sweepAwardItems"></param>
        void SetSweepDestinyTowerAward(Dictionary<string, TemplateWithCount> _sweepAwardItems)
        {
            // Clears the outside tower tip through the event and the sweep red tip here, then
            // copies the dictionary values into _awardList in the dictionary's enumeration order.
            EventSenders.UIEventHolder.OnShowHideDestinyTowerTip(false);
            _sweepRedTips.SetActive(false);
            _awardList.Clear();
			foreach (var awardItem in _sweepAwardItems)
            {
                _awardList.Add(awardItem.Value);
            }
            // With no drops, _awardText is replaced rather than appended to, SetAwardLabelText is
            // not called, and the buttons stay enabled because no animation runs.
            if (_sweepAwardItems.Count == 0)
            {
                _awardText = _("没掉落物品");
            }
            else
            {
                // The sweep replays the climb from layer 1 to the current layer, so the window is
                // first reset to the page of layers 1 to 5 and both buttons are blocked until
                // ShowAwardMessageInAwardLabel ends.
                SetTowerCurrentShowLayer(1);
                _isCanClickFightAndSweepButton = false;
                CheckCanClickFightAndSweepButton();
                StartCoroutine(PlayAnimation(1, ClientApplication.Instance.CurrentPlayer.DestinyTowerLayer, () =>
                {
                    StartCoroutine(ShowAwardMessageInAwardLabel());
                }));
            }            
        }        
        
        /// <summary>
        /// 奖励文字滚动
        /// </summary>
        /// <returns></returns>
        IEnumerator ShowAwardMessageInAwardLabel()
        {
            for (int i = 0; i < _awardList.Count; i++)
            {
                TemplateWithCount templateWithCount = _awardList[i];
                PokemonItemTemplate temp = TemplateManager.FindTemplateFromCache<PokemonItemTemplate>(templateWithCount.TemplateId);
                // The heading uses the player's DestinyTowerSweepCount and, as with fights, gets a
                // leading newline only when earlier text exists.
                if (i == 0)
				{
					if (_awardText == string.Empty)
					{
						_awardText += (string.Format(_("[eee03e]第{0}次扫荡奖励[-]"),
							ClientApplication.Instance.CurrentPlayer.DestinyTowerSweepCount));
					}
					else
					{
						_awardText += (string.Format(_("\n[eee03e]第{0}次扫荡奖励[-]"),
							ClientApplication.Instance.CurrentPlayer.DestinyTowerSweepCount));
					}
				}
				_awardText += string.Format(_("\n{0} x{1}"), temp.Name, templateWithCount.Count);
                SetAwardLabelText(_awardText);
                yield return new WaitForSeconds(0.1f);
            }
            // Redraws the page and only then re-enables the buttons that SetSweepDestinyTowerAward
            // blocked.
            InitDestinyTowerPageInfo();
            _isCanClickFightAndSweepButton = true;
            CheckCanClickFightAndSweepButton();
        }
        
         /// <summary>
        /// 设置可点击状态，true为可点击
        /// </summary>
        void CheckCanClickFightAndSweepButton()
        {
            // Passing false removes clicks from both the sweep and fight buttons by turning off
            // their UI box colliders; the AutoFight button is never affected.
            if (_isCanClickFightAndSweepButton == false)
            {
                CommonUtility.SetUIBoxColliderActive(_sweepUIButton.gameObject, false);
                CommonUtility.SetUIBoxColliderActive(_fightUIButton.gameObject, false);
            }
            else
            {
                CommonUtility.SetUIBoxColliderActive(_sweepUIButton.gameObject, true);
                CommonUtility.SetUIBoxColliderActive(_fightUIButton.gameObject, true);
            }
        }
        
        /// <summary>
        /// The new text is assigned before the height is read. Both branches reset the scroll view,
        /// and only a label taller than 171 also gets the scroll bar set to 1.
        /// </summary>
        void SetAwardLabelText(string text)
        {
            _awardLabel.text = text;
            if (_awardLabel.height > 171)
            {
                _awardScrollView.ResetPosition();
                _awardScrollBar.value = 1;
            }
            else
            {
                _awardScrollView.ResetPosition();
            }
        }
    }
}
