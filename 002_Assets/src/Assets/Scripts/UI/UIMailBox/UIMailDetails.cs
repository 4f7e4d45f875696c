/*
 * Fills the detail panel for one selected mail and handles its get-all, delete and close buttons.
 * UpdateData sets the labels and starts a read request for unread mail. For mail with attachments
 * it also chooses which buttons to show, converts the mail's pokemons, items, equipment and
 * non-zero money, exp and honor into a MailAttachment list, and starts a coroutine that replaces
 * the grid's entry objects. SetMailBox must run before entries are built or mail is deleted,
 * because both pass or use _mailBox. Claiming goes through MailLogic, and on success UpdateData
 * runs again so the panel reflects the mail's new state.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.UI.Tools;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Assets.Scripts.UI.UIMailBox
{
    class UIMailDetails : ExtendedMonoBehaviour
    {
        #region Internal Field

        #endregion

        #region Private Field
        /// <summary>
        /// The mail being shown. UpdateData sets it, and the button handlers and attachment
        /// callback read it.
        /// </summary>
        Mail _mail;
        /// <summary>
        /// Rebuilt on each UpdateData for mail with attachments. CoInstantiateAllAttarchment reads
        /// it by index to create one entry per element.
        /// </summary>
        List<MailAttachment> _attachmentList;
        /// <summary>
        /// The owning mail box. It supplies the icon texture dictionary, the mail list callback and
        /// WcieMails, and it is handed to every attachment entry.
        /// </summary>
        UIMailBox _mailBox;
        #endregion

        #region UIComponent
        public UISprite SprTran;
        public UILabel LblTittle;
        public UILabel LblContent;
        public UILabel LblSenderDate;
        /// <summary>
        /// Taken in Awake from the grid's parent, so that parent must carry a UIScrollView. It is
        /// reset to its origin after entries are built.
        /// </summary>
        UIScrollView _scrView;
        /// <summary>
        /// 当前页所有附件列表
        /// </summary>
        public UIGrid GrdAttarchment;
        public UIMailAttachmentEntry PfbAttachmentEntry;
        /// <summary>
        /// Entries created for the current mail, searched by the icon callback. It stays null until
        /// the first build finishes.
        /// </summary>
        List<UIMailAttachmentEntry> _mailAttachmentList;
        public UITable TblContent;
        public UIButton BtnGetAll;
        public UIButton BtnDelete;
        public UIButton BtnClose;
        public UISprite SprLeftArrow;
        public UISprite SprRightArrow;
        public UIPanel PnlAttachmentScrowView;
        #endregion

        void Awake()
        {
            UIEventListener.Get(SprTran.gameObject).onClick = sprTran_Click;
            UIEventListener.Get(BtnGetAll.gameObject).onClick = btnGetAll_Click;
            BtnGetAll.transform.FindChild("Label").GetComponent<UILabel>().text = _("全部领取");
            UIEventListener.Get(BtnDelete.gameObject).onClick = btnDelete_Click;
            UIEventListener.Get(BtnClose.gameObject).onClick = btnClose_Click;
            // The scroll view is found once here and reused on every rebuild.
            _scrView = GrdAttarchment.transform.parent.GetComponent<UIScrollView>();
        }

        internal void SetMailBox(UIMailBox data)
        {
            _mailBox = data;
        }

        /// <summary>
        /// Passing null stores null and returns before any label or button changes, so the previous
        /// mail's text stays on screen.
        /// </summary>
        internal void UpdateData(Mail pdata)
        {
            _mail = pdata;
            if (_mail == null)
                return;
            // The read request is started only for unread mail, so reopening a read mail sends
            // nothing. It runs without being awaited, and the labels below fill in immediately.
            if (!_mail.HasRead)
            {
                StartCoroutine(GameManager.Instance.MailLogic.CoReadMail(_mail));
            }
            LblTittle.text = _mail.Title;
            LblContent.text = _mail.Content;
            // Shows the sender, one space, then the send date as a four-digit year, month and day
            // joined by dashes.
            LblSenderDate.text = _mail.Sender + " " + _mail.SendTime.ToString("yyyy-MM-dd");
            // The attachment section is shown first; the else branch below hides it again for mail
            // without attachments.
            UITools.Instance.ShowGameObject(TblContent.transform.FindChild("sprAttartchment").gameObject);
            if (_mail.HasAttachment)
            {
                UITools.Instance.ShowGameObject(BtnGetAll.gameObject);
                //邮件有附件,判断附件领取情况
                if (_mail.HasGetAttachment)
                {
                    // Once the attachment has been claimed, get-all is shown but disabled and
                    // delete becomes available.
                    BtnGetAll.isEnabled = false;
                    UITools.Instance.ShowGameObject(BtnDelete.gameObject);
                }
                else
                {
                    // While the attachment is unclaimed, get-all is enabled and delete is hidden,
                    // which matches the check in btnDelete_Click.
                    BtnGetAll.isEnabled = true;
                    UITools.Instance.HideGameObject(BtnDelete.gameObject);
                }

                //生成附件信息
                _attachmentList = new List<MailAttachment>();
                //宠物信息
                if (_mail.Pokemons != null && _mail.Pokemons.Count > 0)
                {
                    // Each pokemon id adds one attachment with count 1, built from its cached
                    // template.
                    foreach (var item in _mail.Pokemons)
                    {
                        PokemonTemplate tmpTemplate = TemplateManager.Instance.FindTemplateFromCache<PokemonTemplate>(item);
                        MailAttachment tmpAttachment = new MailAttachment(tmpTemplate.PictureLittle, 1, tmpTemplate.Rarity, _mail.HasGetAttachment, tmpTemplate.Name, tmpTemplate.Description, MailAttachment.AttachmentType.Pokemon);
                        _attachmentList.Add(tmpAttachment);
                    }
                }
                //道具信息
                if (_mail.Items != null && _mail.Items.Count > 0)
                {
                    // Iterates the values of the Items collection; each carries a template id and
                    // a count, which is widened to ulong.
                    foreach (var item in _mail.Items.Values)
                    {
                        PokemonItemTemplate tmpTemplate = TemplateManager.Instance.FindTemplateFromCache<PokemonItemTemplate>(item.TemplateId);
                        MailAttachment tmpAttachment = new MailAttachment(tmpTemplate.Picture, (ulong)item.Count, tmpTemplate.Rarity, _mail.HasGetAttachment, tmpTemplate.Name, tmpTemplate.Discribe, MailAttachment.AttachmentType.Item);
                        _attachmentList.Add(tmpAttachment);
                    }
                }
                //装备信息
                if (_mail.PlayerEquipmentTemplates != null && _mail.PlayerEquipmentTemplates.Count > 0)
                {
                    // Each equipment template id adds one attachment with count 1.
                    foreach (var item in _mail.PlayerEquipmentTemplates)
                    {
                        PlayerEquipmentTemplate tmpTemplate = TemplateManager.Instance.FindTemplateFromCache<PlayerEquipmentTemplate>(item);
                        MailAttachment tmpAttachment = new MailAttachment(tmpTemplate.PictureSmall, 1, tmpTemplate.Rarity, _mail.HasGetAttachment, tmpTemplate.Name, tmpTemplate.Name, MailAttachment.AttachmentType.Equipment);
                        _attachmentList.Add(tmpAttachment);
                    }
                }
                //游戏币信息
                if (_mail.GameMoney != 0)
                {
                    // The icon is chosen from the amount by GetGameMoneyIcon; the name and
                    // description are the same localized text.
                    MailAttachment tmpAttachment = new MailAttachment(TemplateManager.GetGameMoneyIcon(_mail.GameMoney), _mail.GameMoney, 0, _mail.HasGetAttachment, _("金币"), _("金币"), MailAttachment.AttachmentType.GameMoney);
                    _attachmentList.Add(tmpAttachment);
                }
                //钻石信息
                if (_mail.RealMoney != 0)
                {
                    MailAttachment tmpAttachment = new MailAttachment(TemplateManager.GetRealMoneyIcon(_mail.RealMoney), _mail.RealMoney, 0, _mail.HasGetAttachment, _("钻石"), _("钻石"), MailAttachment.AttachmentType.RealMoney);
                    _attachmentList.Add(tmpAttachment);
                }
                //经验信息
                if (_mail.Exp != 0)
                {
                    // Exp has an empty icon key, so no loaded texture will match it in the icon
                    // callback.
                    MailAttachment tmpAttachment = new MailAttachment(string.Empty, _mail.Exp, 0, _mail.HasGetAttachment, _("经验"), _("经验"), MailAttachment.AttachmentType.Exp);
                    _attachmentList.Add(tmpAttachment);
                }
                //荣誉信息
                if (_mail.Honor != 0)
                {
                    // Honor uses a fixed icon key instead of a template lookup.
                    MailAttachment tmpAttachment = new MailAttachment("itempic0267", _mail.Honor, 0, _mail.HasGetAttachment, _("荣誉"), _("荣誉"), MailAttachment.AttachmentType.Honor);
                    _attachmentList.Add(tmpAttachment);
                }

                // The arrows are shown first, then hidden again when there are three or fewer
                // attachments. For example, two pokemons plus gold make 3 and hide them, while a
                // fourth attachment keeps them visible.
                UITools.Instance.ShowGameObject(SprLeftArrow.gameObject, SprRightArrow.gameObject);
                if (_attachmentList.Count <= 3)
                {
                    UITools.Instance.HideGameObject(SprLeftArrow.gameObject, SprRightArrow.gameObject);
                }

                // The grid is rebuilt in a coroutine, so its entries appear after UpdateData has
                // returned.
                StartCoroutine(CoCreateAttarchmentList());
            }
            else
            {
                UITools.Instance.HideGameObject(TblContent.transform.FindChild("sprAttartchment").gameObject);
                UITools.Instance.ShowGameObject(BtnDelete.gameObject);
                UITools.Instance.HideGameObject(BtnGetAll.gameObject);
            }
            // The table is repositioned after the attachment section has been shown or hidden, so
            // the layout follows the visibility change.
            TblContent.Reposition();
        }

        /// <summary>
        /// Old entries are destroyed before new ones are created, and the grid is repositioned only
        /// after every entry exists.
        /// </summary>
        IEnumerator CoCreateAttarchmentList()
        {
            yield return StartCoroutine(CoDestroyAttarchment());
            yield return StartCoroutine(CoInstantiateAllAttarchment());
            GrdAttarchment.Reposition();
        }

        IEnumerator CoInstantiateAllAttarchment()
        {
            _mailAttachmentList = new List<UIMailAttachmentEntry>();
            for (int i = 0; i < _attachmentList.Count; i++)
            {
                // If cloning the prefab fails, the loop logs and stops, leaving a partial list and
                // skipping the scroll reset below.
                UIMailAttachmentEntry tmpAttachmentEntry = Instantiate(PfbAttachmentEntry) as UIMailAttachmentEntry;
                if (tmpAttachmentEntry == null)
                {
                    DebugLog.LogDebug("[Debug] tmpAttachmentEntry is null.");
                    yield break;
                }
                // Assigning transform.parent keeps the world scale, so the local scale is reset to
                // one to make the entry match the grid.
                tmpAttachmentEntry.transform.parent = GrdAttarchment.transform;
                tmpAttachmentEntry.transform.localScale = Vector3.one;
                // The mail box is set before UpdateData on the entry.
                tmpAttachmentEntry.SetMailBox(_mailBox);
                tmpAttachmentEntry.UpdateData(_attachmentList[i]);
                _mailAttachmentList.Add(tmpAttachmentEntry);
            }
            //拖动条回到原点
            _scrView.transform.localPosition = Vector3.zero;
            // The transform and the panel clip offset are reset together, so the visible area
            // returns to the first entry.
            _scrView.panel.clipOffset = Vector2.zero;
        }

        IEnumerator CoDestroyAttarchment()
        {
            // DestroyImmediate removes the old entries at once, so the following instantiation and
            // grid Reposition never see them. A deferred Destroy would leave them in place until
            // the end of the frame.
            UIMailAttachmentEntry[] tmpEmtries = GrdAttarchment.GetComponentsInChildren<UIMailAttachmentEntry>();
            foreach (var item in tmpEmtries)
            {
                DestroyImmediate(item.gameObject);
            }
            yield break;
        }

        /// <summary>
        /// Called with an asset id whose texture is ready; every current entry whose attachment
        /// icon equals that id gets the texture. The id must already be a key in the mail box's
        /// MailIconDict.
        /// </summary>
        internal void TranverseEquipmentItemListSetIconCallback(string assetId)
        {
            if (_mailAttachmentList == null)
            {
                DebugLog.LogDebug("[Debug] mailAttachmentList is null.");
                return;
            }
            foreach (var item in _mailAttachmentList)
            {
                if (item.MailAttachmentData != null && item.MailAttachmentData.Icon == assetId)
                {
                    item.TexIcon.mainTexture = _mailBox.MailIconDict[assetId];
                }
            }
        }

        void btnGetAll_Click(GameObject pbutton)
        {
            // The local CanGetAttachment check runs first, and the server request starts only when
            // that check returns Success.
            GameErrorCode gec = GameManager.Instance.MailLogic.CanGetAttachment(_mail);
            if (gec == GameErrorCode.Success)
            {
                StartCoroutine(GameManager.Instance.MailLogic.CoGetMailAttachments(_mail, GetAttachmentCallback));
            }
            else
            {
                ProcessErrorCode(gec);
            }
        }

        /// <summary>
        /// Two codes open a message box, a full depot shows a specific two-second tip, and any
        /// other code shows its generic error string as a tip.
        /// </summary>
        void ProcessErrorCode(GameErrorCode gec)
        {
            if (gec == GameErrorCode.HasGotMailAttachment)
            {
                UIManager.Instance.ShowMessageBox(_("领取附件"), _("附件已领取，不能重复领取"), _("确定"), _(string.Empty), true, true,
                    false, null, null);
            }
            else if (gec == GameErrorCode.MailAttachmentNotFound)
            {
                UIManager.Instance.ShowMessageBox(_("领取附件"), _("附件未找到"), _("确定"), _(string.Empty), true, true,
                    false, null, null);
            }
            else if (gec == GameErrorCode.DepotIsFull)
            {
                UIManager.Instance.ShowTipBox(_("宠物包裹已满，请先清理宠物包裹再领取"), 2.0f);
            }
            else
            {
                UIManager.Instance.ShowTipBox(GameManager.Instance.GetGameErrorCodeString(gec), 2.0f);
            }
        }

        void GetAttachmentCallback(GameErrorCode errorCode)
        {
            if (errorCode == GameErrorCode.Success)
            {
                // On success the same mail is shown again, so the buttons and entries are rebuilt
                // from its current state.
                UpdateData(_mail);
            }
            else
            {
                ProcessErrorCode(errorCode);
            }
        }
        void btnDelete_Click(GameObject pbutton)
        {
            // Mail with an unclaimed attachment cannot be deleted; the user gets a message box
            // instead.
            if (_mail.HasAttachment && !_mail.HasGetAttachment)
            {
                UIManager.Instance.ShowMessageBox(_("删除邮件"), _("未领取附件，无法删除"), _("确定"), _(string.Empty), true, true,
                    false, null, null);
                return;
            }
            StartCoroutine(CoDeleteMail());
        }
        
        /// <summary>
        /// Waits for the server delete, which also receives the mail box's list callback. On
        /// success it reinitializes WcieMails with the current player's mail count and closes the
        /// panel; on failure it shows the error string.
        /// </summary>
        IEnumerator CoDeleteMail()
        {
            var co = StartCoroutine<GameErrorCode>(GameManager.Instance.MailLogic.CoDeleteMailToServer(_mail,_mailBox.MailListCallback));
            yield return co.ActualCoroutine;
            if (co.ReturnValue != GameErrorCode.Success)
            {
                UIManager.Instance.ShowTipBox(string.Format(_("{0}"), GameManager.Instance.GetGameErrorCodeString(co.ReturnValue)), 2.0f);
            }
            else
            {
                UIManager.Instance.ShowTipBox(_("删除成功"), 2.0f);
                _mailBox.WcieMails.Init(ClientApplication.Instance.CurrentPlayer.Mails.Count);
                btnClose_Click(BtnClose.gameObject);
            }
        }

        /// <summary>
        /// Closing only hides the panel; its data stays until the next UpdateData.
        /// </summary>
        void btnClose_Click(GameObject pbutton)
        {
            UITools.Instance.HideGameObject(gameObject);
        }

        void sprTran_Click(GameObject go)
        {
            // A click on SprTran closes the panel the same way as the close button.
            btnClose_Click(SprTran.gameObject);
        }
    }
}
