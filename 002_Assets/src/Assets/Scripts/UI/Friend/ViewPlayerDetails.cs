/*
 * Shows a profile panel for one player and the actions the viewer can take on that player.
 * OnStartInternal reads a ViewPlayerDetailParameter and passes it to Init. Init fills the labels
 * from the IBasePlayerEntity, requests the avatar from UpLoadFileManager, and decides which action
 * buttons to show. It chooses between the viewer's own profile, a blacklisted player, a friend, a
 * pending friend application, and a stranger. Init uses the widget references set by
 * InitializeComponents, so that method must run before OnStartInternal. The click handlers read
 * the shared playerInfo field, and _isCachePlayerIcon decides how OnDisableInternal releases the
 * icon texture.
 */
namespace Assets.Scripts.UI.Friend
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using Assets.Scripts.Platform;
    using Dalnolio.Pokemon.ClientLibrary.Core;
    using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
    using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
    using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
    using Dalnolio.Pokemon.ClientLibrary.Core.Events;
    using Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs;
    using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
    using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
    using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
    using Dalnolio.Pokemon.ServerClientShared.Core;
    using Dalnolio.Pokemon.ServerClientShared.Entities;
    using Dalnolio.Pokemon.ServerClientShared.Definations;

    using Defination = Dalnolio.Pokemon.ClientLibrary.Core.Definations;

    /// <summary>
    /// Overrides the UIViewDetailsBase hooks ChangePlayerDetailsBtnState and
    /// ChangeDetailsAddBtnState, so the base class can refresh the friend and blacklist buttons
    /// after this panel is open.
    /// </summary>
    internal class ViewPlayerDetails : UIViewDetailsBase
    {
        #region Widget Variables

        /// <summary>
        /// Every widget below is looked up by child name in InitGameObject. A missing child makes
        /// GetComponent run on a null Transform, so the prefab hierarchy has to contain each name.
        /// </summary>
        private UILabel _friendDetailsName;
        private UISprite _friendDetailsState;
        private UILabel _friendDetailsTitle;

        /// <summary>
        /// Caption labels, given localized text in InitValue.
        /// </summary>
        private UILabel _friendDetailsLv;
        private UILabel _friendDetailsGallery;
        private UILabel _friendDetailsFriendCount;
        private UILabel _friendDetailsFightPoint;
        private UILabel _friendDetailsRanking;
        private UILabel _friendDetailsTeam;
        
        /// <summary>
        /// Value labels, filled from the player entity at the end of Init.
        /// </summary>
        private UILabel _friendDetailsLvValue;
        private UILabel _friendDetailsGalleryValue;
        private UILabel _friendDetailsFriendCountValue;
        private UILabel _friendDetailsFightPointValue;
        private UILabel _friendDetailsRankingValue;
        private UILabel _friendDetailsTeamValue;

        private UILabel _viewPokemonsButtonLabel;
        private UILabel _deleteFriendButtonlLabel;
        private UILabel _sendMsgButtonlLabel;
        private UITexture _friendDetailsIcon;
        /// <summary>
        /// True when the current icon texture came from the cache; OnDisableInternal uses this to
        /// pick DestroyCachedResource or DestroyResource.
        /// </summary>
        private bool _isCachePlayerIcon = false;

        #region Button And Label
        /// <summary>
        /// Action buttons. InitButtonState hides all of them, and Init turns on only the ones that
        /// fit the viewed player.
        /// </summary>
        public UIButton ViewPokemonsButton;
        public UIButton DeleteFriendButton;
        public UIButton SendMsgButton;
        public UIButton MoveBlackButton;
        public UIButton RemoveBlackButton;
        public UIButton AddFriendButton;
        public UIButton VipDetailsButton;
        public UIButton EditSignatureButton;
        public UIButton ChangePhotoButton;

        private UILabel _vipDetailsButtonLabel;
        private UILabel _editSignatureButtonLabel;
        private UILabel _changePhotoButtonLabel;
        private UILabel _addFriendButtonlLabel;
        /// <summary>
        /// Its text switches between the blocked and not-blocked strings in Init and in
        /// ChangePlayerDetailsBtnState.
        /// </summary>
        public UILabel _moveBlackButtonlLabel;
        #endregion

        private UIButton _closeDetailsButton;
        private UILabel _removeBlackButtonLabel;
        private UISprite _background;

        #region Edit Signiture
        /// <summary>
        /// Signature-editing popup. InitValue hides it, EditSignatureBtn_Click shows it, and a
        /// successful save or either close button hides it again.
        /// </summary>
        private GameObject _signitureContent;
        private UIInput _signitureInput;
        private UIButton _signitureCancelButton;
        private UILabel _signitureCancelButtonLabel;
        private UIButton _signitureEnterButton;
        private UILabel _signitureEnterButtonLabel;
        private UIButton _signitureCloseButton;
        private UILabel _tipLabel;
        #endregion

        #endregion

        /// <summary>
        /// 玩家信息
        /// </summary>
        public IBasePlayerEntity playerInfo;
        /// <summary>
        /// Set from the parameter's IsViewAttackInfo in Init.
        /// </summary>
        private bool _isViewAttackInfo = false;

        #region ViewBase override Functions
        protected override void OnDestroyInternal()
        {
            // Matches the subscription made in InitializeComponents, so the event does not keep
            // calling SetPlayerIcon on a destroyed view.
            EventCenter.UiEvents.ChangePlayerIcon -= SetPlayerIcon;
        }

        /// <summary>
        /// 初始化UI组件
        /// </summary>
        protected override void InitializeComponents()
        {
            // InitGameObject must come first, because AddUIEventListener and InitButtonState
            // dereference the buttons it finds.
            InitGameObject();
            AddUIEventListener();
            InitButtonState();

            // The event's delegate type picks the SetPlayerIcon(UpLoadFileArgs) overload, which is
            // how an avatar changed elsewhere reaches this panel.
            EventCenter.UiEvents.ChangePlayerIcon += SetPlayerIcon;
        }

        protected override void OnStartInternal(IUIParameter param)
        {
            // A missing parameter, or one of another type, returns silently: labels stay unset and
            // every action button stays hidden.
            ViewPlayerDetailParameter p = param as ViewPlayerDetailParameter;
            if (p == null)
            {
                return;
            }

            Init(p.Player, p.IsSelf, p.IsOnline, p.IsInBlackList, p.ButtonAction, p.IsViewAttackInfo);
        }

        /// <summary>
        /// Loads nothing; the coroutine ends at once.
        /// </summary>
        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            yield break;
        }
        #endregion

        #region Instance Functions
        private void InitGameObject()
        {
            // Every lookup is a direct child of this view, except the signature widgets, which sit
            // under SignitureContent.
            _friendDetailsIcon = gameObject.transform.FindChild("Texture").GetComponent<UITexture>();
            _friendDetailsName = gameObject.transform.FindChild("Name").GetComponent<UILabel>();
            _friendDetailsState = gameObject.transform.FindChild("State").GetComponent<UISprite>();
            _friendDetailsTitle = gameObject.transform.FindChild("Title").GetComponent<UILabel>();

            _friendDetailsLv = gameObject.transform.FindChild("Level").GetComponent<UILabel>();
            _friendDetailsGallery = gameObject.transform.FindChild("Gallery").GetComponent<UILabel>();
            _friendDetailsFriendCount = gameObject.transform.FindChild("FriendCount").GetComponent<UILabel>();
            _friendDetailsFightPoint = gameObject.transform.FindChild("FightPoint").GetComponent<UILabel>();
            _friendDetailsRanking = gameObject.transform.FindChild("Ranking").GetComponent<UILabel>();
            _friendDetailsTeam = gameObject.transform.FindChild("Team").GetComponent<UILabel>();

            _friendDetailsLvValue = gameObject.transform.FindChild("LevelValue").GetComponent<UILabel>();
            _friendDetailsGalleryValue = gameObject.transform.FindChild("GalleryValue").GetComponent<UILabel>();
            _friendDetailsFriendCountValue = gameObject.transform.FindChild("FriendCountValue").GetComponent<UILabel>();
            _friendDetailsFightPointValue = gameObject.transform.FindChild("FightPointValue").GetComponent<UILabel>();
            _friendDetailsRankingValue = gameObject.transform.FindChild("RankingValue").GetComponent<UILabel>();
            _friendDetailsTeamValue = gameObject.transform.FindChild("TeamValue").GetComponent<UILabel>();
            
            ViewPokemonsButton = gameObject.transform.FindChild("ViewPokemonsButton").GetComponent<UIButton>();
            DeleteFriendButton = gameObject.transform.FindChild("DeleteFriendButton").GetComponent<UIButton>();
            SendMsgButton = gameObject.transform.FindChild("SendMsgButton").GetComponent<UIButton>();
            MoveBlackButton = gameObject.transform.FindChild("MoveBlackButton").GetComponent<UIButton>();
            RemoveBlackButton = gameObject.transform.FindChild("RemoveBlackButton").GetComponent<UIButton>();
            AddFriendButton = gameObject.transform.FindChild("AddFriendButton").GetComponent<UIButton>();
            VipDetailsButton = gameObject.transform.FindChild("VipDetailsButton").GetComponent<UIButton>();
            EditSignatureButton = gameObject.transform.FindChild("EditSignatureButton").GetComponent<UIButton>();
            ChangePhotoButton = gameObject.transform.FindChild("ChangePhotoButton").GetComponent<UIButton>();

            // Each button's caption is a child named "Label" of that button.
            _vipDetailsButtonLabel = VipDetailsButton.gameObject.transform.FindChild("Label").GetComponent<UILabel>();
            _editSignatureButtonLabel = EditSignatureButton.gameObject.transform.FindChild("Label").GetComponent<UILabel>();
            _changePhotoButtonLabel = ChangePhotoButton.gameObject.transform.FindChild("Label").GetComponent<UILabel>();
            _addFriendButtonlLabel = AddFriendButton.gameObject.transform.FindChild("Label").GetComponent<UILabel>();
            _removeBlackButtonLabel = RemoveBlackButton.gameObject.transform.FindChild("Label").GetComponent<UILabel>();
            _viewPokemonsButtonLabel = ViewPokemonsButton.gameObject.transform.FindChild("Label").GetComponent<UILabel>();
            _deleteFriendButtonlLabel = DeleteFriendButton.gameObject.transform.FindChild("Label").GetComponent<UILabel>();
            _sendMsgButtonlLabel = SendMsgButton.gameObject.transform.FindChild("Label").GetComponent<UILabel>();
            _moveBlackButtonlLabel = MoveBlackButton.gameObject.transform.FindChild("Label").GetComponent<UILabel>();
            
            _closeDetailsButton = gameObject.transform.FindChild("CloseDetailsButton").GetComponent<UIButton>();
            _background = gameObject.transform.FindChild("Background").GetComponent<UISprite>();

            _signitureContent = gameObject.transform.FindChild("SignitureContent").gameObject;
            _signitureInput = _signitureContent.transform.FindChild("Input").GetComponent<UIInput>();
            _signitureCancelButton = _signitureContent.transform.FindChild("CancelButton").GetComponent<UIButton>();
            // A slash path reaches one level deeper, to the button's own Label child.
            _signitureCancelButtonLabel = _signitureContent.transform.FindChild("CancelButton/Label").GetComponent<UILabel>();
            _signitureEnterButton = _signitureContent.transform.FindChild("EnterButton").GetComponent<UIButton>();
            _signitureEnterButtonLabel = _signitureContent.transform.FindChild("EnterButton/Label").GetComponent<UILabel>();
            _signitureCloseButton = _signitureContent.transform.FindChild("CloseButton").GetComponent<UIButton>();
            _tipLabel = _signitureContent.transform.FindChild("TipLabel").GetComponent<UILabel>();
        }

        private void AddUIEventListener()
        {
            // Handlers that pass playerInfo.Id read the field when clicked, not when registered,
            // so they always act on the player set by the latest Init.
            UIEventListener.Get(_closeDetailsButton.gameObject).onClick = CloseDetailsBtn_Click;
            UIEventListener.Get(SendMsgButton.gameObject).onClick = SendMsgBtn_Click;
            UIEventListener.Get(ViewPokemonsButton.gameObject).onClick = (go) =>
            {
                ViewPokemonsBtn_Click(playerInfo.Id);
            };
            UIEventListener.Get(DeleteFriendButton.gameObject).onClick = (go) =>
            {
                DeleteFriendBtn_Click(playerInfo.Id);
            };
            UIEventListener.Get(MoveBlackButton.gameObject).onClick = (go) =>
            {
                MoveBlackBtn_Click(playerInfo.Id);
            };
            UIEventListener.Get(RemoveBlackButton.gameObject).onClick = (go) =>
            {
                RemoveBlackBtn_Click(playerInfo.Id);
            };
            UIEventListener.Get(AddFriendButton.gameObject).onClick = (go) =>
            {
                AddFriendBtn_Click(playerInfo.Id);
            };
            UIEventListener.Get(VipDetailsButton.gameObject).onClick = ViewVipDetailsBtn_Click;
            UIEventListener.Get(EditSignatureButton.gameObject).onClick = EditSignatureBtn_Click;
            UIEventListener.Get(ChangePhotoButton.gameObject).onClick = ChangePhotoBtn_Click;
            // Cancel and Close both go to the same handler, which only hides the popup.
            UIEventListener.Get(_signitureCancelButton.gameObject).onClick = CloseSignitureBtn_Click;
            UIEventListener.Get(_signitureCloseButton.gameObject).onClick = CloseSignitureBtn_Click;
            UIEventListener.Get(_signitureEnterButton.gameObject).onClick = EnterChangeSignitureBtn_Click;
        }

        /// <summary>
        /// Init only switches buttons on and never off, so it relies on this all-hidden start to
        /// avoid showing buttons for the wrong case.
        /// </summary>
        private void InitButtonState()
        {
            ViewPokemonsButton.gameObject.SetActive(false);
            DeleteFriendButton.gameObject.SetActive(false);
            SendMsgButton.gameObject.SetActive(false);
            MoveBlackButton.gameObject.SetActive(false);
            RemoveBlackButton.gameObject.SetActive(false);
            AddFriendButton.gameObject.SetActive(false);
            VipDetailsButton.gameObject.SetActive(false);
            EditSignatureButton.gameObject.SetActive(false);
            ChangePhotoButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Runs at the start of every Init, so the captions are set and the signature popup starts
        /// closed each time the panel opens.
        /// </summary>
        private void InitValue()
        {
            _friendDetailsLv.text = ExtendedMonoBehaviour._("等级");
            _friendDetailsGallery.text = ExtendedMonoBehaviour._("图鉴收集");
            _friendDetailsFriendCount.text = ExtendedMonoBehaviour._("好友数量");
            _friendDetailsFightPoint.text = ExtendedMonoBehaviour._("战斗力");
            _friendDetailsRanking.text = ExtendedMonoBehaviour._("竞技排名");
            _friendDetailsTeam.text = ExtendedMonoBehaviour._("所属战团");
            _viewPokemonsButtonLabel.text = ExtendedMonoBehaviour._("查看玩家");
            _deleteFriendButtonlLabel.text = ExtendedMonoBehaviour._("删除好友");
            _sendMsgButtonlLabel.text = ExtendedMonoBehaviour._("发送信息");
            _removeBlackButtonLabel.text = ExtendedMonoBehaviour._("移除黑名单");
            _vipDetailsButtonLabel.text = ExtendedMonoBehaviour._("VIP详情");
            _editSignatureButtonLabel.text = ExtendedMonoBehaviour._("编辑签名");
            _changePhotoButtonLabel.text = ExtendedMonoBehaviour._("更换头像");
            _signitureCancelButtonLabel.text = ExtendedMonoBehaviour._("取消");
            _signitureEnterButtonLabel.text = ExtendedMonoBehaviour._("确定");
            // Only a hint; the real length check is in EnterChangeSignitureBtn_Click against
            // OperatorBase.CoreSetting.PlayerTitleMaxLength.
            _tipLabel.text = ExtendedMonoBehaviour._("签名信息最多可输入30个字");
            _signitureContent.SetActive(false);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init(IBasePlayerEntity gamePlayer, bool isMainPlayer = false, bool isOnline = false, bool isInBlack = false, Action<Guid> buttonAction = null, bool isViewAttack = true)
        {
            // Caption setup runs before the player fields are written, so the values below are not
            // overwritten.
            InitValue();

            // Stored here because the click lambdas and CheckIdInMyFriend /
            // CheckIdInMyAppliedFriend read playerInfo, not the gamePlayer argument.
            playerInfo = gamePlayer;
            _isViewAttackInfo = isViewAttack;
            // Passes the (Texture2D, bool) overload of SetPlayerIcon as LoadPhoto's callback, so
            // the cache flag is recorded along with the texture.
            CoLoadTexture(gamePlayer.Id, gamePlayer.AvatarIconId, gamePlayer.UploadAvatarTime);
            _friendDetailsName.text = gamePlayer.Name;

            // Picks the status sprite by name from the isOnline flag; the sprite atlas must
            // contain both names.
            _friendDetailsState.spriteName = isOnline ? "OnLine" : "OffLine";
            // Formats the title through a localized format string; EnterSignitureFromServer uses
            // the same string after a signature change.
            _friendDetailsTitle.text = string.Format(ExtendedMonoBehaviour._("\u3000  {0}"), gamePlayer.Title);

            // Own profile: only the VIP, signature and photo buttons appear, and the background
            // keeps its prefab height.
            if (isMainPlayer)
            {
                VipDetailsButton.gameObject.SetActive(true);
                EditSignatureButton.gameObject.SetActive(true);
                ChangePhotoButton.gameObject.SetActive(true);
            }
            else
            {
                // Blacklisted: the block button stays visible with the blocked text but cannot be
                // clicked, because its BoxCollider is off, and only Remove from blacklist is
                // offered. Add and Delete friend stay hidden.
                if (isInBlack)
                {
                    _moveBlackButtonlLabel.text = ExtendedMonoBehaviour._("已拉黑");
                    MoveBlackButton.GetComponent<BoxCollider>().enabled = false;
                    RemoveBlackButton.gameObject.SetActive(true);
                }
                else
                {
                    _moveBlackButtonlLabel.text = ExtendedMonoBehaviour._("拉黑");
                    MoveBlackButton.GetComponent<BoxCollider>().enabled = true;
                    // Not blacklisted: friends get Delete. Others get Add, which is disabled and
                    // shows the applied text if the id is already in AppliedFriendList.
                    if (CheckIdInMyFriend())
                    {
                        DeleteFriendButton.gameObject.SetActive(true);
                    }
                    else
                    {
                        AddFriendButton.gameObject.SetActive(true);
                        if (CheckIdInMyAppliedFriend())
                        {
                            AddFriendButton.isEnabled = false;
                            _addFriendButtonlLabel.text = ExtendedMonoBehaviour._("已申请");
                        }
                        else
                        {
                            _addFriendButtonlLabel.text = ExtendedMonoBehaviour._("添加好友");
                        }
                    }
                }

                ViewPokemonsButton.gameObject.SetActive(true);
                SendMsgButton.gameObject.SetActive(true);
                MoveBlackButton.gameObject.SetActive(true);

                // Other players get a taller background to fit the extra row of buttons that only
                // this branch shows.
                _background.height = 1224;
            }

            _friendDetailsLvValue.text = gamePlayer.Level.ToString();
            // Shows collected over total, e.g. 45 owned with a total of 151 reads "45/151", using
            // the total held by RankListLogic.
            _friendDetailsGalleryValue.text = string.Format("{0}/{1}", gamePlayer.GalleryPokemonCount, GameManager.Instance.RankListLogic.TotalPokemonNum);
            _friendDetailsFriendCountValue.text = gamePlayer.FriendCount.ToString();
            _friendDetailsFightPointValue.text = gamePlayer.TotalFightPoint.ToString();
            // An ArenaRank of 0 shows the placeholder instead of the number; playerInfo is the
            // same object as gamePlayer at this point.
            _friendDetailsRankingValue.text = playerInfo.ArenaRank == 0 ? ExtendedMonoBehaviour._("---") : playerInfo.ArenaRank.ToString();
            // A null or empty guild name also shows the placeholder.
            _friendDetailsTeamValue.text = string.IsNullOrEmpty(gamePlayer.GuildName) ? ExtendedMonoBehaviour._("---") : gamePlayer.GuildName;
        }

        /// <summary>
        /// Calls LoadPhoto directly rather than through StartCoroutine; the texture arrives through
        /// the SetPlayerIcon callback.
        /// </summary>
        public void CoLoadTexture(Guid id, string AvatarId, DateTime upLoadTime)
        {
            UpLoadFileManager.Instance.LoadPhoto(id, AvatarId, upLoadTime, SetPlayerIcon);
        }

        /// <summary>
        /// Callback for LoadPhoto: shows the texture and remembers whether it came from the cache.
        /// </summary>
        private void SetPlayerIcon(Texture2D tex, bool iscache)
        {
            _friendDetailsIcon.mainTexture = tex;
            _isCachePlayerIcon = iscache;
        }

        /// <summary>
        /// Handler for ChangePlayerIcon: the args carry only the picture here, and the flag is set
        /// to false, so OnDisableInternal frees it with DestroyResource.
        /// </summary>
        private void SetPlayerIcon(UpLoadFileArgs tex)
        {
            _friendDetailsIcon.mainTexture = tex.Picture;
            _isCachePlayerIcon = false;
        }

        #region 宝可梦详情页面
        /// <summary>
        /// 查看玩家信息按钮事件
        /// </summary>
        /// <param name="friendId"></param>
        protected void ViewPokemonsBtn_Click(Guid friendId)
        {
            // Asks FriendLogic for the player's team data. When it finishes, it calls
            // SetAttackPlayerInfo with the result code.
            StartCoroutine(GameManager.Instance.FriendLogic.CoViewPlayerDetailsInfo(friendId, SetAttackPlayerInfo));
        }

        /// <summary>
        /// On failure, shows the error text for 4 seconds and opens nothing. On success, reads the
        /// lists FriendLogic filled during the request.
        /// </summary>
        private void SetAttackPlayerInfo(GameErrorCode err)
        {
            if (err != GameErrorCode.Success)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 4f);
                return;
            }

            PlayerEquipTeamParameter param = new PlayerEquipTeamParameter()
            {
                TeamEnter = PlayerEquipTeamEnterType.ViewPlayerPokemons,
                PokemonData = GameLogic.FriendLogic.PlayerDetailsPokemonsInfoList,
                EquippedEquipmentEntities = GameLogic.FriendLogic.PlayerDetailsEquipmentEntities,
                PlayerAttribute = GameLogic.FriendLogic.PlayerAttribute,
                PlayerInfo = this.playerInfo as BasePlayer
            };

            // Opens the team screen with this panel as its parent, in view-other-player mode.
            StartCoroutine(UIManager.Instance.CoShowUI("UI_EquipTeam", this, param, false));
        }
        #endregion

        #region Button Event
        /// <summary>
        /// 关闭详情事件
        /// </summary>
        private void CloseDetailsBtn_Click(GameObject go)
        {
            // Hides only this view, by its own Id.
            UIManager.Instance.HideUI(this.Id);
        }

        /// <summary>
        /// Linear scan of the current player's FriendList that stops at the first matching id; an
        /// empty list returns false.
        /// </summary>
        private bool CheckIdInMyFriend()
        {
            List<Guid> friends = ClientApplication.Instance.CurrentPlayer.FriendList;
            foreach (var fr in friends)
            {
                if (fr == playerInfo.Id)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same scan over AppliedFriendList, which holds players the current player has already
        /// applied to.
        /// </summary>
        private bool CheckIdInMyAppliedFriend()
        {
            List<Guid> friends = ClientApplication.Instance.CurrentPlayer.AppliedFriendList;
            foreach (var fr in friends)
            {
                if (fr == playerInfo.Id)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 发送消息按钮事件
        /// </summary>
        private void SendMsgBtn_Click(GameObject go)
        {
            StartCoroutine(CoSendPrivateMessage());
        }

        /// <summary>
        /// If no chat window exists, opens one under this panel's Parent with the receiver in its
        /// parameter and waits for it to finish opening. Otherwise, retargets the existing window's
        /// private chat.
        /// </summary>
        private IEnumerator CoSendPrivateMessage()
        {
            if (UIChat.UIChat.Instance == null)
            {
                yield return this.StartCoroutine(Manager.CoShowUI("UI_Chat", Parent, new ChatUIParameter() { Receiver = this.playerInfo as BasePlayer }, false));
            }
            else
            { 
                UIChat.UIChat.Instance.SetPrivateChatReceiver(this.playerInfo);
            }

            // Hides the details panel only after the chat is ready, in either branch.
            UIManager.Instance.HideUI(Id);
        }

        /// <summary>
        /// 更换玩家头像事件
        /// </summary>
        private void ChangePhotoBtn_Click(GameObject go)
        {
            // The file name comes from the current player's id, not playerInfo; the button is only
            // shown on the viewer's own profile.
            string fileName = AvatarOperator.SaveName(ClientApplication.Instance.CurrentPlayer.Id);
            UpLoadFileManager.Instance.OpenPhoto(fileName, SetPlayerAvatarIcon);
        }

        /// <summary>
        /// Does not set the icon here; it hands the picked texture to
        /// UIEventHolder.OnChangePlayerIcon wrapped in UpLoadFileArgs with its cache flag.
        /// </summary>
        private void SetPlayerAvatarIcon(Texture2D tex, bool iscache)
        {
            UIEventHolder.OnChangePlayerIcon(new UpLoadFileArgs(tex, iscache));
        }
        
        /// <summary>
        /// 编辑玩家签名事件
        /// </summary>
        private void EditSignatureBtn_Click(GameObject go)
        {
            _signitureContent.SetActive(true);
            // An empty title shows the localized prompt as the input's default text instead of an
            // empty box.
            _signitureInput.defaultText = playerInfo.Title.Length > 0 ? playerInfo.Title : ExtendedMonoBehaviour._("点击编辑签名");
        }

        /// <summary>
        /// 查看Vip详情
        /// </summary>
        private void ViewVipDetailsBtn_Click(GameObject go)
        {
            // ViewVipInfo asks the recharge screen to open on VIP information.
            RechargeParameter param = new RechargeParameter()
            {
                ViewVipInfo = true
            };
            StartCoroutine(UIManager.Instance.CoShowUI("UI_RechargeVip", this, param, false));
        }

        /// <summary>
        /// 点击成功编辑签名按钮事件
        /// </summary>
        private void EnterChangeSignitureBtn_Click(GameObject go)
        {
            // Compares the character count with the configured maximum. If the maximum were 30, a
            // 31-character value gets a 2-second tip and no request, while 30 characters are sent.
            if (_signitureInput.value.Length > OperatorBase.CoreSetting.PlayerTitleMaxLength)
            {
                UIManager.Instance.ShowTipBox(ExtendedMonoBehaviour._("签名信息过长"), 2f);
                return;
            }
            // The server result comes back through EnterSignitureFromServer along with the stored
            // string.
            StartCoroutine(GameManager.Instance.FriendLogic.CoSetPlayerTitle(_signitureInput.value, EnterSignitureFromServer));
        }

        /// <summary>
        /// On failure, the popup stays open with the typed text and an error tip shows for 4
        /// seconds.
        /// </summary>
        private void EnterSignitureFromServer(GameErrorCode err, string newStr)
        {
            if (err != GameErrorCode.Success)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 4f);
                return;
            }

            // On success, closes the popup and shows the string returned by the server, not the
            // typed value.
            _signitureContent.SetActive(false);
            _friendDetailsTitle.text = string.Format(ExtendedMonoBehaviour._("\u3000  {0}"), newStr);
            // Also updates the cached current player so other screens see the new title.
            ClientApplication.Instance.CurrentPlayer.Title = newStr;
        }

        /// <summary>
        /// 点击取消编辑签名按钮事件
        /// </summary>
        private void CloseSignitureBtn_Click(GameObject go)
        {
            // Only hides the popup; the typed value is not cleared.
            _signitureContent.SetActive(false);
        }

        #endregion

        #region ViewDetailsBase override Functions
        /// <summary>
        /// Called through the base class when blacklist status changes. Unlike Init, it disables
        /// the block button with isEnabled rather than its collider.
        /// </summary>
        protected override void ChangePlayerDetailsBtnState(bool isInBlack)
        {
            if (isInBlack)
            {
                MoveBlackButton.isEnabled = false;
                _moveBlackButtonlLabel.text = ExtendedMonoBehaviour._("已拉黑");
                // Blacklisted: only Remove from blacklist is offered; both friend buttons are
                // hidden.
                RemoveBlackButton.gameObject.SetActive(true);
                DeleteFriendButton.gameObject.SetActive(false);
                AddFriendButton.gameObject.SetActive(false);
            }
            else
            {
                // Unblocked: always offers Add with the default label and hides Delete, without
                // checking FriendList.
                MoveBlackButton.isEnabled = true;
                _moveBlackButtonlLabel.text = ExtendedMonoBehaviour._("拉黑");
                RemoveBlackButton.gameObject.SetActive(false);
                AddFriendButton.gameObject.SetActive(true);
                _addFriendButtonlLabel.text = ExtendedMonoBehaviour._("添加好友");
                DeleteFriendButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Rechecks FriendList so a confirmed friend gets Delete. Otherwise IsAdd decides whether
        /// Add shows as applied and disabled, or as the default label.
        /// </summary>
        protected override void ChangeDetailsAddBtnState(bool IsAdd)
        {
            if (CheckIdInMyFriend())
            {
                AddFriendButton.gameObject.SetActive(false);
                DeleteFriendButton.gameObject.SetActive(true);
            }
            else
            {
                AddFriendButton.gameObject.SetActive(true);
                DeleteFriendButton.gameObject.SetActive(false);

                if (IsAdd)
                {
                    AddFriendButton.isEnabled = false;
                    _addFriendButtonlLabel.text = ExtendedMonoBehaviour._("已申请");
                }
                else
                {
                    _addFriendButtonlLabel.text = ExtendedMonoBehaviour._("添加好友");
                }
            }
        }

        /// <summary>
        /// No extra refresh is needed here; the button changes are handled in
        /// ChangePlayerDetailsBtnState.
        /// </summary>
        protected override void UpdateBlacklistUI()
        {
        }
        #endregion

        public override bool NeedMainMenuMask
        {
            get
            {
                // This panel asks for no main-menu mask behind it.
                return false;
            }
        }

        protected override void OnEnableInternal()
        {
        }

        /// <summary>
        /// Clears the icon reference first, then frees the texture with the ResourceManager call
        /// that matches where it came from, as recorded in _isCachePlayerIcon.
        /// </summary>
        protected override void OnDisableInternal()
        {
            Texture texture = _friendDetailsIcon.mainTexture;
            _friendDetailsIcon.mainTexture = null;
            // Nothing is freed if no icon was ever loaded.
            if (texture != null)
            {
                if (_isCachePlayerIcon)
                {
                    ResourceManager.Instance.DestroyCachedResource(texture);
                }
                else
                {
                    ResourceManager.Instance.DestroyResource(texture);
                }
            }
        }

        #endregion
    }
}
