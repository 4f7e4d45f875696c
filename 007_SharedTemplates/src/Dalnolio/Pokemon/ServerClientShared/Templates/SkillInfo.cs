/*
 * Pairs a skill Id with a byte Level; StageBossTemplate keeps a list of these.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class SkillInfo
    {
        public string Id { get; internal set; }
        public byte Level { get; internal set; }
    }
}
