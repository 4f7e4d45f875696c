/*
 * Displays one guild member as a row of labels with a selection toggle and promote/revoke buttons.
 * InitializeComponents must run first: it finds the child widgets and wires their handlers, and
 * SetData then fills the row and sets its modes. A click on the row either opens a player-details
 * UI or flips the selection toggle. Toggle changes reach SelectionChanged and promote/revoke
 * clicks reach PositionChangeClicked, each reporting the member's id. _dontSendSelectEvent lets
 * the code change the toggle itself without forwarding those changes.
 */
namespace Assets.Scripts.UI.Guild
{
    using System;

    using UnityEngine;

    using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
    using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
    using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
    using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
    using Dalnolio.Pokemon.ClientLibrary.Core;
    using Dalnolio.Pokemon.ClientLibrary.Core.Entities;

    using Dalnolio.Pokemon.ServerClientShared.Entities;

    public class GuildMemberListItem : ExtendedMonoBehaviour
    {
        // Components
        private UILabel _lblLevel;
        private UILabel _lblBP;

        private UILabel _lblDonation;
        private UILabel _lblName;
        private UILabel _lblPosistion;

        private UIToggle _tglSelected;

        private UIButton _btnPromote;
        private UIButton _btnRevoke;

        private GameObject _positionChangeButtons;

        // States
        private bool _isSelectionMode;
        private bool _isPositionChangeMode;

        //Data
        private Guid _playerId;
        private bool _canKicked;
        private bool _canPromote;
        private bool _canRevoke;

        // Callbacks
        public Action<Guid, bool> PositionChangeClicked;
        public Action<Guid, bool> SelectionChanged;


        /// <summary>
        /// While true, OnSelectionChanged drops toggle changes so they never reach
        /// SelectionChanged.
        /// </summary>
        private bool _dontSendSelectEvent;

        // Backup
        private BasePlayer _player;
        private UIBase _parent;

        public void InitializeComponents(UIBase parent)
        {
            _parent = parent;
            // The toggle reset further down would otherwise fire onChange during setup.
            _dontSendSelectEvent = true;

            // Dropping earlier subscribers means a row that is initialized again does not call
            // handlers from its previous use.
            PositionChangeClicked = null;
            SelectionChanged = null;

            _lblLevel = transform.Find("lblLevel").GetComponent<UILabel>();
            _lblBP = transform.Find("lblBattlePower").GetComponent<UILabel>();
            _lblDonation = transform.Find("lblDonation").GetComponent<UILabel>();
            _lblName = transform.Find("lblName").GetComponent<UILabel>();
            _lblPosistion = transform.Find("lblPosition").GetComponent<UILabel>();

            _tglSelected = transform.Find("Toggle").GetComponent<UIToggle>();
            _tglSelected.onChange.Add(new EventDelegate(OnSelectionChanged));

            _positionChangeButtons = transform.Find("PositionChange").gameObject;
            
            _btnPromote = transform.Find("PositionChange/btnPromote").GetComponent<UIButton>();
            _btnRevoke = transform.Find("PositionChange/btnRevoke").GetComponent<UIButton>();

            // Clearing before adding keeps repeated initialization from stacking duplicate click
            // handlers.
            _btnPromote.onClick.Clear();
            _btnRevoke.onClick.Clear();

            _btnPromote.onClick.Add(new EventDelegate(OnPromoteClicked));
            _btnRevoke.onClick.Add(new EventDelegate(OnRevokeClicked));


            // Assigning replaces any earlier row handler. A UIEventListener must sit on this same
            // object, or GetComponent returns null and this line throws.
            GetComponent<UIEventListener>().onClick = OnClicked;
            _tglSelected.value = false;

            _dontSendSelectEvent = false;
        }

        public void OnRevokeClicked()
        {
            OnPositionChangeClicked(false);
        }

        public void OnPromoteClicked()
        {
            OnPositionChangeClicked(true);
        }

