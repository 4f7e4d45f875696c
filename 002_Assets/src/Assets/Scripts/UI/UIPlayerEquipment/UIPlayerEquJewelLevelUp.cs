/*
 * A level-up panel for one jewel that works in one of two modes. OnStartInternal picks the mode: a
 * loose backpack item if the parameter carries JewelItemInfo, otherwise a socket position on a
 * player equipment. _enmLevelupJewelFlag then steers UpdateData, the level-up click and the exit
 * click. A click runs a local check first and only then starts a coroutine that sends the request.
 * Success and failure callbacks show a tip and redraw the panel. Exit either closes the panel or
 * goes back to an inlay page through the callbacks stored by InitCallbacks, so those must be set
 * before the panel is used.
 */
using System;
using System.Collections;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Assets.Scripts.UI.UIPlayerEquipment
{
	/// <summary>
	/// UIPlayerEquJewelLevelUp
	/// </summary>
	class UIPlayerEquJewelLevelUp : UIBase, IPlayerEquipmentUIGroupMember
	{
		/// <summary>
		/// Local X bounds of the track for the sprExpLit highlight; UpdateData places the highlight
		/// between them in proportion to the bar fill.
		/// </summary>
		private const int XPosLeft = -390;
		private const int XPosRight = 400;

		/// <summary>
		/// Set to whichever panel most recently ran InitializeComponents.
		/// </summary>
		private static UIPlayerEquJewelLevelUp _instance;
		/// <summary>
		/// Chosen again on every OnStartInternal, and read by UpdateData, btnLevelup_Click and
		/// btnExit_Click to decide which source fields apply.
		/// </summary>
		private PlayerEquipmentUIParameter.LevelupJewelFlag _enmLevelupJewelFlag = PlayerEquipmentUIParameter.LevelupJewelFlag.PlayerEquipment;
		private PlayerEquipment _playerEquipment;
		/// <summary>
		/// Index into _playerEquipment.PlayerEquipmentJewelList; only meaningful in PlayerEquipment
		/// mode.
		/// </summary>
		private byte _position;
		/// <summary>
		/// Only meaningful in Backpack mode; in the other mode it keeps whatever an earlier start
		/// left in it.
		/// </summary>
		private Item _jewelItem;
		public UIButton btnExit;
		public UILabel lblIntro;

		public UIPlayerEquJewelBase PlayerEquJewelData;

		public UILabel lblLuckyPointStr;
		public UILabel lblLuckyPoint;
		public UILabel lblCost;
		public UISprite sprExp;
		public UISprite sprExpLit;
		public UIButton btnLevelup;

		/// <summary>
		/// Both callbacks stay null until InitCallbacks runs; btnExit_Click invokes them without a
		/// check.
		/// </summary>
		private Action _closeCallback;
		private Action<IUIParameter> _showOtherPageCallback;

		public static UIPlayerEquJewelLevelUp Instance
		{
			get { return _instance; }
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

			UIEventListener.Get(btnExit.gameObject).onClick = btnExit_Click;
			UIEventListener.Get(btnLevelup.gameObject).onClick = btnLevelup_Click;

			btnLevelup.transform.FindChild("Label").GetComponent<UILabel>().text = "升级".@_();

			#region 静态文字
			lblIntro.text = "升级失败会增加幸运值，幸运值越高，升级成功率越高".@_();
			lblLuckyPointStr.text = "幸运值".@_();
			#endregion 静态文字
		}

		protected override void OnStartInternal(IUIParameter param)
		{
			// A parameter of any other type is logged and ignored, so the fields and display from
			// the previous start stay as they were.
			var puip = param as PlayerEquipmentUIParameter;
			if (puip == null)
			{
				Dalnolio.Pokemon.ClientLibrary.Core.DebugTools.DebugLog.LogError("param is null");
				return;
			}

			// A non-null jewel item wins, and the parameter's Equipment and Position are then
			// ignored.
			if (puip.JewelItemInfo != null)
			{
				_enmLevelupJewelFlag = PlayerEquipmentUIParameter.LevelupJewelFlag.Backpack;
			}
			else
			{
				_enmLevelupJewelFlag = PlayerEquipmentUIParameter.LevelupJewelFlag.PlayerEquipment;
			}

			if (_enmLevelupJewelFlag == PlayerEquipmentUIParameter.LevelupJewelFlag.Backpack)
			{
				_jewelItem = puip.JewelItemInfo;
			}
			else
			{
				_playerEquipment = puip.Equipment;
				_position = puip.Position;
			}

			// InitData blanks the widgets first, so UpdateData always draws onto a cleared panel.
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
		/// Empty state: no jewel, empty bar, highlight at the left bound, blank luck and cost
		/// labels.
		/// </summary>
		private void InitData()
		{
			PlayerEquJewelData.UpdateData(null);
			lblLuckyPoint.text = "".@_();
			sprExp.fillAmount = 0f;
			sprExpLit.transform.localPosition = new Vector3(XPosLeft, 0, 0);
			lblCost.text = "".@_();
		}

		/// <summary>
		/// Resolves the jewel from the mode's source on each call, so redrawing after a level-up
		/// shows fresh values. The luck points shown come from the player's inventory, not from the
		/// jewel.
		/// </summary>
		private void UpdateData()
		{
			PlayerEquipmentJewel jewel;
			if (_enmLevelupJewelFlag == PlayerEquipmentUIParameter.LevelupJewelFlag.Backpack)
			{
				jewel = PlayerEquipmentJewel.ByItemInfo(_jewelItem);
			}
			else
			{
				jewel = _playerEquipment.PlayerEquipmentJewelList[_position];
			}
			PlayerEquJewelData.UpdateData(jewel);

			lblLuckyPoint.text = string.Format("{0}/{1}".@_(),
				ClientApplication.Instance.CurrentPlayer.ItemInventory.LevelUpJewelLuckPoint,
				jewel.JewelTemplateData.MaxLuckPoint);
			
			// A template maximum of zero shows a full bar instead of dividing by zero.
			if (jewel.JewelTemplateData.MaxLuckPoint == 0)
			{
				sprExp.fillAmount = 1f;
			}
			else
			{
                // Example: 30 luck points against a maximum of 120 gives a fill of 0.25.
                sprExp.fillAmount = (float)ClientApplication.Instance.CurrentPlayer.ItemInventory.LevelUpJewelLuckPoint*1.0f / jewel.JewelTemplateData.MaxLuckPoint;
			}
			// With a fill of 0.25 the highlight sits at -390 + 0.25 × 790 = -192.5.
			sprExpLit.transform.localPosition = new Vector3(XPosLeft + sprExp.fillAmount * (XPosRight - XPosLeft), 0, 0);
			
			// Lists the required gold against the gold owned, then the consumed item's name from
			// the template cache with the required count and the count owned.
			lblCost.text = string.Format("升级消耗：\n金币：{0}（当前拥有：{1}）\n{2}：{3}（当前拥有：{4}）".@_(),
				jewel.JewelTemplateData.LevelUpConsumeGameMoney,
				ClientApplication.Instance.CurrentPlayer.GameMoney,
                TemplateManager.Instance.FindTemplateFromCache<PokemonItemTemplate>(jewel.JewelTemplateData.LevelUpConsumeItemId).Name,
				jewel.JewelTemplateData.LevelUpConsumeItemCount,
				ClientApplication.Instance.CurrentPlayer.ItemInventory.GetItemCount(jewel.JewelTemplateData.LevelUpConsumeItemId));
		}

		/// <summary>
		/// Checks with the backpack logic or the equipment logic depending on the mode. Any failure
		/// shows a two-second tip with the error text, and a gold shortage also offers a dialog
		/// that can open the gold shop.
		/// </summary>
		private void btnLevelup_Click(GameObject go)
		{
			if (_enmLevelupJewelFlag == PlayerEquipmentUIParameter.LevelupJewelFlag.Backpack)
			{
				var errorCode = GameManager.Instance.BackpackLogic.CheckCanLevelUpJewel(_jewelItem);
				if (errorCode == GameErrorCode.Success)
				{
					StartCoroutine(CoLevelupJewel());
				}
				else
				{
					UIManager.Instance.ShowTipBox(String.Format("无法升级，{0}".@_(), GameManager.Instance.GetGameErrorCodeString(errorCode)), 2f);
					if (errorCode == GameErrorCode.RequireFailGameMoney)
					{
						UIManager.Instance.ShowMessageBox("金币不足".@_(), "金币不足，是否前往购买金币？".@_(), "确定".@_(), "取消".@_(), false, false, true, JumpToBuyGameMoney);
					}
				}
			}
			else
			{
				var errorCode = GameManager.Instance.PlayerEquipmentLogic.CheckCanLevelUpEquippedJewel(_playerEquipment, _position);
				if (errorCode == GameErrorCode.Success)
				{
					StartCoroutine(CoLevelupEquippedJewel());
				}
				else
				{
					UIManager.Instance.ShowTipBox(String.Format("无法升级，{0}".@_(), GameManager.Instance.GetGameErrorCodeString(errorCode)), 2f);
					if (errorCode == GameErrorCode.RequireFailGameMoney)
					{
						UIManager.Instance.ShowMessageBox("金币不足".@_(), "金币不足，是否前往购买金币？".@_(), "确定".@_(), "取消".@_(), false, false, true, JumpToBuyGameMoney);
					}
				}
			}			
		}

		/// <summary>
		/// Opens the gold purchase UI and passes this panel to CoShowUI.
		/// </summary>
		private void JumpToBuyGameMoney()
		{
            StartCoroutine(UIManager.Instance.CoShowUI("UI_BuyGameMoney", this));
		}

		/// <summary>
		/// Waits for the logic coroutine to finish. The success and failure callbacks report the
		/// level-up outcome, while a non-Success return code reports that the request itself
		/// failed.
		/// </summary>
		private IEnumerator CoLevelupEquippedJewel()
		{
			
			var co = StartCoroutine<GameErrorCode>(GameManager.Instance.PlayerEquipmentLogic.CoLevelUpEquippedJewel(_playerEquipment, _position, LevelupEquippedJewelSuccess, LevelupEquippedJewelFail));
			yield return co.ActualCoroutine;

			if (co.ReturnValue != GameErrorCode.Success)
			{
				UIManager.Instance.ShowTipBox(GameManager.Instance.GetGameErrorCodeString(co.ReturnValue), 2f);
			}
		}

		/// <summary>
		/// Redraws because luck points, jewel level and costs can all change after an attempt.
		/// </summary>
		private void LevelupEquippedJewelSuccess()
		{
			UIManager.Instance.ShowTipBox("升级成功。".@_(), 2f);
			UpdateData();
		}

		private void LevelupEquippedJewelFail()
		{
			UIManager.Instance.ShowTipBox("升级失败。".@_(), 2f);
			UpdateData();
		}

		private IEnumerator CoLevelupJewel()
		{
			var co = StartCoroutine<GameErrorCode>(GameManager.Instance.BackpackLogic.CoLevelUpJewel(_jewelItem, LevelupJewelSuccess, LevelupJewelFail));
			yield return co.ActualCoroutine;

			if (co.ReturnValue != GameErrorCode.Success)
			{
				UIManager.Instance.ShowTipBox(GameManager.Instance.GetGameErrorCodeString(co.ReturnValue), 2f);
			}
		}

		/// <summary>
		/// The luckyPoint argument is not used; UpdateData reads luck again from the inventory.
		/// </summary>
		private void LevelupJewelSuccess(uint luckyPoint)
		{
			UIManager.Instance.ShowTipBox("升级成功。".@_(), 2f);
			UpdateData();
		}

		private void LevelupJewelFail(uint luckyPoint)
		{
			UIManager.Instance.ShowTipBox("升级失败。".@_(), 2f);
			UpdateData();
		}

		/// <summary>
		/// In Backpack mode the whole panel closes. In equipment mode it returns to the inlay
		/// detail page when the inlay panel's flag is set, and to the inlay list otherwise,
		/// carrying the equipment and position along.
		/// </summary>
		private void btnExit_Click(GameObject go)
		{
			if (_enmLevelupJewelFlag == PlayerEquipmentUIParameter.LevelupJewelFlag.Backpack)
			{
				_closeCallback();
			}
			else if (UIPlayerEquJewelInlay.Instance.IsClickJewelLevelupButton)
			{
				_showOtherPageCallback(new PlayerEquipmentUIParameter
				{
					ShowPage = PlayerEquipmentUIPages.JewelInlayDetail,
					Equipment = _playerEquipment,
					Position = _position,
					IsClickJewelLevelupButton = true
				});
			}
			else
			{
				_showOtherPageCallback(new PlayerEquipmentUIParameter
				{
					ShowPage = PlayerEquipmentUIPages.JewelInlay,
					Equipment = _playerEquipment,
					Position = _position,
				});
			}
		}

		/// <summary>
		/// Stores the navigation callbacks that btnExit_Click relies on.
		/// </summary>
		public void InitCallbacks(Action closeCallback, Action<IUIParameter> showOtherPageCallback)
		{
			_closeCallback = closeCallback;
			_showOtherPageCallback = showOtherPageCallback;
		}
	}
}
