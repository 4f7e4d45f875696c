/*
 * Holds one stage entry: level, name and serial number, fight and player-level limits, equipment
 * drop bounds, first-clear rewards, treasure drops, bosses, and minion and boss info. Values are
 * set only within this assembly, and no member here computes anything from them.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class StageTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public byte Level { get; internal set; }
        public string Name { get; internal set; }
        public byte SerialNum { get; internal set; }
        public int FightPoint { get; internal set; }
        public int BossFightPoint { get; internal set; }
        public int PlayerLevelLimit { get; internal set; }
        public int OnlineFightDelay { get; internal set; }
        /// <summary>
        /// These are byte bounds of 0–255, and nothing here checks that the lower bound is at most
        /// the upper bound.
        /// </summary>
        public byte LootEquipmentLevelLowerLimit { get; internal set; }
        public byte LootEquipmentLevelUpperLimit { get; internal set; }
        public byte LootEquipmentMaxRarity { get; internal set; }
        public byte DescriptionColor { get; internal set; }
        public string LootDescription { get; internal set; }
        public string Background { get; internal set; }
        public int ChallengeInterval { get; internal set; }
        /// <summary>
        /// FristAwardGameMoney is a ulong while FristAwardRealMoney is a uint, like the wider game
        /// money fields in other templates.
        /// </summary>
        public ulong FristAwardGameMoney { get; internal set; }
        public uint FristAwardRealMoney { get; internal set; }
        public string FristAwardPokemon { get; internal set; }
        public List<TreasureDropInfo> TreasureDrop { get; internal set; }
        public List<BossId> BossList { get; internal set; }
        public MinionInfo Minion { get; internal set; }
        public BossInfo BossInfo { get; internal set; }
    }
}
