/*
 * Runs a mailbox screen that asks the mail logic for the player's mails when it loads, then sizes
 * a wrap-content list to the mail count. The list reuses a fixed set of entry cells and raises an
 * update event that binds each cell to a mail by index. Icons for mails with one attachment load
 * asynchronously and are cached by asset id in MailIconDict, which is released when the screen is
 * destroyed. The claim-all and delete-all buttons run server coroutines and re-size the list when
 * they succeed. ShowDetailBox records the chosen entry, so later mail-state events refresh that
 * entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.UI.NGuiExtend;
using Assets.Scripts.UI.Tools;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Assets.Scripts.UI.UIMailBox
{
    class UIMailBox : UIBase
    {
        public UIButton BtnExit;
        public UIMailDetails DetailBox;
        public UIWrapContentItemExt WcieMails;

        /// <summary>
        /// Filled once in Awake from the entry cells under WcieMails. It is indexed by the cell
        /// index from ItemUpdateEvent, so its order has to match the wrap list's cell order.
        /// </summary>
        private List<UIMailEntry> _mailItemList;
        /// <summary>
        /// Set only by ShowDetailBox. UpdateMail calls into it whenever the mail state changes.
        /// </summary>
        private UIMailEntry _selectedMailItem;

        public UIButton BtnDeleteAllMail;
        public UIButton BtnGetAllMail;
        public UIMailAttachmentDetails MailAttachmentDetails;

        /// <summary>
        /// Texture cache keyed by asset id. A null value means a load for that id was started by
        /// SetIconByAssetId and has not finished yet.
        /// </summary>
        internal Dictionary<string, Texture2D> MailIconDict = new Dictionary<string, Texture2D>();

        #region Load Icon

        /// <summary>
        /// The first request for an id stores a null placeholder and starts the load. Any later
        /// request assigns whatever the cache holds. A second call made while the first load is
        /// still pending therefore assigns null and never invokes its callback.
        /// </summary>
        internal void SetIconByAssetId(UITexture asseTexture, string assetId, Action<string> callback = null)
        {
            if (!MailIconDict.ContainsKey(assetId))
            {
                MailIconDict.Add(assetId, null);
                StartCoroutine(CoLoadIconAndPutinDict(asseTexture, assetId, callback));
            }
            else
            {
                asseTexture.mainTexture = MailIconDict[assetId];
            }
        }

        private IEnumerator CoLoadIconAndPutinDict(UITexture asseTexture, string assetId, Action<string> callback = null)
        {
            // Clears the texture at once, so a reused widget does not keep showing its previous
            // icon while the new one loads.
            asseTexture.mainTexture = null;

            yield return StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, string>(assetId, (id, o, v, result, data) =>
            {
                MailIconDict[assetId] = o;
                asseTexture.mainTexture = MailIconDict[assetId];
            }));

            // Runs only after the resource coroutine has finished, which is after the texture was
            // stored and assigned.
            if (callback != null)
                callback(assetId);
        }

        #endregion

        private void Awake()
        {
            // Wires the buttons and gives every entry cell and both detail panels a back-reference
            // to this mailbox, so they can use its shared icon cache.
            UIEventListener.Get(BtnExit.gameObject).onClick = btnExit_Click;
            UIEventListener.Get(BtnDeleteAllMail.gameObject).onClick = BtnDeleteAllMail_Click;
            BtnDeleteAllMail.transform.FindChild("Label").GetComponent<UILabel>().text = _("删除已读邮件");
            UIEventListener.Get(BtnGetAllMail.gameObject).onClick = BtnGetAllMail_Click;
            BtnGetAllMail.transform.FindChild("Label").GetComponent<UILabel>().text = _("全部领取");

            var mailItems = WcieMails.GetComponentsInChildren<UIMailEntry>();
            _mailItemList = new List<UIMailEntry>(mailItems);
            foreach (UIMailEntry mailItem in _mailItemList)
            {
                mailItem.SetMailBox(this);
            }

            DetailBox.SetMailBox(this);
            MailAttachmentDetails.SetMailBox(this);
        }

        public override bool NeedMainMenuMask
        {
            get { return true; }
        }

        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            // Empties the list before the request, so no stale rows show. MailListCallback later
            // sets the real count.
            WcieMails.Init(0);
            yield return StartCoroutine(CoGetMailList());
        }

        protected override void InitializeComponents()
        {
            UITools.Instance.HideGameObject(DetailBox.gameObject, MailAttachmentDetails.gameObject);
        }

        protected override void OnStartInternal(IUIParameter param)
        {
            EventCenter.LogicEvents.MailStateChanged += UpdateMail;
        }

        protected override void OnEnableInternal()
        {
            WcieMails.ItemUpdateEvent += wcieMails_ItemUpdateEvent;
        }

        protected override void OnDisableInternal()
        {
            WcieMails.ItemUpdateEvent -= wcieMails_ItemUpdateEvent;
        }

        protected override void OnDestroyInternal()
        { 
            EventCenter.LogicEvents.MailStateChanged -= UpdateMail;

            // Hands every cached texture to the resource manager, including null placeholders from
            // loads that had not finished, then empties the cache.
            if (MailIconDict != null && MailIconDict.Count > 0)
            {
                for (var i = 0; i < MailIconDict.Count; i++)
                {
                    var ele = MailIconDict.ElementAt(i);

                    var texture = ele.Value;
                    MailIconDict[ele.Key] = null;

                    ResourceManager.Instance.DestroyCachedResource(texture);
                }

                MailIconDict.Clear();
            }
        }

        private IEnumerator CoGetMailList()
        {
            // On failure this shows the error text for four seconds and cancels the screen load.
            var co = StartCoroutine<GameErrorCode>(GameManager.Instance.MailLogic.CoMailListToServer(MailListCallback));

            yield return co.ActualCoroutine;

            if (co.ReturnValue == GameErrorCode.Success) { }
            else
            {
                Manager.ShowTipBox(string.Format(_("{0}"), GameLogic.GetGameErrorCodeString(co.ReturnValue)), 4f);
                CancelLoad();
                yield break;
            }
        }

        private void UpdateMail()
        {
            _selectedMailItem.UpdateMail();
        }

        internal void MailListCallback()
        {
            // Re-sizing the list makes it raise ItemUpdateEvent for its visible cells, and those
            // events fill the cells from the player's mail list.
            WcieMails.Init(ClientApplication.Instance.CurrentPlayer.Mails.Count);
        }

        private void wcieMails_ItemUpdateEvent(int pcellindex, int pitemindex)
        {
            // An item index of -1 means this cell is not currently mapped to a mail.
            if (pitemindex == -1)
                return;

            if (_mailItemList == null)
                return;

            _mailItemList[pcellindex].UpdateData(ClientApplication.Instance.CurrentPlayer.Mails[pitemindex]);

            var mail = ClientApplication.Instance.CurrentPlayer.Mails[pitemindex];
            // Only mails with exactly one attachment get an icon load. The coroutine starts only
            // while the object is active, because Unity cannot start coroutines on an inactive
            // object.
            if (mail.HasAttachment && mail.AttachmentCount == 1)
            {
                var iconUrl = GetAttachmentIcon(mail);

                if (gameObject.activeInHierarchy)
                {
                    StartCoroutine(CoLoadIcon(iconUrl,
                                            false, pitemindex, pcellindex));
                }
            }
        }

        /// <summary>
        /// Picks an icon asset id with this precedence: pokemon, item, equipment, experience, real
        /// money, game money. For example, a one-attachment mail with no pokemon and one item
        /// returns that item template's Picture. A mail with more than one attachment, or with a
        /// single attachment none of these checks match, falls through to "box".
        /// </summary>
        private string GetAttachmentIcon(Mail mail)
        {
            if (mail.AttachmentCount == 0)
            {
                return "envelope";
            }
            if (mail.AttachmentCount == 1)
            {
                // Each loop returns on its first element, so it only acts as "take the first entry
                // if there is one".
                foreach (var pokemon in mail.Pokemons)
                {
                    var pokemonTemplate = OperatorBase.TemplateManager.FindTemplateFromCache<PokemonTemplate>(pokemon);

                    return pokemonTemplate.PictureLittle;
                }

                foreach (var item in mail.Items)
                {
                    var t = OperatorBase.TemplateManager.FindTemplateFromCache<PokemonItemTemplate>(item.Value.TemplateId);
                    return t.Picture;
                }

                foreach (var equip in mail.PlayerEquipmentTemplates)
                {
                    var t = OperatorBase.TemplateManager.FindTemplateFromCache<PlayerEquipmentTemplate>(equip);
                    return t.PictureSmall;
                }

                if (mail.Exp > 0)
                {
                    return string.Empty;
                }
                if (mail.RealMoney > 0)
                {
                    return TemplateManager.GetRealMoneyIcon(mail.RealMoney);
                }
                if (mail.GameMoney > 0)
                {
                    return TemplateManager.GetGameMoneyIcon(mail.GameMoney);
                }
            }

            return "box";
        }

        /// <summary>
        /// Loads the texture and caches only the first result for each id. It then confirms the
        /// cell still shows the same mail before applying the icon.
        /// </summary>
        private IEnumerator CoLoadIcon(string assetId, bool useGrayShader, int itemIndex, int cellIndex)
        {
            Texture2D tex = null;
            yield return StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, string>(assetId,
                (id, o, v, result, data) =>
                {
                    tex = o;

                    if (!MailIconDict.ContainsKey(assetId))
                    {
                        MailIconDict.Add(assetId, o);
                    }

                }));

            // Cells are recycled while scrolling. Suppose cell 2 asked for item 7 and the user
            // then scrolled so cell 2 shows item 12. GetItemIndexByCell(2) returns 12, not 7, so
            // the late icon is dropped instead of landing on the wrong mail.
            if (WcieMails.GetItemIndexByCell(cellIndex) != itemIndex)
            {
                DebugLog.LogDebug("Has move out of window");
                yield break;
            }

            var item = WcieMails.GetChildItem(cellIndex).GetComponentInChildren<UIMailEntry>();

            item.SetIcon(tex);
        }

        void BtnGetAllMail_Click(GameObject go)
        {
            // A null or empty mail list shows a tip and makes no server call.
            if (ClientApplication.Instance.CurrentPlayer.Mails == null)
            {
                UIManager.Instance.ShowTipBox(_("无可领取邮件"),2f);
                return;
            }
            if (ClientApplication.Instance.CurrentPlayer.Mails.Count <= 0)
            {
                UIManager.Instance.ShowTipBox(_("无可领取邮件"),2f);
                return;
            }
            StartCoroutine(CoGetAllMail());
        }

        private IEnumerator CoGetAllMail()
        {
            var co = StartCoroutine<GameErrorCode>(GameManager.Instance.MailLogic.CoGetAllMailAttachments());

            yield return co.ActualCoroutine;

            if(co.ReturnValue != GameErrorCode.Success)
            {
                UIManager.Instance.ShowTipBox(string.Format(_("{0}"), GameManager.Instance.GetGameErrorCodeString(co.ReturnValue)),2f);
            }
            else
            {
                // Re-sizes the list first, so the cells reflect the claimed state. It then shows a
                // single tip if any mail still has an unclaimed attachment; the break stops at the
                // first one found.
                MailListCallback();

                foreach (var mail in ClientApplication.Instance.CurrentPlayer.Mails)
                {
                    if (!mail.HasGetAttachment)
                    {
                        UIManager.Instance.ShowTipBox(string.Format(_("未全部领取附件，背包或仓库已满，请及时清理")),2f);
                        break;
                    }
                }
            }
        }

        void BtnDeleteAllMail_Click(GameObject go)
        {
            // Same guard as claim-all: a null or empty mail list shows a tip and skips the server
            // call.
            if (ClientApplication.Instance.CurrentPlayer.Mails == null)
            {
                UIManager.Instance.ShowTipBox(_("无可删除邮件"),2f);
                return;
            }
            if (ClientApplication.Instance.CurrentPlayer.Mails.Count <= 0)
            {
                UIManager.Instance.ShowTipBox(_("无可删除邮件"),2f);
                return;
            }

            StartCoroutine(CoDeleteAllMails());
        }

        private IEnumerator CoDeleteAllMails()
        {
            var co = StartCoroutine<GameErrorCode>(GameManager.Instance.MailLogic.CoDeleteAllMails());

            yield return co.ActualCoroutine;

            if(co.ReturnValue != GameErrorCode.Success)
            {
                UIManager.Instance.ShowTipBox(string.Format(_("{0}"), GameManager.Instance.GetGameErrorCodeString(co.ReturnValue)),2f);
            }
            else
            {
                UIManager.Instance.ShowTipBox(_("删除成功"),2f);
                // After a successful delete, this re-initialises the list with the player's
                // remaining mail count.
                MailListCallback();
            }
        }

        void btnExit_Click(GameObject go)
        {
            UIManager.Instance.HideUI(Id);
        }

        public void ShowDetailBox(UIMailEntry entry)
        {
            // The entry is stored before the panel is shown, so that UpdateMail has a target once
            // mail-state events arrive.
            _selectedMailItem = entry;

            UITools.Instance.ShowGameObject(DetailBox.gameObject);
        }
    }
}
