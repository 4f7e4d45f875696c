// Part of the game server stand-in: the player's mail box (list, read, take attachments, delete) and its seed mails.
using System;
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;

namespace Stubs.GameServer
{
    public static class MailCommands
    {
        public static void Register(CommandTable table)
        {
            table.Add(CommandCodes.OpenMailBox, OpenMailBox);
            table.Add(CommandCodes.ReadMail, ReadMail);
            table.Add(CommandCodes.GetMailAttachment, GetMailAttachment);
            table.Add(CommandCodes.GetAllMailAttachment, GetAllMailAttachments);
            table.Add(CommandCodes.RemoveMail, RemoveMail);
            table.Add(CommandCodes.RemoveAllMail, RemoveAllMails);
        }

        /// <summary>The player's mails.</summary>
        private static ResponseBodyBase OpenMailBox(CommandContext context)
        {
            var player = Player(context);
            if (player == null)
                return context.Status != ProtocolStatusCodes.Ok ? null : CommandContext.Fail<GetMailListResponse>(GameErrorCode.PlayerNotFound);
            return new GetMailListResponse { Result = GameErrorCode.Success, MailList = player.Mails.ToList() };
        }

        /// <summary>Marks the mail read (MailNotFound if the player has none of that id).</summary>
        private static ResponseBodyBase ReadMail(CommandContext context)
        {
            var player = Player(context);
            if (player == null)
                return context.Status != ProtocolStatusCodes.Ok ? null : CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.PlayerNotFound);
            var request = context.RequestAs<SimpleUlongIdRequest>();
            var mail = request == null ? null : player.Mails.FirstOrDefault(m => m.Id == request.Id);
            if (mail == null)
                return CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.MailNotFound);
            mail.HasRead = true;
            return new ErrorCodeResponse { Result = GameErrorCode.Success };
        }

        /// <summary>Gives the player one mail's attachments and answers what they were (MailNotFound if no such mail).</summary>
        private static ResponseBodyBase GetMailAttachment(CommandContext context)
        {
            var player = Player(context);
            if (player == null)
                return context.Status != ProtocolStatusCodes.Ok ? null : CommandContext.Fail<GetMailAttachmentResponse>(GameErrorCode.PlayerNotFound);
            var request = context.RequestAs<SimpleUlongIdRequest>();
            var mail = request == null ? null : player.Mails.FirstOrDefault(m => m.Id == request.Id);
            if (mail == null)
                return CommandContext.Fail<GetMailAttachmentResponse>(GameErrorCode.MailNotFound);
            var response = new GetMailAttachmentResponse { Result = GameErrorCode.Success };
            if (mail.HasAttachment && !mail.HasGetAttachment)
            {
                Give(context.World, player, mail, response.Pokemons, response.PlayerEquipments);
                foreach (var item in mail.Items.Values)
                    response.Items[item.TemplateId] = new TemplateWithCount { TemplateId = item.TemplateId, Count = item.Count };
                response.GameMoney = mail.GameMoney;
                response.RealMoney = mail.RealMoney;
                response.Exp = mail.Exp;
                response.AddExp = mail.Exp;
            }
            response.Level = player.Entity.Level;
            return response;
        }

        /// <summary>Gives the player the attachments of every mail whose attachments are not taken yet.</summary>
        private static ResponseBodyBase GetAllMailAttachments(CommandContext context)
        {
            var player = Player(context);
            if (player == null)
                return context.Status != ProtocolStatusCodes.Ok ? null : CommandContext.Fail<GetAllMailAttachmentsResponse>(GameErrorCode.PlayerNotFound);
            var response = new GetAllMailAttachmentsResponse { Result = GameErrorCode.Success };
            foreach (var mail in player.Mails.Where(m => m.HasAttachment && !m.HasGetAttachment))
            {
                Give(context.World, player, mail, response.Pokemons, response.PlayerEquipments);
                response.ReceivedMailIds.Add(mail.Id);
            }
            response.MailList = player.Mails.ToList();
            return response;
        }

        /// <summary>Deletes the mails of the ids the player has.</summary>
        private static ResponseBodyBase RemoveMail(CommandContext context)
        {
            var player = Player(context);
            if (player == null)
                return context.Status != ProtocolStatusCodes.Ok ? null : CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.PlayerNotFound);
            var request = context.RequestAs<SimpleUlongIdListRequest>();
            var ids = request == null || request.Ids == null ? new List<ulong>() : request.Ids;
            player.Mails.RemoveAll(m => ids.Contains(m.Id));
            return new ErrorCodeResponse { Result = GameErrorCode.Success };
        }

        /// <summary>Deletes the mails the client deletes on success: read ones without attachment, taken ones with.</summary>
        private static ResponseBodyBase RemoveAllMails(CommandContext context)
        {
            var player = Player(context);
            if (player == null)
                return context.Status != ProtocolStatusCodes.Ok ? null : CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.PlayerNotFound);
            player.Mails.RemoveAll(m => m.HasAttachment ? m.HasGetAttachment : m.HasRead);
            return new ErrorCodeResponse { Result = GameErrorCode.Success };
        }

        /// <summary>The status poll's count of new mails: those unread, or whose attachments are not taken.</summary>
        internal static StatusEntity WithNewMailCount(StatusEntity status, PlayerState player)
        {
            status.NewIndividualMailCount = (uint)player.Mails.Count(m => m.HasAttachment ? !m.HasGetAttachment : !m.HasRead);
            return status;
        }

        /// <summary>The session's player; null with header status NotAuthorized if there is no session.</summary>
        private static PlayerState Player(CommandContext context)
        {
            return context.RequireAccount() ? context.Player : null;
        }

        /// <summary>
        /// Marks the mail's attachments taken and puts them into the player: moneys, exp, arena honor and items added, a pokemon
        /// and an equipment made for each template id (added to POKEMONS and EQUIPMENTS, which the client adds).
        /// </summary>
        private static void Give(World world, PlayerState player, MailEntity mail,
            List<PokemonEntity> pokemons, List<PlayerEquipmentEntity> equipments)
        {
            var entity = player.Entity;
            var now = DateTime.Now;
            mail.HasGetAttachment = true;
            mail.HasRead = true;
            if (mail.Honor != 0)
                world.ArenaPlaceOf(player).Arena.Honor += mail.Honor;
            entity.GameMoney += mail.GameMoney;
            entity.RealMoney += mail.RealMoney;
            world.GivePlayerExp(player, mail.Exp);
            foreach (var item in mail.Items.Values)
            {
                TemplateWithCount held;
                if (entity.ItemInventory.Items.TryGetValue(item.TemplateId, out held))
                    held.Count += item.Count;
                else
                    entity.ItemInventory.Items[item.TemplateId] = new TemplateWithCount { TemplateId = item.TemplateId, Count = item.Count };
            }
            foreach (var templateId in mail.Pokemons)
            {
                var pokemon = PokemonEntity.CreateForNet();
                pokemon.Id = Guid.NewGuid();
                pokemon.TemplateId = templateId;
                pokemon.Level = 1;
                pokemon.CreateTime = now;
                var template = world.Templates.Find("Pokemon", templateId);
                for (var i = 0; i < (template == null ? 0 : template.GetByte("skillcount")); i++)
                    pokemon.SkillLevels.Add(0);
                entity.PokemonInventoryEntity.Pokemons.Add(pokemon.Id, pokemon);
                pokemons.Add(pokemon);
            }
            foreach (var templateId in mail.PlayerEquipmentTemplates)
            {
                var equipment = PlayerEquipmentEntity.CreateForNet();
                equipment.Id = Guid.NewGuid();
                equipment.TemplateId = templateId;
                entity.PlayerEquipmentInventory.Equipments.Add(equipment.Id, equipment);
                equipments.Add(equipment);
            }
            world.Recount(player);
        }

        /// <summary>
        /// A World.xml Mail row: title, content, sender, sendertype (Player, GameMaster, Server), mailtype, gamemoney,
        /// realmoney, exp, honor, items ("item0001:2,item0010:5"), pokemons and equipments (template ids, comma separated).
        /// </summary>
        internal static MailEntity FromSeed(TemplateRow row)
        {
            var mail = new MailEntity
            {
                Title = row.Get("title", string.Empty),
                Content = row.Get("content", string.Empty),
                Sender = row.Get("sender", string.Empty),
                MailType = row.Get("mailtype", string.Empty),
                GameMoney = (ulong)Math.Max(0, row.GetInt64("gamemoney")),
                RealMoney = (uint)Math.Max(0, row.GetInt64("realmoney")),
                Exp = (uint)Math.Max(0, row.GetInt64("exp")),
                Honor = (uint)Math.Max(0, row.GetInt64("honor"))
            };
            SenderType senderType;
            if (Enum.TryParse(row.Get("sendertype", string.Empty), true, out senderType))
                mail.SenderType = senderType;
            foreach (var part in List(row.Get("items")))
            {
                var pair = part.Split(':');
                int count;
                if (!int.TryParse(pair.Length > 1 ? pair[1] : "1", out count))
                    count = 1;
                mail.Items[pair[0].Trim()] = new TemplateWithCount { TemplateId = pair[0].Trim(), Count = count };
            }
            mail.Pokemons.AddRange(List(row.Get("pokemons")));
            mail.PlayerEquipmentTemplates.AddRange(List(row.Get("equipments")));
            return mail;
        }

        /// <summary>A new copy of a mail (a seed mail for one player), with its own id, sent at SENDTIME, unread.</summary>
        internal static MailEntity Copy(MailEntity mail, ulong id, DateTime sendTime)
        {
            return new MailEntity
            {
                Id = id,
                Title = mail.Title,
                Content = mail.Content,
                Sender = mail.Sender,
                SenderType = mail.SenderType,
                MailType = mail.MailType,
                SendTime = sendTime,
                GameMoney = mail.GameMoney,
                RealMoney = mail.RealMoney,
                Exp = mail.Exp,
                Honor = mail.Honor,
                Items = mail.Items.Values.ToDictionary(i => i.TemplateId, i => new TemplateWithCount { TemplateId = i.TemplateId, Count = i.Count }),
                Pokemons = mail.Pokemons.ToList(),
                PlayerEquipmentTemplates = mail.PlayerEquipmentTemplates.ToList()
            };
        }

        private static IEnumerable<string> List(string text)
        {
            return (text ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Trim()).Where(s => s.Length > 0);
        }
    }
}
