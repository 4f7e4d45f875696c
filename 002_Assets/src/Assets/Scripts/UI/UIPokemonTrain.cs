/*
 * A Unity window lets the player reroll a pokemon's effort values with in-game or real currency,
 * shows the resulting effort and attribute changes, and lets the player save them. OnStartInternal
 * takes the pokemon from the parameter, snapshots its attributes and fills the labels that
 * InitializeComponents must already have resolved. Each train button checks affordability, then
 * calls PokemonLogic.Train with a callback that renders the differences and swaps the visible
 * button group. A normal result waits for Save (AcceptTrainResult) or Cancel, while an advanced
 * result is accepted inside its own callback. The shared _isNormalTrain flag decides which path
 * Save and SaveResultCallback take.
 */
using UnityEngine;
using System.Collections;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;

using UIParameters = Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
namespace Assets.Scripts.UI
{
	internal class UIPokemonTrain : UIBase
	{
		// 六维属性物理攻击(血、物攻、物防、魔攻、魔防、速度)
		private UILabel _lblHpEffort;
		private UILabel _lblAtkEffort;
		private UILabel _lblDefEffort;
		private UILabel _lblMAtkEffort;
		private UILabel _lblMDefEffort;
		private UILabel _lblSpdEffort;

		// 以下是属性值
		private UILabel _lblHpValue;
		private UILabel _lblAtkValue;
		private UILabel _lblDefValue;
		private UILabel _lblMAtkValue;
		private UILabel _lblMDefValue;
		private UILabel _lblSpdValue;

		// 这里是按钮上的价格
		private UILabel _lblNeedGameMoney;
		private UILabel _lblNeedRealMoney;
		private UILabel _lblNeedRealMoney10;

		private GameObject _normalTrainResultButtons;
		private GameObject _trainButtons;
		private GameObject _advancedTrainResultButtons;


		/// <summary>
		/// Set to true by a successful GameMoneyTrainCallback and to false by AdvancedTrain before
		/// its request; OnSaveClicked and SaveResultCallback branch on it.
		/// </summary>
		private bool _isNormalTrain = true;

		private Pokemon _pokemon;
		/// <summary>
		/// Baseline for the attribute differences; it is re-read only in OnStartInternal and
		/// ResetUserInterface, so after a save the next training is compared against the saved
		/// values.
		/// </summary>
		private PokemonAttribute _attributeBefore;

		public UIPokemonTrain()
		{

		}

		public override bool NeedMainMenuMask
		{
			get
			{
				return true;
			}
		}

		protected override void OnEnableInternal()
		{
			
		}

		/// <summary>
		/// The parameter must be a SinglePokemonUIParameter; otherwise an error box whose button
		/// closes the window is shown, and _pokemon stays unset so nothing below runs.
		/// </summary>
		protected override void OnStartInternal(IUIParameter param)
		{
			var paramObject = param as UIParameters.SinglePokemonUIParameter;
			if (paramObject == null)
			{
				Manager.ShowMessageBox("错误".@_(), "发生了意外错误，请重试。".@_(), "关闭".@_(), string.Empty, true, true, true,
					OnCloseClicked);

				return;
			}

			_pokemon = paramObject.Entity;
			_attributeBefore = GameLogic.PokemonLogic.GetAttributeAtLevel(_pokemon, _pokemon.Level);
			
			UpdateAttributes();

			_lblNeedGameMoney.text = OperatorBase.CoreSetting.GameMoneyForRefreshEffort.ToString();
			_lblNeedRealMoney.text = OperatorBase.CoreSetting.RealMoneyForRefreshEffort.ToString();
			// The ten-times button shows ten times the single real-money price, e.g. 20 becomes
			// 200.
			_lblNeedRealMoney10.text = (OperatorBase.CoreSetting.RealMoneyForRefreshEffort*10).ToString();
            
		}

