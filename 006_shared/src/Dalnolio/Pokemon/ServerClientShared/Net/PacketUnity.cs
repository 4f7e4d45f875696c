/*
 * Turns the shared game entities into a flat byte stream and back, as extension methods on
 * IByteStreamSerializer. Each ReadX takes fields off the stream in a fixed order, and the matching
 * Write puts the same fields on in the same order. There are no field tags: only element counts
 * come before collections. Composite entities are built by nesting these pairs, so a player calls
 * the inventory, equipment and attribute pairs, and a fight record descends through rounds,
 * actions, casts and victims. The stream position is the only shared state, so one field added,
 * dropped or moved on one side shifts everything after it on the other.
 */
using System;
using Encoding = System.Text.Encoding;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Utilities;

namespace Dalnolio.Pokemon.ServerClientShared.Net
{
    /// <summary>
    /// Holds no state. Callers write reader.ReadGuildEntity() or writer.Write(entity), and C#
    /// overload resolution on the argument's static type picks which layout is emitted, so the
    /// declared type of a value decides its wire format.
    /// </summary>
    internal static class PacketUnity
    {
        /// <summary>
        /// Starts from the network factory instance and overwrites its fields in the order
        /// Write(GuildEntity) emits them: numeric id, Guid, level, name, member count, president
        /// Guid, total contribution, fight-point limit and title.
        /// </summary>
        public static GuildEntity ReadGuildEntity(this IByteStreamSerializer reader)
        {
            var guild = GuildEntity.CreateForNet();
            guild.GuildULongId = reader.ReadUInt64();
            guild.Id = reader.ReadGuid();
            guild.Level = reader.ReadByte();
            guild.Name = reader.ReadString();
            guild.MemberCount = reader.ReadUInt16();
            guild.PresidentId = reader.ReadGuid();
            guild.TotalContribution = reader.ReadUInt64();
            guild.JoinInFightPointLimit = reader.ReadUInt32();
            guild.Title = reader.ReadString();
            return guild;
        }

        public static void Write(this IByteStreamSerializer writer,
            GuildEntity info)
        {
            // A null guild is replaced by a fresh network instance, so the stream still carries a
            // complete guild record and the reader on the other end stays in step with the bytes
            // that follow.
            info = info ?? GuildEntity.CreateForNet();
            writer.Write(info.GuildULongId);
            writer.Write(info.Id);
            writer.Write(info.Level);
            writer.Write(info.Name);
            writer.Write(info.MemberCount);
            writer.Write(info.PresidentId);
            writer.Write(info.TotalContribution);
			writer.Write(info.JoinInFightPointLimit);
			writer.Write(info.Title);
        }

        public static GenerateRoomInfoEntity ReadGenerateRoomInfoEntity(
            this IByteStreamSerializer reader)
        {
            // Object initializer members are evaluated top to bottom, so the order listed is the
            // wire order. The nested base-player record comes last, after the request count.
            return new GenerateRoomInfoEntity
                {
                    RoomId = reader.ReadUInt64(),
                    Title = reader.ReadString(),
                    IsMale = reader.ReadBoolean(),
                    RequestPokemonCount = reader.ReadByte(),
                    CreateBasePlayerEntity = ReadBasePlayerEntity(reader)
                };
        }

        public static void Write(this IByteStreamSerializer writer,
            GenerateRoomInfoEntity info)
        {
            writer.Write(info.RoomId);
            writer.Write(info.Title);
            writer.Write(info.IsMale);
            writer.Write(info.RequestPokemonCount);
            // This call must produce the base-player layout that ReadBasePlayerEntity reads at the
            // end of the room record.
            Write(writer, info.CreateBasePlayerEntity);
        }

        /// <summary>
        /// Reads a 16-bit word count, then that many Int32 words, and passes the array to the
        /// BigFlags factory. For example, a count of 3 means three Int32 values follow and the
        /// array has length 3. A count of zero gives an empty array and no further reads.
        /// </summary>
        public static GalleryEntity ReadGalleryEntity(this IByteStreamSerializer reader)
        {
            var length = reader.ReadUInt16();
            var rawdata = new Int32[length];
            for (var i = 0; i < length; i++)
            {
                rawdata[i] = reader.ReadInt32();
            }
            return GalleryEntity.CreateGalleryEntity(BigFlags.CreatBigFlagsByInt32RawData(rawdata));
        }

        public static void Write(this IByteStreamSerializer writer, GalleryEntity info)
        {
            // The flags travel as their Int32 words. The length is narrowed to ushort, so the data
            // must hold at most 65535 words for the reader's loop to take the same number.
            var rawData = info.GetInt32RawData();
            writer.Write((ushort)rawData.Length);
            foreach (var one in rawData)
            {
                writer.Write(one);
            }
        }

        /// <summary>
        /// Same layout as the gallery: a ushort word count, then the Int32 words, turned into
        /// BigFlags. It differs from the gallery reader only in which entity factory receives the
        /// flags.
        /// </summary>
        public static TutorialEntity ReadTutorialEntity(this IByteStreamSerializer reader)
        {
            var length = reader.ReadUInt16();
            var rawdata = new Int32[length];
            for (var i = 0; i < length; i++)
            {
                rawdata[i] = reader.ReadInt32();
            }
            return TutorialEntity.CreateTutorialEntity(BigFlags.CreatBigFlagsByInt32RawData(rawdata));
        }

        public static void Write(this IByteStreamSerializer writer, TutorialEntity info)
        {
            // Mirrors the gallery writer. Neither record carries a type tag, so each writer must
            // stay in step with its own reader.
            var rawData = info.GetInt32RawData();
            writer.Write((ushort)rawData.Length);
            foreach (var one in rawData)
            {
                writer.Write(one);
            }
        }

        /// <summary>
        /// Decodes the largest record in order. First come the base player fields, then the fight
        /// team, the three inventories, money, the blacklist, generation and stage counters, four
        /// timestamps, room pokemon, attributes, skills, equipped parts, relics, and guild and
        /// award state. Each step must match the same step in Write(PlayerEntity).
        /// </summary>
        public static PlayerEntity ReadPlayerEntity(this IByteStreamSerializer reader)
        {
            var info = PlayerEntity.CreatePlayerEntityForNet();
            // Fills the inherited base fields into info itself instead of building a separate
            // BasePlayerEntity, so the player's own fields continue straight after them in the
            // same stream.
            ReadIBasePlayerEntity(reader,info);
            // Each list in this method starts with a single-byte count. A count of 0 leaves the
            // target collection untouched, and reading moves straight to the next field.
            var fightPokemonsCount = reader.ReadByte();

            for (var i = 0; i < fightPokemonsCount; i++)
            {
                info.FightPokemons.Add(reader.ReadGuid());
            }

            // The three inventories are nested records decoded by their own readers, in the order
            // pokemon, item, equipment, matching the three Write calls on the writing side.
            info.PokemonInventoryEntity = ReadPokemonInventoryEntity(reader);
            info.ItemInventory = ReadItemInventoryEntity(reader);
            info.PlayerEquipmentInventory = ReadPlayerEquipmentInventoryEntity(reader);
            info.GameMoney = reader.ReadUInt64();
            info.RealMoney = reader.ReadUInt32();
            info.TotalChargeRealMoneyAmount = reader.ReadUInt32();
            info.CreateTime = reader.ReadDateTime();

            var blackListCount = reader.ReadByte();

            for (var i = 0; i < blackListCount; i++)
            {
                info.Blacklist.Add(reader.ReadGuid());
            }

            // Generation and stage counters use several widths: UInt32 for the two generate
            // counts, UInt64 for the room id, bytes for stage numbers and Int32 for win and loss
            // totals.
            info.BuyGenerateCount = reader.ReadUInt32();
            info.GenerateCount = reader.ReadUInt32();
            info.GenerateRoomId = reader.ReadUInt64();
            info.MaxStageNum = reader.ReadByte();
            info.CurrentStageNum = reader.ReadByte();
            info.StageWinCount = reader.ReadInt32();
            info.StageLossCount = reader.ReadInt32();
            info.UseQuickFightCount = reader.ReadByte();
            info.UnusedBuyFightWithStageBossCount = reader.ReadByte();
            info.FightWithBossCount = reader.ReadByte();
            info.OnlineFightSellEquipmentSettings = reader.ReadByte();
            info.LastFightTime = reader.ReadDateTime();
            info.LastUseQuickFightTime = reader.ReadDateTime();
            info.RefreshGenerateTime = reader.ReadDateTime();
            info.FightWithStageBossTime = reader.ReadDateTime();

            // The room's pokemon ids come after the four timestamps and before the player's
            // attribute block.
            var pokemonCount = reader.ReadByte();

            for (var i = 0; i < pokemonCount; i++)
            {
                info.PokemonsInGenerateRoom.Add(reader.ReadGuid());
            }
            info.PlayerAttribute = ReadPokemonAttribute(reader);

            var skillCount = reader.ReadByte();

            for (var i = 0; i < skillCount; i++)
            {
                // C# evaluates arguments left to right, so the skill name is read before its level
                // byte. The writer emits Key then Value in that same order.
                info.PlayerSkills.Add(reader.ReadString(), reader.ReadByte());
            }

            var equipmentCount = reader.ReadByte();
            for (var i = 0; i < equipmentCount; i++)
            {
                // The equipment slot arrives as a byte cast to PlayerEquipmentPart, followed by a
                // full equipment record read through ReadPlayerEquipmentEntity.
                info.PlayerEquipments.Add((PlayerEquipmentPart)reader.ReadByte(), ReadPlayerEquipmentEntity(reader));
            }

            var relicCount = reader.ReadByte();
            for (var i = 0; i < relicCount; i++)
            {
                // Relics are pairs: a byte cast to RelicAttributeType, then an Int16 value, read
                // in that order because arguments evaluate left to right.
                info.Relics.Add((RelicAttributeType)reader.ReadByte(), reader.ReadInt16());
            }
            // Guild check-in, donation and award fields close the record. A new player field must
            // go at the same position here and in Write(PlayerEntity).
            info.LastGuildCheckInTime = reader.ReadDateTime();
            info.HasDonatedCountToday = reader.ReadByte();
            info.LastDonationTime = reader.ReadDateTime();
            info.AwardedStageNum = reader.ReadByte();
            info.FinishAwardProcess = reader.ReadBoolean();
            return info;
        }

