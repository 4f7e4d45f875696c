/*
 * Serializes a stage fight outcome shared by two commands: the fight record, the player's
 * post-fight changes, the highest stage number and game money, in that order.
 */
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CGetOnlineStageFightRecord, CommandCodes.CFightWithStageBoss)]
    public class FightInStageResponse : ResponseBodyBase
    {
        public FightInStageResponse() { }
        public Record FightRecord { get; set; }
        public PlayerChangesAfterFight PlayerChangesAfterFight { get; set; }
        /// <summary>
        /// One byte, so the stage number ranges from 0 to 255.
        /// </summary>
        public byte MaxStageNum { get; set; }
        public ulong GameMoney { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            this.FightRecord = PacketUnity.ReadRecord(reader);
            this.PlayerChangesAfterFight = PacketUnity.ReadPlayerChangesAfterFight(reader);
            this.MaxStageNum = reader.ReadByte();
            this.GameMoney = reader.ReadUInt64();
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // Unpack reads both the record and the change set unconditionally, so a null one is
            // replaced with an empty instance to keep the stream aligned. The replacement stays on
            // this object.
            this.FightRecord = this.FightRecord ?? new Record();
            this.PlayerChangesAfterFight = this.PlayerChangesAfterFight ?? new PlayerChangesAfterFight();
            PacketUnity.Write(writer, this.FightRecord);
            PacketUnity.Write(writer, this.PlayerChangesAfterFight);
            writer.Write(this.MaxStageNum);
            writer.Write(this.GameMoney);
        }
    }
}
