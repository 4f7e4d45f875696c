/*
 * Member list with four modes. SetMode clears the selection, shows the footer buttons for the mode
 * and the player's rights, and rebuilds the rows. View shows kick, position change, change
 * president and quit; the other modes hide these and show cancel, plus confirm for Kick and
 * ChangePresident. Rows come from a pool that grows by cloning a hidden template, and spare rows
 * are hidden. Kick and ChangePresident collect selections and act after a confirming message box;
 * PositionChange acts at once from a row's button. A successful change resets the mode and raises
 * MemberChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.UI.Guild
{
    /// <summary>
    /// The guild screen's member list: shows the members, and lets the player kick members, promote or revoke
    /// vice presidents, hand the presidency over, or quit the guild, as the player's position allows.
    /// </summary>
    public class GuildMemberList : ExtendedMonoBehaviour
    {
        /// <summary>
        /// View only lists members; Kick and ChangePresident let rows be selected, and
        /// PositionChange gives rows promote and revoke buttons.
        /// </summary>
        private enum Modes
        {
            View,
            Kick,
            PositionChange,
            ChangePresident,
        }

        /// <summary>
        /// Passed to each row, and its Id is used to close the whole screen once the player leaves
        /// the guild.
        /// </summary>
        private UIBase _parent;
        private UIGrid _grid;
        private GameObject _itemTemplate;
        /// <summary>
        /// Row pool: rows are added, never removed, and reused in index order on each rebuild.
        /// </summary>
        private readonly List<GuildMemberListItem> _items = new List<GuildMemberListItem>();

        private GameObject _btnKick;
        private GameObject _btnPositionChange;
        private GameObject _btnChangePresident;
        private GameObject _btnQuit;
        private GameObject _btnConfirm;
        private GameObject _btnCancel;

        private Modes _mode;
        /// <summary>
        /// Ids picked in Kick or ChangePresident mode; in ChangePresident it holds at most one.
        /// </summary>
        private readonly List<Guid> _selectedIds = new List<Guid>();

        /// <summary>Raised after a kick, a position change or a president change succeeded.</summary>
        public event Action MemberChanged;

        private static GuildOperations GuildLogic
        {
            get { return GameManager.Instance.GuildLogic; }
        }

        public void InitializeComponents(UIBase parent)
        {
            _parent = parent;

            transform.Find("Content/lblTitle").GetComponent<UILabel>().text = _("成员列表");

            _grid = transform.Find("Content/Container/Grid").GetComponent<UIGrid>();
            _itemTemplate = transform.Find("Content/Container/Grid/Item").gameObject;
            _itemTemplate.SetActive(false);

            _btnKick = InitButton("Content/Footer/btnKick", _("踢出成员"), OnKickClicked);
            _btnPositionChange = InitButton("Content/Footer/btnPositionChange", _("职位调整"), OnPositionChangeClicked);
            _btnChangePresident = InitButton("Content/Footer/btnChangePresident", _("转让团长"), OnChangePresidentClicked);
            _btnQuit = InitButton("Content/Footer/btnQuit", _("退出战团"), OnQuitClicked);
            _btnConfirm = InitButton("Content/Footer/btnConfirm", _("确定"), OnConfirmClicked);
            _btnCancel = InitButton("Content/Footer/btnCancel", _("取消"), OnCancelClicked);

            transform.Find("Window/btnClose").GetComponent<UIButton>().onClick.Add(new EventDelegate(CloseWindow));
        }

        public void ResetForm()
        {
            SetMode(Modes.View);
        }

        public void CloseWindow()
        {
            gameObject.SetActive(false);
        }

        private GameObject InitButton(string path, string caption, EventDelegate.Callback onClick)
        {
            var btn = transform.Find(path).GetComponent<UIButton>();
            btn.onClick.Add(new EventDelegate(onClick));
            btn.transform.Find("Label").GetComponent<UILabel>().text = caption;
            return btn.gameObject;
        }

        private void SetMode(Modes mode)
        {
            _mode = mode;
            // Switching mode always drops earlier picks, so a confirm acts only on picks made in
            // the current mode.
            _selectedIds.Clear();

            bool selecting = mode != Modes.View;
            // Buttons for actions the player has no right to stay hidden even in View.
            _btnKick.SetActive(!selecting && GuildLogic.CanKickPlayer());
            _btnPositionChange.SetActive(!selecting && GuildLogic.CanManagePosition());
            _btnChangePresident.SetActive(!selecting && GuildLogic.CanManagePosition());
            _btnQuit.SetActive(!selecting);
            // PositionChange acts per row, so it gets cancel but no confirm.
            _btnConfirm.SetActive(mode == Modes.Kick || mode == Modes.ChangePresident);
            _btnCancel.SetActive(selecting);

            ShowMembers();
        }

        private void ShowMembers()
        {
            var members = GuildLogic.GetGuildMembers();
            // No member data gives a count of 0, which hides every pooled row.
            int count = members != null ? members.Members.Count : 0;
            var myId = ClientApplication.Instance.CurrentPlayer.Id;

            for (int i = 0; i < count; ++i)
            {
                // New rows are cloned from the hidden template and wired to this list only when
                // created, so handlers are never added twice.
                if (i >= _items.Count)
                {
                    var item = NGUITools.AddChild(_grid.gameObject, _itemTemplate).GetComponent<GuildMemberListItem>();
                    item.InitializeComponents(_parent);
                    item.SelectionChanged += OnSelectionChanged;
                    item.PositionChangeClicked += OnItemPositionChangeClicked;
                    _items.Add(item);
                }

                var player = members.Members[i];
                // In ChangePresident any member but the player can be picked; in the other modes,
                // whether a row can be picked follows the kick rule.
                bool canBeSelected = _mode == Modes.ChangePresident ? player.Id != myId : GuildLogic.CanPlayerBeKicked(player.Id);

                _items[i].gameObject.SetActive(true);
                // The fourth argument turns on selection in Kick and ChangePresident, and the
                // fifth turns on the promote and revoke buttons in PositionChange.
                _items[i].SetData(player, members.GetPositionOfMember(player.Id), false,
                    _mode == Modes.Kick || _mode == Modes.ChangePresident, _mode == Modes.PositionChange,
                    canBeSelected, GuildLogic.CanPlayerBePromoted(player.Id), GuildLogic.CanPlayerBeRevoked(player.Id),
                    _mode == Modes.ChangePresident);
            }

            // Rows beyond the member count stay in the pool but are hidden, e.g. 10 pooled rows
            // and 7 members hides rows 7 to 9.
            for (int i = count; i < _items.Count; ++i)
            {
                _items[i].gameObject.SetActive(false);
            }

            // Lays out the active rows again after rows were shown or hidden.
            _grid.Reposition();
        }

        private void OnKickClicked()
        {
            SetMode(Modes.Kick);
        }

        private void OnPositionChangeClicked()
        {
            SetMode(Modes.PositionChange);
        }

        private void OnChangePresidentClicked()
        {
            SetMode(Modes.ChangePresident);
        }

        private void OnCancelClicked()
        {
            SetMode(Modes.View);
        }

        private void OnSelectionChanged(Guid id, bool selected)
        {
            // Deselecting removes the id. Selecting in ChangePresident first clears earlier picks,
            // so picking A then B leaves only B; in Kick duplicates are skipped.
            if (!selected)
            {
                _selectedIds.Remove(id);
                return;
            }

            if (_mode == Modes.ChangePresident) _selectedIds.Clear();
            if (!_selectedIds.Contains(id)) _selectedIds.Add(id);
        }

        private void OnConfirmClicked()
        {
            // An empty selection only shows a tip and sends nothing.
            if (_selectedIds.Count == 0)
            {
                UIManager.Instance.ShowTipBox(_("请先选择成员"), 2f);
                return;
            }

            if (_mode == Modes.Kick)
            {
                // The selection is copied so the confirmed request sends the members picked now,
                // even if a mode change clears _selectedIds before the box is answered.
                var ids = new List<Guid>(_selectedIds);
                UIManager.Instance.ShowMessageBox(_("提示"), string.Format(_("确定要踢出选中的{0}名成员吗？"), ids.Count), _("确定"), _("取消"),
                    false, true, false, () => GuildLogic.KickMember(ids, MemberChangeCallback));
            }
            else if (_mode == Modes.ChangePresident)
            {
                // Only the first id is read, since a ChangePresident selection holds at most one.
                var id = _selectedIds[0];
                UIManager.Instance.ShowMessageBox(_("提示"), _("确定要转让团长吗？"), _("确定"), _("取消"),
                    false, true, false, () => GuildLogic.ChangePresident(id, MemberChangeCallback));
            }
        }

        private void OnItemPositionChangeClicked(Guid id, bool promote)
        {
            // Promote or revoke is sent at once with no confirmation box, and the result goes
            // through the same callback as kicks.
            GuildLogic.ManagePrivilege(id, promote, MemberChangeCallback);
        }

        private void MemberChangeCallback(GameErrorCode err)
        {
            if (err != GameErrorCode.NoError)
            {
                UIManager.Instance.ShowTipBox(GameManager.Instance.GetGameErrorCodeString(err), 2f);
                return;
            }

            // After a successful change the list stays in PositionChange only while the player can
            // still manage positions; every other case returns to View. Either way SetMode reloads
            // the rows with the current data.
            SetMode(_mode == Modes.PositionChange && GuildLogic.CanManagePosition() ? Modes.PositionChange : Modes.View);
            if (MemberChanged != null) MemberChanged();
        }

        private void OnQuitClicked()
        {
            // The confirm callback only sends the request; QuitCallback handles the reply.
            UIManager.Instance.ShowMessageBox(_("提示"), _("确定要退出战团吗？"), _("确定"), _("取消"),
                false, true, false, () => GuildLogic.QuitGuild(QuitCallback));
        }

        private void QuitCallback(GameErrorCode err)
        {
            if (err != GameErrorCode.NoError)
            {
                UIManager.Instance.ShowTipBox(GameManager.Instance.GetGameErrorCodeString(err), 2f);
                return;
            }

            // Leaving closes the whole parent screen by its Id, not just this list.
            UIManager.Instance.HideUI(_parent.Id);
        }
    }
}