        public static void Write(this IByteStreamSerializer writer, PlayerEntity info)
        {
            // The cast to IBasePlayerEntity selects the base-player overload. Without it, overload
            // resolution would pick this same method and call itself without end.
            Write(writer, (IBasePlayerEntity)info);
            // Counts are narrowed to byte here and in the lists below, so each list must hold at
            // most 255 entries for the reader's loop to line up with what follows.
            writer.Write((byte)info.FightPokemons.Count);
            foreach (var fightPokemon in info.FightPokemons)
            {
                writer.Write(fightPokemon);
            }
            // A null pokemon inventory is replaced before writing. The replacement is stored back
            // on info, so the caller's player keeps the new inventory after serialization.
            info.PokemonInventoryEntity = info.PokemonInventoryEntity ??
                                          PokemonInventoryEntity.CreatePokemonInventoryEntityForNet();
            Write(writer, info.PokemonInventoryEntity);
            // Unlike the pokemon inventory, the item and equipment inventories get no default
            // here. Their writers read members directly, so both must be set before writing.
            Write(writer, info.ItemInventory);
            Write(writer, info.PlayerEquipmentInventory);
            writer.Write(info.GameMoney);
            writer.Write(info.RealMoney);
            writer.Write(info.TotalChargeRealMoneyAmount);
            writer.Write(info.CreateTime);
            writer.Write((byte)info.Blacklist.Count);
            foreach (var playerBlack in info.Blacklist)
            {
                writer.Write(playerBlack);
            }
            writer.Write(info.BuyGenerateCount);
            writer.Write(info.GenerateCount);
            writer.Write(info.GenerateRoomId);
            writer.Write(info.MaxStageNum);
            writer.Write(info.CurrentStageNum);
            writer.Write(info.StageWinCount);
            writer.Write(info.StageLossCount);
            writer.Write(info.UseQuickFightCount);
            writer.Write(info.UnusedBuyFightWithStageBossCount);
            writer.Write(info.FightWithBossCount);
            writer.Write(info.OnlineFightSellEquipmentSettings);
            writer.Write(info.LastFightTime);
            writer.Write(info.LastUseQuickFightTime);
            writer.Write(info.RefreshGenerateTime);
            writer.Write(info.FightWithStageBossTime);
            writer.Write((byte)info.PokemonsInGenerateRoom.Count);

            foreach (var pokemonGuid in info.PokemonsInGenerateRoom)
            {
                writer.Write(pokemonGuid);
            }
            Write(writer, info.PlayerAttribute);
            // Skills go out as name, then level, matching the argument order the reader uses.
            writer.Write((byte)info.PlayerSkills.Count);
            foreach (var playerSkillKeyValue in info.PlayerSkills)
            {
                writer.Write(playerSkillKeyValue.Key);
                writer.Write(playerSkillKeyValue.Value);
            }
            writer.Write((byte)info.PlayerEquipments.Count);
            foreach (var playerEquipmentKeyValue in info.PlayerEquipments)
            {
                // Each equipment record is preceded by its slot key, because the reader takes a
                // slot value and then the record.
                writer.Write(playerEquipmentKeyValue.Key);
                Write(writer, playerEquipmentKeyValue.Value);
            }
            writer.Write((byte)info.Relics.Count);
            foreach (var relicKeyValue in info.Relics)
            {
                writer.Write(relicKeyValue.Key);
                writer.Write(relicKeyValue.Value);
            }
            writer.Write(info.LastGuildCheckInTime);
            writer.Write(info.HasDonatedCountToday);
            writer.Write(info.LastDonationTime);
            writer.Write(info.AwardedStageNum);
            writer.Write(info.FinishAwardProcess);
        }

        /// <summary>
        /// Reads a ushort pokemon count, then each pokemon record. Each record is keyed by the Guid
        /// inside it, so the id is not sent a second time. The bag cell count and expand id follow
        /// the list.
        /// </summary>
        public static PokemonInventoryEntity ReadPokemonInventoryEntity(this IByteStreamSerializer reader)
        {
            var entity = PokemonInventoryEntity.CreatePokemonInventoryEntityForNet();
            var length = reader.ReadUInt16();
            for (var i = 0; i < length; i++)
            {
                var pokemon = reader.ReadPokemonEntity();
                entity.Pokemons.Add(pokemon.Id, pokemon);
            }
            entity.PokemonBagCellCount = reader.ReadUInt16();
            entity.PokemonBagExpandId = reader.ReadString();
            return entity;
        }

        public static void Write(this IByteStreamSerializer writer, PokemonInventoryEntity entity)
        {
            // Only the values are written. The reader rebuilds the keys from each pokemon's Id, so
            // an entry stored under a key other than its pokemon's Id would come back under the
            // Id.
            writer.Write((ushort)entity.Pokemons.Count);
            foreach (var pokemon in entity.Pokemons)
            {
                writer.Write(pokemon.Value);
            }
            writer.Write(entity.PokemonBagCellCount);
            writer.Write(entity.PokemonBagExpandId);
        }

        /// <summary>
        /// Fields follow Write(PokemonEntity) exactly. The skill-level list is a byte count
        /// followed by one byte per level. The effort attributes are a nested PokemonAttribute
        /// block of eight UInt32 values.
        /// </summary>
        public static PokemonEntity ReadPokemonEntity(this IByteStreamSerializer reader)
        {
            var entity = PokemonEntity.CreateForNet();
            entity.Id = reader.ReadGuid();
            entity.Level = reader.ReadByte();
            entity.IsMale = reader.ReadBoolean();
            entity.Exp = reader.ReadUInt32();
            entity.TemplateId = reader.ReadString();
            var length = reader.ReadByte();
            for (var i = 0; i < length; i++)
            {
                entity.SkillLevels.Add(reader.ReadByte());
            }
            entity.EffortAttributes = ReadPokemonAttribute(reader);
            entity.GeneratePokemonTime = reader.ReadDateTime();
            entity.GeneratePokemonCount = reader.ReadByte();
            entity.CanGeneratePokemonCount = reader.ReadByte();
            entity.IsLock = reader.ReadBoolean();
            entity.PokemonFightPoint = reader.ReadUInt32();
            entity.SecondGeneration = reader.ReadBoolean();
            entity.Variant = reader.ReadBoolean();
            entity.CreateTime = reader.ReadDateTime();
            entity.ForbiddenWonder = reader.ReadBoolean();
            return entity;
        }

        public static void Write(this IByteStreamSerializer writer, PokemonEntity info)
        {
            writer.Write(info.Id);
            writer.Write(info.Level);
            writer.Write(info.IsMale);
            writer.Write(info.Exp);
            writer.Write(info.TemplateId);
            writer.Write((byte)info.SkillLevels.Count);
            foreach (var skillLevel in info.SkillLevels)
            {
                writer.Write(skillLevel);
            }
            // A null effort block is replaced and stored back on info, so the stream always holds
            // the eight attribute values the reader expects at this point.
            info.EffortAttributes = info.EffortAttributes ?? new PokemonAttribute();
            Write(writer, info.EffortAttributes);
            writer.Write(info.GeneratePokemonTime);
            writer.Write(info.GeneratePokemonCount);
            writer.Write(info.CanGeneratePokemonCount);
            writer.Write(info.IsLock);
            writer.Write(info.PokemonFightPoint);
            writer.Write(info.SecondGeneration);
            writer.Write(info.Variant);
            writer.Write(info.CreateTime);
            writer.Write(info.ForbiddenWonder);
        }

        /// <summary>
        /// Writes the eight stats in the fixed order Hp, Attack, Defense, SpAtk, SpDef, Speed,
        /// Critical, AvoidCritical. ReadPokemonAttribute takes them back as UInt32 in that order.
        /// </summary>
        public static void Write(this IByteStreamSerializer writer, PokemonAttribute info)
        {
            writer.Write(info.Hp);
            writer.Write(info.Attack);
            writer.Write(info.Defense);
            writer.Write(info.SpAtk);
            writer.Write(info.SpDef);
            writer.Write(info.Speed);
            writer.Write(info.Critical);
            writer.Write(info.AvoidCritical);
        }

        /// <summary>
        /// The initializer evaluates in written order, so each ReadUInt32 lands in the stat listed
        /// beside it. Swapping two lines would swap those stats on the wire.
        /// </summary>
        public static PokemonAttribute ReadPokemonAttribute(this IByteStreamSerializer reader)
        {
            return new PokemonAttribute
                {
                    Hp = reader.ReadUInt32(),
                    Attack = reader.ReadUInt32(),
                    Defense = reader.ReadUInt32(),
                    SpAtk = reader.ReadUInt32(),
                    SpDef = reader.ReadUInt32(),
                    Speed = reader.ReadUInt32(),
                    Critical = reader.ReadUInt32(),
                    AvoidCritical = reader.ReadUInt32()
                };
        }

        /// <summary>
        /// Same eight stats as PokemonAttribute, but read as Int32 so a change can be negative. The
        /// two blocks have different field types and are not interchangeable on one stream.
        /// </summary>
        public static PokemonAttributeChanges ReadPokemonAttributeChanges(this IByteStreamSerializer reader)
        {
            return new PokemonAttributeChanges
            {
                Hp = reader.ReadInt32(),
                Attack = reader.ReadInt32(),
                Defense = reader.ReadInt32(),
                SpAtk = reader.ReadInt32(),
                SpDef = reader.ReadInt32(),
                Speed = reader.ReadInt32(),
                Critical = reader.ReadInt32(),
                AvoidCritical = reader.ReadInt32()
            };
        }

        public static void Write(this IByteStreamSerializer writer, PokemonAttributeChanges info)
        {
            writer.Write(info.Hp);
            writer.Write(info.Attack);
            writer.Write(info.Defense);
            writer.Write(info.SpAtk);
            writer.Write(info.SpDef);
            writer.Write(info.Speed);
            writer.Write(info.Critical);
            writer.Write(info.AvoidCritical);
        }

        /// <summary>
        /// Reads the account fields, then the third-party block. The third-party values go into
        /// user.ThirdPartyUser, which must be non-null on the factory's entity or the first
        /// assignment throws.
        /// </summary>
        public static UserEntity ReadUserEntity(this IByteStreamSerializer reader)
        {
            var user = UserEntity.CreateUserEntityForNet();
            user.Id = reader.ReadGuid();
            user.UserName = reader.ReadString();
            user.NickName = reader.ReadString();
            user.RegisterTime = reader.ReadDateTime();
            user.IsActivated = reader.ReadBoolean();
            user.HasUserNameBound = reader.ReadBoolean();
            user.BannedUntil = reader.ReadDateTime();
            user.IsThirdParty = reader.ReadBoolean();
            user.ThirdPartyUser.AccessToken = reader.ReadString();
            user.ThirdPartyUser.RefreshToken = reader.ReadString();
            user.ThirdPartyUser.AccessTokenExpiresIn = reader.ReadInt32();
            user.ThirdPartyUser.ThirdPartyUid = reader.ReadString();
            return user;
        }

        /// <summary>
        /// Reads a byte player count. For each player it reads a Guid and two strings and passes
        /// them straight to CreateLoginPlayerEntity. The arguments evaluate left to right, in the
        /// writer's order: PlayerId, PlayerName, TemplateId.
        /// </summary>
        public static PlayerEntitiesInServer ReadLoginPlayerEntitiesInServer(this IByteStreamSerializer reader)
        {
            var infos = new PlayerEntitiesInServer();
            var playerCount = reader.ReadByte();
            for (var i = 0; i < playerCount; i++)
			{
				infos.Players.Add(LoginPlayerEntity.CreateLoginPlayerEntity(
					reader.ReadGuid(),reader.ReadString(),reader.ReadString()));
			}
            return infos;
        }

        public static void Write(this IByteStreamSerializer writer, PlayerEntitiesInServer info)
        {
            // The player count is narrowed to byte, so the list must hold at most 255 players to
            // round-trip.
            writer.Write((byte)info.Players.Count);
            foreach (var p in info.Players)
			{
				writer.Write(p.PlayerId);
				writer.Write(p.PlayerName);
				writer.Write(p.TemplateId);
			}
        }

