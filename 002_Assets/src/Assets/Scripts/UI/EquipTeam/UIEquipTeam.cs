/*
 * Drives the team screen: it fills six team cells either from the pokemons the opener passes in or
 * from the current player's fight team, shows the selected pokemon's info and six skill cells, and
 * fills ten equipment cells keyed by body part. OnStartInternal turns on view mode for rank-list
 * and player-viewing entries. In view mode team taps only select, team changes and red tips are
 * off, and equipment comes from the parameter instead of the current player. Tapping an empty cell
 * or the change button opens the depot, and its SelectPokemonFinished event applies the add or
 * replace locally and sends it. TeamChangedCallback then rebuilds the cells from the real team,
 * while the other event handlers redraw cells when equipment or pokemons change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Pokemon = Dalnolio.Pokemon.ClientLibrary.Core.Entities.Pokemon;

namespace Assets.Scripts.UI.EquipTeam
{
    /// <summary>
    ///     The team screen (prefab UI_EquipTeam): the attack team (own, or the one the opener hands in),
    ///     the selected pokemon's info and skills, and the trainer's equipment slots.
    /// </summary>
    internal class UIEquipTeam : UIBase
    {
        /// <summary>
        /// InitializeComponents looks up children named Item1 up to ItemN with these counts, so
        /// each count has to match the children the prefab holds under Team, Skills and Equipments.
        /// </summary>
        private const int TeamSlotCount = 6;
        private const int SkillSlotCount = 6;
        private const int EquipSlotCount = 10;

        /// <summary>
        /// Set in Awake and cleared in OnDestroyInternal only while it still points at this screen,
        /// so a newer screen's reference is not wiped by an older one being destroyed.
        /// </summary>
        private static UIEquipTeam _instance;

        /// <summary>
        ///     the equipment slot last tapped
        /// </summary>
        public static int _selectEquipSlotIndex = -1;

        private readonly List<UITeamItem> _teamItems = new List<UITeamItem>();
        private readonly List<UISkillItem> _skillItems = new List<UISkillItem>();
        private readonly List<UIPlayerEquipItem> _equipItems = new List<UIPlayerEquipItem>();
        private UIPokemonInfo _pokemonInfo;
        private GameObject _equipSelected;
        private UIButton _backButton;
        private UILabel _titleLabel;

        /// <summary>
        /// The pokemons shown, by cell index: either the opener's PokemonData or a copy of the real
        /// fight team, so a cell index is not always a real team slot (GetTeamSlot converts).
        /// </summary>
        private readonly List<Pokemon> _pokemons = new List<Pokemon>();
        /// <summary>
        /// In view mode this is the parameter's dictionary and may be null, which
        /// GetEquipmentByIndex treats as every slot being empty.
        /// </summary>
        private Dictionary<PlayerEquipmentPart, PlayerEquipment> _equipments;
        private bool _viewMode;
        /// <summary>
        /// Index into _pokemons of the pokemon in the info panel; -1 until one is selected.
        /// </summary>
        private int _selectedPokemonIndex = -1;

        public static UIEquipTeam Instance
        {
            get { return _instance; }
        }

        private void Awake()
        {
            _instance = this;
        }

        protected override void InitializeComponents()
        {
            _titleLabel = transform.FindChild("Title/Label").GetComponent<UILabel>();
            _backButton = transform.FindChild("BackButton").GetComponent<UIButton>();
            _pokemonInfo = transform.FindChild("PokemonInfo").GetComponent<UIPokemonInfo>();
            _equipSelected = transform.FindChild("Equipments/Selected").gameObject;

            _teamItems.Clear();
            for (var i = 0; i < TeamSlotCount; i++)
            {
                // A per-iteration copy for the closure: capturing i itself would give every
                // handler the value i has after the loop, 6.
                var index = i;
                var item = transform.FindChild("Team/Item" + (i + 1)).GetComponent<UITeamItem>();
                UIEventListener.Get(item.TeamItem.gameObject).onClick = go => OnTeamItemClicked(index);
                _teamItems.Add(item);
            }

            _skillItems.Clear();
            for (var i = 0; i < SkillSlotCount; i++)
            {
                var item = transform.FindChild("Skills/Item" + (i + 1)).GetComponent<UISkillItem>();
                item.ItemBg.name = "Item" + (i + 1);
                _skillItems.Add(item);
            }

            _equipItems.Clear();
            for (var i = 0; i < EquipSlotCount; i++)
            {
                var item = transform.FindChild("Equipments/Item" + (i + 1)).GetComponent<UIPlayerEquipItem>();
                // Each equipment cell gets this screen, through which it reaches the public slot
                // methods below.
                item.InitData(this);
                _equipItems.Add(item);
            }

            UIEventListener.Get(_backButton.gameObject).onClick = go => Manager.HideUI(Id);
            UIEventListener.Get(transform.FindChild("AutoDressButton").gameObject).onClick = go => StartCoroutine(Manager.CoShowUI("UI_AutoDress", this, null));
            UIEventListener.Get(transform.FindChild("PlayerSkillButton").gameObject).onClick = go => StartCoroutine(Manager.CoShowUI("UI_PlayerSkill", this, null));
            // The change button asks for a replace; OpenDepot ignores it in view mode or when the
            // selected pokemon is not in the real team.
            UIEventListener.Get(transform.FindChild("ChangeButton").gameObject).onClick = go => OpenDepot(OperationType.Replace);
        }

        protected override void OnStartInternal(IUIParameter param)
        {
            // The as cast gives null for a missing or wrong-type parameter, and the fallback keeps
            // every later read of parameter from throwing.
            var parameter = param as PlayerEquipTeamParameter ?? new PlayerEquipTeamParameter();

            // Rank-list and player-viewing entries show someone else's team, so the screen only
            // displays.
            _viewMode = parameter.TeamEnter == PlayerEquipTeamEnterType.RankList ||
                        parameter.TeamEnter == PlayerEquipTeamEnterType.ViewPlayerPokemons;
            _titleLabel.text = parameter.PlayerInfo != null ? parameter.PlayerInfo.Name : _("队伍");

            _pokemons.Clear();
            // Pokemons handed in are shown as given; otherwise the current player's fight team is
            // shown in fight order.
            if (parameter.PokemonData != null)
            {
                _pokemons.AddRange(parameter.PokemonData);
            }
            else
            {
                _pokemons.AddRange(GetTeamPokemons());
            }

            _equipments = _viewMode ? parameter.EquippedEquipmentEntities : CurrentPlayer.PlayerEquipments;

            // Cleared so no equipment cell stays marked from an earlier opening.
            _selectEquipSlotIndex = -1;
            _equipSelected.SetActive(false);
            EventCenter.UiEvents.SelectPlayerEquipFinished += OnSelectPlayerEquipFinished;

            // Cells are filled before selecting, and selecting index 0 fills the info panel and
            // skills; with no pokemons -1 is passed and SelectPokemon returns, leaving the panel
            // as it was.
            UpdateTeam();
            UpdateEquipments();
            SelectPokemon(_pokemons.Count > 0 ? 0 : -1);

            EventCenter.LogicEvents.PlayerEquipmentChanged += OnPlayerEquipmentChanged;
            EventCenter.LogicEvents.PlayerEquipmentBattlePointChanged += OnPlayerEquipmentBattlePointChanged;
            EventCenter.UiEvents.UpdatePlayerEquipFinished += OnUpdatePlayerEquipFinished;
            EventCenter.UiEvents.EquipJewelInfoUpdate += OnUpdatePlayerEquipFinished;
            EventCenter.LogicEvents.PokemonLevelChanged += OnPokemonChanged;
            EventCenter.LogicEvents.PokemonSkillChanged += UpdateSkills;
            EventCenter.UiEvents.SelectPokemonFinished += OnSelectPokemonFinished;
            EventCenter.UiEvents.EvolvedSuccess += OnPokemonChanged;
        }

        protected override void OnEnableInternal()
        {
        }

        protected override void OnDisableInternal()
        {
        }

        protected override void OnDestroyInternal()
        {
            // Each event holder is checked for null before handlers are removed from it.
            if (EventCenter.LogicEvents != null)
            {
                EventCenter.LogicEvents.PlayerEquipmentChanged -= OnPlayerEquipmentChanged;
                EventCenter.LogicEvents.PlayerEquipmentBattlePointChanged -= OnPlayerEquipmentBattlePointChanged;
                EventCenter.LogicEvents.PokemonLevelChanged -= OnPokemonChanged;
                EventCenter.LogicEvents.PokemonSkillChanged -= UpdateSkills;
            }
            if (EventCenter.UiEvents != null)
            {
                EventCenter.UiEvents.SelectPlayerEquipFinished -= OnSelectPlayerEquipFinished;
                EventCenter.UiEvents.UpdatePlayerEquipFinished -= OnUpdatePlayerEquipFinished;
                EventCenter.UiEvents.EquipJewelInfoUpdate -= OnUpdatePlayerEquipFinished;
                EventCenter.UiEvents.SelectPokemonFinished -= OnSelectPokemonFinished;
                EventCenter.UiEvents.EvolvedSuccess -= OnPokemonChanged;
            }

            if (_instance == this)
                _instance = null;
        }

        #region called by the items

        /// <summary>
        ///     marks the equipment slot <paramref name="slot"/> as the selected one
        /// </summary>
        public void SetSelectedEquipment(int slot)
        {
            // The highlight takes the cell's local position, which works because both are children
            // of Equipments; slot must be 0 to 9.
            _equipSelected.transform.localPosition = _equipItems[slot].transform.localPosition;
            _equipSelected.SetActive(true);
        }

        /// <summary>
        ///     the body part of equipment slot <paramref name="index"/> (slots follow the part order)
        /// </summary>
        public PlayerEquipmentPart GetPartByIndex(int index)
        {
            // Slot 0 maps to part value 1 and slot 9 to 10, so the part enum must number its parts
            // from 1 in slot order.
            return (PlayerEquipmentPart)(index + 1);
        }

        /// <summary>
        ///     the equipment worn in slot <paramref name="index"/>, or null
        /// </summary>
        public PlayerEquipment GetEquipmentByIndex(int index)
        {
            PlayerEquipment equipment;
            // A null dictionary and a part with nothing worn both give null.
            if (_equipments != null && _equipments.TryGetValue(GetPartByIndex(index), out equipment))
                return equipment;
            return null;
        }

        #endregion

        private Pokemon GetPokemonByIndex(int index)
        {
            // Any index out of range, including -1, gives null instead of throwing; callers read
            // null as no pokemon there.
            return index >= 0 && index < _pokemons.Count ? _pokemons[index] : null;
        }

        /// <summary>
        ///     the real team's slot of the pokemon shown at <paramref name="index"/>, or -1 when it is not in the team
        /// </summary>
        private int GetTeamSlot(int index)
        {
            var pokemon = GetPokemonByIndex(index);
            // Looks the pokemon's id up in the real fight team: if the shown pokemon at index 2
            // has the third id in FightPokemons the result is 2, while another player's pokemon or
            // an empty index gives -1.
            return pokemon == null ? -1 : CurrentPlayer.FightPokemons.IndexOf(pokemon.Id);
        }

        private List<Pokemon> GetTeamPokemons()
        {
            var pokemons = new List<Pokemon>();
            // Keeps the fight-team order, so list index and team slot agree for the player's own
            // team.
            foreach (var id in CurrentPlayer.FightPokemons)
                pokemons.Add(CurrentPlayer.PokemonInventory.Pokemons[id]);
            return pokemons;
        }

        private void SelectPokemon(int index)
        {
            // An index without a pokemon, including -1, leaves the selection, panel and skills
            // unchanged.
            if (GetPokemonByIndex(index) == null) return;

            _selectedPokemonIndex = index;
            _pokemonInfo.UpdateItemData(_pokemons[index]);
            UpdateSkills();
        }

        /// <summary>
        ///     a team slot: a pokemon is shown, an empty slot picks one from the depot for the attack queue
        /// </summary>
        private void OnTeamItemClicked(int index)
        {
            // A filled cell, or any cell in view mode, only selects; selecting an empty cell then
            // does nothing.
            if (GetPokemonByIndex(index) != null || _viewMode)
            {
                SelectPokemon(index);
                return;
            }

            // Before the depot opens for an add, the logic is asked whether the team can take
            // another pokemon, and a refusal shows as a two-second tip.
            var err = GameLogic.PokemonLogic.CanAddPokemonToTeam();
            if (err != GameErrorCode.Success)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 2f);
                return;
            }

            OpenDepot(OperationType.Add);
        }

        private void OpenDepot(OperationType operation)
        {
            // A replace needs the selected pokemon to sit in the real team, since the slot later
            // sent comes from GetTeamSlot.
            if (_viewMode || (operation == OperationType.Replace && GetTeamSlot(_selectedPokemonIndex) < 0)) return;

            var parameter = new SpriteDepotParameter
            {
                IntoDepot = SpriteDepotParameter.EnterIntoDepot.FromEvolution,
                TeamOperation = operation
            };
            StartCoroutine(Manager.CoShowUI("UI_Depot", this, parameter));
        }

        private void OnSelectPokemonFinished(object sender, PokemonEventArgs e)
        {
            if (e.OperationType == OperationType.Add)
            {
                // The add is applied locally first and then sent; TeamChangedCallback redraws
                // whatever the server answers.
                GameLogic.PokemonLogic.AddPokemonToTeam(e.Pokemon);
                StartCoroutine(GameLogic.PokemonLogic.CoSendAddPokemonToTeam(e.Pokemon.Id, TeamChangedCallback));
            }
            else
            {
                // The selection moves to the replaced slot's index, so once TeamChangedCallback
                // rebuilds _pokemons in team order it selects the new pokemon in that slot.
                var slot = (byte)GetTeamSlot(_selectedPokemonIndex);
                _selectedPokemonIndex = slot;
                GameLogic.PokemonLogic.ReplacePokemon(slot, GetTeamPokemons(), e.Pokemon);
                StartCoroutine(GameLogic.PokemonLogic.CoSendReplacePokemon(slot, e.Pokemon.Id, TeamChangedCallback));
            }
        }

        private void TeamChangedCallback(GameErrorCode err)
        {
            // An error only adds a tip: the cells are still rebuilt from the real team, so they
            // show whatever state the logic holds.
            if (err != GameErrorCode.Success)
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 2f);

            _pokemons.Clear();
            _pokemons.AddRange(GetTeamPokemons());
            UpdateTeam();
            // With nothing selected (-1) the first cell is selected instead.
            SelectPokemon(Math.Max(0, _selectedPokemonIndex));
            EventSenders.UIEventHolder.OnUpdateDepotAllItem();
        }

        private void UpdateTeam()
        {
            // Every cell is updated; cells past the last pokemon get null and lose their icon, so
            // a shorter team leaves no old icons behind.
            for (var i = 0; i < _teamItems.Count; i++)
            {
                var pokemon = GetPokemonByIndex(i);
                _teamItems[i].UpdateItemData(pokemon, (byte)i);
                if (pokemon != null)
                    StartCoroutine(CoLoadIcon(pokemon.Temeplate.PictureLittle, _teamItems[i].Icon));
                else
                    _teamItems[i].Icon.mainTexture = null;
            }
        }

        private IEnumerator CoLoadIcon(string assetId, UITexture icon)
        {
            Texture2D tex = null;
            // Waits for the resource load, whose callback stores the loaded object; the texture is
            // set only after the load finishes, and stays null if the callback never ran.
            yield return StartCoroutine(ResourceManager.CoLoadResource<Texture2D, string>(assetId, (id, o, v, result, data) => { tex = o; }));
            icon.mainTexture = tex;
        }

        private void UpdateSkills()
        {
            // Skills follow the selected pokemon; with none selected the skill cells keep what
            // they showed. Also runs directly as the PokemonSkillChanged handler.
            var pokemon = GetPokemonByIndex(_selectedPokemonIndex);
            if (pokemon == null) return;

            for (var i = 0; i < _skillItems.Count; i++)
            {
                _skillItems[i].ViewDetailMode = _viewMode;
                _skillItems[i].UpdateItemData(pokemon, (byte)i);
            }
        }

        private void UpdateEquipments()
        {
            for (var i = 0; i < _equipItems.Count; i++)
            {
                _equipItems[i].ViewMode = _viewMode;
                _equipItems[i].UpdateItemData(GetEquipmentByIndex(i));
                // The red tip marks a part for which the current player has stronger equipment,
                // and is never shown in view mode.
                _equipItems[i].ShowRedTip(!_viewMode && CurrentPlayer.HasStrongerEquipmentFor(GetPartByIndex(i)));
            }
        }

        /// <summary>
        ///     an equipment chosen in the equipment list for the empty slot tapped: worn there
        /// </summary>
        private void OnSelectPlayerEquipFinished(object sender, Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs.PlayerEquipEventArgs e)
        {
            // The part comes from _selectEquipSlotIndex, the slot last tapped; the choice is
            // checked locally, sent, and added to the player's inventory only after the server
            // reports success.
            var part = GetPartByIndex(_selectEquipSlotIndex);
            var error = PlayerEquipmentLogic.CheckCanAddPlayerEquipment(e.PlayerEquipment, part);
            if (error != GameErrorCode.Success)
            {
                Manager.ShowTipBox(GetGameErrorCodeString(error), 2f);
                return;
            }
            StartCoroutine(PlayerEquipmentLogic.CoSendAddPlayerEquipment(part, e.PlayerEquipment.Id, result =>
            {
                if (result != GameErrorCode.Success)
                {
                    Manager.ShowTipBox(GetGameErrorCodeString(result), 2f);
                    return;
                }
                int deltaFightPoint;
                PlayerEquipmentLogic.AddPlayerEquipment(CurrentPlayer.PlayerEquipmentInventory, e.PlayerEquipment, part, out deltaFightPoint);
            }));
        }

        /// <summary>
        ///     a replace that moved jewels, an auto dress, a relic inherit, a drill or a jewel change done: the slots show the jewels and holes now worn
        /// </summary>
        private void OnUpdatePlayerEquipFinished(object sender, System.EventArgs e)
        {
            // In view mode the shown equipment is not the current player's, so changes to the
            // player's equipment are not redrawn; the two handlers below do the same.
            if (!_viewMode)
                UpdateEquipments();
        }

        private void OnPlayerEquipmentChanged(PlayerEquipmentPart part)
        {
            if (!_viewMode)
                UpdateEquipments();
        }

        /// <summary>
        ///     an equipment levelled up, refreshed or its jewels changed: its slot shows the new "+N"
        /// </summary>
        private void OnPlayerEquipmentBattlePointChanged(PlayerEquipment playerEquipment)
        {
            if (!_viewMode)
                UpdateEquipments();
        }

        /// <summary>
        ///     a pokemon levelled up (an experience potion) or evolved: the team cells and the selected one show its new level, name and icon
        /// </summary>
        private void OnPokemonChanged(GuidEventArgs e)
        {
            // Redraws the cells, then reselects so the info panel and skills show the changed
            // pokemon; with nothing selected SelectPokemon does nothing.
            UpdateTeam();
            SelectPokemon(_selectedPokemonIndex);
        }
    }
}
