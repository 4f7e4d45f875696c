/*
 * Popup holding two child popups, join prerequisites and announcement. InitializeComponents must
 * run once: it initialises both children and wires the two buttons that open them, plus the close
 * button. ResetForm closes both children. Each open handler activates its child and then calls the
 * child's ResetForm, so the child's form is refilled every time it opens.
 */
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;

namespace Assets.Scripts.UI.Guild
{
    /// <summary>
    /// The guild screen's manage popup (president only): opens the join prerequisite and the announcement popups under it.
    /// </summary>
    public class GuildManagePopup : ExtendedMonoBehaviour
    {
        private JoinPrerequsitePopup _joinPrerequsitePopup;
        private AnnouncementPopup _announcementPopup;

        public void InitializeComponents()
        {
            transform.Find("Content/lblTitle").GetComponent<UILabel>().text = _("战团管理");

            _joinPrerequsitePopup = transform.Find("JoinPrerequsitePopup").GetComponent<JoinPrerequsitePopup>();
            _joinPrerequsitePopup.InitializeComponents();
            _announcementPopup = transform.Find("AnnouncementPopup").GetComponent<AnnouncementPopup>();
            _announcementPopup.InitializeComponents();

            var btn = transform.Find("Content/btnJoinPrerequsite").GetComponent<UIButton>();
            btn.onClick.Add(new EventDelegate(OnJoinPrerequsiteClicked));
            btn.transform.Find("Label").GetComponent<UILabel>().text = _("加入条件");

            btn = transform.Find("Content/btnAnnouncement").GetComponent<UIButton>();
            btn.onClick.Add(new EventDelegate(OnAnnouncementClicked));
            btn.transform.Find("Label").GetComponent<UILabel>().text = _("编辑公告");

            transform.Find("Window/btnClose").GetComponent<UIButton>().onClick.Add(new EventDelegate(CloseWindow));
        }

        public void ResetForm()
        {
            // Closing the children here means reopening the manage popup shows neither child on
            // top.
            _joinPrerequsitePopup.CloseWindow();
            _announcementPopup.CloseWindow();
        }

        public void CloseWindow()
        {
            gameObject.SetActive(false);
        }

        private void OnJoinPrerequsiteClicked()
        {
            // Activate first, then ResetForm, so the child's content is refreshed on each open
            // instead of kept from the last one.
            _joinPrerequsitePopup.gameObject.SetActive(true);
            _joinPrerequsitePopup.ResetForm();
        }

        private void OnAnnouncementClicked()
        {
            _announcementPopup.gameObject.SetActive(true);
            _announcementPopup.ResetForm();
        }
    }
}
