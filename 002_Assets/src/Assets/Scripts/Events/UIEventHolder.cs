/*
 * Central hub for UI notifications: one shared instance exposes a set of events, and for each
 * event a matching On… method raises it, so code that detects a UI change never needs references
 * to the listeners. Listeners subscribe to the events and producers call the raise methods. Each
 * raise method first checks whether anyone is subscribed and otherwise does nothing. EventHandler
 * events pass this holder as sender plus an args object built inside the raise method, while
 * Action events pass only the payload or nothing. Handlers run synchronously on the caller's
 * thread, in subscription order, before the raise method returns.
 */
using System;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;

using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.Events
{
    /// <summary>
    /// UI 事件收集器
    /// </summary>
    public sealed class UIEventHolder :
        SingletonBase<UIEventHolder>,
        IUIEventHolder,
        IGuiEvents
    {
        /// <summary>
        /// 禁止外部调用构造函数
        /// </summary>
        private UIEventHolder()
            : base()
        {
        }
        /// <summary>
        /// 当UI管理器初始化结束后产生的事件。
        /// </summary>
        public event EventHandler UIManagerReady;
        /// <summary>
        /// 当UI显示的事件。
        /// </summary>
        public event EventHandler<UIEventArgs> UIShowed;
        /// <summary>
        /// 当UI隐藏的事件。
        /// </summary>
        public event EventHandler<UIEventArgs> UIHidden;
        /// <summary>
        /// 选择进化宠物的事件
        /// </summary>
        public event Action<SelectPokemonToEvolutionEventArgs> SelectEvolutionPokemonFinished;
        /// <summary>
        /// 进入游戏的事件
        /// </summary>
        public event Action EnterGame;
        /// <summary>
        /// 喂食成功的事件
        /// </summary>
        public event Action<GuidEventArgs> FeedFinished;
        /// <summary>
        /// 装备某件装备
        /// </summary>
        public event EventHandler<PlayerEquipEventArgs> SelectPlayerEquipFinished;
        /// <summary>
        /// 选择某个宠物的事件
        /// </summary>
        public event EventHandler<PokemonEventArgs> SelectPokemonFinished;
        /// <summary>
        /// 某个装备被升级 
        /// </summary>
        public event EventHandler<EquipPartEventArgs> UpdatePlayerEquipFinished;
        /// <summary>
        /// 宝物镶嵌信息更新事件
        /// </summary>
        public event EventHandler<GuidEventArgs> EquipJewelInfoUpdate;

        /// <summary>
        /// 关闭所有的二级界面并填出一级界面
        /// </summary>
        public event Action<ClosePanelEventArgs> CloseAllPanelAndOpenOne;
        /// <summary>
        /// 暂停游戏的事件
        /// </summary>
        public event Action PauseGameCloseFightUI;
        /// <summary>
        /// 宝物背包中全部物品的事件
        /// </summary>
        public event Action UpdateDepotAllItem;
        
        /// <summary>
        /// Raised by OnEvolvedSuccess with the Guid given to it wrapped in GuidEventArgs; as an
        /// Action it carries no sender.
        /// </summary>
        public event Action<GuidEventArgs> EvolvedSuccess;

        /// <summary>
        /// Raised by OnPokemonLockStateChanged with args built from the Guid alone, so the new lock
        /// state itself is not part of the notification.
        /// </summary>
        public event Action<GuidEventArgs> PokemonLockStateChanged;
        /// <summary>
        ///  主界面关闭好友提示气泡
        /// </summary>
        public event EventHandler HideFriendTipInMainMenu;
        /// <summary>
        /// 控制邮箱小红点显示隐藏
        /// </summary>
        public event Action<bool> ShowHideMailTipInMainMenu;

        /// <summary>
        /// Receives the isShow value given to OnShowHideBackpackTipInMainMenu, unchanged.
        /// </summary>
        public event Action<bool> ShowHideBackpackTipInMainMenu;

        /// <summary>
        /// Raised by OnShowHideDepotFullTipInMainMenu, whose name is spelled differently from this
        /// event; subscribers must attach under this exact spelling.
        /// </summary>
        public event Action<bool> ShowHindDepotFullTipInMainMenu;

        /// <summary>
        /// Raised by OnShowHideDepotNewItemTipInMainMenu; as with the depot-full event, the event
        /// and method names are spelled differently.
        /// </summary>
        public event Action<bool> ShowHindDepitNewItemTipInMainMenu;

        /// <summary>
        /// Receives the isShow value given to OnShowHideTradeSpriteTutorialInMainMenu, unchanged.
        /// </summary>
        public event Action<bool> ShowHideTradeSpriteTutorialInMainMenu;
        /// <summary>
        /// 好友邮件小红点处理
        /// </summary>
        public event Action ShowBattlegroupsTipInMainMenu;
        /// <summary>
        /// （神）控制命運神殿标签小红点
        /// </summary>
        public event Action<bool> ShowHideDestinyTowerTip;
        /// <summary>
        /// （神2）控制命运神殿挑战按钮小红点
        /// </summary>
        public event Action<bool> ShowHideTowerFightButtonRedTip;
        
        /// <summary>
        /// Parameterless, so listeners learn only that an add finished, not what was added.
        /// </summary>
        public event Action AddNewPokemonFinished;
        /// <summary>
        /// Carries the raw JSON string handed to OnActivityDataResponse; parsing is left to each
        /// subscriber, and the string is not checked for null or empty here.
        /// </summary>
        public event Action<string>  ActivityDataResponse;

        /// <summary>
        /// Raised by OnChangePlayerIcon with the UpLoadFileArgs object passed in, unchanged.
        /// </summary>
        public event Action<UpLoadFileArgs> ChangePlayerIcon;


        /// <summary>
        /// 当UI管理器初始化结束
        /// </summary>
        public void OnUiManagerReady()
        {
            // An event with no subscribers is null, and invoking it would throw
            // NullReferenceException; the same guard precedes every raise in this class.
            if (UIManagerReady != null)
            {
                UIManagerReady(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// 当和兔子王说话引导标记第二步完成时返回。
        /// </summary>
        public event EventHandler UITutorilStep2Finished;

        /// <summary>
        /// 新手引导 流程 事件  当和兔子王说话引导标记第二步完成时返回。
        /// </summary>
        public void OnUITutorilStep2Finished()
        {
            if (UITutorilStep2Finished != null)
            {
                // Sender is this holder and the args are empty, so listeners only learn that the
                // step completed.
                UITutorilStep2Finished(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// 新手指导流程步骤完成的事件
        /// </summary>
        public event EventHandler<UITutorialEventArgs> UITutorialStepFinished;

        /// <summary>
        /// 新手指导引导逻辑流程事件
        /// 剧情事件或战斗事件结束 并且需要继续进行流程时返回。
        /// 这类流程包括：获得所有宠物放入背包流程（新手指导8）
        /// </summary>
        /// <param name="step">当前指导主流程所走的状态</param>
        public void OnUITutorialStepFinished(uint step)
        {
            if (UITutorialStepFinished != null)
            {
                // A new UITutorialEventArgs is built on each call around the step number, so this
                // one event can report any step value.
                UITutorialStepFinished(this, new UITutorialEventArgs(step));
            }
        }

        /// <summary>
        /// 当UI显示后
        /// </summary>
        /// <param name="ui">被显示的UI</param>
        public void OnUIShowed(IUI ui)
        {
            if (UIShowed != null)
            {
                // The same UIShowed event fires for every UI, so a listener interested in one UI
                // has to filter on the IUI carried in the args.
                UIShowed(this, new UIEventArgs(ui));
            }
        }

        /// <summary>
        /// 当UI隐藏后
        /// </summary>
        /// <param name="ui">被隐藏的UI</param>
        public void OnUIHidden(IUI ui)
        {
            if (UIHidden != null)
            {
                // Mirrors OnUIShowed: a fresh UIEventArgs wraps the hidden UI.
                UIHidden(this, new UIEventArgs(ui));
            }
        }

        /// <summary>
        /// 当进入游戏 被触发
        /// </summary>
        public void OnEnterGame()
        {
            if (EnterGame != null)
            {
                // EnterGame carries neither data nor sender.
                EnterGame();
            }

        }

        /// <summary>
        /// 当宠物喂食完成后 被触发
        /// </summary>
        /// <param name="id">宠物guid</param>
        public void OnFeedFinished(Guid id)
        {
            if (FeedFinished != null)
            {
                // The Guid is wrapped in a fresh GuidEventArgs per call; FeedFinished is an
                // Action, so handlers get the args but not this holder.
                FeedFinished(new GuidEventArgs(id));
            }
        }

        /// <summary>
        /// 选择某件装备时
        /// </summary>
        /// <param name="playerEquipment">选择的装备</param>
        public void OnSelectPlayerEquipFinished(PlayerEquipment playerEquipment)
        {
            if (SelectPlayerEquipFinished != null)
            {
                // The chosen equipment is wrapped as passed; a null value is not rejected here and
                // reaches listeners inside the args.
                SelectPlayerEquipFinished(this, new PlayerEquipEventArgs(playerEquipment));
            }
        }
        /// <summary>
        /// 选择某个宠物时
        /// </summary>
        /// <param name="pokemon">已选择的宠物</param>
        public void OnSelectPokemonFinished(Dalnolio.Pokemon.ClientLibrary.Core.Entities.Pokemon pokemon, OperationType ot)
        {

            if (SelectPokemonFinished != null)
            {
                // The OperationType travels with the selected entry in PokemonEventArgs, letting
                // one event cover selections made for different operations.
                SelectPokemonFinished(this, new PokemonEventArgs(pokemon, ot));
            }

        }
        /// <summary>
        /// 选择某个进化材料的事件
        /// </summary>
        /// <param name="args"></param>
        public void OnSelectEvolutionPokemonFinished(SelectPokemonToEvolutionEventArgs args)
        {
            if(SelectEvolutionPokemonFinished != null)
            {
                // The caller builds the args itself; they are forwarded as they are, with no
                // sender.
                SelectEvolutionPokemonFinished(args);
            }
        }

        /// <summary>
        /// 宝物镶嵌信息更新事件
        /// </summary>
        /// <param name="guid"></param>
        public void OnEquipJewelInfoUpdate(Guid guid)
        {
            if (EquipJewelInfoUpdate != null)
            {
                // Unlike FeedFinished and EvolvedSuccess, this Guid event is an EventHandler, so
                // handlers also receive this holder as sender.
                EquipJewelInfoUpdate(this, new GuidEventArgs(guid));
            }
        }

        /// <summary>
        /// 当某个装备的某个部分被升级完成后
        /// </summary>
        /// <param name="part"></param>
        public void OnUpdatePlayerEquipFinished(PlayerEquipmentPart part)
        {
            if (UpdatePlayerEquipFinished != null)
            {
                // The upgraded PlayerEquipmentPart is wrapped in EquipPartEventArgs, so listeners
                // see the part rather than the whole equipment.
                UpdatePlayerEquipFinished(this, new EquipPartEventArgs(part));
            }
        }

        /// <summary>
        /// 宠物进化成功
        /// </summary>
        /// <param name="id"></param>
        public void OnEvolvedSuccess(Guid id)
        {
            if (EvolvedSuccess != null)
            {
                EvolvedSuccess(new GuidEventArgs(id));
            }
        }

        /// <summary>
        /// 宠物锁定从宠物属性界面锁定
        /// </summary>
        /// <param name="id"></param>
        public void OnPokemonLockStateChanged(Guid id)
        {
            if (PokemonLockStateChanged != null)
            {
                PokemonLockStateChanged(new GuidEventArgs(id));
            }
        }

        /// <summary>
        /// 主界面关闭好友提示气泡
        /// </summary>
        public void OnHideFriendTipInMainMenu()
        {
            if (HideFriendTipInMainMenu != null)
            {
                // Raised with empty args; listeners only learn that the tip should close.
                HideFriendTipInMainMenu(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// 控制邮箱小红点显示隐藏
        /// </summary>
        /// <param name="isShow"></param>
        public void OnShowHideMailTipInMainMenu(bool isShow)
        {
            if (ShowHideMailTipInMainMenu != null)
            {
                // isShow is forwarded unchanged; this holder decides nothing itself, so the caller
                // owns the show-or-hide choice.
                ShowHideMailTipInMainMenu(isShow);
            }
        }

        public void OnShowHideBackpackTipInMainMenu(bool isShow)
        {
            if (ShowHideBackpackTipInMainMenu != null)
            {
                ShowHideBackpackTipInMainMenu(isShow);
            }
        }

        public void OnShowHideDepotFullTipInMainMenu(bool isShow)
        {
            if (ShowHindDepotFullTipInMainMenu != null)
            {
                ShowHindDepotFullTipInMainMenu(isShow);
            }
        }

        public void OnShowHideDepotNewItemTipInMainMenu(bool isShow)
        {
            if (ShowHindDepitNewItemTipInMainMenu != null)
            {
                ShowHindDepitNewItemTipInMainMenu(isShow);
            }
        }

        public void OnShowHideTradeSpriteTutorialInMainMenu(bool isShow)  
        {
            if (ShowHideTradeSpriteTutorialInMainMenu != null)
            {
                ShowHideTradeSpriteTutorialInMainMenu(isShow);
            }
        }

        /// <summary>
        /// 好友邮箱小红点处理
        /// </summary>
        public void OnShowBattlegroupsTipInMainMenu()
        {
            if (ShowBattlegroupsTipInMainMenu != null)
            {
                // Unlike the other tip events no flag is passed, so this can only signal that the
                // tip needs handling, not whether to show or hide it.
                ShowBattlegroupsTipInMainMenu();
            }
        }

        /// <summary>
        /// （神）控制命運神殿标签小红点
        /// </summary>
        /// <param name="isShow"></param>
        public void OnShowHideDestinyTowerTip(bool isShow)
        {
            if (ShowHideDestinyTowerTip != null)
            {
                ShowHideDestinyTowerTip(isShow);
            }
        }

        /// <summary>
        /// （神2）控制命运神殿挑战按钮小红点
        /// </summary>
        /// <param name="isShow"></param>
        public void OnShowHideTowerFightButtonRedTip(bool isShow)
        {
            if (ShowHideTowerFightButtonRedTip != null)
            {
                ShowHideTowerFightButtonRedTip(isShow);
            }
        }

        public void OnAddNewPokemonFinished()
        {
            if (AddNewPokemonFinished != null)
            {
                AddNewPokemonFinished();
            }
        }

        public void OnActivityDataResponse(string json)
        {
            if(ActivityDataResponse != null)
            {
                // The string is passed on exactly as received, including null.
                ActivityDataResponse(json);
            }
        }
        

        /// <summary>
        /// 关闭所有的二级界面并填出一级界面
        /// </summary>
        /// <param name="args"></param>
        public void OnCloseAllPanelAndOpenOne(ClosePanelEventArgs args)
        {
            if (CloseAllPanelAndOpenOne != null)
            {
                // The caller's args are forwarded unchanged; this method does no closing or
                // opening itself.
                CloseAllPanelAndOpenOne(args);
            }
        }

        /// <summary>
        /// 暂停游戏的事件
        /// </summary>
        public void OnPauseGameCloseFightUI()
        {
            if (PauseGameCloseFightUI != null)
            {
                PauseGameCloseFightUI();
            }
        }

        /// <summary>
        /// 宝物背包中全部物品的事件
        /// </summary>
        public void OnUpdateDepotAllItem()
        {
            if (UpdateDepotAllItem != null)
            {
                UpdateDepotAllItem();
            }
        }

        public void OnChangePlayerIcon(UpLoadFileArgs file)
        {
            if (ChangePlayerIcon != null)
            {
                // The upload args reach subscribers untouched.
                ChangePlayerIcon(file);
            }
        }
        
    }
}
