/*
 * Holds one guild quest: name, description and required player level, a GuildQuestType content
 * with one unsigned parameter, and the guild experience, player contribution and player game money
 * it awards.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class GuildQuestTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public string Name { get; internal set; }
        public byte RequirePlayerLevel { get; internal set; }
        public string Description { get; internal set; }
        public GuildQuestType Content { get; internal set; }
        public uint Parameter { get; internal set; }
        public uint GuildExpAward { get; internal set; }
        public uint PlayerContributionAward { get; internal set; }
        public ulong PlayerGameMoneyAward { get; internal set; }
    }
}
