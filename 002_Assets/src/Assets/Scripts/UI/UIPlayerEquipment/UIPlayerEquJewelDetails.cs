/*
 * Shows one jewel socketed in a piece of equipment and lets the player level it up or dig it out.
 * OnStartInternal reads the equipment and socket position from a PlayerEquipmentUIParameter,
 * clears the detail box and then fills it with the jewel at that position. The page never opens
 * other pages itself: the level-up and exit buttons each build a new parameter and pass it to the
 * callback stored by InitCallbacks, so InitCallbacks must run before either button is clicked.
 * Unloading first asks the equipment logic whether the dig-out is allowed, then runs the dig-out
 * coroutine, and on success goes back to the inlay page and raises the jewel-info update event for
 * the equipment held by UIPlayerEquJewelInlay.Instance.
 */
using Assets.Scripts.UI.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;

namespace Assets.Scripts.UI.UIPlayerEquipment
{
    /// <summary>
    /// Page of the equipment UI group; it gets its page-switch callback from InitCallbacks and its
    /// data from the parameter passed to OnStartInternal.
    /// </summary>
    internal class UIPlayerEquJewelDetails : UIBase, IPlayerEquipmentUIGroupMember
    {
        /// <summary>
        /// 当前实例
        /// </summary>
        private static UIPlayerEquJewelDetails _instance;

        /// <summary>
        /// 当前正在内嵌功能集的装备
        /// </summary>
        private PlayerEquipment _playerEquipment;

        /// <summary>
        /// 当前宝石的位置
        /// </summary>
        private byte _position;

        /// <summary>
        /// 退出按钮
        /// </summary>
        public UIButton btnExit;

        /// <summary>
        /// 宝石详情框
        /// </summary>
        public UIPlayerEquJewelBase PlayerEquJewelData;

        /// <summary>
        /// 升级按钮
        /// </summary>
        public UIButton btnLevelup;

        /// <summary>
        /// 卸下按钮
        /// </summary>
        public UIButton btnUnload;

        /// <summary>
        /// 拆分按钮
        /// </summary>
        public UIButton btnSplit;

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
        public static UIPlayerEquJewelDetails Instance { get { return _instance; } }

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
            // Nothing is loaded asynchronously; all data arrives later through OnStartInternal.
            yield break;
        }

        /// <summary>
        /// Inits the components.
        /// </summary>
        protected override void InitializeComponents()
        {
            // Each initialization overwrites the static reference, so Instance points at the most
            // recently initialized page.
            _instance = this;

            UIEventListener.Get(btnExit.gameObject).onClick = btnExit_Click;

            UIEventListener.Get(btnLevelup.gameObject).onClick = btnLevelup_Click;
            // The caption is written to a child named "Label"; if a button has no such child,
            // FindChild returns null and the GetComponent call throws.
            btnLevelup.transform.FindChild("Label").GetComponent<UILabel>().text = _("升级");

            UIEventListener.Get(btnUnload.gameObject).onClick = btnUnload_Click;
            btnUnload.transform.FindChild("Label").GetComponent<UILabel>().text = _("卸下");

            UIEventListener.Get(btnSplit.gameObject).onClick = btnSplit_Click;
            btnSplit.transform.FindChild("Label").GetComponent<UILabel>().text = _("拆分");

            UITools.Instance.HideGameObject(btnSplit.gameObject);    //这里将功能集拆分按钮强制隐藏，因为目前已经确定没有这部分的功能
        }

        /// <summary>
        /// 当UI开始时的操作
        /// </summary>
        /// <param name="param"></param>
        protected override void OnStartInternal(IUIParameter param)
        {
            // A null parameter or one of another type fails this cast, and the page then keeps the
            // equipment, position and detail box from its previous start.
            var parameter = param as PlayerEquipmentUIParameter;
            if (parameter == null)
            {
                DebugLog.LogError("param is null");
                return;
            }

            _playerEquipment = parameter.Equipment;
            _position = parameter.Position;
            // Clearing before filling keeps the previous jewel's details from showing if the
            // equipment lookup fails.
            InitData();
            UpdateData();
        }

