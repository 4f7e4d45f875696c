/*
 * Detail page for the one pokemon passed in a SinglePokemonUIParameter. It shows the name, the
 * level and a lock toggle, opens the train, evolution and generate-room pages, and feeds one exp
 * potion. Controls are found by path under "Bg" in InitializeComponents. OnStartInternal stores
 * the pokemon, fills the labels and subscribes to EvolvedSuccess, and OnDestroyInternal removes
 * that handler. Lock and feed go to the server through coroutines; their callbacks change local
 * state and raise UIEventHolder events before the labels are refreshed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ServerClientShared.Definations;

using UIParameters = Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
namespace Assets.Scripts.UI
{
    /// <summary>
    ///     The pokemon's detail page (prefab UI_SpriteDetailInfo, opened from the team screen's pokemon info):
    ///     its name and level, the wonder-trade lock, and the ways to its training, evolution, potions and generate room.
    /// </summary>
    internal class UISpriteDetailInfo : UIBase
    {
        private UILabel _lblName;
        private UILabel _lblLevel;
        private UILabel _lblLock;
        /// <summary>
        /// Set once in OnStartInternal; every handler and UpdateInfo read it.
        /// </summary>
        private Pokemon _pokemon;

        public override bool NeedMainMenuMask
        {
            get { return true; }
        }

        protected override void InitializeComponents()
        {
            // The paths must match the prefab, since a missing child makes Find return null and
            // the GetComponent call then throws.
            _lblName = transform.Find("Bg/lblName").GetComponent<UILabel>();
            _lblLevel = transform.Find("Bg/lblLevel").GetComponent<UILabel>();
            _lblLock = transform.Find("Bg/BtnLock/Label").GetComponent<UILabel>();
            transform.Find("Bg/BtnTrain/Label").GetComponent<UILabel>().text = _("培养");
            transform.Find("Bg/BtnEvolve/Label").GetComponent<UILabel>().text = _("进化");
            transform.Find("Bg/BtnFeed/Label").GetComponent<UILabel>().text = _("经验药水");
            transform.Find("Bg/BtnGenerate/Label").GetComponent<UILabel>().text = _("孵化");

            transform.Find("Bg/BtnClose").GetComponent<UIButton>().onClick.Add(new EventDelegate(() => Manager.HideUI(Id)));
            transform.Find("Bg/BtnLock").GetComponent<UIButton>().onClick.Add(new EventDelegate(OnLockClicked));
            transform.Find("Bg/BtnTrain").GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTrainClicked));
            transform.Find("Bg/BtnEvolve").GetComponent<UIButton>().onClick.Add(new EventDelegate(OnEvolveClicked));
            transform.Find("Bg/BtnFeed").GetComponent<UIButton>().onClick.Add(new EventDelegate(OnFeedClicked));
            transform.Find("Bg/BtnGenerate").GetComponent<UIButton>().onClick.Add(new EventDelegate(OnGenerateClicked));
        }

        protected override void OnStartInternal(IUIParameter param)
        {
            var parameter = param as UIParameters.SinglePokemonUIParameter;
            // Without a pokemon the page hides itself and returns before subscribing, leaving
            // _pokemon null.
            if (parameter == null || parameter.Entity == null)
            {
                Manager.HideUI(Id);
                return;
            }

            _pokemon = parameter.Entity;
            UpdateInfo();
            // Subscribed only after _pokemon is set, because OnEvolvedSuccess reads _pokemon.Id.
            EventCenter.UiEvents.EvolvedSuccess += OnEvolvedSuccess;
        }

        private void OnEvolvedSuccess(Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs.GuidEventArgs e)
        {
            // Evolution events for other pokemon are ignored.
            if (e.Id == _pokemon.Id)
                UpdateInfo();
        }

        private void UpdateInfo()
        {
            // The shown name is the template name followed by its evolve postfix.
            _lblName.text = _pokemon.Temeplate.Name + _pokemon.Temeplate.EvolvePostfix;
            _lblLevel.text = "Lv." + _pokemon.Level;
            // The label names the action a click will take: unlock while ForbiddenWonder is set,
            // lock otherwise.
            _lblLock.text = _pokemon.ForbiddenWonder ? _("解锁") : _("锁定");
        }

        private void OnLockClicked()
        {
            // The request asks for the opposite of the current flag, and that new state is handed
            // to LockCallback.
            var locking = !_pokemon.ForbiddenWonder;
            var coroutine = locking
                ? GameLogic.PokemonLogic.CoSendLockForWonder(_pokemon.Id, err => LockCallback(err, true))
                : GameLogic.PokemonLogic.CoSendUnLockForWonder(_pokemon.Id, err => LockCallback(err, false));
            StartCoroutine(coroutine);
        }

        private void LockCallback(GameErrorCode err, bool locked)
        {
            if (err != GameErrorCode.Success)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 2f);
                return;
            }

            // The local flag changes only after the server reports Success; other views learn of
            // it through the pokemon id.
            _pokemon.ForbiddenWonder = locked;
            UIEventHolder.OnPokemonLockStateChanged(_pokemon.Id);
            UpdateInfo();
        }

        private void OnTrainClicked()
        {
            // A pokemon that fails the train check gets the RefreshLevelNotReach tip and no page
            // opens.
            if (!GameLogic.PokemonLogic.CanAccessTrainPokemonUI(_pokemon))
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(GameErrorCode.RefreshLevelNotReach), 2f);
                return;
            }

            StartCoroutine(Manager.CoShowUI("UI_PokemonTrain", this, new UIParameters.SinglePokemonUIParameter { Entity = _pokemon }));
        }

        private void OnEvolveClicked()
        {
            // A pokemon that fails the evolve check gets the EvolveLevelNotReach tip.
            if (!GameLogic.PokemonLogic.CanAccessEvolvePokemonUI(_pokemon))
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(GameErrorCode.EvolveLevelNotReach), 2f);
                return;
            }

            // The evolution page takes its own parameter type rather than
            // SinglePokemonUIParameter.
            StartCoroutine(Manager.CoShowUI("UI_PokemonEvolution", this, new UIParameters.EvolovePokemonUiParameter { Entity = _pokemon }));
        }

        private void OnGenerateClicked()
        {
            // IsFromPokemonDetails tells the generate room that it was opened from this page.
            StartCoroutine(Manager.CoShowUI("UI_GenerateRoom", this, new UIParameters.CreateGenerateRoomParameter { IsFromPokemonDetails = true, Pokemon = _pokemon }));
        }

        /// <summary>
        ///     feeds one of the first potion the backpack holds
        /// </summary>
        private void OnFeedClicked()
        {
            // Only the first potion in the list is used, and one is fed per click.
            var potions = GameLogic.FeedLogic.GetPotions();
            if (potions.Count == 0)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(GameErrorCode.ItemNumNotEnough), 2f);
                return;
            }

            var templateId = potions[0].TemplateId;
            var err = GameLogic.FeedLogic.CanEatExpPotion(_pokemon, templateId, 1);
            if (err != GameErrorCode.Success)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 2f);
                return;
            }

            // The potion is applied locally before the server request is sent; FeedCallback
            // handles the reply.
            GameLogic.FeedLogic.EatExperiencePotion(_pokemon, templateId, 1);
            StartCoroutine(GameLogic.FeedLogic.CoSendExpPotion(_pokemon.Id, new Dictionary<string, int> { { templateId, 1 } }, FeedCallback));
        }

        private void FeedCallback(GameErrorCode err)
        {
            if (err != GameErrorCode.Success)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 2f);
                return;
            }

            // Raised only on success, with the pokemon id, before this page refreshes its own
            // labels.
            UIEventHolder.OnFeedFinished(_pokemon.Id);
            UpdateInfo();
        }

        protected override void OnEnableInternal()
        {
        }

        protected override void OnDisableInternal()
        {
        }

        protected override void OnDestroyInternal()
        {
            // UiEvents is checked first. Removing a handler that was never added, as when
            // OnStartInternal hid the page early, leaves the event unchanged.
            if (EventCenter.UiEvents != null)
                EventCenter.UiEvents.EvolvedSuccess -= OnEvolvedSuccess;
        }

        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            yield break;
        }
    }
}
