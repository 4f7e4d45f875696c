/*
 * Drives one row in the mail list for one mail. UpdateData stores the mail and sets the red point,
 * the icon, box or envelope picture, the labels and the auto-delete tip. UpdateMail refreshes only
 * the red point and the tip after the mail's state changes. A click shows the mail box's detail
 * panel and fills it with this row's mail, and SetIcon applies a texture that was loaded
 * elsewhere.
 */
using Assets.Scripts.UI.Tools;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.UI.UIMailBox
{
    /// <summary>
    /// 邮件条目类，每一个GameObject表示收到的一封邮件
    /// </summary>
    class UIMailEntry : ExtendedMonoBehaviour
    {

        #region Private Field
        /// <summary>
        /// Set by UpdateData; UpdateMail and OnClick read it, so UpdateData must run first.
        /// </summary>
        Mail _mail;
        UIMailBox _mailBox;
        #endregion

        #region UIComponent
        public UITexture TexIcon;
        public UISprite SprBoxOrEnvelope;
        public UISprite SprRedPoint;
        public UILabel LblName;
        public UILabel LblSender;
        public UILabel LblDate;
        public UILabel LblDeleteAfter7Day;
        #endregion
      
        void Awake()
        {
            // The public field is replaced here by a lookup of the child named lblDeleteAfter7Day,
            // which must exist. The label shows every day count, not only seven.
            LblDeleteAfter7Day = transform.FindChild("lblDeleteAfter7Day").GetComponent<UILabel>();

        }

        internal void SetMailBox(UIMailBox data)
        {
            _mailBox = data;
        }

        internal void UpdateMail()
        {
            UpdateRedPoint();
            UpdateAutoDeleteMailTip();
        }

        internal void UpdateData(Mail pdata)
        {
            _mail = pdata;
            UpdateRedPoint();
            if (_mail.HasAttachment)
            {
                //附件条目为1时是图标，否则是箱子
                if(_mail.AttachmentCount==1)
                {
                    UITools.Instance.HideGameObject(SprBoxOrEnvelope.gameObject);
                    UITools.Instance.ShowGameObject(TexIcon.gameObject);
                }
                else
                {
                    UITools.Instance.ShowGameObject(SprBoxOrEnvelope.gameObject);
                    SprBoxOrEnvelope.spriteName = "box";
                    UITools.Instance.HideGameObject(TexIcon.gameObject);
                }
            }
            else
            {
                //信封图标
                UITools.Instance.ShowGameObject(SprBoxOrEnvelope.gameObject);
                SprBoxOrEnvelope.spriteName = "envelope";
                UITools.Instance.HideGameObject(TexIcon.gameObject);
            }
            LblName.text = _mail.Title;
            LblDate.text = _mail.SendTime.ToString("yyyy-MM-dd");
            LblSender.text = _("发件人：") + pdata.Sender;
            UpdateAutoDeleteMailTip();
        }


        /// <summary>
        /// The days count is chosen by state: 3 after the attachment is claimed, 15 while it is
        /// unclaimed, and for mail without attachments 3 once read and 7 while unread. For example,
        /// unread plain mail gets 七 in the localized text.
        /// </summary>
        void UpdateAutoDeleteMailTip()
        {


            string str;
            if (_mail.HasAttachment)
            {
                //有附件
                str = _mail.HasGetAttachment ? "三" : "十五";
            }
            else
            {
                str = _mail.HasRead ? "三" : "七";
            }
            LblDeleteAfter7Day.text = string.Format(_("{0}天后系统自动删除"),str);


        }
        /// <summary>
        /// The red point marks pending action: an unclaimed attachment, or unread status when the
        /// mail has no attachment. Read status is ignored for mail with attachments.
        /// </summary>
        void UpdateRedPoint()
        {
            if (_mail.HasAttachment)
            {
                //有附件
                if (_mail.HasGetAttachment)
                {
                    UITools.Instance.HideGameObject(SprRedPoint.gameObject);
                }
                else
                {
                    UITools.Instance.ShowGameObject(SprRedPoint.gameObject);
                }
            }
            else
            {
                //没附件，判断阅读状态
                if (_mail.HasRead)
                {
                    UITools.Instance.HideGameObject(SprRedPoint.gameObject);
                }
                else
                {
                    UITools.Instance.ShowGameObject(SprRedPoint.gameObject);
                }
            }
        }

        /// <summary>
        /// The detail box is shown first and then filled with this mail.
        /// </summary>
        void OnClick()
        {
            _mailBox.ShowDetailBox(this);
            _mailBox.DetailBox.UpdateData(_mail);
        }

        /// <summary>
        /// The texture is applied as given; this row does not check which asset it came from.
        /// </summary>
        internal void SetIcon(UnityEngine.Texture2D tex)
        {
            TexIcon.mainTexture = tex;
        }
    }
}
