/*
 * Bundles the data a team-and-equipment screen is opened with: the team's Pokemon list, the
 * equipped items keyed by equipment part, the player and an attribute value. Every property only
 * reads or writes its backing field, with no checks.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters
{
    public class PlayerEquipTeamParameter : IUIParameter
    {
        private List<Dalnolio.Pokemon.ClientLibrary.Core.Entities.Pokemon> _pokemonData;
        /// <summary>
        /// Keyed by part, so there is at most one equipment entry per part, and writing an existing
        /// key replaces the earlier item.
        /// </summary>
        private Dictionary<PlayerEquipmentPart,PlayerEquipment> _equippedEquipmentEntities;
        private BasePlayer _playerInfo;
        private PokemonAttribute _attribute;
        /// <summary>
        /// A public field, not a property; a new instance starts in Team mode until a caller
        /// changes it.
        /// </summary>
        public PlayerEquipTeamEnterType TeamEnter = PlayerEquipTeamEnterType.Team;
        

        public List<Dalnolio.Pokemon.ClientLibrary.Core.Entities.Pokemon> PokemonData
        {
            get { return _pokemonData; }
            set { _pokemonData = value; }
        }

        public Dictionary<PlayerEquipmentPart,PlayerEquipment> EquippedEquipmentEntities
        {
            get { return _equippedEquipmentEntities; }
            set { _equippedEquipmentEntities = value; }
        }

        public PokemonAttribute PlayerAttribute
        {
            get { return _attribute; }
            set { _attribute = value; }
        }

        public BasePlayer PlayerInfo
        {
            get { return _playerInfo; }
            set { _playerInfo = value; }
        }

        
    }
    
}
