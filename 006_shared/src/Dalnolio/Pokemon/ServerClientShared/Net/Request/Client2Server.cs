/*
 * Defines the bodies of requests a client sends to the server, one class per payload shape, each
 * tagged with the command codes whose packets use that shape. Every class except EmptyRequest
 * overrides PackBody and UnpackBody from PacketBodyBase, writing and reading its fields through an
 * IByteStreamSerializer in one fixed sequence. No field names or tags go on the wire, so the read
 * sequence in UnpackBody has to match the write sequence in PackBody field for field, or every
 * later field is read at the wrong offset. Lists travel as a one-byte count followed by that many
 * items. EmptyRequest serves the many commands that carry no payload.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Request {
	/// <summary>
	/// The add and the change commands share this body shape, so the command code, not the body,
	/// tells the server which action to take. On the wire the body is the equipment part followed
	/// by the equipment GUID.
	/// </summary>
	[RequestBodyFor(new[] { CommandCodes.CAddPlayerEquipment, CommandCodes.CChangePlayerEquipment })]
	public class AddOrChangePlayerEquipmentRequest : PacketBodyBase {
		public AddOrChangePlayerEquipmentRequest() { }
		private PlayerEquipmentPart part;
		public PlayerEquipmentPart Part { get { return part; } set { part = value; } }
		private Guid newPlayerEquipment;
		public Guid NewPlayerEquipment { get { return newPlayerEquipment; } set { newPlayerEquipment = value; } }
		protected override void UnpackBody(IByteStreamSerializer reader) {
			// The part is read as a single byte and cast to the enum, so whatever Write(Part)
			// emits has to be one byte for the GUID that follows to be read from the right place.
			Part = (PlayerEquipmentPart)reader.ReadByte();
			NewPlayerEquipment = reader.ReadGuid();
		}

		protected override void PackBody(IByteStreamSerializer writer) {
			writer.Write(Part);
			writer.Write(NewPlayerEquipment);
		}
	}

	/// <summary>
	/// The payload is a single Pokemon GUID and nothing else.
	/// </summary>
	[RequestBodyFor(new CommandCodes[] { CommandCodes.CAddPokemonIntoAttackQueue })]
	public class AddPokemonIntoAttckQueueRequest : PacketBodyBase {
		public AddPokemonIntoAttckQueueRequest() { }
		private Guid pokemonId;
		public Guid PokemonId { get { return pokemonId; } set { pokemonId = value; } }
		protected override void UnpackBody(IByteStreamSerializer reader) {
			PokemonId = reader.ReadGuid();
		}

		protected override void PackBody(IByteStreamSerializer writer) {
			writer.Write(PokemonId);
		}
	}

	[RequestBodyFor(new[] { CommandCodes.CSellPlayerEquipments })]
	public class BatchSellEquipmentsRequest : PacketBodyBase {
		// The list is created here because UnpackBody only calls Add on it, so unpacking into a
		// fresh instance never meets a null list. Unpacking appends to whatever the list already
		// holds.
		public BatchSellEquipmentsRequest() {
			EquipmentIds = new List<Guid>();
		}
		private List<Guid> equipmentIds;
		public List<Guid> EquipmentIds { get { return equipmentIds; } set { equipmentIds = value; } }
		protected override void UnpackBody(IByteStreamSerializer reader) {
			// The count is one byte, so at most 255 GUIDs can be carried. A zero count leaves the
			// list empty and reads nothing further.
			var count = reader.ReadByte();
			for(int i = 0; i < count; ++i) {
				EquipmentIds.Add(reader.ReadGuid());
			}
		}

		protected override void PackBody(IByteStreamSerializer writer) {
			// Casting to byte keeps only the low eight bits of Count. Callers must keep the list
			// at 255 entries or fewer for the written count to match the number of GUIDs that
			// follow.
			writer.Write((byte)EquipmentIds.Count);
			foreach(var eqid in EquipmentIds) {
				writer.Write(eqid);
			}
		}
	}

	/// <summary>
	/// The regular shop and the arena shop purchase commands use the same one-byte shop position.
	/// </summary>
	[RequestBodyFor(new[] { CommandCodes.CBuyShopItems, CommandCodes.CBuyArenaShopItems })]
	public class BuyItemsRequest : PacketBodyBase {
		public BuyItemsRequest() { }
		private byte position;
		public byte Position { get { return position; } set { position = value; } }
		protected override void UnpackBody(IByteStreamSerializer reader) {
			Position = reader.ReadByte();
		}

		protected override void PackBody(IByteStreamSerializer writer) {
			writer.Write(Position);
		}
	}
	/// <summary>
	/// The slot comes before the replacement GUID. Because the slot is a byte, slot numbers run
	/// from 0 to 255.
	/// </summary>
	[RequestBodyFor(new CommandCodes[] { CommandCodes.CChangePokemonInAttackQueue })]
	public class ChangePokemonInAttackQueueRequest : PacketBodyBase {
		public ChangePokemonInAttackQueueRequest() { }
		private byte slot;
		public byte Slot { get { return slot; } set { slot = value; } }
		private Guid newPokemonId;
		public Guid NewPokemonId { get { return newPokemonId; } set { newPokemonId = value; } }
		protected override void UnpackBody(IByteStreamSerializer reader) {
			Slot = reader.ReadByte();
			NewPokemonId = reader.ReadGuid();
		}

		protected override void PackBody(IByteStreamSerializer writer) {
			writer.Write(Slot);
			writer.Write(NewPokemonId);
		}
	}
	/// <summary>
	/// Changing stage, fighting the stage boss and sweeping it all carry only a stage number, a
	/// byte from 0 to 255.
	/// </summary>
	[RequestBodyFor(new CommandCodes[] { CommandCodes.CChangeStageId, CommandCodes.CFightWithStageBoss, CommandCodes.CSweepStageBoss })]
	public class ChangeStageRequest : PacketBodyBase {
		public ChangeStageRequest() { }
		private byte stageNum;
		public byte StageNum { get { return stageNum; } set { stageNum = value; } }
		protected override void UnpackBody(IByteStreamSerializer reader) {
			StageNum = reader.ReadByte();
		}

		protected override void PackBody(IByteStreamSerializer writer) {
			writer.Write(StageNum);
		}
	}

	/// <summary>
	/// Both strings are written and read with the serializer's own string encoding. The name is
	/// read before the template id, which matches the write order.
	/// </summary>
	[RequestBodyFor(new CommandCodes[] { CommandCodes.CCreatePlayer })]
	public class CreatePlayerRequest : PacketBodyBase {
		public CreatePlayerRequest() { }
		private string playerName;
		public string PlayerName { get { return playerName; } set { playerName = value; } }
		private string templateId;
		public string TemplateId { get { return templateId; } set { templateId = value; } }
		protected override void UnpackBody(IByteStreamSerializer reader) {
			PlayerName = reader.ReadString();
			TemplateId = reader.ReadString();
		}

		protected override void PackBody(IByteStreamSerializer writer) {
			writer.Write(PlayerName);
			writer.Write(TemplateId);
		}
	}

	[RequestBodyFor(new[] { CommandCodes.CDigoutJewel })]
	public class DigoutJewelRequest : PacketBodyBase {
		// As with the other list-bearing bodies, the list is created up front so that UnpackBody
		// can add into it.
		public DigoutJewelRequest() {
			Positions = new List<byte>();
		}
		private Guid equipmentId;
		public Guid EquipmentId { get { return equipmentId; } set { equipmentId = value; } }
		private List<byte> positions;
		public List<byte> Positions { get { return positions; } set { positions = value; } }
		protected override void UnpackBody(IByteStreamSerializer reader) {
			EquipmentId = reader.ReadGuid();
			// The equipment GUID comes first, then a one-byte count, then that many one-byte
			// positions. For example, an equipment GUID with positions 1 and 3 goes out as the
			// GUID, the byte 2, and then the bytes 1 and 3.
			var count = reader.ReadByte();
			for(int i = 0; i < count; ++i) {
				Positions.Add(reader.ReadByte());
			}
		}

		protected override void PackBody(IByteStreamSerializer writer) {
			writer.Write(EquipmentId);
			writer.Write((byte)Positions.Count);
			foreach(var pos in Positions) {
				writer.Write(pos);
			}
		}
	}
	/// <summary>
	/// The jewel item is identified by a string id rather than a GUID and is followed by an
	/// unsigned 32-bit count.
	/// </summary>
	[RequestBodyFor(new[] { CommandCodes.CDisassembleJewel })]
	public class DisassembleJewelRequest : PacketBodyBase {
		public DisassembleJewelRequest() { }
		private string jewelItemId;
		public string JewelItemId { get { return jewelItemId; } set { jewelItemId = value; } }
		private uint count;
		public uint Count { get { return count; } set { count = value; } }
		protected override void UnpackBody(IByteStreamSerializer reader) {
			JewelItemId = reader.ReadString();
			Count = reader.ReadUInt32();
		}

		protected override void PackBody(IByteStreamSerializer writer) {
			writer.Write(JewelItemId);
			writer.Write(Count);
		}
	}
	/// <summary>
	/// The body targets one position on one equipment item, sent as the GUID and then the position
	/// byte.
	/// </summary>
	[RequestBodyFor(new[] { CommandCodes.CDrillPlayerEquipment })]
	public class DrillPlayerEquipmentRequest : PacketBodyBase {
		public DrillPlayerEquipmentRequest() { }
		private Guid equipmentId;
		public Guid EquipmentId { get { return equipmentId; } set { equipmentId = value; } }
		private byte position;
		public byte Position { get { return position; } set { position = value; } }
		protected override void UnpackBody(IByteStreamSerializer reader) {
			EquipmentId = reader.ReadGuid();
			Position = reader.ReadByte();
		}

		protected override void PackBody(IByteStreamSerializer writer) {
			writer.Write(EquipmentId);
			writer.Write(Position);
		}
	}
	/// <summary>
	/// The Pokemon to evolve is written before the list of Pokemon consumed for it. That list uses
	/// the usual one-byte count prefix.
	/// </summary>
	[RequestBodyFor(new CommandCodes[] { CommandCodes.CEvolve })]
	public class EvolvePokemonRequest : PacketBodyBase {
		public EvolvePokemonRequest() {
			ConsumePokemonIds = new List<Guid>();
		}
		private Guid evolvePokemonId;
		public Guid EvolvePokemonId { get { return evolvePokemonId; } set { evolvePokemonId = value; } }
		private List<Guid> consumePokemonIds;
		public List<Guid> ConsumePokemonIds { get { return consumePokemonIds; } set { consumePokemonIds = value; } }
		protected override void UnpackBody(IByteStreamSerializer reader) {
			EvolvePokemonId = reader.ReadGuid();
			var count = reader.ReadByte();
			for(int i = 0; i < count; ++i) {
				ConsumePokemonIds.Add(reader.ReadGuid());
			}
		}

		protected override void PackBody(IByteStreamSerializer writer) {
			writer.Write(EvolvePokemonId);
			writer.Write((byte)ConsumePokemonIds.Count);
			foreach(var id in ConsumePokemonIds) {
				writer.Write(id);
			}
		}
	}
	/// <summary>
	/// Carries a batch of equipment swaps. Each entry pairs a new and an old equipment GUID with a
	/// flag named IsSwapJewel.
	/// </summary>
	[RequestBodyFor(new CommandCodes[] { CommandCodes.CFastChangePlayerEquipment })]
	public class FastChangePlayerEquipmentRequest : PacketBodyBase {
		public FastChangePlayerEquipmentRequest() {
			PlayerEquipmentInfos = new List<FastChangePlayerEquipmentInfo<Guid>>();
		}
		private List<FastChangePlayerEquipmentInfo<Guid>> playerEquipmentInfos;
		public List<FastChangePlayerEquipmentInfo<Guid>> PlayerEquipmentInfos { get { return playerEquipmentInfos; } set { playerEquipmentInfos = value; } }
		protected override void UnpackBody(IByteStreamSerializer reader) {
			var count = reader.ReadByte();
			for(int i = 0; i < count; ++i) {
				// C# evaluates arguments left to right, so the two GUID reads and the boolean read
				// happen in stream order. PackBody writes NewPlayerEquipment, OldPlayerEquipment
				// and IsSwapJewel in that order. For a round trip to return the same values, the
				// constructor's first two parameters have to take the new GUID and then the old
				// one.
				PlayerEquipmentInfos.Add(new FastChangePlayerEquipmentInfo<Guid>(reader.ReadGuid(), reader.ReadGuid(), reader.ReadBoolean()));
			}
		}

		protected override void PackBody(IByteStreamSerializer writer) {
			// Each entry takes two GUIDs plus a boolean. The count byte carries the same 255-entry
			// limit as the other lists.
			writer.Write((byte)PlayerEquipmentInfos.Count);
			foreach(var info in PlayerEquipmentInfos) {
				writer.Write(info.NewPlayerEquipment);
				writer.Write(info.OldPlayerEquipment);
				writer.Write(info.IsSwapJewel);
			}
		}
	}
	/// <summary>
	/// Only the consumed equipment GUIDs are carried, behind a one-byte count prefix. No target
	/// equipment id is part of this body.
	/// </summary>
	[RequestBodyFor(new CommandCodes[] { CommandCodes.CFusionPlayerEquipment })]
	public class FusionPlayerEquipmentRequest : PacketBodyBase {
		public FusionPlayerEquipmentRequest() {
			ConsumeEquipmentIds = new List<Guid>();
		}
		private List<Guid> consumeEquipmentIds;
		public List<Guid> ConsumeEquipmentIds { get { return consumeEquipmentIds; } set { consumeEquipmentIds = value; } }
		protected override void UnpackBody(IByteStreamSerializer reader) {
			var count = reader.ReadByte();
			for(int i = 0; i < count; ++i) {
				ConsumeEquipmentIds.Add(reader.ReadGuid());
			}
		}

		protected override void PackBody(IByteStreamSerializer writer) {
			writer.Write((byte)ConsumeEquipmentIds.Count);
			foreach(var id in ConsumeEquipmentIds) {
				writer.Write(id);
			}
		}
	}
	/// <summary>
	/// Four room-related commands share this body: an unsigned 64-bit room id followed by a Pokemon
	/// GUID.
	/// </summary>
	[RequestBodyFor(new[] { CommandCodes.CAddRequestPokemon, CommandCodes.CCancelPokemon, CommandCodes.CGeneratePokemon, CommandCodes.CKickOffRequestPokemon })]
	public class GenerateRoomWithPokemonIdRequestPokemonRequest : PacketBodyBase {
		public GenerateRoomWithPokemonIdRequestPokemonRequest() { }
		private ulong roomId;
		public ulong RoomId { get { return roomId; } set { roomId = value; } }
		private Guid pokemonId;
		public Guid PokemonId { get { return pokemonId; } set { pokemonId = value; } }
		protected override void UnpackBody(IByteStreamSerializer reader) {
			RoomId = reader.ReadUInt64();
			PokemonId = reader.ReadGuid();
		}

		protected override void PackBody(IByteStreamSerializer writer) {
			writer.Write(RoomId);
			writer.Write(PokemonId);
		}
	}

	/// <summary>
	/// Four award commands share this body: a 32-bit serial number, a one-byte type and a string
	/// id, in that order.
	/// </summary>
	[RequestBodyFor(new[] { CommandCodes.CGetActivityAward, CommandCodes.CGetCountdownGift, CommandCodes.CGetLoginPokemonGift, CommandCodes.CGetFeedPokemonAward })]
	public class GetActivityAwardRequest : PacketBodyBase {
		public GetActivityAwardRequest() { }
		private int activitySerialNumber;
		public int ActivitySerialNumber { get { return activitySerialNumber; } set { activitySerialNumber = value; } }
		private byte activityType;
		public byte ActivityType { get { return activityType; } set { activityType = value; } }
		private string uniqueId;
		public string UniqueId { get { return uniqueId; } set { uniqueId = value; } }
		protected override void UnpackBody(IByteStreamSerializer reader) {
			ActivitySerialNumber = reader.ReadInt32();
			ActivityType = reader.ReadByte();
			UniqueId = reader.ReadString();
		}

		protected override void PackBody(IByteStreamSerializer writer) {
			writer.Write(ActivitySerialNumber);
			writer.Write(ActivityType);
			writer.Write(UniqueId);
		}
	}
	/// <summary>
	/// The channel goes out as the enum value and comes back as one byte cast to ChatChannel. The
	/// two sides line up only if the enum write emits a single byte.
	/// </summary>
	[RequestBodyFor(new CommandCodes[] { CommandCodes.CGetChatMessage })]
	public class GetChatMessageRequest : PacketBodyBase {
		public GetChatMessageRequest() { }
		private ChatChannel channel;
		public ChatChannel Channel { get { return channel; } set { channel = value; } }
		protected override void UnpackBody(IByteStreamSerializer reader) {
			Channel = (ChatChannel)reader.ReadByte();
		}

		protected override void PackBody(IByteStreamSerializer writer) {
			writer.Write(Channel);
		}
	}
	/// <summary>
	/// From comes before To on the wire. Swapping the two reads would hand the server the two
	/// equipment ids reversed.
	/// </summary>
	[RequestBodyFor(new[] { CommandCodes.CInheritRelic })]
	public class InheritRelicRequest : PacketBodyBase {
		public InheritRelicRequest() { }
		private Guid fromEquipmentId;
		public Guid FromEquipmentId { get { return fromEquipmentId; } set { fromEquipmentId = value; } }
		private Guid toEquipmentId;
		public Guid ToEquipmentId { get { return toEquipmentId; } set { toEquipmentId = value; } }
		protected override void UnpackBody(IByteStreamSerializer reader) {
			FromEquipmentId = reader.ReadGuid();
			ToEquipmentId = reader.ReadGuid();
		}

		protected override void PackBody(IByteStreamSerializer writer) {
			writer.Write(FromEquipmentId);
			writer.Write(ToEquipmentId);
		}
	}
	/// <summary>
	/// The body is the equipment GUID, then the position byte, then the jewel's string id.
	/// </summary>
	[RequestBodyFor(new[] { CommandCodes.CInlayJewel })]
	public class InlayJewelRequest : PacketBodyBase {
		public InlayJewelRequest() { }
		private Guid equipmentId;
		public Guid EquipmentId { get { return equipmentId; } set { equipmentId = value; } }
		private byte position;
		public byte Position { get { return position; } set { position = value; } }
		private string jewelId;
		public string JewelId { get { return jewelId; } set { jewelId = value; } }
		protected override void UnpackBody(IByteStreamSerializer reader) {
			EquipmentId = reader.ReadGuid();
			Position = reader.ReadByte();
			JewelId = reader.ReadString();
		}

		protected override void PackBody(IByteStreamSerializer writer) {
			writer.Write(EquipmentId);
			writer.Write(Position);
			writer.Write(JewelId);
		}
	}
	// The commands listed here carry no body data beyond what EmptyPacketBody handles. Adding a
	// command to this list gives it an empty payload, so a command that needs fields must get its
	// own body class instead.
	[RequestBodyFor(new[] { CommandCodes.CGetPlayerEntitiesInServer, CommandCodes.CHello, CommandCodes.CGetUnreadMailCount, CommandCodes.CGetMails, CommandCodes.CGetFriends, CommandCodes.CGetApplyFriends, CommandCodes.CGatherBerry, CommandCodes.CGetTreeGrowthRecord, CommandCodes.CGetServerAnnouncement, CommandCodes.CViewBlacklist, CommandCodes.CExpandPokemonBag, CommandCodes.CGetGallery, CommandCodes.CGetItems, CommandCodes.CGachaSpecialItems, CommandCodes.CGetArenaInfo, CommandCodes.CEnterArena, CommandCodes.CGetPlayerRankingList, CommandCodes.CGetPokemonRankingList, CommandCodes.CGetGalleryRankingList, CommandCodes.CGetRedEnvelopeRankingList, CommandCodes.CGetArenaFightRecords, CommandCodes.COpenShop, CommandCodes.CAutoRefreshShopItems, CommandCodes.CAutoRefreshArenaShopItems, CommandCodes.CManualRefreshShopItems, CommandCodes.CEnterDestinyTower, CommandCodes.CFightWithDestinyTowerBoss, CommandCodes.CAutoFightWithDestinyTowerBoss, CommandCodes.CSweepDestinyTower, CommandCodes.CGetOnlineStageFightRecord, CommandCodes.CQuickFightInStage, CommandCodes.CGetStatusChange, CommandCodes.COpenArenaShop, CommandCodes.CManualRefreshArenaShopItems, CommandCodes.CGetPlayerEquipments, CommandCodes.CExpandPlayerEquipmentBag, CommandCodes.CGetForgePlayerEquipmentTemplate, CommandCodes.CRefreshForgePlayerEquipmentTemplate, CommandCodes.CForgePlayerEquipment, CommandCodes.CEnterGuild, CommandCodes.CGetRecommendGuilds, CommandCodes.CExitGuild, CommandCodes.CViewGuildMembers, CommandCodes.CGuildCheckIn, CommandCodes.CGuildDonation, CommandCodes.CBuyFightBossCount, CommandCodes.CBuyAllShopItems, CommandCodes.CFristFightWithBossAward, CommandCodes.CViewGroupCompetitionSummary, CommandCodes.CGetGroupPveFightInfo, CommandCodes.CMakeOrder, CommandCodes.CResetPvpTime, CommandCodes.CGetActivityBasicData, CommandCodes.CViewStageStatus, CommandCodes.CDeleteAllMails, CommandCodes.CGetAllMailAttachments, CommandCodes.CFinishAwardProcess, CommandCodes.CGetCardValidPeriod, CommandCodes.CGetArenaRankAward })]
	public class EmptyRequest : EmptyPacketBody { }
	/// <summary>
	/// The Pokemon GUID comes first, then a one-byte slot key for the skill.
	/// </summary>
	[RequestBodyFor(new CommandCodes[] { CommandCodes.CLevelUpSkill })]
	public class LearnOrLevelUpSkillRequest : PacketBodyBase {
		public LearnOrLevelUpSkillRequest() { }
		private Guid pokemonId;
		public Guid PokemonId { get { return pokemonId; } set { pokemonId = value; } }
		private byte slotKey;
		public byte SlotKey { get { return slotKey; } set { slotKey = value; } }
		protected override void UnpackBody(IByteStreamSerializer reader) {
			PokemonId = reader.ReadGuid();
			SlotKey = reader.ReadByte();
		}

		protected override void PackBody(IByteStreamSerializer writer) {
			writer.Write(PokemonId);
			writer.Write(SlotKey);
		}
	}
	/// <summary>
	/// Uses the same GUID-then-position layout as the drill request but is bound to its own command
	/// code.
	/// </summary>
	[RequestBodyFor(new CommandCodes[] { CommandCodes.CLevelUpEquippedJewel })]
	public class LevelUpEquippedJewelRequest : PacketBodyBase {
		public LevelUpEquippedJewelRequest() { }
		private Guid equipmentId;
		public Guid EquipmentId { get { return equipmentId; } set { equipmentId = value; } }
		private byte position;
		public byte Position { get { return position; } set { position = value; } }
		protected override void UnpackBody(IByteStreamSerializer reader) {
			EquipmentId = reader.ReadGuid();
			Position = reader.ReadByte();
		}

		protected override void PackBody(IByteStreamSerializer writer) {
			writer.Write(EquipmentId);
			writer.Write(Position);
		}
	}
}
