/*
 * A body made of a single Guid, shared by every command listed in its attribute, from
 * CSelectPlayer to CGetRedEnvelope. What the Guid identifies depends on which command the packet
 * carries, so one class serves all of these codes.
 */
using System;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Request
{
    [RequestBodyFor(CommandCodes.CSelectPlayer,
        CommandCodes.CApplyFriend,
        CommandCodes.CRejectFriend,
        CommandCodes.CAgreeFriend,
        CommandCodes.CDeleteFriend,
        CommandCodes.CViewPlayer,
        CommandCodes.CWaterTree,
        CommandCodes.CStealBerry,
        CommandCodes.CDragToBlacklist,
        CommandCodes.CRefreshEffortByGameMoney,
        CommandCodes.CCommitEffortChanges,
        CommandCodes.CForbiddenWonder,
        CommandCodes.CAllowWonder,
        CommandCodes.CFightWithPlayer,
        CommandCodes.CPerpareForCreateRoom,
        CommandCodes.CRequestJoinGuild,
        CommandCodes.CTransferGuildMaster,
        CommandCodes.CLevelUpPlayerEquipment,
        CommandCodes.CRevengeInCroupCompetition,
        CommandCodes.CPvpInGroupCompetition,
        CommandCodes.CGetRedEnvelope)]
    public class SimpleGuidRequest : PacketBodyBase
    {
        /// <summary>
        /// Backing field for Id. The property adds no checks, and the value stays Guid.Empty until
        /// it is set or unpacked.
        /// </summary>
        private Guid id;

        public SimpleGuidRequest()
        {
        }

        public Guid Id
        {
            get { return this.id; }
            set { this.id = value; }
        }

        protected override void UnpackBody(IByteStreamSerializer reader)
        {
            // The whole body is one Guid, so packing and unpacking are a single write and a single
            // read.
            this.Id = reader.ReadGuid();
        }

        protected override void PackBody(IByteStreamSerializer writer)
        {
            writer.Write(this.Id);
        }
    }
}
