/*
 * Shows a menu of extra game modes. On initialization it wires the two mode buttons and the close
 * button, and sets each red dot from the tower and match logic state. On start it fills the three
 * items' titles and descriptions. Clicking either mode opens that mode's screen under the same
 * parent, and this screen is hidden only after the new one has finished showing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using static Dalnolio.Pokemon.ServerClientShared.Core.OperatorBase;
using Assets.Scripts.UI.Tools;
namespace Assets.Scripts.UI.MorePlay
{
  /// <summary>
  /// 更多玩法界面
  /// </summary>
  class UIMorePlay : UIBase
  {
    public UILabel Item1TitleUILabel;
    public UILabel Item1TipUILabel;
    public UILabel Item2TitleUILabel;
    public UILabel Item2TipUILabel;
    public UILabel Item3TitleUILabel;
    public UILabel Item3TipUILabel;
    public UILabel Item3LockUILabel;

    public UISprite SprDensityTowerRedPoint;
    public UISprite SprMagnificentMartchRedPoint;

    public override bool NeedMainMenuMask
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Nothing is loaded, so this load step ends at once.
    /// </summary>
    public override IEnumerator CoOnLoad(IUIParameter paramter)
    {
      yield break;
    }

    protected override void InitializeComponents()
    {
      // the handlers the screen's prefab wired
      EventDelegate.Set(transform.Find("Btn1").GetComponent<UIButton>().onClick, OnClickBtn1);
      EventDelegate.Set(transform.Find("Btn2").GetComponent<UIButton>().onClick, OnClickBtn2);
      EventDelegate.Set(transform.Find("BtnClose").GetComponent<UIButton>().onClick, OnClickBtnClose);
      //秘境的红点显示
      if (DestinyTowerLogic.GetSweepTowerRedTipState() || DestinyTowerLogic.ShowFightButtonRedTip)
      {
        // Either a pending sweep tip or a fight-button tip shows the tower dot; the else branch
        // hides it, so the dot matches the current state whatever the prefab started with.
        UITools.Instance.ShowGameObject(SprDensityTowerRedPoint.gameObject);
      }
      else
      {
        UITools.Instance.HideGameObject(SprDensityTowerRedPoint.gameObject);
      }

      //华丽大赛的红点显示
      UITools.Instance.HideGameObject(SprMagnificentMartchRedPoint.gameObject);
      // The match dot is hidden first and shown only if the logic asks for it, giving the same
      // hide-by-default result as the tower branch.
      if (MagnificentMatchLogic.IsShowMatchRedPoint())
      {
        UITools.Instance.ShowGameObject(SprMagnificentMartchRedPoint.gameObject);
      }
    }

    protected override void OnDestroyInternal()
    {
    }

    protected override void OnEnableInternal()
    {
    
    }

    protected override void OnDisableInternal()
    {
      
    }

    protected override void OnStartInternal(IUIParameter param)
    {   
      Item1TitleUILabel.text = ExtendedMonoBehaviour._("命运之塔");
      // The [fded6b]…[-] pair is NGUI color markup that tints the reward list inside the label.
      Item1TipUILabel.text = ExtendedMonoBehaviour._("勇敢的训练师，登上古老的命运之塔，向未知的领域前进吧！\n可获得[fded6b]技能升级道具、宝石、觉醒石[-]");

      Item2TitleUILabel.text = ExtendedMonoBehaviour._("华丽大赛");
      Item2TipUILabel.text = ExtendedMonoBehaviour._("在大赛中合作击败邪恶精灵，向其他训练师们发起挑战，告诉他们谁才是最强的训练师！\n可获得[fded6b]大量荣誉、金币及更多高级物品[-]");

      Item3TitleUILabel.text = ExtendedMonoBehaviour._("挑战赛馆");
      Item3TipUILabel.text = ExtendedMonoBehaviour._("五大道馆的馆主，也是精灵世界中最杰出的训练师，像他们发起终极挑战，证明新的伟大训练师已经诞生！\n可获得[fded6b]大量经验、橙色装备及更多高级物品[-]");
      Item3LockUILabel.text = ExtendedMonoBehaviour._("敬请期待");
     
    }

    public void OnClickBtn1() 
    {
      if (!DestinyTowerLogic.CanAccessDestinyTowerUI())
      {
        // The required level is read from CoreSetting and formatted into the tip, and the method
        // returns without opening the tower.
        Manager.ShowTipBox(string.Format(ExtendedMonoBehaviour._("需要达到{0}级才能进入命运之塔"), CoreSetting.OpenDestinyTowerLevel), 2f);
        return;
      }

      StartCoroutine(CoOpenUIAndCloseMe("UI_Tower"));
    }

    public void OnClickBtn2()
    {
      StartCoroutine(CoOpenUIAndCloseMe("UI_MagnificentMatch"));
    }

    public void OnClickBtn3()
    {
      return;
    }

    IEnumerator CoOpenUIAndCloseMe(string uiName)
    {
      // Because this yields until the new screen's show coroutine ends, this screen stays visible
      // until the next one is up.
      yield return StartCoroutine(Manager.CoShowUI(uiName, Parent, null, false));
      Manager.HideUI(Id);
    }

    public void OnClickBtnClose()
    {
      Manager.HideUI(Id);
    }
  }
}
