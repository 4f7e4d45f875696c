/*
 * Holds the settings of one VIP level: byte counts of 0–255, bool switches, a uint RealMoney
 * amount, a VipBox string and a description. Nothing here compares levels, and
 * VipBoxTemplate.RequireVipLevel uses the same byte range as Level.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class VipTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public byte Level { get; internal set; }
        public uint RealMoney { get; internal set; }
        public byte BuyGameMoneyCount { get; internal set; }
        public byte BuyFastFightCount { get; internal set; }
        public byte BuyFightWithBossCount { get; internal set; }
        public byte ResetDestinyTowerCount { get; internal set; }
        public bool RealMoneyRefreshPokemon { get; internal set; }
        public byte BuyArenaFightCount { get; internal set; }
        public bool CanSweepBoss { get; internal set; }
        public bool CanRefreshShop { get; internal set; }
        public bool CustomAvatar { get; internal set; }
        public byte ForgePlayerEquipmentCount { get; internal set; }
        /// <summary>
        /// VipBox is a plain string, and nothing here resolves it.
        /// </summary>
        public string VipBox { get; internal set; }
        public byte GuildDonationCount { get; internal set; }
        public string PrivilegeDescription { get; internal set; }
    }
}
