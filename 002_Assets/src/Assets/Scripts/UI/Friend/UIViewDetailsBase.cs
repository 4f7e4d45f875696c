/*
 * Base for player-detail panels that delete a friend, blacklist or unblacklist a player, or send a
 * friend request. Each of the first three click handlers opens a confirmation box, and its confirm
 * action starts a FriendLogic coroutine; a friend request starts its coroutine at once. Every
 * result callback shows the error text as a four-second tip on failure. On success it calls an
 * abstract hook so the subclass can update its buttons, and sometimes also hides the panel.
 */
using System;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using UnityEngine;
namespace Assets.Scripts.UI.Friend
{
    internal abstract class UIViewDetailsBase : UIBase
    {
        protected void DeleteFriendBtn_Click(Guid friendId)
        {
            UIManager.Instance.ShowMessageBox( @_("友情提示"), @_("确认删除此好友？"), @_("确定"), @_("取消"), false, false, false, () => DeleteFriendItem(friendId));
        }

        /// <summary>
        ///     向服务器发送消息，删除好友
        /// </summary>
        private void DeleteFriendItem(Guid friendId)
        {
            StartCoroutine(GameManager.Instance.FriendLogic.DeleteFriend(friendId, DeleteFriendResultCallback));
        }
        private void DeleteFriendResultCallback(GameErrorCode err) {
            if (err != GameErrorCode.Success) {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 4f);
            } else {
                // After a successful delete, the add button is reset to its not-added state before
                // the panel is hidden.
                ChangeDetailsAddBtnState(false);
                UIManager.Instance.HideUI(this.Id);
            }
        }
        public void MoveBlackBtn_Click(Guid friendId)
        {
            UIManager.Instance.ShowMessageBox(@_("友情提示"), @_("确认将此人加入黑名单？"), @_("确定"), @_("取消"), false, false, false, () => SendMoveBlackMsg(friendId));
        }

        private void SendMoveBlackMsg(Guid friendId)
        {
            StartCoroutine(GameManager.Instance.FriendLogic.CoDragToBlacklist(friendId, waitForMoveToBlack));
        }

        private void waitForMoveToBlack(GameErrorCode err) {
            if (err != GameErrorCode.Success) {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 4f);
            }
            else {
                // Success marks the player as blacklisted and closes the panel; on failure the
                // panel stays open.
                ChangePlayerDetailsBtnState(true);
                UIManager.Instance.HideUI(this.Id);
            }
        }
        /// <summary>
        /// Called with true after a successful blacklisting and false after a successful removal,
        /// so subclasses show the matching buttons.
        /// </summary>
        protected abstract void ChangePlayerDetailsBtnState(bool isInBlack);


        protected void RemoveBlackBtn_Click(Guid friendId)
        {
            UIManager.Instance.ShowMessageBox(@_("友情提示"), @_("确认将此人移出黑名单？"), @_("确定"), @_("取消"), false, false, false, () => RemovePlayerFromBlacklist(friendId));
        }

        private void RemovePlayerFromBlacklist(Guid friendId)
        {

            StartCoroutine(GameManager.Instance.FriendLogic.CoRemoveFromBlacklist(friendId, RemovePlayerFromBlacklistCallback));
        }
        private void RemovePlayerFromBlacklistCallback(GameErrorCode err) {
            if (err != GameErrorCode.Success) {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 4f);
            }
            else {
                // Unblacklisting keeps the panel open and asks the subclass to refresh the
                // blacklist view instead of hiding.
                ChangePlayerDetailsBtnState(false);
                UpdateBlacklistUI();
            }
        }
        protected abstract void ChangeDetailsAddBtnState(bool IsAdd);
        protected abstract void UpdateBlacklistUI();

        #region 发送好友请求
        /// <summary>
        /// 发送好友请求
        /// </summary>
        protected void AddFriendBtn_Click(Guid friendId)
        {
            // The GameObject given to the result callback is ignored, and null is passed as the
            // final argument.
            StartCoroutine(GameManager.Instance.FriendLogic.ApplyFriend(friendId, (GameErrorCode error, GameObject _) =>
            {
                AddFriendBtnCallback(error);
            }, null));
        }
        private void AddFriendBtnCallback(GameErrorCode err) {
            if (err != GameErrorCode.Success) {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 4f);
            } else {
                // Only success switches the add button to its added state; failures leave it
                // unchanged.
                ChangeDetailsAddBtnState(true);
            }
        }
        #endregion
    }
}
