/*
 * Holds one player level row: the total experience, this level's experience cap, float values for
 * HP, attack, defense, special attack and defense and speed, and the guild check-in contribution
 * at this level.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class PlayerLevelUpTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public byte Level { get; internal set; }
        public uint TotalExp { get; internal set; }
        public uint CurrentLevelMaxExp { get; internal set; }
        public float Hp { get; internal set; }
        public float Attack { get; internal set; }
        public float Defense { get; internal set; }
        public float SpAtk { get; internal set; }
        public float SpDef { get; internal set; }
        public float Speed { get; internal set; }
        public ulong GuildCheckInContribution { get; internal set; }
    }
}
