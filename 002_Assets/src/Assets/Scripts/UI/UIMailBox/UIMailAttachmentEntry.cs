/*
 * One attachment cell in a mail's attachment list, with the same icon, count and rarity frame
 * rules as the detail panel plus a collected marker. UpdateData hides the optional parts and then
 * turns them on from the attachment. A click shows the mail box's detail panel and hands it this
 * cell's attachment. SetMailBox must be called before UpdateData or a click, because both go
 * through the stored mail box.
 */
using Assets.Scripts.UI.Tools;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;

namespace Assets.Scripts.UI.UIMailBox
{
    class UIMailAttachmentEntry : ExtendedMonoBehaviour
    {
        #region 字段

        private UIMailBox _mailBox;

        #endregion

        #region 设计师字段

        public UISprite SprIconBg;
        public UITexture TexIcon;
        public UISprite SprGot;
        public UILabel LblNum;
        public UISprite SprFrame;
        public UITexture TexFrame;

        #endregion

        #region 属性
        /// <summary>
        /// Kept so that a click can pass the same attachment to the detail panel.
        /// </summary>
        internal MailAttachment MailAttachmentData { get; private set; }
        #endregion

        #region 方法

        internal void SetMailBox(UIMailBox data)
        {
            _mailBox = data;
        }
        internal void UpdateData(MailAttachment pmailattachment)
        {
            MailAttachmentData = pmailattachment;
            /*数据为空直接返回*/
            if (MailAttachmentData == null) { return; }

            // Every optional part is hidden first, so a reused cell shows nothing from its
            // previous attachment.
            UITools.Instance.HideGameObject(LblNum.gameObject, SprGot.gameObject, SprIconBg.gameObject, SprFrame.gameObject, TexFrame.gameObject);

            /*数量大于1时显示*/
            if (MailAttachmentData.Count > 1)
            {
                UITools.Instance.ShowGameObject(LblNum.gameObject);
                LblNum.text = string.Format(_("×{0}"), MailAttachmentData.Count);
            }
            /*显示已领取状态*/
            if (MailAttachmentData.HasGot)
            {
                // The collected marker is added on top of the icon without changing the frame.
                UITools.Instance.ShowGameObject(SprGot.gameObject);
            }
            /*设置稀有度颜色*/
            if (MailAttachmentData.Rarity > 0)
            {
                if (MailAttachmentData.EnmAttachmentType == MailAttachment.AttachmentType.Pokemon)
                {
                    // With rarity above 0, only the Pokemon, Equipment and Item types get a frame,
                    // and Equipment also gets a rarity background.
                    SetFrameColor(MailAttachmentData.Rarity);
                }
                else if (MailAttachmentData.EnmAttachmentType == MailAttachment.AttachmentType.Equipment)
                {
                    SetFrameColor(MailAttachmentData.Rarity);
                    UITools.Instance.ShowGameObject(SprIconBg.gameObject);
                    SpriteTools.Instance.SetIconBGByRarity(SprIconBg, MailAttachmentData.Rarity);
                }
                else if (MailAttachmentData.EnmAttachmentType == MailAttachment.AttachmentType.Item)
                {
                    SetFrameColor(MailAttachmentData.Rarity);
                }
            }
            else
            {
                // Rarity 0 falls back to the plain sprite frame.
                UITools.Instance.ShowGameObject(SprFrame.gameObject);
            }

            _mailBox.SetIconByAssetId(TexIcon, MailAttachmentData.Icon, _mailBox.DetailBox.TranverseEquipmentItemListSetIconCallback);
        }
        /// <summary>
        /// The panel is activated before it is filled, and a null attachment leaves its previous
        /// content in place.
        /// </summary>
        private void OnClick()
        {
            /*显示附件详情面板*/
            UITools.Instance.ShowGameObject(_mailBox.MailAttachmentDetails.gameObject);
            _mailBox.MailAttachmentDetails.UpdateData(MailAttachmentData);
        }
        /// <summary>
        /// Rarity 6 shows the sprite frame, and every other value shows the texture frame tinted by
        /// SpriteTools.
        /// </summary>
        private void SetFrameColor(byte prarity)
        {
            UITools.Instance.HideGameObject(TexFrame.gameObject, SprFrame.gameObject);
            if (prarity == 6)
            {
                UITools.Instance.ShowGameObject(SprFrame.gameObject);
            }
            else
            {
                UITools.Instance.ShowGameObject(TexFrame.gameObject);
                SpriteTools.Instance.SetTextureColorByRarity(TexFrame, prarity);
            }
        }
        #endregion
    }
}
