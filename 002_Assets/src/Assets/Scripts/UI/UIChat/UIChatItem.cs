/*
 * Shows one player's message as an entry in a list. InitializeComponents stores the parent UI and
 * hooks the icon frame's click. BindData fills in the name, level, text and a relative time, and
 * SetVisible shows or hides the entry. While the entry is visible, Update rebuilds the relative
 * time every frame, so the label ages as server time moves on. Clicking opens the player detail UI
 * under the stored parent, but only if the last bind marked the entry clickable.
 */
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using System;
using UnityEngine;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;

using UIParameters = Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
namespace Assets.Scripts.UI.UIChat
{
    /// <summary>
    /// 玩家信息与 SNS聊天建议 列表的子物体
    /// </summary>
    internal class UIChatItem : ExtendedMonoBehaviour
    {
        /// <summary>
        /// 玩家图标所在的游戏体，点击可查看玩家详情
        /// </summary>
        public GameObject Frame;

        /// <summary>
        /// 绑定对象信息游戏体
        /// </summary>
        public GameObject MessageFrame;
        /// <summary>
        /// 绑定的 玩家名称 + ID UILabel
        /// </summary>
        public UILabel _playerNameAndIdLabel;

        /// <summary>
        /// 绑定的 消息发布时间 UILabel
        /// </summary>
        public UILabel _messageTimeLabel;

        /// <summary>
        /// 绑定的 消息发布主体 UILabel
        /// </summary>
        public UILabel _messageLabel;

        /// <summary>
        /// 绑定的 玩家图标 UITexture
        /// </summary>
        public UITexture _playerIcon;

        /// <summary>
        /// Set by the last BindData call. OnIconClicked reads its Id, and it can only run after a
        /// bind because _clickable starts false.
        /// </summary>
        public IBasePlayerEntity Player { get; private set; }

        private DateTime _messageTime;

        /// <summary>
        /// Set once the "just now" text is written, so FormatTimeLabel stops rewriting that label
        /// every frame. BindData resets it so a new message gets its own text.
        /// </summary>
        private bool _timeLabelSet;

        /// <summary>
        /// 显示
        /// </summary>
        private bool _visible;

        /// <summary>
        /// 可点击状态
        /// </summary>
        private bool _clickable;

        /// <summary>
        /// 父UI
        /// </summary>
        private IUI _parent;

        /// <summary>
        /// 初始化元件，设定 Frame 的 UIEventListener onClick 回调为 OnIconClicked 
        /// </summary>
        /// <param name="parent">父UI</param>
        public void InitializeComponents(IUI parent)
        {
            _parent = parent;
            // Assigning onClick replaces any earlier handler rather than adding one, so calling
            // this again only swaps the parent.
            UIEventListener.Get(Frame).onClick = OnIconClicked;
        }

        /// <summary>
        /// 可见时每帧更新时间标签
        /// </summary>
        private void Update()
        {
            // Hidden entries skip the server-time query and keep their last label.
            if (!_visible)
            {
                return;
            }
            FormatTimeLabel();
        }

        /// <summary>
        /// 绑定玩家与消息数据，并刷新时间标签
        /// </summary>
        /// <param name="player">发布消息的玩家</param>
        /// <param name="message">消息内容</param>
        /// <param name="messageTime">消息发布时间</param>
        /// <param name="clickable">是否可点击查看玩家详情</param>
        public void BindData(IBasePlayerEntity player, string message, DateTime messageTime, bool clickable)
        {
            Player = player;
            _playerNameAndIdLabel.text = string.Format(_("{0} {1}级"), player.Name, player.Level);
            _messageTime = messageTime;
            _messageLabel.text = message;

            // Cleared so a reused entry doesn't show the previous player's picture until
            // SetPlayerIcon supplies the new one.
            _playerIcon.mainTexture = null;
            // Reset so the FormatTimeLabel call below writes the label even if this entry last
            // showed "just now".
            _timeLabelSet = false;

            _clickable = clickable;

            FormatTimeLabel();
        }

        /// <summary>
        /// 点击玩家图标时打开玩家详情界面
        /// </summary>
        /// <param name="go">被点击的游戏体</param>
        private void OnIconClicked(GameObject go)
        {
            if (!_clickable)
            {
                return;
            }

            // IsOnline is always true here. Blacklist membership and IsSelf are both decided by
            // the bound player's Id.
            var parameters = new UIParameters.ViewPlayerDetailParameter()
            {
                Player = Player,
                IsInBlackList = ClientApplication.Instance.CurrentPlayer.Blacklist.Contains(Player.Id),
                IsOnline = true,
                IsSelf = Player.Id == ClientApplication.Instance.CurrentPlayer.Id
            };
            // The coroutine belongs to this component, so destroying or deactivating its
            // GameObject stops the UI load.
            StartCoroutine(UIManager.Instance.CoShowUI("UI_ViewPlayerDetails", _parent, parameters, false));
        }

        /// <summary>
        /// 设置是否可见
        /// </summary>
        /// <param name="visible">是否可见</param>
        public void SetVisible(bool visible)
        {
            // _visible also controls the per-frame time refresh in Update.
            _visible = visible;
            Frame.SetActive(visible);
            MessageFrame.SetActive(visible);
        }

        /// <summary>
        /// 设置玩家图标
        /// </summary>
        /// <param name="tex">图标纹理</param>
        public void SetPlayerIcon(Texture2D tex)
        {
            _playerIcon.mainTexture = tex;
        }

        /// <summary>
        /// 根据与服务器时间的差值显示时间 
        /// </summary>
        private void FormatTimeLabel()
        {
            // Age is server time minus message time, and every threshold is a strict ">". For
            // example, 90 minutes gives TotalDays 0.0625 and TotalHours 1.5, so the label reads 1
            // hour. Exactly one day fails the day check and shows 24 hours.
            var diff = GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime().Subtract(_messageTime);
            if (diff.TotalDays > 1)
            {
                _messageTimeLabel.text = String.Format(_("{0} 天前"), Math.Floor(diff.TotalDays));
            }
            else if (diff.TotalHours > 1)
            {
                _messageTimeLabel.text = String.Format(_("{0} 小时前"), Math.Floor(diff.TotalHours));
            }
            else if (diff.TotalMinutes > 30)
            {
                // Between 30 and 60 minutes the text is fixed and has no number.
                _messageTimeLabel.text = String.Format(_("半小时前"));
            }
            else if (diff.TotalMinutes > 10)
            {
                _messageTimeLabel.text = String.Format(_("十分钟前"));
            }
            else if (diff.TotalMinutes > 5)
            {
                _messageTimeLabel.text = String.Format(_("五分钟前"));
            }
            else if (diff.TotalMinutes > 1)
            {
                _messageTimeLabel.text = String.Format(_("一分钟前"));
            }
            else
            {
                // Covers ages of one minute or less, including negative ages when the message time
                // is ahead of server time. The label is written only once per bind.
                if (_timeLabelSet)
                {
                    return;
                }
                _messageTimeLabel.text = String.Format(_("刚刚"));
                _timeLabelSet = true;
            }
        }
    }
}
