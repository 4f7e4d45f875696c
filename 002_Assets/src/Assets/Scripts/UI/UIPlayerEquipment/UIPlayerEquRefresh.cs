/*
 * An equipment refresh panel: it shows an equipment's random attributes in a fixed pool of rows,
 * shows the gold and, when needed, diamond cost, and sends the refresh request.
 * SelectedPlayerEquipmentAttribute holds the chosen attributes. The cost formulas, the local check
 * and the request all read it, and code outside this class can write it through the internal
 * setter and then call UpdateCostLabel. On each start the selection is reset and the equipment
 * stored, then InitData blanks the panel before UpdateData fills it. Exit always returns to the
 * equipment detail page through the stored callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.UI.Tools;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Assets.Scripts.UI.UIPlayerEquipment
{
    /// <summary>
    /// UIPlayerEquRefresh
    /// </summary>
    class UIPlayerEquRefresh : UIBase, IPlayerEquipmentUIGroupMember
    {
        private static UIPlayerEquRefresh _instance;
        private PlayerEquipment _playerEquipment;

		public UILabel lblRefreshIntro;
		public UIPlayerEquipmentBase PlayerEquipmentInfo;
        public UIGrid grdPlayerEquipmentAttribute;
		/// <summary>
		/// Filled once from the grid's children; its count caps how many random attributes can be
		/// displayed.
		/// </summary>
		private List<UIPEPropertyEntry> _propertyEntryList;

		public UILabel lblResetAttr;
		public UILabel lblCost;

		public UIButton btnRefresh;
		public UIButton btnExit;

		private Action _closeCallback;
		private Action<IUIParameter> _showOtherPageCallback;

		public static UIPlayerEquRefresh Instance
		{
			get { return _instance; }
		}

		internal PlayerEquipment CurrentPlayerEquipment
		{
			get { return _playerEquipment; }
		}

        /// <summary>
        /// Keyed by attribute type, so each attribute is selected at most once; a new empty
        /// dictionary replaces it on start and in InitData.
        /// </summary>
        internal Dictionary<FightAttributeTypes, PlayerEquipmentAttribute> SelectedPlayerEquipmentAttribute
		{
			get;
			set;
		}

		/// <summary>
		/// Need to mask main menu buttons
		/// </summary>
		public override bool NeedMainMenuMask
		{
			get { return true; }
		}

        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            yield break;
        }

		protected override void InitializeComponents()
		{
			_instance = this;

            #region 静态文本
            lblRefreshIntro.text = "洗练可以重置：生命、物攻、物抗、魔攻、魔抗及速度".@_();
            #endregion 静态文本

            // The plain GetComponentsInChildren overload skips inactive objects, so only rows
            // active at this point join the pool.
            _propertyEntryList = grdPlayerEquipmentAttribute.GetComponentsInChildren<UIPEPropertyEntry>().ToList();
            lblRefreshIntro.text = "洗炼可重置属性".@_();

            UIEventListener.Get(btnExit.gameObject).onClick = btnExit_Click;
            UIEventListener.Get(btnRefresh.gameObject).onClick = btnRefresh_Click;

            btnRefresh.transform.FindChild("Label").GetComponent<UILabel>().text = "洗炼".@_();
		}

        protected override void OnStartInternal(IUIParameter param)
        {
            // Created before the parameter check so that cost and click code never sees a null
            // selection, even when the parameter is rejected.
            SelectedPlayerEquipmentAttribute = new Dictionary<FightAttributeTypes, PlayerEquipmentAttribute>();

            var puip = param as PlayerEquipmentUIParameter;
			if (puip == null)
			{
				Dalnolio.Pokemon.ClientLibrary.Core.DebugTools.DebugLog.LogError("param is null");
				return;
			}

			_playerEquipment = puip.Equipment;

			InitData();
			UpdateData();
		}

		protected override void OnEnableInternal()
		{
			
		}

		protected override void OnDisableInternal()
		{
			
		}

		protected override void OnDestroyInternal()
		{
			
		}

		/// <summary>
		/// Shows one row per random attribute in the dictionary's enumeration order and hides the
		/// rest. Example: with 4 rows and 2 attributes, rows 0 and 1 are shown and rows 2 and 3 are
		/// hidden.
		/// </summary>
		private void UpdateData()
		{
            UpdateCostLabel();
            PlayerEquipmentInfo.UpdateData(_playerEquipment);
        
            for (int i = 0; i < _propertyEntryList.Count; i++)
            {
                if (i >= _playerEquipment.RandomAttributes.Count)
                {
                    UITools.Instance.HideGameObject(_propertyEntryList[i].gameObject);
                }
                else
                {
                    UITools.Instance.ShowGameObject(_propertyEntryList[i].gameObject);
                    _propertyEntryList[i].UpdateData(_playerEquipment.RandomAttributes.Values.ElementAt(i));
                }
            }
		}

		/// <summary>
		/// Clears every row's toggle; UpdateData never touches toggles, so later redraws keep the
		/// user's check states.
		/// </summary>
		private void InitData()
		{
		    UpdateCostLabel(true);

			PlayerEquipmentInfo.UpdateData(null);

			for (int i = 0; i < _propertyEntryList.Count; i++)
			{
			    UITools.Instance.SetToggleValue(_propertyEntryList[i].chkSelect, false);
				UITools.Instance.HideGameObject(_propertyEntryList[i].gameObject);
			}

            SelectedPlayerEquipmentAttribute = new Dictionary<FightAttributeTypes, PlayerEquipmentAttribute>();
		}

        /// <summary>
        /// With zero set, fixed zero-cost text is shown without reading the equipment, which is the
        /// case InitData uses. Otherwise an empty selection shows only the gold cost, and a
        /// non-empty one adds the diamond cost and the diamonds owned.
        /// </summary>
        internal void UpdateCostLabel(bool zero = false)
        {
            if (zero)
            {
                lblCost.text = "洗炼金币消耗：0（当前拥有：0）\n未锁定属性，洗炼不消耗钻石\n锁定的属性洗炼时将不会重置".@_();
            }
            else if (SelectedPlayerEquipmentAttribute.Count <= 0)
            {
                lblCost.text = string.Format("洗炼金币消耗：{0}（当前拥有：{1}）\n未锁定属性，洗炼不消耗钻石\n锁定的属性洗炼时将不会重置".@_(),
                    GameLogic.PlayerEquipmentLogic.RefreshPlayerEquipmentGameMoneyCost(_playerEquipment, SelectedPlayerEquipmentAttribute),
                    ClientApplication.Instance.CurrentPlayer.GameMoney);
            }
            else
            {
                lblCost.text = string.Format("洗炼金币消耗：{0}（当前拥有：{1}）\n洗炼钻石消耗：{2}（当前拥有：{3}）\n锁定的属性洗炼时将不会重置".@_(),
                    GameLogic.PlayerEquipmentLogic.RefreshPlayerEquipmentGameMoneyCost(_playerEquipment, SelectedPlayerEquipmentAttribute),
                    ClientApplication.Instance.CurrentPlayer.GameMoney,
                    GameLogic.PlayerEquipmentLogic.RefreshPlayerEquipmentRealMoneyCost(_playerEquipment, SelectedPlayerEquipmentAttribute),
                    ClientApplication.Instance.CurrentPlayer.RealMoney);
            }
        }

        /// <summary>
        /// Runs the local check with the current selection first. A real-money shortage raises the
        /// need-more-real-money event, and a gold shortage offers the gold shop dialog.
        /// </summary>
        private void btnRefresh_Click(GameObject go)
		{
            var errorCode = GameLogic.PlayerEquipmentLogic.CheckCanRefreshPlayerEquipment(_playerEquipment, SelectedPlayerEquipmentAttribute);
			if (errorCode == GameErrorCode.Success)
			{
			    StartCoroutine(CoRefresh());
			}
			else
			{
				Manager.ShowTipBox(string.Format("无法洗炼装备，{0}".@_(), GameLogic.GetGameErrorCodeString(errorCode)), 2f);
			    if (errorCode == GameErrorCode.RequireFailRealMoney)
			    {
			        LogicEventHolder.OnNeedMoreRealMoney();
			    }
			    if (errorCode == GameErrorCode.RequireFailGameMoney)
				{
                    UIManager.Instance.ShowMessageBox("金币不足".@_(), "金币不足，是否前往购买金币？".@_(), "确定".@_(), "取消".@_(), false, false, true, JumpToBuyGameMoney);
				}
			}
		}

		/// <summary>
		/// 前往购买金币
		/// </summary>
		private void JumpToBuyGameMoney()
		{
            StartCoroutine(UIManager.Instance.CoShowUI("UI_BuyGameMoney", UIPlayerEquJewelInlay.Instance));
		}

        /// <summary>
        /// Only a successful refresh redraws the rows; the selection is kept, so the same
        /// attributes remain chosen for the next refresh.
        /// </summary>
        private IEnumerator CoRefresh()
        {
            var co = StartCoroutine<GameErrorCode>(GameLogic.PlayerEquipmentLogic.CoRefreshPlayerEquipment(_playerEquipment, SelectedPlayerEquipmentAttribute));
            yield return co.ActualCoroutine;
            if (co.ReturnValue != GameErrorCode.Success)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(co.ReturnValue), 2f);
            }
            else
            {
                UpdateData();
            }
        }

		/// <summary>
		/// Always goes back to the equipment detail page for the same equipment.
		/// </summary>
		private void btnExit_Click(GameObject go)
		{
			_showOtherPageCallback(new PlayerEquipmentUIParameter
			{
				ShowPage = PlayerEquipmentUIPages.EquipmentDetail,
				Equipment = _playerEquipment,
			});
		}

		/// <summary>
		/// Stores the navigation callbacks; only the page callback is used by this panel.
		/// </summary>
		public void InitCallbacks(Action closeCallback, Action<IUIParameter> showOtherPageCallback)
		{
			_closeCallback = closeCallback;
			_showOtherPageCallback = showOtherPageCallback;
		}
	}
}
