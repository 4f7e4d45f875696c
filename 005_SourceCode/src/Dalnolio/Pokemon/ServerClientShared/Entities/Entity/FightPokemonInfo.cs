using System;

namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity {
    /// <summary>
    /// One combatant in a fight. The same shape carries both pokemons and the trainer, and IsPlayer
    /// tells them apart.
    /// </summary>
    public class FightPokemonInfo {
        public Guid Id { get; set; }
        public GroupTypes GroupType { get; set; }
        public int MaxHp { get; set; }
        public bool Ismale { get; set; }
        public byte Level { get; set; }
        public string Name { get; set; }
        public string AvatarId { get; set; }
        /// <summary>
        /// 是训练师本人而不是宝可梦
        /// </summary>
        public bool IsPlayer { get; set; }
    }
}