		/// <summary>
		/// Writes plain numbers with no change coloring: effort comes from the pokemon itself and
		/// attribute values come from the snapshot.
		/// </summary>
		private void UpdateAttributes()
		{
			_lblHpEffort.text = _pokemon.EffortAttributes.Hp.ToString();
			_lblAtkEffort.text = _pokemon.EffortAttributes.Attack.ToString();
			_lblDefEffort.text = _pokemon.EffortAttributes.Defense.ToString();
			_lblMAtkEffort.text = _pokemon.EffortAttributes.SpAtk.ToString();
			_lblMDefEffort.text = _pokemon.EffortAttributes.SpDef.ToString();
			_lblSpdEffort.text = _pokemon.EffortAttributes.Speed.ToString();
			
			_lblHpValue.text = _attributeBefore.Hp.ToString();
			_lblAtkValue.text = _attributeBefore.Attack.ToString();
			_lblDefValue.text = _attributeBefore.Defense.ToString();
			_lblMAtkValue.text = _attributeBefore.SpAtk.ToString();
			_lblMDefValue.text = _attributeBefore.SpDef.ToString();
			_lblSpdValue.text = _attributeBefore.Speed.ToString();
		}

		protected override void OnDisableInternal()
		{
            
		}

		protected override void OnDestroyInternal()
		{
            
		}

