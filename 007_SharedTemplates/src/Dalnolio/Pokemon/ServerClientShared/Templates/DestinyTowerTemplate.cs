/*
 * Holds one destiny tower layer: the boss's level, stats, name, attribute and skills, the awards
 * for first and normal passes, and NextLayerId, which names another layer row and so chains the
 * layers.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class DestinyTowerTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public byte Layer { get; internal set; }
        public string BossId { get; internal set; }
        public byte BossLevel { get; internal set; }
        public uint BossHp { get; internal set; }
        public uint BossAttack { get; internal set; }
        public uint BossDefense { get; internal set; }
        public uint BossSpAtk { get; internal set; }
        public uint BossSpDef { get; internal set; }
        public uint BossSpeed { get; internal set; }
        public string BossName { get; internal set; }
        public PokemonAttributes BossAttribute { get; internal set; }
        public string NextLayerId { get; internal set; }
        public List<SkillInfo> SkillInfos { get; internal set; }
        /// <summary>
        /// First and normal passes use separate award rows, each with its own probability, count
        /// and item list string.
        /// </summary>
        public PassDestinyTowerAward FirstPassAward { get; internal set; }
        public PassDestinyTowerAward NormalPassAward { get; internal set; }
    }
}
