/*
 * Holds one guild level: the experience to level up and the maximum experience, the member cap,
 * the boss and quest list strings, and the real money cost of a donation with the player and guild
 * contribution it awards.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class GuildTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public byte Level { get; internal set; }
        public uint LevelUpExp { get; internal set; }
        public uint MaxExp { get; internal set; }
        public byte MaxMemberCount { get; internal set; }
        public string GuildBossStr { get; internal set; }
        public string GuildQuestStr { get; internal set; }
        public uint DonationConsumeRealmoney { get; internal set; }
        public uint DonationAwardPlayerContribution { get; internal set; }
        public uint DonationAwardGuildContribution { get; internal set; }
    }
}
