/*
 * Main socket page for one piece of equipment: it shows the equipment, the jewels in its sockets
 * and, in a second view, a scrolling list of backpack jewels to socket. It holds two child views,
 * tfmJewelInlay and tfmJewelSelect; the selection view starts hidden and is closed by the exit
 * button or by UIPlayerEquJewelEntry after a successful inlay, and the exit button leaves the page
 * only when the selection view is not active. Other classes reach the current equipment and socket
 * position through the static Instance, and page changes go through the callback set by
 * InitCallbacks. List cells are filled on demand from BackpackLogic.JewelList through the
 * wrap-content ItemUpdateEvent, which is subscribed only while the page is enabled.
 */
using Assets.Scripts.UI.NGuiExtend;
using Assets.Scripts.UI.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;

namespace Assets.Scripts.UI.UIPlayerEquipment
{
    /// <summary>
    /// Page of the equipment UI group; UIPlayerEquJewelEntry and UIPlayerEquJewelDetails read its
    /// state through Instance.
    /// </summary>
    internal class UIPlayerEquJewelInlay : UIBase, IPlayerEquipmentUIGroupMember
    {
        /// <summary>
        /// 当前实例
        /// </summary>
        private static UIPlayerEquJewelInlay _instance;
        /// <summary>
        /// 镶嵌宝石说明
        /// </summary>
        public UILabel lblIntro;

        /// <summary>
        /// 镶嵌宝石说明
        /// </summary>
        public UILabel lblIntroSelect;

        /// <summary>
        /// 退出按钮
        /// </summary>
        public UIButton btnExit;

        /// <summary>
        /// 已装备信息UI
        /// </summary>
        public UIPlayerEquipmentBase PlayerEquipmentInfo;

        /// <summary>
        /// 可镶嵌宝石列表Grid
        /// </summary>
        public UIGrid grdJewels;

        /// <summary>
        /// 可镶嵌宝石列表
        /// </summary>
        private List<UIPlayerEquJewelBaseInlay> _jewelList;

        /// <summary>
        /// 一键卸下按钮
        /// </summary>
        public UIButton btnUnload;

        /// <summary>
        /// 镶嵌宝石界面节点
        /// </summary>
        public Transform tfmJewelInlay;

        /// <summary>
        /// 选择宝石界面节点
        /// </summary>
        public Transform tfmJewelSelect;

        /// <summary>
        /// 宝石队列组件
        /// </summary>
        public UIWrapContentItemExt wcieContent;

        /// <summary>
        /// 宝石队列
        /// </summary>
        private List<UIPlayerEquJewelEntry> _jewelEntryList;

        /// <summary>
        /// 关闭UI的逻辑委托
        /// </summary>
        private Action _closeCallback;

        /// <summary>
        /// ui跳转之间传参数的逻辑委托
        /// </summary>
        private Action<IUIParameter> _showOtherPageCallback;

        /// <summary>
        /// 实例
        /// </summary>
        public static UIPlayerEquJewelInlay Instance { get { return _instance; } }
        /// <summary>
        /// 当前正在内嵌功能集的装备
        /// </summary>
        internal PlayerEquipment PlayerEquipment { get; private set; }

        /// <summary>
        /// Socket position that OpenJewelDetailPage passes on and that UIPlayerEquJewelEntry inlays
        /// into.
        /// </summary>
        internal byte CurrentPosition { get; set; }

        /// <summary>
        /// 表明是否是点击宝石升级进来的，因为点击宝石进来的
        /// 1、可以卸下（卸下只有宝石升级的UI，包括卸下按钮）
        /// 2、可以镶嵌（镶嵌包括宝石的功能集，绝对不能包括卸下按钮）
        /// </summary>
        internal bool IsClickJewelLevelupButton { get; private set; }

