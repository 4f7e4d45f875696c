/*
 * Holds one boss entry: a character string, a byte level, the six uint stats in PokemonTemplate's
 * order, and a list of SkillInfo pairing each skill id with its level.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class StageBossTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public string Character { get; internal set; }
        public byte Level { get; internal set; }
        public uint Hp { get; internal set; }
        public uint Attack { get; internal set; }
        public uint Defense { get; internal set; }
        public uint SpAtk { get; internal set; }
        public uint SpDef { get; internal set; }
        public uint Speed { get; internal set; }
        public List<SkillInfo> SkillInfos { get; internal set; }
    }
}
