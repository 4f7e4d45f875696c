using System;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    /// <summary>
    /// The answer to buying invincibility in the group competition.
    /// </summary>
    [ResponseBodyFor(CommandCodes.CInviciblePlayerInGroupCompetition)]
    public class RevivalPlayerInGroupCompetitionResponse : ResponseBodyBase
    {
        public RevivalPlayerInGroupCompetitionResponse() : base()
        {
        }

        /// <summary>
        /// the turn until which the player is invincible
        /// </summary>
        public int InvicibleEndTurn { get; set; }

        public UInt32 UseRealMoney { get; set; }

        public UInt32 RealMoney { get; set; }

		/// <summary>
		/// InvicibleEndTurn, UseRealMoney, then RealMoney, each four bytes. Read and write must
		/// keep this same order.
		/// </summary>
		protected override void UnpackResponseBody(IByteStreamSerializer reader)
		{
            InvicibleEndTurn = reader.ReadInt32();
            UseRealMoney = reader.ReadUInt32();
            RealMoney = reader.ReadUInt32();
		}

		protected override void PackResponseBody(IByteStreamSerializer writer)
		{
            writer.Write(InvicibleEndTurn);
            writer.Write(UseRealMoney);
            writer.Write(RealMoney);
        }
    }
}
