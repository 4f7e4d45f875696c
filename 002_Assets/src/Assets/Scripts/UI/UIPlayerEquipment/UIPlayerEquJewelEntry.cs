/*
 * One cell in the scrolling list of backpack jewels that can be socketed. The inlay page calls
 * UpdateData with an Item, which fills the name, count and rarity frame and starts an icon load.
 * Clicking the cell checks and then inlays that item's template into the equipment and socket
 * position held by UIPlayerEquJewelInlay.Instance, so that page must be started first; on success
 * it switches the page back from the selection view and refreshes it. The icon texture is released
 * whenever a new load starts and when the cell is destroyed.
 */
using Assets.Scripts.UI.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;

namespace Assets.Scripts.UI.UIPlayerEquipment
{
    internal class UIPlayerEquJewelEntry : ExtendedMonoBehaviour
    {
        /// <summary>
        /// 宝石实体
        /// </summary>
        private Item _item;

        /// <summary>
        /// Counter raised once per icon load. A load callback whose captured version no longer
        /// matches belongs to an older request: if loads 1 and 2 start quickly on a recycled cell
        /// and load 1 finishes last, 1 != 2, so its texture is destroyed instead of shown.
        /// </summary>
        private int _iconLoadVersion;

        /// <summary>
        /// 图标
        /// </summary>
        public UITexture texIcon;

        /// <summary>
        /// 名称
        /// </summary>
        public UILabel lblName;

        /// <summary>
        /// 品质框背景板
        /// </summary>
        public UISprite sprFrame;

        /// <summary>
        /// 品质框
        /// </summary>
        public UITexture texFrame;

        /// <summary>
        /// 数目
        /// </summary>
        public UILabel lblNum;

        /// <summary>
        /// 更新界面
        /// </summary>
        /// <param name="pdata"></param>
        internal void UpdateData(Item pdata)
        {
            _item = pdata;
            // A null item returns before any label is touched, so the cell keeps whatever it
            // showed last.
            if (_item == null)
            {
                return;
            }

            lblName.text = _item.Template.Name;
            lblNum.text = string.Format(_("X{0}"), pdata.Count);
            SpriteTools.Instance.SetTextureColorByRarity(texFrame, _item.Template.Rarity, sprFrame);
            // Every update starts a new load coroutine; overlapping loads are settled by the
            // version counter, not by stopping the older coroutine.
            StartCoroutine(CoLoadIcon(_item.Template.Picture));
        }

        /// <summary>
        /// 加载图标
        /// </summary>
        /// <param name="assetId">The asset id.</param>
        /// <returns>IEnumerator</returns>
        private IEnumerator CoLoadIcon(string assetId)
        {
            var version = ++_iconLoadVersion;
            // The current icon is released before the new load, so the old picture is not shown
            // while the new one loads.
            DestroyIcon();
            yield return StartCoroutine(SingletonMonoBehaviourBase<ResourceManager>.Instance.CoLoadResource<Texture2D, string>(assetId, delegate(string id, Texture2D o, string v, ResourceLoadResult result, string data)
            {
                if (version != _iconLoadVersion)
                {
                    SingletonMonoBehaviourBase<ResourceManager>.Instance.DestroyCachedResource(o);
                    return;
                }
                // Only the newest request reaches this point, so a late texture cannot overwrite a
                // newer icon.
                texIcon.mainTexture = o;
            }, true, false, false, null));
        }

        /// <summary>
        /// 点击宝石详情按钮
        /// </summary>
        private void OnClick()
        {
            // The check uses the item's template id together with the inlay page's equipment and
            // CurrentPosition; the same three values go to CoInlayJewel.
            var resultCode =
                SingletonMonoBehaviourBase<GameManager>.Instance.PlayerEquipmentLogic.CheckCanInlayJewel(UIPlayerEquJewelInlay.Instance.PlayerEquipment, _item.TemplateId,
                    UIPlayerEquJewelInlay.Instance.CurrentPosition);
            if (resultCode == GameErrorCode.Ok)
            {
                StartCoroutine(CoInlayJewel());
            }
            else
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(string.Format(_("无法镶嵌，{0}"), SingletonMonoBehaviourBase<GameManager>.Instance.GetGameErrorCodeString(resultCode)));
            }

        }

        /// <summary>
        /// 执行装备镶嵌宝石流程
        /// </summary>
        /// <returns>IEnumerator</returns>
        private IEnumerator CoInlayJewel()
        {
            var co =
            StartCoroutine<GameErrorCode>(SingletonMonoBehaviourBase<GameManager>.Instance.PlayerEquipmentLogic.CoInlayJewel(UIPlayerEquJewelInlay.Instance.PlayerEquipment, _item.TemplateId,
                    UIPlayerEquJewelInlay.Instance.CurrentPosition));
            // The inlay result is read from ReturnValue only after the wrapper's ActualCoroutine
            // has finished.
            yield return co.ActualCoroutine;
            if (co.ReturnValue != GameErrorCode.Ok)
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(SingletonMonoBehaviourBase<GameManager>.Instance.GetGameErrorCodeString(co.ReturnValue));
            }
            else
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(_("镶嵌成功"));

                // Listeners are told about the change before the inlay page switches views and
                // redraws its sockets.
                UIEventHolder.OnEquipJewelInfoUpdate(UIPlayerEquJewelInlay.Instance.PlayerEquipment.Id);

                // Back to the socket view: the selection view is hidden and the sockets are
                // redrawn with the new jewel.
                UITools.Instance.ShowGameObject(UIPlayerEquJewelInlay.Instance.tfmJewelInlay.gameObject);
                UITools.Instance.HideGameObject(UIPlayerEquJewelInlay.Instance.tfmJewelSelect.gameObject);
                UIPlayerEquJewelInlay.Instance.UpdateData();
            }

        }

        /// <summary>
        /// 销毁图标
        /// </summary>
        private void DestroyIcon()
        {
            // The texture is taken and detached from the widget before it is handed to
            // DestroyCachedResource, so the widget no longer refers to it.
            var icon = texIcon.mainTexture;
            texIcon.mainTexture = null;
            SingletonMonoBehaviourBase<ResourceManager>.Instance.DestroyCachedResource(icon);
        }

        /// <summary>
        /// Called when [destroy].
        /// </summary>
        private void OnDestroy()
        {
            // Releases the icon when the cell goes away, so a loaded texture is not left in the
            // resource cache.
            DestroyIcon();
        }
    }
}
