/*
 * Declares callbacks that receive UI notifications such as panels shown or hidden, tutorial steps
 * ending, selections or upgrades finishing, and main-menu tips being toggled. An implementer gets
 * one method per notification and reacts to each call on its own. The interface requires no call
 * order. Each bool parameter switches its tip on when true and off when false.
 */
using System;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Events {
    public interface IUIEventHolder {
        void OnUiManagerReady();

        void OnUITutorilStep2Finished();

        /// <summary>
        /// num tells which tutorial step finished, unlike the parameterless step-two callback
        /// above.
        /// </summary>
        void OnUITutorialStepFinished(uint num);

        /// <summary>
        /// Receives the IUI instance as it is shown; OnUIHidden below receives the one being
        /// hidden.
        /// </summary>
        void OnUIShowed(IUI ui);

        void OnUIHidden(IUI ui);

        /// <summary>
        /// id is the Guid of the item whose feeding finished.
        /// </summary>
        void OnFeedFinished(Guid id);

        /// <summary>
        /// Receives the PlayerEquipment that was picked.
        /// </summary>
        void OnSelectPlayerEquipFinished(PlayerEquipment playerEquipment);

        /// <summary>
        /// ot carries Add or Replace, telling the handler how to apply the chosen pokemon.
        /// </summary>
        void OnSelectPokemonFinished(Entities.Pokemon pokemon, OperationType ot);

        /// <summary>
        /// All selection details arrive wrapped in SelectPokemonToEvolutionEventArgs.
        /// </summary>
        void OnSelectEvolutionPokemonFinished(SelectPokemonToEvolutionEventArgs args);

        /// <summary>
        /// guid is the key whose jewel info changed.
        /// </summary>
        void OnEquipJewelInfoUpdate(Guid guid);

        /// <summary>
        /// part names which equipment part was updated.
        /// </summary>
        void OnUpdatePlayerEquipFinished(PlayerEquipmentPart part);

        void OnEnterGame();

        /// <summary>
        /// id is the Guid of the evolved entry.
        /// </summary>
        void OnEvolvedSuccess(Guid id);

        /// <summary>
        /// id is the Guid whose lock state flipped.
        /// </summary>
        void OnPokemonLockStateChanged(Guid id);

        void OnHideFriendTipInMainMenu();

        /// <summary>
        /// true shows the mail tip and false hides it.
        /// </summary>
        void OnShowHideMailTipInMainMenu(bool isShow);

        /// <summary>
        /// 是否在背包里显示新物品提示 e.[!][绿色提示]
        /// </summary>
        void OnShowHideBackpackTipInMainMenu(bool isShow);

        /// <summary>
        /// 控制 在主菜单界面上的 仓库已满的提示
        /// </summary>
        void OnShowHideDepotFullTipInMainMenu(bool isShow);

        /// <summary>
        /// 控制 在主菜单界面上 仓库有新物品的提示
        /// </summary>
        void OnShowHideDepotNewItemTipInMainMenu(bool isShow);

        /// <summary>
        /// 控制交易引导小手
        /// </summary>
        void OnShowHideTradeSpriteTutorialInMainMenu(bool isShow);

        /// <summary>
        /// 返回试炼塔奖励
        /// </summary>
        void OnShowHideDestinyTowerTip(bool isShow);

        /// <summary>
        /// 返回试炼塔奖励战斗按钮提示
        /// </summary>
        void OnShowHideTowerFightButtonRedTip(bool isShow);

        /// <summary>
        /// 新的宝可梦增加了
        /// </summary>
        void OnAddNewPokemonFinished();

        /// <summary>
        /// 获得活动数据
        /// </summary>
        void OnActivityDataResponse(string json);

        /// <summary>
        /// 战盟提示
        /// </summary>
        void OnShowBattlegroupsTipInMainMenu();

        /// <summary>
        /// 战盟申请成功,更换logo
        /// </summary>
        void OnChangePlayerIcon(UpLoadFileArgs file);

        /// <summary>
        /// 收到登出请求将要关闭所有界面并且打开登录界面
        /// </summary>
        void OnCloseAllPanelAndOpenOne(ClosePanelEventArgs args);

        /// <summary>
        /// 游戏离开
        /// </summary>
        void OnPauseGameCloseFightUI();

        /// <summary>
        /// 物品刷新全部
        /// </summary>
        void OnUpdateDepotAllItem();
    }
}