        /// <summary>
        /// Field order matches ReadUserEntity, including the four third-party values at the end.
        /// ThirdPartyUser is read even when IsThirdParty is false, so it must be present on every
        /// user written.
        /// </summary>
        public static void Write(this IByteStreamSerializer writer,
            UserEntity info)
        {
            writer.Write(info.Id);
            writer.Write(info.UserName);
            writer.Write(info.NickName);
            writer.Write(info.RegisterTime);
            writer.Write(info.IsActivated);
            writer.Write(info.HasUserNameBound);
            writer.Write(info.BannedUntil);
            writer.Write(info.IsThirdParty);
            writer.Write(info.ThirdPartyUser.AccessToken);
            writer.Write(info.ThirdPartyUser.RefreshToken);
            writer.Write(info.ThirdPartyUser.AccessTokenExpiresIn);
            writer.Write(info.ThirdPartyUser.ThirdPartyUid);
        }

        /// <summary>
        /// Decodes a mail in this order: id, title and content; three lists; the reward and
        /// currency values; the mail type string; then sender metadata and the two read flags.
        /// </summary>
        public static MailEntity ReadMailEntity(this IByteStreamSerializer reader)
        {
            var entity = new MailEntity();
            entity.Id = reader.ReadUInt64();
            entity.Title = reader.ReadString();
            entity.Content = reader.ReadString();

            var itemCount = reader.ReadByte();
            for (var i = 0; i < itemCount; i++)
            {
                var itemName = reader.ReadString();
                // Each attachment item arrives as a template id, then an Int32 count. The id
                // becomes both the dictionary key and the TemplateId inside the value.
                var item = new TemplateWithCount
                {
                    TemplateId = itemName,
                    Count = reader.ReadInt32()
                };
                entity.Items.Add(itemName, item);
            }

            // The first of these two string lists fills Pokemons and the second fills
            // PlayerEquipmentTemplates, the same order the writer emits them.
            var playerEquipmentCount = reader.ReadByte();
            for (var i = 0; i < playerEquipmentCount; i++)
            {
                entity.Pokemons.Add(reader.ReadString());
            }

            var pokemonCount = reader.ReadByte();
            for (var i = 0; i < pokemonCount; i++)
            {
                entity.PlayerEquipmentTemplates.Add(reader.ReadString());
            }

            // Real money is UInt32 and game money UInt64, matching the widths used for the same
            // currencies on the player record. Exp and Honor follow as UInt32.
            entity.RealMoney = reader.ReadUInt32();
            entity.GameMoney = reader.ReadUInt64();
            entity.Exp = reader.ReadUInt32();
            entity.Honor = reader.ReadUInt32();

            entity.MailType = reader.ReadString();

            // Sender type travels as one byte cast to SenderType, followed by the send time, the
            // sender name and the two boolean flags.
            entity.SenderType = (SenderType)reader.ReadByte();
            entity.SendTime = reader.ReadDateTime();
            entity.Sender = reader.ReadString();
            entity.HasRead = reader.ReadBoolean();
            entity.HasGetAttachment = reader.ReadBoolean();
            return entity;
        }

        public static void Write(this IByteStreamSerializer writer, MailEntity entity)
        {
            writer.Write(entity.Id);
            writer.Write(entity.Title);
            writer.Write(entity.Content);

            writer.Write((byte)entity.Items.Count);
            // Only the values are written, each as TemplateId then Count. The reader reuses
            // TemplateId as the key, so an entry stored under a different key would come back
            // keyed by its TemplateId.
            foreach (var itemWithCounts in entity.Items)
            {
                writer.Write(itemWithCounts.Value.TemplateId);
                writer.Write(itemWithCounts.Value.Count);
            }

            writer.Write((byte)entity.Pokemons.Count);
            foreach (var pokemon in entity.Pokemons)
            {
                writer.Write(pokemon);
            }

            writer.Write((byte)entity.PlayerEquipmentTemplates.Count);
            foreach (var playerEquipmentTemplate in entity.PlayerEquipmentTemplates)
            {
                writer.Write(playerEquipmentTemplate);
            }

            writer.Write(entity.RealMoney);
            writer.Write(entity.GameMoney);
            writer.Write(entity.Exp);
            writer.Write(entity.Honor);

            writer.Write(entity.MailType);

            writer.Write(entity.SenderType);
            writer.Write(entity.SendTime);
            writer.Write(entity.Sender);
            writer.Write(entity.HasRead);
            writer.Write(entity.HasGetAttachment);
        }

        /// <summary>
        /// A chat message starts with a full base-player record for the sender, then the receiver
        /// Guid, the time, a channel byte and the text.
        /// </summary>
        public static MessageEntity ReadMessageEntity(this IByteStreamSerializer reader)
        {
            return new MessageEntity
            {
                Sender = reader.ReadBasePlayerEntity(),
                ReceiverId = reader.ReadGuid(),
                SendTime = reader.ReadDateTime(),
                Channel = (ChatChannel)reader.ReadByte(),
                Message = reader.ReadString()
            };
        }

        public static void Write(this IByteStreamSerializer writer, MessageEntity entity)
        {
            Write(writer, entity.Sender);
            writer.Write(entity.ReceiverId);
            writer.Write(entity.SendTime);
            // The channel is cast to byte explicitly, matching the ReadByte the reader performs
            // before casting back to ChatChannel.
            writer.Write((byte)entity.Channel);
            writer.Write(entity.Message);
        }

        /// <summary>
        /// Reads the sender's identity and VIP level, the receiver, the time, two enum bytes and
        /// the text, then a byte-counted list of linked Guids.
        /// </summary>
        public static AnnouncementInfo ReadAnnouncementInfo(this IByteStreamSerializer reader)
        {
            var info = new AnnouncementInfo();
            info.SenderId = reader.ReadGuid();
            info.SenderName = reader.ReadString();
            info.IsSenderMale = reader.ReadBoolean();
            info.SenderVipLevel = reader.ReadByte();
            info.ReceiverId = reader.ReadGuid();
            info.SendTime = reader.ReadDateTime();
            info.SenderType = (SenderType)reader.ReadByte();
            info.MessageType = (MessageType)reader.ReadByte();
            info.Message = reader.ReadString();

            var count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                info.LinkedThingIds.Add(reader.ReadGuid());
            }
            return info;
        }

        public static void Write(this IByteStreamSerializer writer, AnnouncementInfo info)
        {
            writer.Write(info.SenderId);
            writer.Write(info.SenderName);
            writer.Write(info.IsSenderMale);
            writer.Write(info.SenderVipLevel);
            writer.Write(info.ReceiverId);
            writer.Write(info.SendTime);
            // Both enums are narrowed to byte here, the width the reader takes for each.
            writer.Write((byte)info.SenderType);
            writer.Write((byte)info.MessageType);
            writer.Write(info.Message);
            writer.Write((byte)info.LinkedThingIds.Count);
            foreach (var id in info.LinkedThingIds)
            {
                writer.Write(id);
            }
        }

        /// <summary>
        /// Allocates the network instance and hands field decoding to ReadIBasePlayerEntity. That
        /// method is shared with ReadPlayerEntity, so both use one base layout.
        /// </summary>
        public static BasePlayerEntity ReadBasePlayerEntity(this IByteStreamSerializer reader)
        {
            var entity = BasePlayerEntity.CreateForNet();
            reader.ReadIBasePlayerEntity(entity);
			return entity;
        }

		/// <summary>
		/// Fills an existing IBasePlayerEntity in place instead of returning a new one. This lets
		/// implementations such as PlayerEntity read their inherited fields first and then continue
		/// with their own. The order must equal Write(IBasePlayerEntity) field for field: id,
		/// gender, template, name, level, exp, VIP, avatar, title, fight and count statistics,
		/// rank, activity, friends, guild data, Num.
		/// </summary>
		public static void ReadIBasePlayerEntity(this IByteStreamSerializer reader, IBasePlayerEntity player)
		{
			player.Id = reader.ReadGuid();
			player.IsMale = reader.ReadBoolean();
			player.TemplateId = reader.ReadString();
			player.Name = reader.ReadString();
			player.Level = reader.ReadByte();
			player.Exp = reader.ReadUInt32();
			player.VipLevel = reader.ReadByte();
			player.AvatarIconId = reader.ReadString();
			player.UploadAvatarTime = reader.ReadDateTime();
			player.Title = reader.ReadString();
			player.FightPoint = reader.ReadUInt32();
			player.GalleryPokemonCount = reader.ReadUInt32();
			player.PokemonCount = reader.ReadUInt32();
			// ArenaRank and FriendCount are signed Int32, while the fight point and pokemon count
			// fields around them are UInt32. The writer must keep the same widths.
			player.ArenaRank = reader.ReadInt32();
			player.LastActiveTime = reader.ReadDateTime();
			player.FriendCount = reader.ReadInt32();
			player.PlayerFightPoint = reader.ReadUInt32();
			// Guild membership is a Guid, a name and a separate numeric id, followed by two UInt64
			// contribution totals.
			player.GuildId = reader.ReadGuid();
			player.GuildName = reader.ReadString();
			player.GuildUlongId = reader.ReadUInt64();
			player.GuildContribution = reader.ReadUInt64();
			player.TotalGuildContributionOfHistory = reader.ReadUInt64();
			player.Num = reader.ReadUInt32();
		}


        /// <summary>
        /// Every reader that goes through ReadBasePlayerEntity or ReadIBasePlayerEntity expects
        /// this layout: players, message senders, friends and fight enemies. A change here changes
        /// all of them at once.
        /// </summary>
        public static void Write(this IByteStreamSerializer writer, IBasePlayerEntity info)
        {
            writer.Write(info.Id);
			writer.Write(info.IsMale);
			writer.Write(info.TemplateId);
            writer.Write(info.Name);
            writer.Write(info.Level);
            writer.Write(info.Exp);
            writer.Write(info.VipLevel);
            writer.Write(info.AvatarIconId);
            writer.Write(info.UploadAvatarTime);
            writer.Write(info.Title);
            writer.Write(info.FightPoint);
			writer.Write(info.GalleryPokemonCount);
			writer.Write(info.PokemonCount);
            writer.Write(info.ArenaRank);
            writer.Write(info.LastActiveTime);
            writer.Write(info.FriendCount);
            writer.Write(info.PlayerFightPoint);
            writer.Write(info.GuildId);
            writer.Write(info.GuildName);
            writer.Write(info.GuildUlongId);
            writer.Write(info.GuildContribution);
            writer.Write(info.TotalGuildContributionOfHistory);
            writer.Write(info.Num);
        }
		
		/// <summary>
		/// A friend entry is a base-player record followed by a date. ApplyFriendEntity appends one
		/// more boolean after the same two fields.
		/// </summary>
		public static FriendEntity ReadFriendEntity(
			this IByteStreamSerializer reader)
		{
			return new FriendEntity
			{
				PlayerEntity = reader.ReadBasePlayerEntity(),
				Date = reader.ReadDateTime()
			};
		}

		public static void Write(
			this IByteStreamSerializer writer, FriendEntity entity)
		{
			Write(writer, entity.PlayerEntity);
			writer.Write(entity.Date);
		}
		
		/// <summary>
		/// Same prefix as a friend entry with the IsNew flag added at the end, so reading one type
		/// where the other was written misaligns the stream by that boolean.
		/// </summary>
		public static ApplyFriendEntity ReadApplyFriendEntity(
			this IByteStreamSerializer reader)
		{
			return new ApplyFriendEntity
			{
				PlayerEntity = reader.ReadBasePlayerEntity(),
				Date = reader.ReadDateTime(),
				IsNew = reader.ReadBoolean()
			};
		}

		public static void Write(
			this IByteStreamSerializer writer, ApplyFriendEntity entity)
		{
			Write(writer, entity.PlayerEntity);
			writer.Write(entity.Date);
			writer.Write(entity.IsNew);
		}