        /// <summary>
        /// 当UI接口启用时
        /// </summary>
        protected override void OnEnableInternal()
        {
        }

        /// <summary>
        /// 当UI接口禁用时
        /// </summary>
        protected override void OnDisableInternal()
        {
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
        private void UpdateData()
        {
            // The socket position is used as the lookup key into the equipment's jewel collection,
            // the same keys the inlay page reads with ElementAt(i).Key.
            var info = _playerEquipment.PlayerEquipmentJewelList[_position];
            PlayerEquJewelData.UpdateData(info);
        }

        /// <summary>
        /// 初始化界面
        /// </summary>
        private void InitData()
        {
            PlayerEquJewelData.UpdateData(null);
        }

        /// <summary>
        /// 宝石升级按钮点击事件
        /// </summary>
        /// <param name="go">The go.</param>
        private void btnLevelup_Click(GameObject go)
        {
            // The position is passed along so the level-up page opens on the same socket; the call
            // throws if InitCallbacks has not yet stored the callback.
            _showOtherPageCallback((new PlayerEquipmentUIParameter()
            {
                ShowPage = PlayerEquipmentUIPages.JewelLevelup,
                Equipment = _playerEquipment,
                Position = _position
            }));
        }

        /// <summary>
        /// 宝石卸下按钮点击事件
        /// </summary>
        /// <param name="go">The go.</param>
        private void btnUnload_Click(GameObject go)
        {
            // The check gets a one-element list holding only this socket, the same list shape
            // CoUnload sends to the real dig-out.
            var resultCode = SingletonMonoBehaviourBase<GameManager>.Instance.PlayerEquipmentLogic.CheckCanDigoutJewel(_playerEquipment,
                new List<byte>() { _position });
            if (resultCode == GameErrorCode.Ok)
            {
                // Any code other than Ok is shown to the player instead of starting the dig-out.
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
            // The dig-out result is read from ReturnValue only after the wrapper's ActualCoroutine
            // has finished.
            var co = StartCoroutine<GameErrorCode>(SingletonMonoBehaviourBase<GameManager>.Instance.PlayerEquipmentLogic.CoDigoutJewel(_playerEquipment, new List<byte>() { _position }));
            yield return co.ActualCoroutine;
            if (co.ReturnValue != GameErrorCode.Ok)
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(SingletonMonoBehaviourBase<GameManager>.Instance.GetGameErrorCodeString(co.ReturnValue));
            }
            else
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox("卸载成功");

                // The exit handler is reused so that a successful unload returns to the inlay page
                // exactly as the exit button would.
                this.btnExit_Click(this.btnExit.gameObject);

                // The event carries the id of the equipment held by the inlay page instance, not
                // _playerEquipment, so that page must have been started before this runs.
                UIEventHolder.OnEquipJewelInfoUpdate(UIPlayerEquJewelInlay.Instance.PlayerEquipment.Id);
            }
        }

        /// <summary>
        /// 拆分按钮点击时候的操作
        /// </summary>
        /// <param name="go">The go.</param>
        private void btnSplit_Click(GameObject go)
        {
        }

        /// <summary>
        /// 退出按钮点击时的逻辑
        /// </summary>
        /// <param name="go">The go.</param>
        private void btnExit_Click(GameObject go)
        {
            // Only the equipment is passed back; no position is set, because the inlay page reads
            // only the equipment and the level-up flag.
            _showOtherPageCallback((new PlayerEquipmentUIParameter()
            {
                ShowPage = PlayerEquipmentUIPages.JewelInlay,
                Equipment = _playerEquipment
            }));
        }

        /// <summary>
        /// 初始化返回镶嵌功能集中的主界面UI时的回调
        /// </summary>
        /// <param name="closeCallback">The close callback.</param>
        /// <param name="showOtherPageCallback">The show other page callback.</param>
        public void InitCallbacks(Action closeCallback, Action<IUIParameter> showOtherPageCallback)
        {
            // Both callbacks are only stored here; they are invoked later from the button
            // handlers.
            _closeCallback = closeCallback;
            _showOtherPageCallback = showOtherPageCallback;
        }
    }
}
