/*
 * Holds one level-up node. PokemonSkillTemplate.SkillLevelUps keys these nodes by Level, so each
 * skill's nodes need distinct levels.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class SkillLevelUp
    {
        public byte Level { get; internal set; }
        public ulong ConsumeGameMoney { get; internal set; }
        public float SuccessRate { get; internal set; }
        public string ItemId { get; internal set; }
        public int ItemCount { get; internal set; }
    }
}
