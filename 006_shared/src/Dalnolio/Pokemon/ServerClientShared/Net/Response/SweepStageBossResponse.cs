/*
 * Carries a stage boss sweep result: the player changes after the fight, then the game money as an
 * unsigned 64-bit value. The fight changes go through the PacketUnity helpers and must be read
 * before GameMoney, matching the write order.
 */
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CSweepStageBoss)]
    public class SweepStageBossResponse : ResponseBodyBase
    {
        public SweepStageBossResponse()
        {
            PlayerChangesAfterFight = new PlayerChangesAfterFight();
        }

        public PlayerChangesAfterFight PlayerChangesAfterFight { get; set; }

        /// <summary>
        /// the game money the sweep gave
        /// </summary>
        public ulong GameMoney { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            this.PlayerChangesAfterFight = PacketUnity.ReadPlayerChangesAfterFight(reader);
            this.GameMoney = reader.ReadUInt64();
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // A null PlayerChangesAfterFight is packed as a new default instance.
            this.PlayerChangesAfterFight = this.PlayerChangesAfterFight ?? new PlayerChangesAfterFight();
            PacketUnity.Write(writer, this.PlayerChangesAfterFight);
            writer.Write(this.GameMoney);
        }
    }
}