        public static TreeEntity ReadTreeEntity(this IByteStreamSerializer reader)
        {
            // RemainRipeTime is rebuilt from an Int64 tick count. One tick is 100 nanoseconds, so
            // 90 seconds travels as 900,000,000.
            var entity = new TreeEntity
            {
                Id = reader.ReadGuid(),
                PlayerLevel = reader.ReadByte(),
                UniqueTreeId = reader.ReadUInt64(),
                IsRipe = reader.ReadBoolean(),
                RemainRipeTime = new TimeSpan(reader.ReadInt64()),
                TodayStealCount = reader.ReadByte(),
                LastStealTime = reader.ReadDateTime()
            };

            // Four byte-counted histories follow the header: waters and steals keyed by player,
            // then the watered and stolen records that also carry the player name.
            var byWateredCount = reader.ReadByte();

            for (var i = 0; i < byWateredCount; i++)
            {
                // The player Guid is read once and used both as the dictionary key and as the
                // record's PlayerId. The tree id and the time follow it in the stream.
                var playerId = reader.ReadGuid();
                entity.WaterHistory.Add(playerId, new WaterTreeEntity
                {
                    PlayerId = playerId,
                    TreeId = reader.ReadUInt64(),
                    WaterTime = reader.ReadDateTime()
                });
            }
            // Steal entries match the water entries but add a byte count after the time.
            var stealHistoryCount = reader.ReadByte();
            for (var i = 0; i < stealHistoryCount; i++)
            {
                var playerId = reader.ReadGuid();
                entity.StealHistory.Add(playerId, new StealBerryEntity
                {
                    PlayerId = playerId,
                    TreeId = reader.ReadUInt64(),
                    StealTime = reader.ReadDateTime(),
                    Count = reader.ReadByte()
                });
            }

            // From here the bytes have the same layout as a TreeGrowthEntity, decoded inline
            // rather than through ReadTreeGrowthEntity.
            var beWateredHistoryCount = reader.ReadByte();

            for (var i = 0; i < beWateredHistoryCount; i++)
            {
                var treeGrowthEntry = new WaterTreeRecordEntity
                {
                    PlayerId = reader.ReadGuid(),
                    PlayerName = reader.ReadString(),
                    TreeId = reader.ReadUInt64(),
                    WaterTime = reader.ReadDateTime()
                };
                entity.BeWateredHistory.Add(treeGrowthEntry);
            }

            var beStolenHistoryCount = reader.ReadByte();
            for (var i = 0; i < beStolenHistoryCount; i++)
            {
                var treeGrowthEntry = new StealBerryRecordEntity
                {
                    PlayerId = reader.ReadGuid(),
                    PlayerName = reader.ReadString(),
                    TreeId = reader.ReadUInt64(),
                    StealTime = reader.ReadDateTime(),
                    Count = reader.ReadByte()
                };
                entity.BeStolenHistory.Add(treeGrowthEntry);
            }
            return entity;
        }

        public static void Write(this IByteStreamSerializer writer, TreeEntity entity)
        {
            writer.Write(entity.Id);
            writer.Write(entity.PlayerLevel);
            writer.Write(entity.UniqueTreeId);
            writer.Write(entity.IsRipe);
            // The span goes out as raw ticks, the value the reader passes back to the TimeSpan
            // constructor.
            writer.Write(entity.RemainRipeTime.Ticks);
            writer.Write(entity.TodayStealCount);
            writer.Write(entity.LastStealTime);

            writer.Write((byte)entity.WaterHistory.Count);
            foreach (var waterTreeHistoryEntry in entity.WaterHistory)
            {
                // The key is not written. The reader takes the key from PlayerId, so an entry must
                // be stored under its own PlayerId to round-trip unchanged.
                writer.Write(waterTreeHistoryEntry.Value.PlayerId);
                writer.Write(waterTreeHistoryEntry.Value.TreeId);
                writer.Write(waterTreeHistoryEntry.Value.WaterTime);
            }

            writer.Write((byte)entity.StealHistory.Count);
            foreach (var stealTreeHistoryEntry in entity.StealHistory)
            {
                writer.Write(stealTreeHistoryEntry.Value.PlayerId);
                writer.Write(stealTreeHistoryEntry.Value.TreeId);
                writer.Write(stealTreeHistoryEntry.Value.StealTime);
                writer.Write(stealTreeHistoryEntry.Value.Count);
            }

            // These two lists must stay byte-for-byte the same as in Write(TreeGrowthEntity),
            // because ReadTreeEntity decodes them with the same field order.
            writer.Write((byte)entity.BeWateredHistory.Count);
            foreach (var waterTreeHistoryEntry in entity.BeWateredHistory)
            {
                writer.Write(waterTreeHistoryEntry.PlayerId);
                writer.Write(waterTreeHistoryEntry.PlayerName);
                writer.Write(waterTreeHistoryEntry.TreeId);
                writer.Write(waterTreeHistoryEntry.WaterTime);
            }

            writer.Write((byte)entity.BeStolenHistory.Count);
            foreach (var stealTreeHistoryEntry in entity.BeStolenHistory)
            {
                writer.Write(stealTreeHistoryEntry.PlayerId);
                writer.Write(stealTreeHistoryEntry.PlayerName);
                writer.Write(stealTreeHistoryEntry.TreeId);
                writer.Write(stealTreeHistoryEntry.StealTime);
                writer.Write(stealTreeHistoryEntry.Count);
            }
        }

        /// <summary>
        /// Holds only the two received-history lists, watered then stolen, each a byte count
        /// followed by records. The same sequence forms the tail of a TreeEntity.
        /// </summary>
        public static TreeGrowthEntity ReadTreeGrowthEntity(this IByteStreamSerializer reader)
        {
            var entity = new TreeGrowthEntity();
            var beWateredHistoryCount = reader.ReadByte();

            for (var i = 0; i < beWateredHistoryCount; i++)
            {
                var treeGrowthEntry = new WaterTreeRecordEntity
                {
                    PlayerId = reader.ReadGuid(),
                    PlayerName = reader.ReadString(),
                    TreeId = reader.ReadUInt64(),
                    WaterTime = reader.ReadDateTime()
                };
                entity.BeWateredHistory.Add(treeGrowthEntry);
            }

            var beStolenHistoryCount = reader.ReadByte();
            for (var i = 0; i < beStolenHistoryCount; i++)
            {
                var treeGrowthEntry = new StealBerryRecordEntity
                {
                    PlayerId = reader.ReadGuid(),
                    PlayerName = reader.ReadString(),
                    TreeId = reader.ReadUInt64(),
                    StealTime = reader.ReadDateTime(),
                    Count = reader.ReadByte()
                };
                entity.BeStolenHistory.Add(treeGrowthEntry);
            }
            return entity;
        }

        public static void Write(this IByteStreamSerializer writer, TreeGrowthEntity entity)
        {
            writer.Write((byte)entity.BeWateredHistory.Count);
            foreach (var waterTreeHistoryEntry in entity.BeWateredHistory)
            {
                writer.Write(waterTreeHistoryEntry.PlayerId);
                writer.Write(waterTreeHistoryEntry.PlayerName);
                writer.Write(waterTreeHistoryEntry.TreeId);
                writer.Write(waterTreeHistoryEntry.WaterTime);
            }

            writer.Write((byte)entity.BeStolenHistory.Count);
            foreach (var stealTreeHistoryEntry in entity.BeStolenHistory)
            {
                writer.Write(stealTreeHistoryEntry.PlayerId);
                writer.Write(stealTreeHistoryEntry.PlayerName);
                writer.Write(stealTreeHistoryEntry.TreeId);
                writer.Write(stealTreeHistoryEntry.StealTime);
                writer.Write(stealTreeHistoryEntry.Count);
            }
        }

        /// <summary>
        /// Here the item count is a full Int32 rather than a byte, matching
        /// Write(ItemInventoryEntity), which writes Items.Count without narrowing. Each pair is a
        /// template id then an Int32 count passed to AddItem.
        /// </summary>
        public static ItemInventoryEntity ReadItemInventoryEntity(this IByteStreamSerializer reader)
        {
            var entity = ItemInventoryEntity.CreateForNet();
            entity.LevelUpJewelLuckPoint = reader.ReadUInt32();
            var count = reader.ReadInt32();
            for (var i = 0; i < count; i++)
            {
                entity.AddItem(reader.ReadString(), reader.ReadInt32());
            }
            return entity;
        }
        
        public static void Write(this IByteStreamSerializer writer, ItemInventoryEntity entity)
        {
            writer.Write(entity.LevelUpJewelLuckPoint);
            writer.Write(entity.Items.Count);
            // Iterates the values and writes each TemplateId, so the keys are not sent. The
            // reading side rebuilds entries from the template id and count.
            foreach (TemplateWithCount item in entity.Items.Values)
            {
                writer.Write(item.TemplateId);
                writer.Write(item.Count);
            }
        }