        /// <summary>
        /// 是否需要显示底部菜单栏
        /// </summary>
        public override bool NeedMainMenuMask
        {
            get { return true; }
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <param name="paramter"></param>
        /// <returns></returns>
        public override System.Collections.IEnumerator CoOnLoad(IUIParameter paramter)
        {
            // Nothing is loaded asynchronously; data arrives through OnStartInternal.
            yield break;
        }

        /// <summary>
        /// Inits the components.
        /// </summary>
        protected override void InitializeComponents()
        {
            // Set before anything else, so cells and the details page can reach this page through
            // Instance.
            _instance = this;

            lblIntro.text = string.Format(_("人物{0}级解锁开孔功能"), 10);
            lblIntroSelect.text = _("点击你想要的宝石即可镶嵌到装备");

            UIEventListener.Get(btnExit.gameObject).onClick = btnExit_Click;
            // UpdateData indexes this list by socket position, so the order of the socket widgets
            // under grdJewels must match their positions; GetComponentsInChildren skips inactive
            // children by default, and an inactive one would shift every later index.
            _jewelList = grdJewels.GetComponentsInChildren<UIPlayerEquJewelBaseInlay>().ToList();

            // Collected once; the wrap-content event addresses these cells by cell index, so the
            // list must hold as many cells as the wrap-content reports.
            _jewelEntryList = wcieContent.GetComponentsInChildren<UIPlayerEquJewelEntry>().ToList();

            UIEventListener.Get(btnUnload.gameObject).onClick = btnUnload_Click;
            btnUnload.transform.FindChild("Label").GetComponent<UILabel>().text = _("一键卸下");

            // The page always opens on the socket view.
            UITools.Instance.HideGameObject(tfmJewelSelect.gameObject);
        }

        /// <summary>
        /// 当UI开始时的操作
        /// </summary>
        /// <param name="param"></param>
        protected override void OnStartInternal(IUIParameter param)
        {
            // A null parameter or one of another type leaves the equipment and the flag from the
            // previous start in place.
            var parameter = param as PlayerEquipmentUIParameter;
            if (parameter == null)
            {
                DebugLog.LogError("param is null");
                return;
            }

            PlayerEquipment = parameter.Equipment;

            // Must be set before InitData, which decides from it whether the one-click unload
            // button is shown.
            IsClickJewelLevelupButton = parameter.IsClickJewelLevelupButton;

            InitData();
            UpdateData();
        }

        /// <summary>
        /// 当UI接口启用时
        /// </summary>
        protected override void OnEnableInternal()
        {
            wcieContent.ItemUpdateEvent += wcieItemList_ItemUpdateEvent; //绑定队列的UI更新时的响应函数
        }

        /// <summary>
        /// 当UI接口禁用时
        /// </summary>
        protected override void OnDisableInternal()
        {
            wcieContent.ItemUpdateEvent -= wcieItemList_ItemUpdateEvent; //解除绑定，因为 绑定OnEnable而生，而解除于OnDisable
        }

        /// <summary>
        /// 当UI销毁时
        /// </summary>
        protected override void OnDestroyInternal()
        {
        }

        /// <summary>
        /// 更新界面
        /// </summary>
        internal void UpdateData()
        {
            // The equipment box is refreshed first, then the sockets.
            PlayerEquipmentInfo.UpdateData(PlayerEquipment);

            //设置已装备的宝石
            for (int i = 0; i < PlayerEquipment.PlayerEquipmentJewelList.Count; i++)
            {
                // Socket positions come from the collection's keys, and only sockets with an entry
                // are redrawn; with keys 0 and 2, widgets 0 and 2 are updated and widget 1 keeps
                // its earlier content.
                var pos = PlayerEquipment.PlayerEquipmentJewelList.ElementAt(i).Key;
                _jewelList[pos].UpdateData(PlayerEquipment.PlayerEquipmentJewelList[pos]);
                _jewelList[pos].InitShowOtherPageCallback(_showOtherPageCallback);    //将逻辑委托传递给宝石值类，这才是真正的激活点击是的回调
            }
        }

        /// <summary>
        /// 初始化界面
        /// </summary>
        private void InitData()
        {
            // The button is shown first and then hidden if needed, so each start resets its
            // visibility rather than keeping the previous one.
            PlayerEquipmentInfo.UpdateData(null);
            UITools.Instance.ShowGameObject(btnUnload.gameObject);

            //点击宝石升级进来的提示窗口是不能看到“一键卸载”的按钮的。
            if (IsClickJewelLevelupButton)
            {
                UITools.Instance.HideGameObject(btnUnload.gameObject);
            }
        }

        /// <summary>
        /// 宝石队列的每个个体的响应事件函数
        /// </summary>
        /// <param name="pcellindex">The pcellindex.</param>
        /// <param name="pitemindex">The pitemindex.</param>
        private void wcieItemList_ItemUpdateEvent(int pcellindex, int pitemindex)
        {
            // A -1 item index is ignored and the cell keeps its content.
            if (pitemindex == -1) return;

            // The backpack jewel list is rebuilt when it is null or empty; with an empty backpack,
            // SetJewelList therefore runs on every cell update.
            if (SingletonMonoBehaviourBase<GameManager>.Instance.BackpackLogic.JewelList == null)
                SingletonMonoBehaviourBase<GameManager>.Instance.BackpackLogic.SetJewelList();
            if (SingletonMonoBehaviourBase<GameManager>.Instance.BackpackLogic.JewelList.Count <= 0)
                SingletonMonoBehaviourBase<GameManager>.Instance.BackpackLogic.SetJewelList();
            if (SingletonMonoBehaviourBase<GameManager>.Instance.BackpackLogic.JewelList.Count > 0)
            {
                // Item indices past the end are ignored: with 3 jewels, an index of 5 returns and
                // leaves the cell unchanged.
                if (pitemindex >= SingletonMonoBehaviourBase<GameManager>.Instance.BackpackLogic.JewelList.Count)
                {
                    return;
                }
                var item = SingletonMonoBehaviourBase<GameManager>.Instance.BackpackLogic.JewelList[pitemindex];

                _jewelEntryList[pcellindex].UpdateData(item);   //队列更新的时候，更新每个队列的个体，因为做了优化，整个队列只靠有限的个体轮转展示无限的数据。
            }
        }

        /// <summary>
        /// 一键卸载按钮点击事件，所谓一键卸载就是一次性将装备上的宝石全部卸下
        /// </summary>
        /// <param name="go">The go.</param>
        private void btnUnload_Click(GameObject go)
        {
            if (IsClickJewelLevelupButton)  //点击宝石升级进来的镶嵌窗口不应有 一键卸载 按钮
            {
                UITools.Instance.HideGameObject(btnUnload.gameObject);
                return;
            }

            // Every socket that holds a jewel goes into one check, so a single failing socket
            // blocks the whole unload.
            var resultCode = SingletonMonoBehaviourBase<GameManager>.Instance.PlayerEquipmentLogic.CheckCanDigoutJewel(PlayerEquipment,
                GetPositionListTemplateIdNotEmpty());
            if (resultCode == GameErrorCode.Ok)
            {
                StartCoroutine(CoUnload());
            }
            else
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(string.Format(_("无法卸载，{0}"), SingletonMonoBehaviourBase<GameManager>.Instance.GetGameErrorCodeString(resultCode)));
            }
        }

