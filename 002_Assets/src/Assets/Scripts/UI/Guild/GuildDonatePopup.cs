/*
 * Popup for donating to the guild. InitializeComponents finds the labels and wires the buttons
 * once. ResetForm fills in the diamond cost, the contribution gained, the donations left today and
 * the player's contribution from the guild logic and the current player. Donating goes through the
 * guild logic. On NoError the form is refilled, GuildInfoChanged is raised and a tip names the
 * contribution gained; any error only shows a tip.
 */
using System;

using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.UI.Guild
{
    /// <summary>
    /// The guild screen's donate popup: shows what a donation costs and gives, and donates.
    /// </summary>
    public class GuildDonatePopup : ExtendedMonoBehaviour
    {
        private UILabel _lblConsume;
        private UILabel _lblAward;
        private UILabel _lblCountLeft;
        private UILabel _lblMyContribution;

        /// <summary>Raised after a donation changed the guild's and the player's contribution.</summary>
        public event Action GuildInfoChanged;

        public void InitializeComponents()
        {
            transform.Find("Content/lblTitle").GetComponent<UILabel>().text = _("捐献资金");

            _lblConsume = transform.Find("Content/lblConsume").GetComponent<UILabel>();
            _lblAward = transform.Find("Content/lblAward").GetComponent<UILabel>();
            _lblCountLeft = transform.Find("Content/lblCountLeft").GetComponent<UILabel>();
            _lblMyContribution = transform.Find("Content/lblMyContribution").GetComponent<UILabel>();

            var btnDonate = transform.Find("Content/btnDonate").GetComponent<UIButton>();
            btnDonate.onClick.Add(new EventDelegate(OnDonateClicked));
            btnDonate.transform.Find("Label").GetComponent<UILabel>().text = _("捐献");

            transform.Find("Window/btnClose").GetComponent<UIButton>().onClick.Add(new EventDelegate(CloseWindow));
        }

        public void ResetForm()
        {
            var guildLogic = GameManager.Instance.GuildLogic;

            _lblConsume.text = string.Format(_("捐献消耗{0}钻石"), guildLogic.GetDonateConsume());
            _lblAward.text = string.Format(_("捐献获得{0}点贡献"), guildLogic.GetDonatePointCountByDonation());
            // A negative count from the guild logic is shown as 0, e.g. -1 displays "今日剩余捐献次数:0".
            _lblCountLeft.text = string.Format(_("今日剩余捐献次数:{0}"), Math.Max(0, guildLogic.GetDailyDonationCountLeft()));
            // The contribution comes from the current player, not from the guild logic.
            _lblMyContribution.text = string.Format(_("我的贡献:{0}"), ClientApplication.Instance.CurrentPlayer.GuildContribution);
        }

        public void CloseWindow()
        {
            gameObject.SetActive(false);
        }

        private void OnDonateClicked()
        {
            GameManager.Instance.GuildLogic.Donate(DonateCallback);
        }

        private void DonateCallback(GameErrorCode err)
        {
            if (err != GameErrorCode.NoError)
            {
                UIManager.Instance.ShowTipBox(GameManager.Instance.GetGameErrorCodeString(err), 2f);
                return;
            }

            // The change result is read before refilling the form and raising the event; a null
            // result shows 0 contribution in the tip.
            var result = GameManager.Instance.GuildLogic.GetLastDonationChangeResult();
            // Refilling after success shows the new count left and the player's contribution
            // without reopening the popup.
            ResetForm();
            if (GuildInfoChanged != null) GuildInfoChanged();
            UIManager.Instance.ShowTipBox(string.Format(_("捐献成功，获得了{0}点战团贡献"), result != null ? result.MyContributeAddend : 0), 2f);
        }
    }
}