		/// <summary>
		/// Child objects are located by hierarchy path, so renaming a node makes Find return null
		/// and the following GetComponent throws; every number label starts with question marks
		/// until OnStartInternal overwrites it.
		/// </summary>
		protected override void InitializeComponents()
		{
			var btnClose = transform.Find("Bg/BtnClose").GetComponent<UIButton>();
			btnClose.onClick.Add(new EventDelegate(OnCloseClicked));

			var btnNormal = transform.Find("Bg/TrainButtons/BtnNormal").GetComponent<UIButton>();
			var btnRare = transform.Find("Bg/TrainButtons/BtnRare").GetComponent<UIButton>();
			var btnRare10 = transform.Find("Bg/TrainButtons/BtnRare10").GetComponent<UIButton>();
			var btnSave = transform.Find("Bg/NormalTrainResultButtons/BtnSave").GetComponent<UIButton>();
			var btnCancel = transform.Find("Bg/NormalTrainResultButtons/BtnCancel").GetComponent<UIButton>();
			var btnSave2 = transform.Find("Bg/AdvancedTrainResultButtons/BtnSave").GetComponent<UIButton>();

			#region Set Text

			var lblTitle = transform.Find("Bg/TitleBar/Label").GetComponent<UILabel>();

			var lblAttriTitle = transform.Find("Bg/InfoTitle/Label1").GetComponent<UILabel>();
			var lblEffortTitle = transform.Find("Bg/InfoTitle/Label2").GetComponent<UILabel>();
			var lblAttriValueTitle = transform.Find("Bg/InfoTitle/Label3").GetComponent<UILabel>();

			var lblHp = transform.Find("Bg/Item1/Title").GetComponent<UILabel>();
			var lblAtk = transform.Find("Bg/Item2/Title").GetComponent<UILabel>();
			var lblDef = transform.Find("Bg/Item3/Title").GetComponent<UILabel>();
			var lblMAtk = transform.Find("Bg/Item4/Title").GetComponent<UILabel>();
			var lblMDef = transform.Find("Bg/Item5/Title").GetComponent<UILabel>();
			var lblSpd = transform.Find("Bg/Item6/Title").GetComponent<UILabel>();


            
			lblTitle.text = "努力值培养".@_();

			lblAttriTitle.text = "属性".@_();
			lblEffortTitle.text = "努力值".@_();
			lblAttriValueTitle.text = "属性值".@_();

			lblHp.text = "生命".@_();
			lblAtk.text = "物攻".@_();
			lblDef.text = "物防".@_();
			lblMAtk.text = "魔攻".@_();
			lblMDef.text = "魔防".@_();
			lblSpd.text = "速度".@_();
            
			// 单纯放数字，单位不变，无需特殊处理

			_lblHpEffort = transform.Find("Bg/Item1/Label1").GetComponent<UILabel>();
			_lblAtkEffort = transform.Find("Bg/Item2/Label1").GetComponent<UILabel>();
			_lblDefEffort = transform.Find("Bg/Item3/Label1").GetComponent<UILabel>();
			_lblMAtkEffort = transform.Find("Bg/Item4/Label1").GetComponent<UILabel>();
			_lblMDefEffort = transform.Find("Bg/Item5/Label1").GetComponent<UILabel>();
			_lblSpdEffort = transform.Find("Bg/Item6/Label1").GetComponent<UILabel>();

			_lblHpEffort.text = "???";
			_lblAtkEffort.text = "???";
			_lblDefEffort.text = "???";
			_lblMAtkEffort.text = "???";
			_lblMDefEffort.text = "???";
			_lblSpdEffort.text = "???";

			_lblHpValue = transform.Find("Bg/Item1/Label2").GetComponent<UILabel>();
			_lblAtkValue = transform.Find("Bg/Item2/Label2").GetComponent<UILabel>();
			_lblDefValue = transform.Find("Bg/Item3/Label2").GetComponent<UILabel>();
			_lblMAtkValue = transform.Find("Bg/Item4/Label2").GetComponent<UILabel>();
			_lblMDefValue = transform.Find("Bg/Item5/Label2").GetComponent<UILabel>();
			_lblSpdValue = transform.Find("Bg/Item6/Label2").GetComponent<UILabel>();
            
			_lblHpValue.text = "??????";
			_lblAtkValue.text = "??????";
			_lblDefValue.text = "??????";
			_lblMAtkValue.text = "??????";
			_lblMDefValue.text = "??????";
			_lblSpdValue.text = "??????";
            
			// 这里是游戏内货币!!
			_lblNeedGameMoney = transform.Find("Bg/TrainButtons/BtnNormal/Icon1/Num1").GetComponent<UILabel>();
			// 这里是用于显示所需金额的
			_lblNeedGameMoney.text = "?????";

			// 这里是真实货币!!
			_lblNeedRealMoney = transform.Find("Bg/TrainButtons/BtnRare/Icon2/Num2").GetComponent<UILabel>();
			// 这里用于显示真实所需金额的
			_lblNeedRealMoney.text = "?????";

			_lblNeedRealMoney10 = transform.Find("Bg/TrainButtons/BtnRare10/Icon2/Num2").GetComponent<UILabel>();
			// 这里用于显示真实所需金额的
			_lblNeedRealMoney10.text = "?????";

			_trainButtons = transform.Find("Bg/TrainButtons").gameObject;

			// 三个按钮，点击后直接训练，不需要弹确认
			
			btnNormal.onClick.Add(new EventDelegate(OnNormalTrainClicked));
			btnRare.onClick.Add(new EventDelegate(OnAdvancedTrainClicked));

			btnRare10.onClick.Add(new EventDelegate(On10AdvancedTrainClicked));
			var lblRare10 = transform.Find("Bg/TrainButtons/BtnRare10/Label").GetComponent<UILabel>();
			lblRare10.text = "至尊培养".@_();

			// 这一组为保存和取消, 分别只有保存 和 保存+取消
			_normalTrainResultButtons = transform.Find("Bg/NormalTrainResultButtons").gameObject;
			
			// Both result groups start hidden, so only the train buttons are visible until a
			// training succeeds.
			_normalTrainResultButtons.SetActive(false);

			btnSave.onClick.Add(new EventDelegate(OnSaveClicked));
			var lblSave = btnSave.transform.Find("Label").GetComponent<UILabel>();
			lblSave.text = "保存".@_();
			btnCancel.onClick.Add(new EventDelegate(OnCancelClicked));
			var lblCancel = transform.Find("Bg/NormalTrainResultButtons/BtnCancel/Label").GetComponent<UILabel>();
			lblCancel.text = "取消".@_();

			_advancedTrainResultButtons = transform.Find("Bg/AdvancedTrainResultButtons").gameObject;
			// Both save buttons share OnSaveClicked, which branches on _isNormalTrain to tell the
			// two modes apart.
			btnSave2.onClick.Add(new EventDelegate(OnSaveClicked));
			var lblSave2 = transform.Find("Bg/AdvancedTrainResultButtons/BtnSave/Label").GetComponent<UILabel>();
			lblSave2.text = "保存".@_();
			_advancedTrainResultButtons.SetActive(false);


			#endregion
		}