        /// <summary>
        /// Reads the server configuration as a flat run of primitives with one byte-counted list of
        /// arena shop refresh hours. There are no field markers, so the order in this initializer
        /// and the statements after it must stay identical to Write(CoreSettingEntity).
        /// </summary>
        public static CoreSettingEntity ReadCoreSettingEntity(this IByteStreamSerializer reader)
        {
            // Initializer members evaluate in written order, which makes this list the wire order.
            // SendMessageCD is the only Double, and the two default times use ReadDateTime.
            var entity = new CoreSettingEntity
            {
                DefaultMinTime = reader.ReadDateTime(),
                DefaultMaxTime = reader.ReadDateTime(),
                MaxLevel = reader.ReadByte(),
                PlayerTitleMaxLength = reader.ReadByte(),
                SendMessageCD = reader.ReadDouble(),
                RequestChatMessageInterval = reader.ReadByte(),
                MaxMessageCharacterCount = reader.ReadInt32(),
                MaxGuildMessageCount = reader.ReadInt32(),
                MaxWorldMessageCount = reader.ReadInt32(),
                MaxPeerMessageCount = reader.ReadInt32(),
                MaxAnnouncementCount = reader.ReadInt32(),
                MaxOperationInterval = reader.ReadInt32(),
                MaxMailCount = reader.ReadInt32(),
                HasAttachmentMailRemainDays = reader.ReadInt32(),
                UnreadMailRemainDays = reader.ReadInt32(),
                HasReadMailRemainDays = reader.ReadInt32(),
                RarityUpEquipmentLevelCondition = reader.ReadByte(),
                MaxEnhanceEquipmentLevel = reader.ReadByte(),
                MaxEquipmentRarity = reader.ReadByte(),
                CopperHammerPrice = reader.ReadByte(),
                SilverHammerPrice = reader.ReadByte(),
                GoldenHammerPrice = reader.ReadByte(),
                ActiveFriendSystemLevel = reader.ReadByte(),
                MaxApplyFriendCount = reader.ReadByte(),
                ApplyFriendRemainDays = reader.ReadInt32(),
                RandomRecommandCount = reader.ReadInt32(),
                RecommandFriendLevelOffset = reader.ReadByte(),
                MaxRecommandFriendCount = reader.ReadByte(),
                MaxStealTreeCount = reader.ReadByte(),
                MaxBeStolenTreeCount = reader.ReadByte(),
                MaxBlacklistCount = reader.ReadInt32(),
                NormalGachaItemTemplateId = reader.ReadString(),
                RareGachaItemTemplateId = reader.ReadString(),
                FreeRareGachaWaitSeconds = reader.ReadInt32(),
                MaxEffortAttribute = reader.ReadUInt32(),
                GameMoneyForRefreshEffort = reader.ReadUInt32(),
                RealMoneyForRefreshEffort = reader.ReadUInt32(),
                MaxOutLineTimeInSecond = reader.ReadUInt32(),
                GalleryCount = reader.ReadUInt32(),
                MaleGenerateItem = reader.ReadString(),
                AskPokemonsInGenerateRoomCount = reader.ReadInt32(),
                TalentLimitedLevel = reader.ReadByte(),
                RestTimeInHours = reader.ReadByte(),
                WonderTradeConsumePokemonCount = reader.ReadByte(),
                ArenaOpenConditionLevel = reader.ReadByte(),
                MaxFreeFightWithPlayerCount = reader.ReadByte(),
                ArenaRankSettlingClock = reader.ReadByte(),
                BuyFightCountCost = reader.ReadByte(),
                ManualRefreshShopCost = reader.ReadUInt32()
            };
            // The refresh-hours list sits between ManualRefreshShopCost and the destiny tower
            // fields: a byte count, then one byte per hour.
            var refreshArenaShopHoursCount = reader.ReadByte();
            for (var i = 0; i < refreshArenaShopHoursCount; i++)
            {
                entity.RefreshArenaShopHours.Add(reader.ReadByte());
            }
            entity.OpenDestinyTowerLevel = reader.ReadByte();
            entity.DestinyTowerCD = reader.ReadByte();
            entity.MaxDestinyTowerLayer = reader.ReadByte();
            entity.SweepDestinyTowerLayerLimit = reader.ReadByte();
            entity.VipLevelConditionOfAutoFightWithDestinyTowerBoss = reader.ReadByte();
            entity.FreeFightWithBossCount = reader.ReadByte();
            entity.RealMoneyForBuyFightWithBoss = reader.ReadUInt32();
            entity.RefreshPokemonEffectLevelLimited = reader.ReadByte();
            entity.GenerateLevelLimited = reader.ReadByte();
            entity.MaxContinuousLoginCount = reader.ReadByte();
            // Three strings in a row: the server id, the map server and the equipment level-up
            // material template id.
            entity.ServerId = reader.ReadString();
            entity.MapServer = reader.ReadString();
            entity.LevelUpEquipmentConsumeMaterialTemplateId = reader.ReadString();
            entity.JoinGuildLevelLimited = reader.ReadByte();
            entity.CreateGuildConsume = reader.ReadUInt32();
            entity.GachaLevelLimited = reader.ReadByte();
            entity.WorldChatLevelLimited = reader.ReadByte();
            entity.ServerChatLevelLimited = reader.ReadByte();
            entity.GuildChatLevelLimited = reader.ReadByte();
            entity.PeerChatLevelLimited = reader.ReadByte();
            entity.WonderTradeLevelLimited = reader.ReadByte();
            entity.OpenShopLevelLimited = reader.ReadByte();
            entity.PokemonEvolveLevelLimited = reader.ReadByte();
            entity.QuickFightLevelLimited = reader.ReadByte();
            // StartTime and EndTime are plain Int32 values, not DateTime, followed by an Int32
            // span and two UInt32 group values.
            entity.StartTime = reader.ReadInt32();
            entity.EndTime = reader.ReadInt32();
            entity.StartTimeSpanInMinitues = reader.ReadInt32();
            entity.GroupMemberFightPointLimited = reader.ReadUInt32();
            entity.GroupBuyLifeConsumeRealMoney = reader.ReadUInt32();
            entity.TurnInseonds = reader.ReadByte();
            entity.RevivalTurnCount = reader.ReadByte();
            entity.ResetPvpTimeConsumeRealMoney = reader.ReadByte();
            entity.RevengeConsumeRealMoney = reader.ReadByte();
            entity.GroupCompetitionLevelLimited = reader.ReadByte();
            entity.MaxStageNum = reader.ReadByte();
            return entity;
        }

        /// <summary>
        /// A new setting must go here at the same position as in ReadCoreSettingEntity, or every
        /// later value on the reading side shifts.
        /// </summary>
        public static void Write(this IByteStreamSerializer writer, CoreSettingEntity entity)
        {
            writer.Write(entity.DefaultMinTime);
            writer.Write(entity.DefaultMaxTime);
            writer.Write(entity.MaxLevel);
            writer.Write(entity.PlayerTitleMaxLength);
            writer.Write(entity.SendMessageCD);
            writer.Write(entity.RequestChatMessageInterval);
            writer.Write(entity.MaxMessageCharacterCount);
            writer.Write(entity.MaxGuildMessageCount);
            writer.Write(entity.MaxWorldMessageCount);
            writer.Write(entity.MaxPeerMessageCount);
            writer.Write(entity.MaxAnnouncementCount);
            writer.Write(entity.MaxOperationInterval);
            writer.Write(entity.MaxMailCount);
            writer.Write(entity.HasAttachmentMailRemainDays);
            writer.Write(entity.UnreadMailRemainDays);
            writer.Write(entity.HasReadMailRemainDays);
            writer.Write(entity.RarityUpEquipmentLevelCondition);
            writer.Write(entity.MaxEnhanceEquipmentLevel);
            writer.Write(entity.MaxEquipmentRarity);
            writer.Write(entity.CopperHammerPrice);
            writer.Write(entity.SilverHammerPrice);
            writer.Write(entity.GoldenHammerPrice);
            writer.Write(entity.ActiveFriendSystemLevel);
            writer.Write(entity.MaxApplyFriendCount);
            writer.Write(entity.ApplyFriendRemainDays);
            writer.Write(entity.RandomRecommandCount);
            writer.Write(entity.RecommandFriendLevelOffset);
            writer.Write(entity.MaxRecommandFriendCount);
            writer.Write(entity.MaxStealTreeCount);
            writer.Write(entity.MaxBeStolenTreeCount);
            writer.Write(entity.MaxBlacklistCount);
            writer.Write(entity.NormalGachaItemTemplateId);
            writer.Write(entity.RareGachaItemTemplateId);
            writer.Write(entity.FreeRareGachaWaitSeconds);
            writer.Write(entity.MaxEffortAttribute);
            writer.Write(entity.GameMoneyForRefreshEffort);
            writer.Write(entity.RealMoneyForRefreshEffort);
            writer.Write(entity.MaxOutLineTimeInSecond);
            writer.Write(entity.GalleryCount);
            writer.Write(entity.MaleGenerateItem);
            writer.Write(entity.AskPokemonsInGenerateRoomCount);
            writer.Write(entity.TalentLimitedLevel);
            writer.Write(entity.RestTimeInHours);
            writer.Write(entity.WonderTradeConsumePokemonCount);
            writer.Write(entity.ArenaOpenConditionLevel);
            writer.Write(entity.MaxFreeFightWithPlayerCount);
            writer.Write(entity.ArenaRankSettlingClock);
            writer.Write(entity.BuyFightCountCost);
            writer.Write(entity.ManualRefreshShopCost);
            // The hours are preceded by a byte count, so at most 255 hours can be sent intact.
            writer.Write((byte)entity.RefreshArenaShopHours.Count);
            foreach (var hour in entity.RefreshArenaShopHours)
            {
                writer.Write(hour);
            }
            writer.Write(entity.OpenDestinyTowerLevel);
            writer.Write(entity.DestinyTowerCD);
            writer.Write(entity.MaxDestinyTowerLayer);
            writer.Write(entity.SweepDestinyTowerLayerLimit);
            writer.Write(entity.VipLevelConditionOfAutoFightWithDestinyTowerBoss);
            writer.Write(entity.FreeFightWithBossCount);
            writer.Write(entity.RealMoneyForBuyFightWithBoss);
            writer.Write(entity.RefreshPokemonEffectLevelLimited);
            writer.Write(entity.GenerateLevelLimited);
            writer.Write(entity.MaxContinuousLoginCount);
            writer.Write(entity.ServerId);
            writer.Write(entity.MapServer);
            writer.Write(entity.LevelUpEquipmentConsumeMaterialTemplateId);
            writer.Write(entity.JoinGuildLevelLimited);
            writer.Write(entity.CreateGuildConsume);
            writer.Write(entity.GachaLevelLimited);
            writer.Write(entity.WorldChatLevelLimited);
            writer.Write(entity.ServerChatLevelLimited);
            writer.Write(entity.GuildChatLevelLimited);
            writer.Write(entity.PeerChatLevelLimited);
            writer.Write(entity.WonderTradeLevelLimited);
            writer.Write(entity.OpenShopLevelLimited);
            writer.Write(entity.PokemonEvolveLevelLimited);
            writer.Write(entity.QuickFightLevelLimited);
            writer.Write(entity.StartTime);
            writer.Write(entity.EndTime);
            writer.Write(entity.StartTimeSpanInMinitues);
            writer.Write(entity.GroupMemberFightPointLimited);
            writer.Write(entity.GroupBuyLifeConsumeRealMoney);
            writer.Write(entity.TurnInseonds);
            writer.Write(entity.RevivalTurnCount);
            writer.Write(entity.ResetPvpTimeConsumeRealMoney);
            writer.Write(entity.RevengeConsumeRealMoney);
            writer.Write(entity.GroupCompetitionLevelLimited);
            writer.Write(entity.MaxStageNum);
        }

        /// <summary>
        /// Rank is a signed Int32 and Honor an unsigned UInt32. The two daily counters are single
        /// bytes after the last fight time.
        /// </summary>
        public static ArenaEntity ReadArenaEntity(this IByteStreamSerializer reader)
        {
            var entity = ArenaEntity.CreateForNet();
            entity.Rank = reader.ReadInt32();
            entity.Honor = reader.ReadUInt32();
            entity.LastFightTime = reader.ReadDateTime();
            entity.FightCountOfToday = reader.ReadByte();
            entity.BuyFightCountOfToday = reader.ReadByte();
            return entity;
        }

        public static void Write(this IByteStreamSerializer writer, ArenaEntity entity)
        {
            writer.Write(entity.Rank);
            writer.Write(entity.Honor);
            writer.Write(entity.LastFightTime);
            writer.Write(entity.FightCountOfToday);
            writer.Write(entity.BuyFightCountOfToday);
        }

        /// <summary>
        /// The enemy is a full base-player record. The fight duration is Int64 ticks rebuilt with
        /// the TimeSpan constructor, followed by the ranks before and after and whether this player
        /// attacked.
        /// </summary>
        public static FightWithPlayerEntity ReadFightWithPlayerEntity(this IByteStreamSerializer reader)
        {
            var entity = FightWithPlayerEntity.CreateForNet();
            entity.Enemy = reader.ReadBasePlayerEntity();
            entity.IsWin = reader.ReadBoolean();
            entity.Time = new TimeSpan(reader.ReadInt64());
            entity.PreviousRank = reader.ReadInt32();
            entity.CurrentRank = reader.ReadInt32();
            entity.IsAttacker = reader.ReadBoolean();
            return entity;
        }

        public static void Write(this IByteStreamSerializer writer, FightWithPlayerEntity entity)
        {
            Write(writer, entity.Enemy);
            writer.Write(entity.IsWin);
            // Ticks keep the full TimeSpan precision. For example, a two-minute fight goes out as
            // 1,200,000,000.
            writer.Write(entity.Time.Ticks);
            writer.Write(entity.PreviousRank);
            writer.Write(entity.CurrentRank);
            writer.Write(entity.IsAttacker);
        }

