/*
 * Sets the battle power a player needs to join the guild. ResetForm fills the input with the
 * guild's current JoinInFightPointLimit. Confirm parses the text as an unsigned whole number and
 * sends it through GuildLogic.ChangeJoinPrerequsite, and the callback closes the popup only on
 * success.
 */
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.UI.Guild
{
    /// <summary>
    /// The manage popup's join prerequisite popup: sets the battle power a player needs to join the guild.
    /// </summary>
    public class JoinPrerequsitePopup : ExtendedMonoBehaviour
    {
        private UIInput _txtFightPoint;

        public void InitializeComponents()
        {
            transform.Find("Content/lblTitle").GetComponent<UILabel>().text = _("加入条件");

            _txtFightPoint = transform.Find("Content/txtFightPoint").GetComponent<UIInput>();
            _txtFightPoint.defaultText = _("点击输入加入所需战力");

            var btnConfirm = transform.Find("Content/btnConfirm").GetComponent<UIButton>();
            btnConfirm.onClick.Add(new EventDelegate(OnConfirmClicked));
            btnConfirm.transform.Find("Label").GetComponent<UILabel>().text = _("确定");

            transform.Find("Window/btnClose").GetComponent<UIButton>().onClick.Add(new EventDelegate(CloseWindow));
        }

        public void ResetForm()
        {
            // Overwrites any unsent text with the limit the guild holds now.
            _txtFightPoint.value = GameManager.Instance.GuildLogic.MyGuild.JoinInFightPointLimit.ToString();
        }

        public void CloseWindow()
        {
            gameObject.SetActive(false);
        }

        private void OnConfirmClicked()
        {
            uint limit;
            // Trim removes surrounding spaces, so " 5000 " gives 5000. Empty text, negative
            // numbers, decimals and values above uint.MaxValue fail, and nothing is sent.
            if (!uint.TryParse(_txtFightPoint.value.Trim(), out limit))
            {
                UIManager.Instance.ShowTipBox(_("请输入数字"), 2f);
                return;
            }

            GameManager.Instance.GuildLogic.ChangeJoinPrerequsite(limit, ChangeCallback);
        }

        private void ChangeCallback(GameErrorCode err)
        {
            if (err != GameErrorCode.NoError)
            {
                UIManager.Instance.ShowTipBox(GameManager.Instance.GetGameErrorCodeString(err), 2f);
                return;
            }

            // On an error the popup stays open with the typed value, so the player can retry.
            CloseWindow();
            UIManager.Instance.ShowTipBox(_("加入条件已修改"), 2f);
        }
    }
}