		/// <summary>
		/// Yields nothing, so loading finishes at once.
		/// </summary>
		public override IEnumerator CoOnLoad(IUIParameter paramter)
		{
			yield break;
		}

		/// <summary>
		/// 普通训练，固定训练一次
		/// </summary>
		public void OnNormalTrainClicked()
		{
			// 首先， 需要先确定 宝可梦 有没有这么多钱训练
			var err = GameLogic.PokemonLogic.CanTrainByGameMoney(_pokemon, GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime());

			// The check uses the calculated server time; on failure a two-second tip and a debug
			// log appear and no training request is sent.
			if (err != GameErrorCode.Ok)
			{
				Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 2f);
				DebugLog.LogDebug("[DEBUG] {0}", err);
				return;
			}

			// Passing true selects game-money training with a fixed count of 1; the result arrives
			// in GameMoneyTrainCallback.
			GameLogic.PokemonLogic.Train(_pokemon, true, 1, GameMoneyTrainCallback);

		}

		/// <summary>
		/// Effort labels pair the pokemon's effort with the last reported change, and attribute
		/// labels pair the snapshot with the new attribute minus the snapshot, e.g. Attack 120
		/// becoming 127 shows a green "120 + 7".
		/// </summary>
		private void UpdateTrainResult()
		{
			var changes = GameLogic.PokemonLogic.GetLastTrainEffortChanged();

			// 更新努力值
			_lblHpEffort.text = GetChangesString(_pokemon.EffortAttributes.Hp, changes.Hp);
			_lblAtkEffort.text = GetChangesString(_pokemon.EffortAttributes.Attack, changes.Attack);
			_lblDefEffort.text = GetChangesString(_pokemon.EffortAttributes.Defense, changes.Defense);
			_lblMAtkEffort.text = GetChangesString(_pokemon.EffortAttributes.SpAtk, changes.SpAtk);
			_lblMDefEffort.text = GetChangesString(_pokemon.EffortAttributes.SpDef, changes.SpDef);
			_lblSpdEffort.text = GetChangesString(_pokemon.EffortAttributes.Speed, changes.Speed);

			var newAttr = GameLogic.PokemonLogic.GetNewAttributeAfterTrain();

			// 更新属性

			_lblHpValue.text = GetChangesString(_attributeBefore.Hp, newAttr.Hp - (int)_attributeBefore.Hp);
			_lblAtkValue.text = GetChangesString(_attributeBefore.Attack, newAttr.Attack - (int)_attributeBefore.Attack);
			_lblDefValue.text = GetChangesString(_attributeBefore.Defense, newAttr.Defense - (int)_attributeBefore.Defense);
			_lblMAtkValue.text = GetChangesString(_attributeBefore.SpAtk, newAttr.SpAtk - (int)_attributeBefore.SpAtk);
			_lblMDefValue.text = GetChangesString(_attributeBefore.SpDef, newAttr.SpDef - (int)_attributeBefore.SpDef);
			_lblSpdValue.text = GetChangesString(_attributeBefore.Speed, newAttr.Speed - (int)_attributeBefore.Speed);
		}

		/// <summary>
		/// Zero delta gives the bare number in white, a positive one "former + delta" in green, and
		/// a negative one "former - |delta|" in red, e.g. 50 with -3 gives a red "50 - 3".
		/// </summary>
		private string GetChangesString(uint former, long delta)
		{
			string color = "FFFFFF";
			string text = former.ToString();
			if (delta > 0)
			{
				color = "00FF00";
				text = former + " + " + delta;
			}
			if (delta < 0)
			{
				color = "FF0000";
				text = former + " - " + System.Math.Abs(delta);
			}

			var res = CommonUtility.GetColoredTextString(text, color);

			return res;
		}

		/// <summary>
		/// On failure only a tip appears and the panel is left untouched; on success the
		/// differences and the Save plus Cancel group appear, and the result is not accepted yet.
		/// </summary>
		private void GameMoneyTrainCallback(GameErrorCode err)
		{
			if (err != GameErrorCode.Ok)
			{
				Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 2f);
				return;
			}