        /// <summary>
        /// Five fields in fixed order: layer, sweep count, bought sweep count, then the two
        /// timestamps.
        /// </summary>
        public static DestinyTowerEntity ReadDestinyTowerEntity(this IByteStreamSerializer reader)
        {
            var entity = DestinyTowerEntity.CreateForNet();
            entity.Layer = reader.ReadByte();
            entity.SweepCount = reader.ReadByte();
            entity.BuySweepCount = reader.ReadByte();
            entity.LastSweepTime = reader.ReadDateTime();
            entity.LastFightWithBossTime = reader.ReadDateTime();
            return entity;
        }

        public static void Write(this IByteStreamSerializer writer, DestinyTowerEntity entity)
        {
            writer.Write(entity.Layer);
            writer.Write(entity.SweepCount);
            writer.Write(entity.BuySweepCount);
            writer.Write(entity.LastSweepTime);
            writer.Write(entity.LastFightWithBossTime);
        }

        /// <summary>
        /// The slot byte is read before the initializer because it is both the dictionary key and
        /// the item's Slot. The template id and sold flag follow. After the byte-counted list come
        /// the refresh and money-purchase fields.
        /// </summary>
        public static ShopEntity ReadShopEntity(this IByteStreamSerializer reader)
        {
            var entity = ShopEntity.CreateForNet();
            var shopItemsCount = reader.ReadByte();
            for (var i = 0; i < shopItemsCount; i++)
            {
                var slot = reader.ReadByte();
                entity.ShopItems.Add(slot, new ShopItemInfo
                {
                    Slot = slot,
                    TemplateId = reader.ReadString(),
                    HaveBeenSold = reader.ReadBoolean()
                });
            }
            entity.LastRefreshTime = reader.ReadDateTime();
            entity.BuyGameMoneyCount = reader.ReadByte();
            entity.LastBuyGameMoneyTime = reader.ReadDateTime();
            return entity;
        }

        public static void Write(this IByteStreamSerializer writer, ShopEntity entity)
        {
            writer.Write((byte)entity.ShopItems.Count);
            foreach (var keyValue in entity.ShopItems)
            {
                // The writer emits Value.Slot rather than the key, so an item stored under a
                // different key would be read back under its Slot.
                writer.Write(keyValue.Value.Slot);
                writer.Write(keyValue.Value.TemplateId);
                writer.Write(keyValue.Value.HaveBeenSold);
            }
            writer.Write(entity.LastRefreshTime);
            writer.Write(entity.BuyGameMoneyCount);
            writer.Write(entity.LastBuyGameMoneyTime);
        }

        /// <summary>
        /// Same item list as ShopEntity, but it ends with a ushort manual-refresh counter instead
        /// of the money-purchase fields.
        /// </summary>
        public static ArenaShopEntity ReadArenaShopEntity(this IByteStreamSerializer reader)
        {
            var entity = ArenaShopEntity.CreateForNet();
            var shopItemsCount = reader.ReadByte();
            for (var i = 0; i < shopItemsCount; i++)
            {
                var slot = reader.ReadByte();
                entity.ShopItems.Add(slot, new ArenaShopItemInfo
                {
                    Slot = slot,
                    TemplateId = reader.ReadString(),
                    HaveBeenSold = reader.ReadBoolean()
                });
            }
            entity.LastRefreshTime = reader.ReadDateTime();
            entity.ManualRefreshShopItemsCount = reader.ReadUInt16();
            return entity;
        }

        public static void Write(this IByteStreamSerializer writer, ArenaShopEntity entity)
        {
            writer.Write((byte)entity.ShopItems.Count);
            foreach (var keyValue in entity.ShopItems)
            {
                writer.Write(keyValue.Value.Slot);
                writer.Write(keyValue.Value.TemplateId);
                writer.Write(keyValue.Value.HaveBeenSold);
            }
            writer.Write(entity.LastRefreshTime);
            writer.Write(entity.ManualRefreshShopItemsCount);
        }

        /// <summary>
        /// A fight record is four byte-counted lists, in order: player-side combatants, enemy side,
        /// actions applied before the first round, and the rounds. The win and escape flags, the
        /// enemy name and a stage or tower id follow. Rounds hold PokemonActions, each action holds
        /// CastActions, and each cast holds Victims.
        /// </summary>
        public static Record ReadRecord(this IByteStreamSerializer reader)
        {
            var entity = new Record();

            var playerCount = reader.ReadByte();

            for (var i = 0; i < playerCount; i++)
            {
                entity.PlayerFightPokemonInfos.Add(reader.ReadFightPokemonInfo());
            }

            var pokemonsCount = reader.ReadByte();

            for (var i = 0; i < pokemonsCount; i++)
            {
                entity.EnemyFightPokemonsInfos.Add(reader.ReadFightPokemonInfo());
            }

            var buffsCount = reader.ReadByte();

            for (var i = 0; i < buffsCount; i++)
            {
                // Pre-round buffs use the PokemonAction layout, the same one the rounds contain.
                entity.AddBuffBeforeRound.Add(reader.ReadPokemonAction());
            }

            var roundsCount = reader.ReadByte();

            for (var i = 0; i < roundsCount; i++)
            {
                entity.Rounds.Add(reader.ReadRound());
            }
            entity.Win = reader.ReadBoolean();
            entity.Escaped = reader.ReadBoolean();
            entity.EnemeyName = reader.ReadString();
            entity.StageOrDestinyId = reader.ReadByte();
            return entity;
        }

        public static void Write(this IByteStreamSerializer writer, Record entity)
        {
            writer.Write((byte)entity.PlayerFightPokemonInfos.Count);
            foreach (var info in entity.PlayerFightPokemonInfos)
            {
                // Each element goes to the Write overload for its static type, here
                // FightPokemonInfo. Each list count is narrowed to byte, so at most 255 elements
                // fit per list.
                writer.Write(info);
            }

            writer.Write((byte)entity.EnemyFightPokemonsInfos.Count);
            foreach (var info in entity.EnemyFightPokemonsInfos)
            {
                writer.Write(info);
            }

            writer.Write((byte)entity.AddBuffBeforeRound.Count);
            foreach (var buff in entity.AddBuffBeforeRound)
            {
                writer.Write(buff);
            }

            writer.Write((byte)entity.Rounds.Count);
            foreach (var round in entity.Rounds)
            {
                writer.Write(round);
            }
            writer.Write(entity.Win);
            writer.Write(entity.Escaped);
            writer.Write(entity.EnemeyName);
            writer.Write(entity.StageOrDestinyId);
        }

