/*
 * Declares one response body shared by many commands, used where the reply needs no body fields of
 * its own.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response {
    // Each code listed here is tied to this same class through the attribute, so every one of
    // these commands unpacks into an instance with no fields.
    [ResponseBodyFor(CommandCodes.CBindUserName,
        CommandCodes.CAddGameMaster,CommandCodes.CReadMail,
        CommandCodes.CGameMasterSendMail, CommandCodes.CDeleteMail,
        CommandCodes.CBannedUser, CommandCodes.CUnbannedUser,
        CommandCodes.CDeletedGameMaster, CommandCodes.CSendChatMessage,
        CommandCodes.CDragToBlacklist,CommandCodes.CRemoveFromBlacklist,
        CommandCodes.CSendAnnouncement,CommandCodes.CRejectFriend,
        CommandCodes.CAgreeFriend,CommandCodes.CDeleteFriend,
        CommandCodes.CWaterTree,CommandCodes.CAddPokemonIntoAttackQueue,
        CommandCodes.CChangePokemonInAttackQueue,CommandCodes.CCancelPokemon,
        CommandCodes.CCancelRoom,CommandCodes.CGeneratePokemon,
        CommandCodes.CKickOffRequestPokemon,CommandCodes.CChangeStageId,
        CommandCodes.CUploadPlayerAvatar,CommandCodes.CAddPlayerEquipment,
        CommandCodes.CRemovePlayerEquipment,CommandCodes.CSetGuildAnnouncement,
        CommandCodes.CExitGuild,CommandCodes.CChangePlayerEquipment,
        CommandCodes.CFastChangePlayerEquipment,CommandCodes.CExpelMembers,
        CommandCodes.CTransferGuildMaster,CommandCodes.CSetJoinGuildCondition,
        CommandCodes.CChangePostTitle,CommandCodes.CSetOnlineFightSellEquipment,
        CommandCodes.CForbiddenWonder,CommandCodes.CAllowWonder,
        CommandCodes.CFinishTutorial,CommandCodes.CBuyFightBossCount,
        CommandCodes.CResetPvpTime,CommandCodes.CGetActivityAward,
        CommandCodes.CRecordDebugInfo,CommandCodes.CDeleteAllMails,
        CommandCodes.CFinishAwardProcess,CommandCodes.CGetLoginPokemonGift,
        CommandCodes.CGetArenaRankAward)]
    public class ErrorCodeResponse : ResponseBodyBase {
        public ErrorCodeResponse()
        { }

        // Reads nothing, so this body leaves the stream position where the base class left it.
        protected override void UnpackResponseBody(IByteStreamSerializer reader) {
        }

        // Writes nothing, so Pack and Unpack stay symmetric at zero bytes. Any field added later
        // must be written here and read above in the same order.
        protected override void PackResponseBody(IByteStreamSerializer writer) {
        }
    }
}
