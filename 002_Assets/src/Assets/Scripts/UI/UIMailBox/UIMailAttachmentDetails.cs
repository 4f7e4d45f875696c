/*
 * Detail popup for one mail attachment, showing its icon, count, rarity frame, star strip, name
 * and description. UIMailAttachmentEntry shows this panel on click and passes its attachment to
 * UpdateData. SetMailBox must be called first, because UpdateData loads the icon through the
 * stored mail box and its detail box callback. The exit button only hides the panel.
 */
using Assets.Scripts.UI.Tools;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using UnityEngine;

namespace Assets.Scripts.UI.UIMailBox
{
    class UIMailAttachmentDetails : ExtendedMonoBehaviour
    {
        #region 自定义属性/字段

        private UIMailBox _mailBox;

        #endregion

        #region 设计师字段

        public UITexture TexIcon;

        public UISprite SprIconBg;

        public UISprite SprFrame;

        public UITexture TexFrame;

        public UILabel LblNum;

        public UISprite SprStar;

        public UILabel LblName;

        public UILabel LblDescription;

        public UIButton BtnExit;

        #endregion
        #region 自定义属性/字段

        private MailAttachment MailAttachmentData { get; set; }
        #endregion

        #region Unity 回调
        private void Awake()
        {
            UIEventListener.Get(BtnExit.gameObject).onClick = BtnExit_Click;
        }
        #endregion

        #region 自定义回调
        internal void SetMailBox(UIMailBox data)

        {
            // The mail box is stored for loading icons through it later.
            _mailBox = data;
        }
        #endregion


        #region 自定义方法

        internal void UpdateData(MailAttachment pmailattachment)
        {
            // A null attachment is still stored, and the panel keeps whatever it showed before.
            MailAttachmentData = pmailattachment;
            /*数据为空直接返回*/
            if (MailAttachmentData == null) { return; }
            // Every optional part is hidden first, so a reused panel shows only what the current
            // attachment turns back on.
            UITools.Instance.HideGameObject(LblNum.gameObject, SprIconBg.gameObject, SprFrame.gameObject, TexFrame.gameObject, SprStar.gameObject);

            /*数量大于1时显示*/
            if (MailAttachmentData.Count > 1)
            {
                UITools.Instance.ShowGameObject(LblNum.gameObject);
                // A count of 1 shows no label, and 5 shows the formatted count.
                LblNum.text = string.Format(_("×{0}"), MailAttachmentData.Count);
            }
            /*设置稀有度颜色*/
            if (MailAttachmentData.Rarity > 0)
            {
                /*精灵类型颜色*/
                if (MailAttachmentData.EnmAttachmentType == MailAttachment.AttachmentType.Pokemon)
                {
                    // With rarity above 0, Pokemon and Item attachments get a rarity frame, and
                    // Equipment also gets a rarity background. Any other type with rarity above 0
                    // ends up with no frame at all.
                    SetFrameColor(MailAttachmentData.Rarity);
                }
                /*装备类型颜色*/
                else if (MailAttachmentData.EnmAttachmentType == MailAttachment.AttachmentType.Equipment)
                {
                    SetFrameColor(MailAttachmentData.Rarity);
                    /*稀有度背景*/
                    UITools.Instance.ShowGameObject(SprIconBg.gameObject);
                    SpriteTools.Instance.SetIconBGByRarity(SprIconBg, MailAttachmentData.Rarity);
                }
                /*道具类型颜色*/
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

            /*精灵添加稀有度星星*/
            if (MailAttachmentData.EnmAttachmentType == MailAttachment.AttachmentType.Pokemon)
            {
                UITools.Instance.ShowGameObject(SprStar.gameObject);
                // Each rarity point adds 29 units of star width, so rarity 3 gives 87. A Pokemon
                // with rarity 0 still activates the stars but at width 0.
                SprStar.width = 29 * MailAttachmentData.Rarity;
            }

            LblName.text = MailAttachmentData.Name;
            LblDescription.text = MailAttachmentData.Description;
            _mailBox.SetIconByAssetId(TexIcon, MailAttachmentData.Icon, _mailBox.DetailBox.TranverseEquipmentItemListSetIconCallback);
        }

        private void BtnExit_Click(GameObject go)
        {
            /*关闭面板*/
            UITools.Instance.HideGameObject(gameObject);
        }
        /// <summary>
        /// Rarity 6 shows the sprite frame, and every other value shows the texture frame tinted by
        /// SpriteTools. Both are hidden first, so only one remains.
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