        /// <summary>
        /// A round is a byte count and that many PokemonAction records. A count of 2 reads two
        /// actions, each with its own byte count of casts and each cast with its own victims.
        /// </summary>
        public static Round ReadRound(this IByteStreamSerializer reader)
        {
            var entity = new Round();
            var count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                entity.PokemonActions.Add(reader.ReadPokemonAction());
            }
            return entity;
        }

        public static void Write(this IByteStreamSerializer writer, Round entity)
        {
            writer.Write((byte)entity.PokemonActions.Count);
            foreach (var action in entity.PokemonActions)
            {
                writer.Write(action);
            }
        }

        /// <summary>
        /// One pokemon's turn: a byte count, then that many CastAction records.
        /// </summary>
        public static PokemonAction ReadPokemonAction(this IByteStreamSerializer reader)
        {
            var entity = new PokemonAction();
            var count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                entity.Actions.Add(reader.ReadCastAction());
            }
            return entity;
        }

        public static void Write(this IByteStreamSerializer writer, PokemonAction entity)
        {
            writer.Write((byte)entity.Actions.Count);
            foreach (var action in entity.Actions)
            {
                writer.Write(action);
            }
        }

        /// <summary>
        /// The cast type arrives as an Int32 cast to CastType, followed by the caster Guid, the
        /// skill id string and a byte-counted list of victims.
        /// </summary>
        public static CastAction ReadCastAction(this IByteStreamSerializer reader)
        {
            var entity = new CastAction();
            entity.CastType = (CastType)reader.ReadInt32();
            entity.CastId = reader.ReadGuid();
            entity.SkillId = reader.ReadString();

            var victimCount = reader.ReadByte();
            for (var i = 0; i < victimCount; i++)
            {
                entity.Victims.Add(reader.ReadVictim());
            }
            return entity;
        }

        public static void Write(this IByteStreamSerializer writer, CastAction entity)
        {
            // ReadCastAction reads this position as an Int32, so whatever overload handles the
            // CastType value must put four bytes' worth of Int32 on the stream.
            writer.Write(entity.CastType);
            writer.Write(entity.CastId);
            writer.Write(entity.SkillId);
            writer.Write((byte)entity.Victims.Count);
            foreach (var victim in entity.Victims)
            {
                writer.Write(victim);
            }
        }

        /// <summary>
        /// The action type is read as Int32, then the target Guid, five Int32 values for the change
        /// and the hp figures, and finally the effect level as one byte. Initializer order is the
        /// wire order.
        /// </summary>
        public static Victim ReadVictim(this IByteStreamSerializer reader)
        {
            return new Victim
            {
                ActionType = (ActionType)reader.ReadInt32(),
                TargetId = reader.ReadGuid(),
                ChangeValue = reader.ReadInt32(),
                DrainHp = reader.ReadInt32(),
                RecoilHp = reader.ReadInt32(),
                SelfHp = reader.ReadInt32(),
                TargetHp = reader.ReadInt32(),
                EffectLevel = (EffectLevels)reader.ReadByte()
            };
        }

        public static void Write(this IByteStreamSerializer writer, Victim entity)
        {
            // Field order matches ReadVictim. ActionType and EffectLevel are enums whose encoding
            // must match the Int32 and byte the reader takes.
            writer.Write(entity.ActionType);
            writer.Write(entity.TargetId);
            writer.Write(entity.ChangeValue);
            writer.Write(entity.DrainHp);
            writer.Write(entity.RecoilHp);
            writer.Write(entity.SelfHp);
            writer.Write(entity.TargetHp);
            writer.Write(entity.EffectLevel);
        }

        /// <summary>
        /// Group type is a byte cast to GroupTypes. MaxHp is Int32 and Level a byte, name and
        /// avatar id are strings, and IsPlayer closes the record.
        /// </summary>
        public static FightPokemonInfo ReadFightPokemonInfo(this IByteStreamSerializer reader)
        {
            return new FightPokemonInfo
            {
                Id = reader.ReadGuid(),
                GroupType = (GroupTypes)reader.ReadByte(),
                MaxHp = reader.ReadInt32(),
                Ismale = reader.ReadBoolean(),
                Level = reader.ReadByte(),
                Name = reader.ReadString(),
                AvatarId = reader.ReadString(),
                IsPlayer = reader.ReadBoolean()
            };
        }

        public static void Write(this IByteStreamSerializer writer, FightPokemonInfo entity)
        {
            writer.Write(entity.Id);
            writer.Write(entity.GroupType);
            writer.Write(entity.MaxHp);
            writer.Write(entity.Ismale);
            writer.Write(entity.Level);
            writer.Write(entity.Name);
            writer.Write(entity.AvatarId);
            writer.Write(entity.IsPlayer);
        }

        /// <summary>
        /// Decodes six nested blocks in fixed order: pokemon exp, money, player exp, items,
        /// pokemons and equipments. Then come the total game money increase and a byte-counted map
        /// from byte keys to Int32 sell counts.
        /// </summary>
        public static PlayerChangesAfterFight ReadPlayerChangesAfterFight(this IByteStreamSerializer reader)
        {
            var entity = new PlayerChangesAfterFight();
            entity.PokemonIncreaseExp = reader.ReadPokemonAddExp();
            entity.PlayerIncreaseGameMoney = reader.ReadPlayerAddGameMoney();
            entity.PlayerAddExp = reader.ReadExpAndLevel();
            entity.AddItems = reader.ReadAddItems();
            entity.AddPokemons = reader.ReadAddPokemons();
            entity.AddPlayerEquipments = reader.ReadAddPlayerEquipments();
            entity.GameMoneyIncreasement = reader.ReadUInt64();
            var sellCount = reader.ReadByte();
            for (var i = 0; i < sellCount; i++)
            {
                // The byte key is read before the Int32 value because arguments evaluate left to
                // right, matching the writer's Key then Value.
                entity.SellCount.Add(reader.ReadByte(), reader.ReadInt32());
            }
            return entity;
        }

        public static void Write(this IByteStreamSerializer writer, PlayerChangesAfterFight entity)
        {
            // Sub-blocks are written in the same order the reader assigns them. None is checked
            // for null here, so all six must be set.
            Write(writer, entity.PokemonIncreaseExp);
            Write(writer, entity.PlayerIncreaseGameMoney);
            Write(writer, entity.PlayerAddExp);
            Write(writer, entity.AddItems);
            Write(writer, entity.AddPokemons);
            Write(writer, entity.AddPlayerEquipments);
            writer.Write(entity.GameMoneyIncreasement);
            writer.Write((byte)entity.SellCount.Count);
            foreach (var vk in entity.SellCount)
            {
                writer.Write(vk.Key);
                writer.Write(vk.Value);
            }
        }

        /// <summary>
        /// A byte count followed by full equipment records, each decoded with
        /// ReadPlayerEquipmentEntity.
        /// </summary>
        public static AddPlayerEquipments ReadAddPlayerEquipments(this IByteStreamSerializer reader)
        {
            var entity = new AddPlayerEquipments();
            var count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                entity.PlayerEquipmentEntities.Add(reader.ReadPlayerEquipmentEntity());
            }
            return entity;
        }

        public static void Write(this IByteStreamSerializer writer, AddPlayerEquipments entity)
        {
            writer.Write((byte)entity.PlayerEquipmentEntities.Count);
            foreach (var playerEquipment in entity.PlayerEquipmentEntities)
            {
                // Goes through Write(PlayerEquipmentEntity), which writes a default record for a
                // null element, so the count already written still matches the number of records.
                Write(writer,playerEquipment);
            }
        }

        /// <summary>
        /// A byte count followed by full pokemon records, the same per-pokemon layout used inside
        /// the pokemon inventory.
        /// </summary>
        public static AddPokemons ReadAddPokemons(this IByteStreamSerializer reader)
        {
            var entity = new AddPokemons();
            var count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                entity.PokemonEntities.Add(reader.ReadPokemonEntity());
            }
            return entity;
        }

        public static void Write(this IByteStreamSerializer writer, AddPokemons entity)
        {
            writer.Write((byte)entity.PokemonEntities.Count);
            foreach (var pokemon in entity.PokemonEntities)
            {
                Write(writer, pokemon);
            }
        }

        /// <summary>
        /// Byte-counted pairs of a template id and an Int32 amount, added under the id.
        /// </summary>
        public static AddItems ReadAddItems(this IByteStreamSerializer reader)
        {
            var entity = new AddItems();
            var count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                entity.Items.Add(reader.ReadString(), reader.ReadInt32());
            }
            return entity;
        }
        public static void Write(this IByteStreamSerializer writer, AddItems entity)
        {
            writer.Write((byte)entity.Items.Count);
            foreach (var item in entity.Items)
            {
                writer.Write(item.Key);
                writer.Write(item.Value);
            }
        }

        /// <summary>
        /// Starts with the team's fight point delta as a signed Int32 and the new total as UInt32.
        /// Then comes a byte-counted map from pokemon Guid to its PokemonExpAndLevel block.
        /// </summary>
        public static PokemonAddExp ReadPokemonAddExp(this IByteStreamSerializer reader)
        {
            var entity = new PokemonAddExp();
            entity.DetaFightPoint = reader.ReadInt32();
            entity.FightPoint = reader.ReadUInt32();
            var count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                // The Guid key is read before its exp block, as arguments evaluate left to right.
                entity.Pokemons.Add(reader.ReadGuid(), reader.ReadPokemonExpAndLevel());
            }
            return entity;
        }

        public static void Write(this IByteStreamSerializer writer, PokemonAddExp entity)
        {
            writer.Write(entity.DetaFightPoint);
            writer.Write(entity.FightPoint);
            writer.Write((byte)entity.Pokemons.Count);
            foreach (var keyValuePair in entity.Pokemons)
            {
                writer.Write(keyValuePair.Key);
                Write(writer,keyValuePair.Value);
            }
        }

        public static PlayerAddGameMoney ReadPlayerAddGameMoney(this IByteStreamSerializer reader)
        {
            return new PlayerAddGameMoney
            {
                AddGameMoney = reader.ReadUInt64(),
                GameMoney = reader.ReadUInt64()
            };
        }

        public static void Write(this IByteStreamSerializer writer, PlayerAddGameMoney entity)
        {
            writer.Write(entity.AddGameMoney);
            writer.Write(entity.GameMoney);
        }

        /// <summary>
        /// The order is AddExp, Exp, AddLevel, Level. The pokemon variant below puts Exp first and
        /// Level before AddLevel, so the two blocks are not interchangeable.
        /// </summary>
        public static ExpAndLevel ReadExpAndLevel(this IByteStreamSerializer reader)
        {
            return new ExpAndLevel
            {
                AddExp = reader.ReadUInt32(),
                Exp = reader.ReadUInt32(),
                AddLevel = reader.ReadUInt32(),
                Level = reader.ReadByte()
            };
        }

        public static void Write(this IByteStreamSerializer writer, ExpAndLevel entity)
        {
            writer.Write(entity.AddExp);
            writer.Write(entity.Exp);
            writer.Write(entity.AddLevel);
            writer.Write(entity.Level);
        }

        /// <summary>
        /// Reads Exp, AddExp, Level as a byte, AddLevel as UInt32, then a signed fight point delta
        /// and the new fight point.
        /// </summary>
        public static PokemonExpAndLevel ReadPokemonExpAndLevel(this IByteStreamSerializer reader)
        {
            return new PokemonExpAndLevel
            {
                Exp = reader.ReadUInt32(),
                AddExp = reader.ReadUInt32(),
                Level = reader.ReadByte(),
                AddLevel = reader.ReadUInt32(),
                DetaFightPoint = reader.ReadInt32(),
                FightPoint = reader.ReadUInt32()
            };
        }

        public static void Write(this IByteStreamSerializer writer, PokemonExpAndLevel entity)
        {
            writer.Write(entity.Exp);
            writer.Write(entity.AddExp);
            writer.Write(entity.Level);
            writer.Write(entity.AddLevel);
            writer.Write(entity.DetaFightPoint);
            writer.Write(entity.FightPoint);
        }

        /// <summary>
        /// Win and loss counts are Int32. The time is a plain Int64 stored directly in
        /// TimeInSecond, unlike the tick-based TimeSpan fields elsewhere.
        /// </summary>
        public static MutipleFightRecord ReadMutipleFightRecord(this IByteStreamSerializer reader)
        {
            return new MutipleFightRecord
            {
                WinCount = reader.ReadInt32(),
                LossCount = reader.ReadInt32(),
                TimeInSecond = reader.ReadInt64()
            };
        }

        public static void Write(this IByteStreamSerializer writer, MutipleFightRecord entity)
        {
            writer.Write(entity.WinCount);
            writer.Write(entity.LossCount);
            writer.Write(entity.TimeInSecond);
        }

        /// <summary>
        /// Reads status flags and counters. Player changes use signed types so they can be
        /// negative: Int32 real money, Int64 game money, Int16 VIP level change. Two byte-counted
        /// lists follow: item name to Int32 count, then the not-exchanged order ids.
        /// </summary>
        public static StatusEntity ReadStatusEntity(this IByteStreamSerializer reader)
        {
            var entity = StatusEntity.CreateForNet();
            entity.GenerateRoomChange = reader.ReadBoolean();
            entity.NewPokemonFromGenerateRoom = reader.ReadBoolean();
            entity.NewFriendRequestCount = reader.ReadUInt32();
            entity.NewIndividualMailCount = reader.ReadUInt32();
            entity.IsKickOff = reader.ReadBoolean();
            entity.PlayerAddExp = reader.ReadUInt32();
            entity.ChangePlayerRealMoney = reader.ReadInt32();
            entity.ChangePlayerGameMoney = reader.ReadInt64();
            entity.VipLevelChange = reader.ReadInt16();
            var count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                entity.ItemWithCount.Add(reader.ReadString(), reader.ReadInt32());
            }

            var orderCount = reader.ReadByte();

            for (var i = 0; i < orderCount; i++)
            {
                entity.NotExchangedOrders.Add(reader.ReadString());
            }

            return entity;
        }

        public static void Write(this IByteStreamSerializer writer, StatusEntity entity)
        {
            // Field order and widths match ReadStatusEntity, and both lists are narrowed to a byte
            // count.
            writer.Write(entity.GenerateRoomChange);
            writer.Write(entity.NewPokemonFromGenerateRoom);
            writer.Write(entity.NewFriendRequestCount);
            writer.Write(entity.NewIndividualMailCount);
            writer.Write(entity.IsKickOff);
            writer.Write(entity.PlayerAddExp);
            writer.Write(entity.ChangePlayerRealMoney);
            writer.Write(entity.ChangePlayerGameMoney);
            writer.Write(entity.VipLevelChange);
            writer.Write((byte)entity.ItemWithCount.Count);
            foreach (var item in entity.ItemWithCount)
            {
                writer.Write(item.Key);
                writer.Write(item.Value);
            }

            writer.Write((byte)entity.NotExchangedOrders.Count);
            foreach (var order in entity.NotExchangedOrders)
            {
                writer.Write(order);
            }
        }

        /// <summary>
        /// The equipment count is a ushort, so up to 65535 records, and each record is keyed by its
        /// own Id. Bag size, expand id, fusion point and forge template follow. Then come forge
        /// random attributes keyed by Type, forge relic attributes keyed by TemplateId, and the
        /// forge refresh time and count.
        /// </summary>
        public static PlayerEquipmentInventoryEntity ReadPlayerEquipmentInventoryEntity(this IByteStreamSerializer reader)
        {
            var entity = PlayerEquipmentInventoryEntity.CreateForNet();
            var length = reader.ReadUInt16();
            for (var i = 0; i < length; i++)
            {
                var playerEquipment = reader.ReadPlayerEquipmentEntity();
                entity.Equipments.Add(playerEquipment.Id, playerEquipment);
            }
            entity.EquipmentBagCellCount = reader.ReadUInt16();
            entity.EquipmentBagExpandId = reader.ReadString();
            entity.FusionPoint = reader.ReadUInt32();
            entity.ForgeTemplateId = reader.ReadString();
            var randomAttributesCount = reader.ReadByte();
            for (var i = 0; i < randomAttributesCount; i++)
            {
                var attribute = reader.ReadPlayerEquipmentAttribute();
                entity.ForgeRandomAttributes.Add(attribute.Type, attribute);
            }
            var forgeRelicAttributesCount = reader.ReadByte();
            for (var i = 0; i < forgeRelicAttributesCount; i++)
            {
                var attribute = reader.ReadRelicAttribute();
                entity.ForgeRelicAttributes.Add(attribute.TemplateId, attribute);
            }
            entity.RefreshForgeTemplateTime =reader.ReadDateTime();
            entity.RefreshForgeTemplateCount = reader.ReadByte();
            return entity;
        }

        public static void Write(this IByteStreamSerializer writer, PlayerEquipmentInventoryEntity entity)
        {
            // Only values are written, in collection order. The reader rebuilds each key from the
            // record's Id.
            writer.Write((ushort)entity.Equipments.Count);
            foreach (var playerEquipment in entity.Equipments)
            {
                Write(writer, playerEquipment.Value);
            }
            writer.Write(entity.EquipmentBagCellCount);
            writer.Write(entity.EquipmentBagExpandId);
            writer.Write(entity.FusionPoint);
            writer.Write(entity.ForgeTemplateId);
            // The forge attribute dictionaries are sent as byte-counted value lists. The reader
            // rebuilds their keys from each attribute's Type and TemplateId.
            writer.Write((byte)entity.ForgeRandomAttributes.Count);
            foreach (var attribute in entity.ForgeRandomAttributes.Values)
            {
                Write(writer, attribute);
            }
            writer.Write((byte)entity.ForgeRelicAttributes.Count);
            foreach (var attribute in entity.ForgeRelicAttributes.Values)
            {
                Write(writer, attribute);
            }
            writer.Write(entity.RefreshForgeTemplateTime);
            writer.Write(entity.RefreshForgeTemplateCount);
        }

        /// <summary>
        /// After the scalar fields come four byte-counted collections: random and fixed attributes
        /// keyed by Type, relic attributes keyed by TemplateId, and jewels keyed by Position. All
        /// keys come from the decoded records and are not on the wire.
        /// </summary>
        public static PlayerEquipmentEntity ReadPlayerEquipmentEntity(this IByteStreamSerializer reader)
        {
            var entity = PlayerEquipmentEntity.CreateForNet();
            entity.Id = reader.ReadGuid();
            entity.TemplateId = reader.ReadString();
            entity.EnhanceLevel = reader.ReadByte();
            entity.IsEquipped = reader.ReadBoolean();
            entity.RelicExp = reader.ReadUInt32();
            entity.ProvideRelicExp = reader.ReadUInt32();
            entity.BaseFightPoint = reader.ReadUInt32();
            entity.EnhanceFightPoint = reader.ReadUInt32();
            var count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                var attribute = reader.ReadPlayerEquipmentAttribute();
                entity.RandomAttributes.Add(attribute.Type, attribute);
            }
            var fixAttributesCount = reader.ReadByte();
            for (var i = 0; i < fixAttributesCount; i++)
            {
                var attribute = reader.ReadPlayerEquipmentAttribute();
                entity.FixedAttributes.Add(attribute.Type, attribute);
            }
            var relicAttributesCount = reader.ReadByte();
            for (var i = 0; i < relicAttributesCount; i++)
            {
                var attribute = reader.ReadRelicAttribute();
                entity.RelicAttributes.Add(attribute.TemplateId, attribute);
            }
            var jewelListCount = reader.ReadByte();
            for(var i = 0;i<jewelListCount;i++)
            {
                var jewel = reader.ReadPlayerEquipmentJewelInfo();
                entity.JewelList.Add(jewel.Position,jewel);
            }
            return entity;
        }

        public static void Write(this IByteStreamSerializer writer, PlayerEquipmentEntity entity)
        {
            // A null equipment is replaced by the default network instance so a record is still
            // written, keeping any count written before it correct.
            entity = entity ?? PlayerEquipmentEntity.CreateForNet();
            writer.Write(entity.Id);
            writer.Write(entity.TemplateId);
            writer.Write(entity.EnhanceLevel);
            writer.Write(entity.IsEquipped);
            writer.Write(entity.RelicExp);
            writer.Write(entity.ProvideRelicExp);
            writer.Write(entity.BaseFightPoint);
            writer.Write(entity.EnhanceFightPoint);
            writer.Write((byte)entity.RandomAttributes.Count);
            foreach (var attribute in entity.RandomAttributes.Values)
            {
                Write(writer, attribute);
            }
            writer.Write((byte)entity.FixedAttributes.Count);
            foreach (var attribute in entity.FixedAttributes.Values)
            {
                Write(writer, attribute);
            }
            writer.Write((byte)entity.RelicAttributes.Count);
            foreach (var keyValue in entity.RelicAttributes)
            {
                Write(writer, keyValue.Value);
            }
            writer.Write((byte)entity.JewelList.Count);
            foreach(var jewel in entity.JewelList.Values)
            {
                Write(writer,jewel);
            }
        }

        public static PlayerEquipmentJewelInfo ReadPlayerEquipmentJewelInfo(this IByteStreamSerializer reader)
        {
            // Position byte, opened flag and jewel item id. On read, Position becomes the
            // JewelList key.
            return new PlayerEquipmentJewelInfo()
            {
                Position = reader.ReadByte(),
                IsOpened = reader.ReadBoolean(),
                JewelItemId = reader.ReadString()
            };
        }

        public static void Write(this IByteStreamSerializer writer, PlayerEquipmentJewelInfo jewel)
        {
            writer.Write(jewel.Position);
            writer.Write(jewel.IsOpened);
            writer.Write(jewel.JewelItemId);
        }

        public static PlayerEquipmentAttribute ReadPlayerEquipmentAttribute(this IByteStreamSerializer reader)
        {
            // Type is one byte cast to FightAttributeTypes, followed by the base and enhance
            // values as UInt16.
            var attribute = new PlayerEquipmentAttribute
                {
                    Type = (FightAttributeTypes)reader.ReadByte(),
                    BaseAttributeValue = reader.ReadUInt16(),
                    EnhanceAttributeValue = reader.ReadUInt16()
                };
            return attribute;
        }

        public static void Write(this IByteStreamSerializer writer, PlayerEquipmentAttribute attribute)
        {
            writer.Write(attribute.Type);
            writer.Write(attribute.BaseAttributeValue);
            writer.Write(attribute.EnhanceAttributeValue);
        }

        public static RelicAttribute ReadRelicAttribute(this IByteStreamSerializer reader)
        {
            // TemplateId, a level byte and a UInt16 value. The readers above key relic attributes
            // by this TemplateId.
            var attribute = new RelicAttribute
                {
                    TemplateId = reader.ReadString(),
                    Level = reader.ReadByte(),
                    AttributeValue = reader.ReadUInt16()
                };
            return attribute;
        }

        public static void Write(this IByteStreamSerializer writer, RelicAttribute attribute)
        {
            writer.Write(attribute.TemplateId);
            writer.Write(attribute.Level);
            writer.Write(attribute.AttributeValue);
        }

        /// <summary>
        /// Base real money count, then a byte-counted map from order string to UInt16, then a
        /// byte-counted list of VIP box ids.
        /// </summary>
        public static RechargeEntity ReadRechargeEntity(this IByteStreamSerializer reader)
        {
            var entity = RechargeEntity.CreateForNet();
            entity.BaseRealMoneyCount = reader.ReadUInt32();
            var orderCount = reader.ReadByte();
            for (var i = 0; i < orderCount; i++)
            {
                entity.OrderDetails.Add(reader.ReadString(), reader.ReadUInt16());
            }
            var buyVipBoxListCount = reader.ReadByte();
            for (var i = 0; i < buyVipBoxListCount; i++)
            {
                entity.BuyVipBoxList.Add(reader.ReadString());
            }
            return entity;
        }

        public static void Write(this IByteStreamSerializer writer, RechargeEntity entity)
        {
            writer.Write(entity.BaseRealMoneyCount);
            writer.Write((byte)entity.OrderDetails.Count);
            foreach (var order in entity.OrderDetails)
            {
                writer.Write(order.Key);
                writer.Write(order.Value);
            }

            writer.Write((byte)entity.BuyVipBoxList.Count);
            foreach (var buyVipBoxId in entity.BuyVipBoxList)
            {
                writer.Write(buyVipBoxId);
            }
        }

        /// <summary>
        /// The awarded activity list uses a full Int32 count, which Write(CountdownGiftInfo)
        /// produces by writing HasAwardedActivityList.Count without narrowing.
        /// </summary>
        public static CountdownGiftInfo ReadCountdownGiftInfo(this IByteStreamSerializer reader)
        {
            var entity = new CountdownGiftInfo();
            entity.LastAwardTime = reader.ReadDateTime();
            var listCount = reader.ReadInt32();
            for (var i = 0; i < listCount; i++)
            {
                entity.HasAwardedActivityList.Add(reader.ReadInt32());
            }
            return entity;
        }

        public static void Write(this IByteStreamSerializer writer, CountdownGiftInfo info)
        {
            // A null info is replaced by a new instance, so the time and list count are still
            // written.
            info = info ?? new CountdownGiftInfo();
            writer.Write(info.LastAwardTime);
            writer.Write(info.HasAwardedActivityList.Count);
            foreach (var id in info.HasAwardedActivityList)
            {
                writer.Write(id);
            }
        }

        /// <summary>
        /// Two fields, the IsFirstRareGacha flag and then LastFreeRareGachaTime. The writer sends
        /// the network default when given null.
        /// </summary>
        public static GachaEntity ReadGachaEntity(this IByteStreamSerializer reader)
        {
            var entity = GachaEntity.CreateForNet();
            entity.IsFirstRareGacha = reader.ReadBoolean();
            entity.LastFreeRareGachaTime = reader.ReadDateTime();
            return entity;
        }

        public static void Write(this IByteStreamSerializer writer, GachaEntity entity)
        {
            entity = entity ?? GachaEntity.CreateForNet();
            writer.Write(entity.IsFirstRareGacha);
            writer.Write(entity.LastFreeRareGachaTime);
        }

        /// <summary>
        /// Content and Trigger are read as Int32 and cast to their enums. The reader returns the
        /// concrete RedEnvelopEntity, while the writer accepts any IRedEnvelopeEntity.
        /// </summary>
        public static RedEnvelopEntity ReadRedEnvelopEntity(this IByteStreamSerializer reader)
        {
            var entity = RedEnvelopEntity.CreateForNet();
            entity.EnvelopeId = reader.ReadGuid();
            entity.Content = (RedEnvelopeContentTypes)reader.ReadInt32();
            entity.SendCount = reader.ReadInt32();
            entity.Trigger = (RedEnvelopeTriggers)reader.ReadInt32();
            entity.PlayerName = reader.ReadString();
            entity.TemplateId = reader.ReadString();
            return entity;
        }

        public static void Write(this IByteStreamSerializer writer, IRedEnvelopeEntity entity)
        {
            // A null envelope is replaced by the network default, so all six fields are still
            // sent.
            entity = entity ?? RedEnvelopEntity.CreateForNet();
            writer.Write(entity.EnvelopeId);
            writer.Write(entity.Content);
            writer.Write(entity.SendCount);
            writer.Write(entity.Trigger);
            writer.Write(entity.PlayerName);
            writer.Write(entity.TemplateId);
        }
    }
}