        /// <summary>
        /// 卸下宝石的流程
        /// </summary>
        /// <returns>IEnumerator</returns>
        private IEnumerator CoUnload()
        {
            // The position list is built again at dig-out time instead of reusing the list from
            // the check.
            var co = StartCoroutine<GameErrorCode>(SingletonMonoBehaviourBase<GameManager>.Instance.PlayerEquipmentLogic.CoDigoutJewel(PlayerEquipment, GetPositionListTemplateIdNotEmpty()));
            yield return co.ActualCoroutine;
            if (co.ReturnValue != GameErrorCode.Ok)
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(SingletonMonoBehaviourBase<GameManager>.Instance.GetGameErrorCodeString(co.ReturnValue));
            }
            else
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(_("卸载成功"));
                // The sockets are redrawn before listeners are told about the change.
                UpdateData();
                UIEventHolder.OnEquipJewelInfoUpdate(PlayerEquipment.Id);
            }

        }

        /// <summary>
        /// 获取位置列表模板编号不为空
        /// </summary>
        /// <returns></returns>
        private List<byte> GetPositionListTemplateIdNotEmpty()
        {
            // Reads JewelList, not the PlayerEquipmentJewelList used by UpdateData; a null or
            // empty JewelList yields an empty list.
            List<byte> results = new List<byte>();
            if (PlayerEquipment.JewelList != null && PlayerEquipment.JewelList.Count > 0)
            {
                foreach (var jewelInfo in PlayerEquipment.JewelList.Values)
                {
                    // Only sockets whose JewelItemId differs from string.Empty are collected: with
                    // ids at sockets 0 and 2 but not 1, the result is [0, 2].
                    if (jewelInfo.JewelItemId != string.Empty)
                    {
                        results.Add(jewelInfo.Position);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// 退出按钮点击事件
        /// </summary>
        /// <param name="go">The go.</param>
        private void btnExit_Click(GameObject go)
        {
            // activeInHierarchy is true only when the selection node and all of its parents are
            // active.
            if (tfmJewelSelect.gameObject.activeInHierarchy)
            {
                //如果在宝石详情活动窗口的话（选择宝石活动窗口）
                UITools.Instance.ShowGameObject(tfmJewelInlay.gameObject);
                UITools.Instance.HideGameObject(tfmJewelSelect.gameObject);
            }
            else
            {
                //否则回到已镶嵌宝石装备的功能集的菜单
                _showOtherPageCallback((new PlayerEquipmentUIParameter()
                {
                    ShowPage = PlayerEquipmentUIPages.PlayerEquipmentFunctions,
                    Equipment = PlayerEquipment
                }));
            }
        }

        /// <summary>
        /// 开启宝石详情页
        /// </summary>
        internal void OpenJewelDetailPage()
        {
            // The details page receives CurrentPosition, so it must be set to the clicked socket
            // before this is called.
            _showOtherPageCallback((new PlayerEquipmentUIParameter()
            {
                ShowPage = PlayerEquipmentUIPages.JewelDetail,
                Equipment = PlayerEquipment,
                Position = CurrentPosition
            }));
        }

        /// <summary>
        /// 初始化返回镶嵌功能集中的主界面UI时的回调
        /// </summary>
        /// <param name="closeCallback">The close callback.</param>
        /// <param name="showOtherPageCallback">The show other page callback.</param>
        public void InitCallbacks(Action closeCallback, Action<IUIParameter> showOtherPageCallback)
        {
            // Only stored here; _showOtherPageCallback is handed to each socket widget in
            // UpdateData and used by the exit handler and OpenJewelDetailPage.
            _closeCallback = closeCallback;
            _showOtherPageCallback = showOtherPageCallback;
        }
    }
}