			UpdateTrainResult();
			_isNormalTrain = true;
			
			_advancedTrainResultButtons.SetActive(false);
			_normalTrainResultButtons.SetActive(true);
			_trainButtons.SetActive(false);


		}

		/// <summary>
		/// Only the Save group is shown, and the result is accepted right away; because
		/// _isNormalTrain is false, SaveResultCallback does not reset, so the differences stay
		/// visible until Save is pressed.
		/// </summary>
		private void RealMoneyTrainCallback(GameErrorCode err)
		{
			if (err != GameErrorCode.Ok)
			{
				Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 2f);
				return;
			}

			UpdateTrainResult();
			_advancedTrainResultButtons.SetActive(true);
			_normalTrainResultButtons.SetActive(false);
			_trainButtons.SetActive(false);

			GameLogic.PokemonLogic.AcceptTrainResult(SaveResultCallback);

		}

		public void On10AdvancedTrainClicked()
		{
			AdvancedTrain(10);
		}

		public void OnAdvancedTrainClicked()
		{
			// 高级训练固定训练一次
			AdvancedTrain(1);
			
		}

		/// <summary>
		/// The count (1 or 10) goes to both the check and Train. Lacking real money also raises
		/// OnNeedMoreRealMoney, and the flag is cleared before the request so it is already false
		/// when the callbacks run.
		/// </summary>
		private void AdvancedTrain(int count)
		{
			var err = GameLogic.PokemonLogic.CanTrainByRealMoney(_pokemon, GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime(), count);

			if (err != GameErrorCode.Ok)
			{
				Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 2f);
				if (err == GameErrorCode.NotEnoughRealMoney)
				{
					LogicEventHolder.OnNeedMoreRealMoney();
				}
				DebugLog.LogDebug("[DEBUG] {0}", err);
				return;
			}

			_isNormalTrain = false;
			GameLogic.PokemonLogic.Train(_pokemon, false, count, RealMoneyTrainCallback);
		}

		/// <summary>
		/// In normal mode the interface is reset even when accepting failed, after showing the
		/// error tip; the fight point event is raised in both modes and regardless of the error
		/// code.
		/// </summary>
		private void SaveResultCallback(GameErrorCode err)
		{
			if (_isNormalTrain)
			{
				if (err != GameErrorCode.Ok)
				{
					Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 2f);
				}

				ResetUserInterface();
			}

			LogicEventHolder.OnPokemonFightPointChanged(_pokemon.Id);




		}
		/// <summary>
		/// Re-reading the attributes at the current level makes any saved changes the new baseline
		/// before the labels are redrawn and the train buttons come back.
		/// </summary>
		private void ResetUserInterface()
		{
			_attributeBefore = GameLogic.PokemonLogic.GetAttributeAtLevel(_pokemon, _pokemon.Level);
			_advancedTrainResultButtons.SetActive(false);
			_normalTrainResultButtons.SetActive(false);
			_trainButtons.SetActive(true);

			UpdateAttributes();
		}

		/// <summary>
		/// Normal mode sends AcceptTrainResult and resets in SaveResultCallback; advanced mode was
		/// accepted in RealMoneyTrainCallback, so it only resets here.
		/// </summary>
		private void OnSaveClicked()
		{
			// 事实上高级训练的结果此时已经被服务器保存了，不需要额外操作
			// 唯一需要操作的是重置界面

			if (_isNormalTrain)
			{
				GameLogic.PokemonLogic.AcceptTrainResult(SaveResultCallback);
				
			}
			else
			{
				ResetUserInterface();
			}

		}

		/// <summary>
		/// Makes no accept call, so a pending normal result is left unaccepted; the view returns to
		/// the re-read attributes.
		/// </summary>
		private void OnCancelClicked()
		{
			ResetUserInterface();

		}

		private void OnCloseClicked()
		{
			CloseWindow();
		}

		private void CloseWindow()
		{
			// Hides this window through the manager using its own Id.
			Manager.HideUI(Id);
		}

	}
}