        public void SetData(BasePlayer player, GuildOperations.Positions position, bool selected, bool selectionMode, bool positionChangeMode, bool canKicked, bool canPromote, bool canRevoke, bool singleSelectionMode)
        {

            _dontSendSelectEvent = true;

            _canKicked = canKicked;
            _canPromote = canPromote;
            _canRevoke = canRevoke;


            _player = player;
                        
            _tglSelected.gameObject.SetActive(true);
            // In NGUI, toggles sharing a nonzero group are mutually exclusive, and 0 means no
            // group. optionCanBeNone lets the checked toggle in a group be cleared again.
            _tglSelected.group = singleSelectionMode ? 1 : 0;
            _tglSelected.optionCanBeNone = true;

            // In single-selection mode, selection turns on only for members who can be kicked. For
            // example, selectionMode true, singleSelectionMode true and canKicked false gives off.
            // In multi-selection mode canKicked is ignored.
            SelectionMode(selectionMode && (!singleSelectionMode || _canKicked));
            // Assigned after SelectionMode, because SelectionMode(false) clears the value.
            _tglSelected.value = selected;
            // PositionChangeMode reads _canPromote and _canRevoke, so those fields must be stored
            // before this call.
            PositionChangeMode(positionChangeMode);

            _lblLevel.text = string.Format("Lv.{0}", player.Level);
            _lblBP.text = string.Format("{0}", player.TotalFightPoint);

            _lblDonation.text = string.Format("{0}", player.GuildContribution);
            _lblName.text = string.Format("{0}", player.Name);
            _lblPosistion.text = string.Format("{0}", GetGuildPositionName(position));

            // The callbacks report this id, not _player.
            _playerId = player.Id;


            _dontSendSelectEvent = false;
        }

        public void PositionChangeMode(bool on)
        {
            _isPositionChangeMode = on;

            // When off, only the container is hidden, and each button keeps its last active state.
            _positionChangeButtons.SetActive(on);


            if (on)
            {
                _btnPromote.gameObject.SetActive(true);
                _btnRevoke.gameObject.SetActive(true);

                // Final visibility follows the permissions given to SetData.
                _btnPromote.gameObject.SetActive(_canPromote);
                _btnRevoke.gameObject.SetActive(_canRevoke);
            }
        }

        public void SelectionMode(bool on)
        {
            _isSelectionMode = on;
            // The flag is set only around the forced clear and is reset to false before returning,
            // whatever its value on entry.
            _dontSendSelectEvent = true;

            if (!on)
            {
                _tglSelected.value = false;
            }

            _dontSendSelectEvent = false;
            _tglSelected.gameObject.SetActive(on);
        }

        /// <summary>
        /// Any position other than the two named cases falls through to the default label.
        /// </summary>
        private string GetGuildPositionName(GuildOperations.Positions position)
        {
            switch (position)
            {
                case GuildOperations.Positions.SUB_GUILD_MASTER:
                    return _("副团长");
                case GuildOperations.Positions.GUILD_MASTER:
                    return _("团长");
                default:
                    return _("团员");
            }
        }





        private void OnClicked(GameObject go)
        {
            // The details UI opens unless the row is in selection mode and the member can be
            // kicked. In that case the click flips the toggle, and its onChange reaches
            // SelectionChanged through OnSelectionChanged.
            if (!_canKicked || !_isSelectionMode)
            {
                // Blacklist membership, online status against calculated server time, and
                // self-check all come from the current player when the row is clicked.
                var viewPlayerDetailParameter = new ViewPlayerDetailParameter
                {
                    Player = _player,
                    IsInBlackList = ClientApplication.Instance.CurrentPlayer.Blacklist.Contains(_player.Id),
                    IsOnline = _player.IsOnline(GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime()),

                    IsSelf = ClientApplication.Instance.CurrentPlayer.Id == _player.Id,
                    IsViewAttackInfo = true
                };
                // Runs as a coroutine on this component, so it stops if this row's GameObject is
                // deactivated or destroyed.
                StartCoroutine(UIManager.Instance.CoShowUI("UI_ViewPlayerDetails", _parent, viewPlayerDetailParameter, false));
            }
            else
            {
                _tglSelected.value = !_tglSelected.value;
            }
        }

        private void OnPositionChangeClicked(bool promote)
        {
            // Button clicks outside position change mode are ignored.
            if (!_isPositionChangeMode) return;
            if( PositionChangeClicked != null) PositionChangeClicked(_playerId, promote);
        }

        private void OnSelectionChanged()
        {
            if (_dontSendSelectEvent) return;
            if (SelectionChanged != null) SelectionChanged(_playerId, _tglSelected.value);
        }
    }
}
