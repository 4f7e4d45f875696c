/*
 * Drives an NGUI chat screen with Server, World, Battlegroup and Private tabs over the chat
 * operations object that GameManager supplies. CoOnLoad fetches that object, InitializeComponents
 * wires widgets and sets _inited, and OnStartInternal picks a starting tab and starts a coroutine
 * that polls for new messages every half second. Each tab switch rebuilds the per-channel message
 * list, and new messages are appended and shown through a recycling wrap-content list. A spring
 * animation in Update scrolls to them. Sender avatars are loaded once per icon id, cached in a
 * dictionary, and destroyed with the screen.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Assets.Scripts.UI.NGuiExtend;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using static Dalnolio.Pokemon.ServerClientShared.Core.OperatorBase;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
using System.Linq;
using Assets.Scripts.Platform;
using Dalnolio.Pokemon.ClientLibrary.Core;

namespace Assets.Scripts.UI.UIChat
{
    /// <summary>
    /// 聊天界面
    /// </summary>
    class UIChat : UIBase
    {


        /// <summary>
        /// Spring strength passed to NGUIMath.SpringLerp in Scroll; a higher value reaches the
        /// target faster.
        /// </summary>
        private const float ScrollStrength = 3f;

        /// <summary>
        /// Set in Awake so other code can reach the open screen through Instance.
        /// </summary>
        private static UIChat _instance;

        //初始化界面元素
        public UIScrollView ScrollView;
        public UIToggle tglServer;
        public UIToggle tglWorld;
        public UIToggle tglBattlegroup;
        public UIToggle tglPrivate;
        public UISprite sprHint;
        public UISprite sprGuildHint;
        public UIButton btnExit;
        public UIInput iptMessage;
        public UIButton btnSendMessage;
        public UIWrapContentItemExt wcieMessageList;

        /// <summary>
        /// Fixed at five slots, filled from the prefab children Toggle0 to Toggle4; slot i shows
        /// recent receiver i.
        /// </summary>
        private UIToggle[] _tglPrivateMessageReceivers = new UIToggle[5];
        private UIPanel _privateMessageReceiversPopup;
        private UIWidget _privateMessageReceiversPopupBg;
        private UIGrid _privateMessageReceiversGrid;
        private UIToggle _tglPrivateMessageReceiverButton;
        private UILabel _tglPrivateMessageReceiverLabel;

        /// <summary>
        /// Key into both _messages and _oldMessageLoaded, so it must be one of the channels those
        /// dictionaries hold.
        /// </summary>
        private ChatChannel _currentChannel;
        private ChatOperations _chatOperations;
        /// <summary>
        /// Keeps CoDisplayNextMessage looping; OnStartInternal sets it to true.
        /// </summary>
        private bool _updateMessages;

        /// <summary>
        /// Set only at the end of InitializeComponents; toggle handlers return early until then
        /// because NGUI can fire onChange while widgets are still unassigned.
        /// </summary>
        private bool _inited;
        private IBasePlayerEntity _currentReceiver; // This is used when current channel is ChatChannel.Private and no more receivers.
        /// <summary>
        /// Tab to turn back on when a tab switch is refused, so the toggle group does not stay on a
        /// tab that was not entered.
        /// </summary>
        private UIToggle _lastToggle;

        /// <summary>
        ///     this dictionary cached player icon textures.
        /// </summary>
        private readonly Dictionary<string, Texture2D> _playerIcons = new Dictionary<string, Texture2D>();

        /// <summary>
        ///     需要销毁的icon缓存列表
        /// </summary>
        private List<Texture2D> _cacheIcon = new List<Texture2D>();

        /// <summary>
        ///     需要销毁的icon非缓存列表
        /// </summary>
        private List<Texture2D> _notCacheIcon = new List<Texture2D>();

        /// <summary>
        /// List of chat messages.
        /// </summary>
        private readonly Dictionary<ChatChannel, List<ChatMessage>> _messages = new Dictionary<ChatChannel, List<ChatMessage>>
            {
                { ChatChannel.Private, new List<ChatMessage>() },
                { ChatChannel.Server, new List<ChatMessage>() },
                { ChatChannel.World, new List<ChatMessage>() },
                { ChatChannel.Battlegroup, new List<ChatMessage>() },
                { ChatChannel.Announcement, new List<ChatMessage>() },
            };

        /// <summary>
        /// Records whether a channel's history from GetOldMessage has been fetched, so LoadMessages
        /// fetches it once per screen. Only the four selectable tabs have entries.
        /// </summary>
        private readonly Dictionary<ChatChannel, bool> _oldMessageLoaded = new Dictionary<ChatChannel, bool>
            {
                { ChatChannel.Private, false },
                { ChatChannel.Server, false },
                { ChatChannel.World, false },
                { ChatChannel.Battlegroup, false },
            };



        public static UIChat Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Unity方法，初始化_instance
        /// </summary>
        void Awake()
        {
            // Set before any other callback so Instance is usable as soon as the component exists.
            _instance = this;
        }

        #region 界面局部响应
        /// <summary>
        /// 对 发送 按钮的响应
        /// </summary>
        /// <param name="go"></param>
        void btnSendMessage_Click(GameObject go)
        {
            // Surrounding whitespace is trimmed, so a message of only spaces is sent as an empty
            // string.
            var message = iptMessage.value.Trim();
            // A selected receiver always means Private. With no receiver, the Private tab falls
            // back to Server and any other tab uses itself. Example: World tab with no receiver
            // sends on World; Private tab with no receiver sends on Server.
            // UpdatePrivateMessagePopupItems clears the receiver when leaving Private, so on other
            // tabs this is null.
            var channel = _currentReceiver == null ? (_currentChannel == ChatChannel.Private ? ChatChannel.Server : _currentChannel) : ChatChannel.Private;
            // The input is cleared right after the send is started, not after the callback reports
            // success.
            GameManager.Instance.ChatLogic.SendChatMessage(_currentReceiver, channel, message, SendMessageCallback);
            iptMessage.value = string.Empty;
        }

        private void SendMessageCallback(GameErrorCode err)
        {
            // Success needs no feedback; every other code shows its localized text as a two-second
            // tip.
            if (err == GameErrorCode.Success) return;
            Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 2f);
            // The guild's level is too low for battlegroup chat, so the tab is greyed out,
            // disabled, and the view moves to World.
            if (err == GameErrorCode.GuildNotEnoughLevelToUseChat)
            {
                tglBattlegroup.transform.FindChild("Label").GetComponent<UILabel>().color = Color.grey;
                tglBattlegroup.enabled = false;
                tglWorld_Click();
            }
        }

        /// <summary>
        /// 对 退出 按钮的响应
        /// </summary>
        /// <param name="go"></param>
        void btnExit_Click(GameObject go)
        {
            Manager.HideUI(Id);
        }
        //对 私聊 界定的响应
        public void tglPrivate_Click()
        {
            // The Private tab has no level or guild check.
            if (!_inited) return;
            _currentChannel = ChatChannel.Private;
            LoadMessages();
            UpdatePrivateMessagePopupItems();
            // Entering the Private tab clears its unread marker.
            sprHint.gameObject.SetActive(false);
            _lastToggle = tglPrivate;
            DebugLog.LogDebug("[DEBUG] Switched channel to {0}", _currentChannel);
        }
        //对 战团 界面的响应
        public void tglBattlegroup_Click()
        {
            if (!_inited) return;
            // A player without a guild cannot enter; the previous tab is switched back on with no
            // tip.
            if (ClientApplication.Instance.CurrentPlayer.GuildId == Guid.Empty)
            {
                _lastToggle.value = true;
                return;
            }
            else if (ClientApplication.Instance.CurrentPlayer.Level < CoreSetting.GuildChatLevelLimited)
            {
                Manager.ShowTipBox(string.Format(@_("训练师等级需要达到{0}级才可以进入{1}聊天频道"), CoreSetting.GuildChatLevelLimited ,GetChannelName(ChatChannel.Battlegroup)), 2f);
                _lastToggle.value = true;
                return;
            }
            // Both checks passed; the tab loads its messages and clears the guild unread marker.
            _currentChannel = ChatChannel.Battlegroup;
            LoadMessages();
            UpdatePrivateMessagePopupItems();
            sprGuildHint.gameObject.SetActive(false);
            _lastToggle = tglBattlegroup;
            DebugLog.LogDebug("[DEBUG] Switched channel to {0}", _currentChannel);
        }
        //对 世界 界面的响应
        public void tglWorld_Click()
        {
            // The level check runs before the _inited guard, so a refused World tab shows the tip
            // even during setup.
            if (ClientApplication.Instance.CurrentPlayer.Level < CoreSetting.WorldChatLevelLimited)
            {
                Manager.ShowTipBox(string.Format(@_("训练师等级需要达到{0}级才可以进入{1}聊天频道"), CoreSetting.WorldChatLevelLimited, GetChannelName(ChatChannel.World)), 2f);
                return;
            }
            // The channel is recorded before the _inited guard, so World becomes the current
            // channel even when called before setup ends.
            _currentChannel = ChatChannel.World;
            if (!_inited) return;

            LoadMessages();
            UpdatePrivateMessagePopupItems();
            _lastToggle = tglWorld;
            DebugLog.LogDebug("[DEBUG] Switched channel to {0}", _currentChannel);

        }
        
        /// <summary>
        /// 改变当前发送私聊消息的人
        /// </summary>
        /// <param name="receiver"></param>
        private void ChangePrivateChatReceiver(IBasePlayerEntity receiver)
        {
            _currentReceiver = receiver;
            // Passing null clears the label, which turns the button back into an empty selector.
            _tglPrivateMessageReceiverLabel.text = _currentReceiver == null ? string.Empty : _currentReceiver.Name;

            // On the Private tab, sending needs a receiver, so the button is disabled until one is
            // chosen.
            if (_currentChannel == ChatChannel.Private && receiver == null)
            {
                btnSendMessage.enabled = false;
            }
            else
            {
                btnSendMessage.enabled = true;
            }
        }
        
        //对 服务器界面的响应
        public void tglServer_Click()
        {
            if (!_inited) return;
            // Refused below the server chat level; the previous tab is turned back on.
            if (ClientApplication.Instance.CurrentPlayer.Level < CoreSetting.ServerChatLevelLimited)
            {
                Manager.ShowTipBox(string.Format(@_("训练师等级需要达到{0}级才可以进入{1}聊天频道"), CoreSetting.ServerChatLevelLimited , GetChannelName(ChatChannel.Server)), 2f);
                _lastToggle.value = true;
                return;
            }
            _currentChannel = ChatChannel.Server;
            LoadMessages();
            UpdatePrivateMessagePopupItems();
            _lastToggle = tglServer;
            DebugLog.LogDebug("[DEBUG] Switched channel to {0}", _currentChannel);
        }



        public void OnPopupButtonStatusChanged()
        {
            if (!_inited) return;
            // The popup's visibility follows the receiver button's toggle state.
            _privateMessageReceiversPopup.gameObject.SetActive(_tglPrivateMessageReceiverButton.value);
        }

        public void OnPrivateMessageRecevierToggleChanged()
        {
            if (!_inited) return;
            // Toggle index i matches receivers[i] because UpdatePrivateMessagePopupItems filled
            // toggle i from the same list.
            var receivers = _chatOperations.GetRecentReceivers();
            // Group 2 holds only the receiver toggles, as set in InitializeComponents.
            var currentToggle = UIToggle.GetActiveToggle(2);
            for (int i = 0; i < _tglPrivateMessageReceivers.Length; i++)
            {
                var tgl = _tglPrivateMessageReceivers[i];
                if (tgl == currentToggle)
                {
                    ChangePrivateChatReceiver(receivers[i]);
                    break;
                }
            }
            // The popup closes after a pick; resetting the button value keeps it in step with
            // OnPopupButtonStatusChanged.
            _privateMessageReceiversPopup.gameObject.SetActive(false);
            _tglPrivateMessageReceiverButton.value = false;
        }

        #endregion

        #region 重写轮函授
        /// <summary>
        /// 加载消息
        /// </summary>
        /// <param name="paramter"></param>
        /// <returns></returns>
        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            // Must be assigned here because InitializeComponents, OnStartInternal and the polling
            // loop all use _chatOperations.
            _chatOperations = GameManager.Instance.ChatLogic;
            yield return StartCoroutine(_chatOperations.CoOpenChatUI());
        }


        /// <summary>
        /// 销毁函数，释放图片资源
        /// </summary>
        protected override void OnDestroyInternal()
        {
            // Tells the chat operations the screen is gone before the icon textures are released.
            _chatOperations.ChatUIClosed();
            _playerIcons.Clear();

            //遍历缓存列表
            if (_cacheIcon != null)
                for (int i = 0; i < _cacheIcon.Count; i++)
                {
                    if (_cacheIcon[i] == null)
                        continue;
                    // Textures reported as cached by LoadPhoto go back through the cached-resource
                    // path; the others are destroyed directly below.
                    ResourceManager.Instance.DestroyCachedResource(_cacheIcon[i]);

                }

            //遍历非缓存列表
            if (_notCacheIcon != null)
                for (int i = 0; i < _notCacheIcon.Count; i++)
                {
                    if (_notCacheIcon[i] == null)
                        continue;
                    ResourceManager.Instance.DestroyResource(_notCacheIcon[i]);
                }
        }


        /// <summary>
        /// 初始化组件
        /// </summary>
        protected override void InitializeComponents()
        {
            // The Battlegroup tab stays usable only when the player has a guild; its label is
            // greyed otherwise.
            var isOpenChatItem = ClientApplication.Instance.CurrentPlayer.GuildId != Guid.Empty;


            tglWorld.transform.FindChild("Label").GetComponent<UILabel>().text = GetChannelName(ChatChannel.World);
            tglServer.transform.FindChild("Label").GetComponent<UILabel>().text = GetChannelName(ChatChannel.Server);
            if (!isOpenChatItem)
            {
                tglBattlegroup.transform.FindChild("Label").GetComponent<UILabel>().color = Color.grey;
                tglBattlegroup.enabled = false;
            }
            tglBattlegroup.transform.FindChild("Label").GetComponent<UILabel>().text = GetChannelName(ChatChannel.Battlegroup);
            tglPrivate.transform.FindChild("Label").GetComponent<UILabel>().text = GetChannelName(ChatChannel.Private);

            UIEventListener.Get(btnExit.gameObject).onClick = btnExit_Click;
            UIEventListener.Get(btnSendMessage.gameObject).onClick = btnSendMessage_Click;
            btnSendMessage.transform.FindChild("Label").GetComponent<UILabel>().text = _("发送");

            // Popup widgets are found by fixed hierarchy paths, so renaming these prefab children
            // breaks setup here.
            _privateMessageReceiversPopup = transform.Find("TweenRoot/Bottom/Button/ReceiverSelectPopup").GetComponent<UIPanel>();
            _privateMessageReceiversPopupBg = _privateMessageReceiversPopup.transform.Find("Bg").GetComponent<UIWidget>();
            _privateMessageReceiversGrid = _privateMessageReceiversPopup.transform.Find("Bg/Grid").GetComponent<UIGrid>();
            _tglPrivateMessageReceivers[0] = _privateMessageReceiversGrid.transform.Find("Toggle0").GetComponent<UIToggle>();
            _tglPrivateMessageReceivers[1] = _privateMessageReceiversGrid.transform.Find("Toggle1").GetComponent<UIToggle>();
            _tglPrivateMessageReceivers[2] = _privateMessageReceiversGrid.transform.Find("Toggle2").GetComponent<UIToggle>();
            _tglPrivateMessageReceivers[3] = _privateMessageReceiversGrid.transform.Find("Toggle3").GetComponent<UIToggle>();
            _tglPrivateMessageReceivers[4] = _privateMessageReceiversGrid.transform.Find("Toggle4").GetComponent<UIToggle>();

            _tglPrivateMessageReceiverButton = transform.Find("TweenRoot/Bottom/Button").GetComponent<UIToggle>();
            _tglPrivateMessageReceiverLabel = _tglPrivateMessageReceiverButton.transform.Find("Label").GetComponent<UILabel>();

            // Clicking the popup's Container closes it and unpresses the receiver button.
            _privateMessageReceiversPopup.transform.Find("Container").GetComponent<UIEventListener>().onClick += delegate
                {
                    _privateMessageReceiversPopup.gameObject.SetActive(false);
                    _tglPrivateMessageReceiverButton.value = false;
                };
            _privateMessageReceiversPopup.gameObject.SetActive(false);

            iptMessage.defaultText = _("点此输入聊天信息");

            // the handlers the screen's prefab wired
            tglServer.group = tglWorld.group = tglBattlegroup.group = tglPrivate.group = 1;
            // World is set on before its onChange handler is attached, so this does not call
            // tglWorld_Click.
            tglWorld.value = true;
            EventDelegate.Set(tglServer.onChange, tglServer_Click);
            EventDelegate.Set(tglWorld.onChange, tglWorld_Click);
            EventDelegate.Set(tglBattlegroup.onChange, tglBattlegroup_Click);
            EventDelegate.Set(tglPrivate.onChange, tglPrivate_Click);
            EventDelegate.Set(_tglPrivateMessageReceiverButton.onChange, OnPopupButtonStatusChanged);
            // Group 2 keeps the receiver toggles exclusive and separate from the channel tabs.
            foreach (var tgl in _tglPrivateMessageReceivers)
            {
                tgl.group = 2;
                EventDelegate.Set(tgl.onChange, OnPrivateMessageRecevierToggleChanged);
            }

            // Each recycled cell is initialised once with this screen; later updates only rebind
            // data in wcieMessageList_ItemUpdateEvent.
            var cellNum = wcieMessageList.GetCellNum();
            for (var i = 0; i < cellNum; i++)
                wcieMessageList.GetChildItem(i).GetComponent<UIChatItem>().InitializeComponents(this);
            wcieMessageList.ItemUpdateEvent += wcieMessageList_ItemUpdateEvent;

            // Set last so the handlers above ignore onChange events fired while wiring.
            _inited = true;
        }

        /// <summary>
        /// Get display text for given channel.
        /// </summary>
        private string GetChannelName(ChatChannel channel)
        {
            // Server is labelled 世界 and World is labelled 综合, so tab text does not follow the enum
            // names.
            switch (channel)
            {
                case ChatChannel.Private:
                    return _("私聊");
                case ChatChannel.Battlegroup:
                    return _("战团");
                case ChatChannel.Server:
                    return _("世界");
                case ChatChannel.World:
                    return _("综合");
                case ChatChannel.Announcement:
                    return _("公告");
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// 进入私聊频道并与给定玩家通信
        /// </summary>
        /// <param name="receiver">私聊对象</param>
        public void SetPrivateChatReceiver(IBasePlayerEntity receiver)
        {
            // Turning on tglPrivate runs tglPrivate_Click, which picks the first recent receiver;
            // the next line then replaces that with the given one.
            tglPrivate.value = true;
            ChangePrivateChatReceiver(receiver);
        }


        /// <summary>
        /// 响应消息
        /// </summary>
        /// <param name="param"></param>
        protected override void OnStartInternal(IUIParameter param)
        {
            // A ChatUIParameter opens a private chat with its receiver; any other or null
            // parameter opens World.
            var chatParam = param as ChatUIParameter;            
            if (chatParam != null)
            {
                SetPrivateChatReceiver(chatParam.Receiver);
            }
            else
            {
                tglWorld_Click();
            }

            // The unread markers are set from current state before polling starts.
            sprHint.gameObject.SetActive(_chatOperations.HaveUnreadMessage(ChatChannel.Private));
            sprGuildHint.gameObject.SetActive(_chatOperations.HaveUnreadMessage(ChatChannel.Battlegroup));

            _updateMessages = true;
            StartCoroutine(CoDisplayNextMessage());
        }
        #endregion

        private void UpdatePrivateMessagePopupItems()
        {
            // Leaving the Private tab clears the receiver, shows the channel name on the button
            // and disables the popup.
            if (_currentChannel != ChatChannel.Private)
            {
                _currentReceiver = null;
                _tglPrivateMessageReceiverLabel.text = GetChannelName(_currentChannel);
                _tglPrivateMessageReceiverButton.enabled = false;
                return;
            }
            else
            {
                _tglPrivateMessageReceiverButton.enabled = true;
            }

            var receivers = _chatOperations.GetRecentReceivers();
            _tglPrivateMessageReceiverLabel.text = _("选择接收人");

            var itemCount = 0;
            for (int i = 0; i < _tglPrivateMessageReceivers.Length; i++)
            {
                // Every slot is hidden and unchecked first, so slots beyond the current receiver
                // count stay hidden.
                _tglPrivateMessageReceivers[i].gameObject.SetActive(false);
                _tglPrivateMessageReceivers[i].value = false;
                if (receivers.Length <= i) continue;
                var receiver = receivers[i];
                var lbl = _tglPrivateMessageReceivers[i].transform.Find("Label").GetComponent<UILabel>();
                lbl.text = receiver.Name;
                _tglPrivateMessageReceivers[i].gameObject.SetActive(true);

                itemCount++;
            }
            // One extra cell of height is added to the background. Example: 3 receivers with a
            // 40-pixel cellHeight give 40 × 4 = 160.
            _privateMessageReceiversPopupBg.height = (int)_privateMessageReceiversGrid.cellHeight * (itemCount + 1);

            // With at least one receiver, the first one is preselected. With none, the receiver is
            // left as it was.
            if (receivers.Length > 0)
            {
                _tglPrivateMessageReceivers[0].value = true;
                ChangePrivateChatReceiver(receivers[0]);
            }
        }

        private void LoadMessages()
        {
            // Resetting the list to zero items first leaves no recycled cell bound to the previous
            // channel's indices.
            ClearChat();

            if (!_oldMessageLoaded[_currentChannel])
            {
                // On the first visit, the history fetched from GetOldMessage replaces the
                // channel's list; later visits reuse the stored list.
                _messages[_currentChannel] = _chatOperations.GetOldMessage(_currentChannel);
                _oldMessageLoaded[_currentChannel] = true;
            }

            // Messages returned by GetChatMessage are appended after the stored ones.
            _messages[_currentChannel].AddRange(_chatOperations.GetChatMessage(_currentChannel));

            // Zero new messages puts the view straight at the bottom with no scroll animation.
            DisplayMessage(0);
        }

        private void wcieMessageList_ItemUpdateEvent(int cellIndex, int itemIndex)
        {
            // A negative index means the cell has no message to show.
            if (itemIndex < 0) return;
            var uiItem = wcieMessageList.GetChildItem(cellIndex).GetComponent<UIChatItem>();
            uiItem.SetVisible(true);
            var message = _messages[_currentChannel][itemIndex];

            // The last argument is false only for Server-channel messages.
            uiItem.BindData(message.Sender,message.Message, message.SendTime, message.Channel != ChatChannel.Server);

            // The icon id is the cache key; a miss starts an async load that fills the cell when
            // it returns.
            if (!_playerIcons.ContainsKey(message.Sender.AvatarIconId))
            {
                SingletonMonoBehaviourBase<UpLoadFileManager>.Instance.LoadPhoto(message.Sender.Id, message.Sender.AvatarIconId,
                    message.Sender.UploadAvatarTime, (tex, iscache) => LoadPlayerIconCallback(cellIndex, itemIndex, message.Sender.AvatarIconId, tex, iscache));
                return;
            }
            SetPlayerIcon(cellIndex, itemIndex, message.Sender.AvatarIconId);
        }

        private void SetPlayerIcon(int cellIndex, int itemIndex, string assetId)
        {

            // Cells are recycled while scrolling, so the icon is applied only if this cell still
            // shows the same message.
            if (wcieMessageList.GetItemIndexByCell(cellIndex) != itemIndex) return;
            var uiItem = wcieMessageList.GetChildItem(cellIndex).GetComponent<UIChatItem>();
            uiItem.SetPlayerIcon(_playerIcons[assetId]);
        }

        private void LoadPlayerIconCallback(int cellIndex, int itemIndex, string assetId, Texture2D tex, bool iscache)
        {
            // Storing by icon id lets later messages from the same avatar skip loading.
            _playerIcons[assetId] = tex;
            // Each texture goes on the list that matches how OnDestroyInternal must release it.
            if (iscache)
                _cacheIcon.Add(tex);
            else
                _notCacheIcon.Add(tex);
            SetPlayerIcon(cellIndex, itemIndex, assetId);
        }

        private IEnumerator CoDisplayNextMessage()
        {
            while (_updateMessages)
            {
                // Polls every 0.5 seconds while _updateMessages is true.
                yield return new WaitForSeconds(.5f);
                DisplayNextMessage();
            }
        }

        private void DisplayNextMessage()
        {
            // Fetched before the hint updates; only this channel's result is appended below.
            var messages = _chatOperations.GetChatMessage(_currentChannel);

            // Only channels not shown get an unread marker. While on Private, each tick rebuilds
            // the receiver popup, which reselects the first recent receiver.
            if (_currentChannel != ChatChannel.Private)
                sprHint.gameObject.SetActive(_chatOperations.HaveUnreadMessage(ChatChannel.Private));
            else
                UpdatePrivateMessagePopupItems();
            if (_currentChannel != ChatChannel.Battlegroup)
                sprGuildHint.gameObject.SetActive(_chatOperations.HaveUnreadMessage(ChatChannel.Battlegroup));

            // With nothing new the list and scroll position stay as they are.
            if (messages.Count == 0) return;

            _messages[_currentChannel].AddRange(messages);

            DisplayMessage(messages.Count);
        }

        private void DisplayMessage(int newMessageCount)
        {
            int maxHistoryMessageCount;
            // When the channel has a history limit, only the newest entries are kept. Example: 120
            // messages with a limit of 100 skips the first 20.
            if (_chatOperations.HaveMaxChatHistroyLimit(_currentChannel, out maxHistoryMessageCount) && _messages[_currentChannel].Count > maxHistoryMessageCount)
            {
                _messages[_currentChannel] =
                    _messages[_currentChannel].Skip(_messages[_currentChannel].Count - maxHistoryMessageCount).ToList();
            }

            var len = Math.Max(_messages[_currentChannel].Count, 0);
            len = Math.Max(len, _messages[_currentChannel].Count);

            // Rebuilds the wrap list for the new count, binding cells again through
            // ItemUpdateEvent.
            wcieMessageList.Init(len);

            var springPanel = ScrollView.GetComponent<SpringPanel>();
            // Removing any running SpringPanel stops it from fighting the custom scroll below.
            Destroy(springPanel);// stop current spring

            // First puts the view where the bottom sat before the new messages. baseClipRegion.w
            // is the clip height. Example: 20 messages, 2 new, 50-pixel rows, 400 clip height
            // gives 18 × 50 − 400 = 500.
            var beforePos = (len - newMessageCount) * wcieMessageList.itemHSize -
                            ScrollView.GetComponent<UIPanel>().baseClipRegion.w;
            MoveScrollView(new Vector3(0, beforePos));

            // The target is one row height further per new message. In the example, 500 + 2 × 50 =
            // 600, so Scroll animates the two new rows into view.
            var afterPos = ScrollView.transform.localPosition.y + newMessageCount * wcieMessageList.itemHSize;
            target = new Vector3(0, afterPos);
            _stopScroll = false;
        }

        /// <summary>
        /// Scroll's destination, set by DisplayMessage.
        /// </summary>
        private Vector3 target;
        /// <summary>
        /// True once the target is reached; DisplayMessage clears it to start a new animation.
        /// </summary>
        private bool _stopScroll;

        public void Update()
        {
            // Runs the scroll animation every frame; it returns at once when stopped.
            Scroll();
        }

        /// <summary>
        /// Handles scroll animation, i.e. new message arrives.
        /// </summary>
        private void Scroll()
        {
            if (_stopScroll) return;

            // RealTime.deltaTime keeps the animation moving regardless of the game's time scale.
            var logicalDeltaTime = RealTime.deltaTime;

            var before = ScrollView.transform.localPosition;
            var pos = NGUIMath.SpringLerp(ScrollView.transform.localPosition, target, ScrollStrength, logicalDeltaTime);

            // Snaps to the target within 0.1 units (squared distance 0.01) so the spring stops
            // rather than creeping forever.
            if ((pos - this.target).sqrMagnitude < 0.01f)
            {
                pos = target;
                _stopScroll = true;
            }

            MoveScrollView(pos);
        }

        /// <summary>
        /// Move ScrollView and update clipOffset.
        /// </summary>
        /// <param name="after">New position</param>
        private void MoveScrollView(Vector3 after)
        {
            var before = ScrollView.transform.localPosition;

            // Content moves by the transform; the clip offset below moves the opposite way so the
            // panel's visible window stays in place.
            ScrollView.transform.localPosition = after;

            var delta = after - before;
            var uiPanel = ScrollView.GetComponent<UIPanel>();
            var clipOffset = uiPanel.clipOffset;
            clipOffset.x -= delta.x;
            clipOffset.y -= delta.y;
            uiPanel.clipOffset = clipOffset;
            // Scrollbars are refreshed to the new position.
            ScrollView.UpdateScrollbars(false);
        }

        private void ClearChat()
        {
            // Zero items empties the visible list; the stored messages in _messages are kept.
            wcieMessageList.Init(0);
        }


        protected override void OnEnableInternal()
        {

        }

        protected override void OnDisableInternal()
        {

        }

        public override bool NeedMainMenuMask
        {
            // This screen does not ask for the main menu mask.
            get { return false; }
        }
    }
}
