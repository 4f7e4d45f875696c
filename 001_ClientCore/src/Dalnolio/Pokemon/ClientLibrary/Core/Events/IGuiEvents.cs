/*
 * Declares the interface-level events that panels and logic subscribe to. Some use EventHandler,
 * whose handlers take a sender and arguments; others use Action delegates that pass only the
 * payload. A handler's signature must match the event it attaches to.
 */
using System;
using Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Events {
    /// <summary>
    /// 界面事件：界面和逻辑在这里订阅（由 IUIEventHolder 发出）。
    /// </summary>
    public interface IGuiEvents {
        event EventHandler UIManagerReady;

        event EventHandler<UIEventArgs> UIShowed;

        event EventHandler<UIEventArgs> UIHidden;

        /// <summary>
        /// Action-based events like this one give handlers no sender.
        /// </summary>
        event Action<SelectPokemonToEvolutionEventArgs> SelectEvolutionPokemonFinished;

        event Action EnterGame;

        event Action<GuidEventArgs> FeedFinished;

        event EventHandler<PlayerEquipEventArgs> SelectPlayerEquipFinished;

        event EventHandler<PokemonEventArgs> SelectPokemonFinished;

        event EventHandler<EquipPartEventArgs> UpdatePlayerEquipFinished;

        event EventHandler<GuidEventArgs> EquipJewelInfoUpdate;

        /// <summary>
        /// Handlers receive the asset id and parameter of the one panel to be left open.
        /// </summary>
        event Action<ClosePanelEventArgs> CloseAllPanelAndOpenOne;

        event Action PauseGameCloseFightUI;

        event Action UpdateDepotAllItem;

        event Action<GuidEventArgs> EvolvedSuccess;

        event Action<GuidEventArgs> PokemonLockStateChanged;

        event EventHandler HideFriendTipInMainMenu;

        /// <summary>
        /// Each Action&lt;bool&gt; tip event carries one flag that selects between showing and
        /// hiding the tip.
        /// </summary>
        event Action<bool> ShowHideMailTipInMainMenu;

        event Action<bool> ShowHideBackpackTipInMainMenu;

        event Action<bool> ShowHindDepotFullTipInMainMenu;

        event Action<bool> ShowHindDepitNewItemTipInMainMenu;

        event Action<bool> ShowHideTradeSpriteTutorialInMainMenu;

        /// <summary>
        /// This event carries no flag, unlike the neighbouring tip events.
        /// </summary>
        event Action ShowBattlegroupsTipInMainMenu;

        event Action<bool> ShowHideDestinyTowerTip;

        event Action<bool> ShowHideTowerFightButtonRedTip;

        event Action AddNewPokemonFinished;

        event Action<string> ActivityDataResponse;

        event Action<UpLoadFileArgs> ChangePlayerIcon;

        event EventHandler UITutorilStep2Finished;

        event EventHandler<UITutorialEventArgs> UITutorialStepFinished;
    }
}
