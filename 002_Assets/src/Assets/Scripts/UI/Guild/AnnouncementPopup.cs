/*
 * Popup for editing the guild announcement. InitializeComponents must run once before use, and
 * ResetForm loads the guild's current Title into the input. Confirming sends the trimmed text to
 * the guild logic. Only a NoError reply closes the window, raises AnnouncementChanged and shows a
 * tip; any error is shown as a tip and the popup stays open.
 */
using System;

using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.UI.Guild
{
    /// <summary>
    /// The manage popup's announcement popup: edits the guild's announcement.
    /// </summary>
    public class AnnouncementPopup : ExtendedMonoBehaviour
    {
        private UIInput _txtAnnouncement;

        /// <summary>Raised after the guild's announcement was changed.</summary>
        public event Action AnnouncementChanged;

        public void InitializeComponents()
        {
            transform.Find("Content/lblTitle").GetComponent<UILabel>().text = _("编辑公告");

            _txtAnnouncement = transform.Find("Content/txtAnnouncement").GetComponent<UIInput>();
            _txtAnnouncement.defaultText = _("点击输入战团公告");

            var btnConfirm = transform.Find("Content/btnConfirm").GetComponent<UIButton>();
            btnConfirm.onClick.Add(new EventDelegate(OnConfirmClicked));
            btnConfirm.transform.Find("Label").GetComponent<UILabel>().text = _("确定");

            transform.Find("Window/btnClose").GetComponent<UIButton>().onClick.Add(new EventDelegate(CloseWindow));
        }

        public void ResetForm()
        {
            // A null Title becomes an empty string, so the input shows its default prompt text.
            _txtAnnouncement.value = GameManager.Instance.GuildLogic.MyGuild.Title ?? string.Empty;
        }

        public void CloseWindow()
        {
            gameObject.SetActive(false);
        }

        private void OnConfirmClicked()
        {
            // Leading and trailing whitespace is dropped, so an all-blank entry is sent as an
            // empty string.
            GameManager.Instance.GuildLogic.EditAnnouncement(_txtAnnouncement.value.Trim(), EditCallback);
        }

        private void EditCallback(GameErrorCode err)
        {
            // On error the window stays open with the typed text, so the player can retry.
            if (err != GameErrorCode.NoError)
            {
                UIManager.Instance.ShowTipBox(GameManager.Instance.GetGameErrorCodeString(err), 2f);
                return;
            }

            CloseWindow();
            // The event is raised after closing, so listeners see the popup already hidden.
            if (AnnouncementChanged != null) AnnouncementChanged();
            UIManager.Instance.ShowTipBox(_("公告已修改"), 2f);
        }
    }
}
