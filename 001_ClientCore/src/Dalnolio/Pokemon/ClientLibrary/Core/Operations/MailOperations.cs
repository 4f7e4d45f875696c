/*
 * Keeps the current player's client-side mail list in step with the server, and turns collected
 * attachments into local rewards and on-screen tips. Each public coroutine starts the matching
 * Network.Mail request and waits for it. On success it edits Client.CurrentPlayer.Mails and calls
 * HasNotReadMail to refresh the main-menu mail tip; on failure it only logs the error code. The
 * internal methods take server responses: SetMailListFromResponse and
 * GetAllMailAttachmentsCallback rebuild the list, and both attachment callbacks apply rewards
 * through UpdateAttarchmentDataAndShowTips. GetMailAttachmentsCallback reads the mail stored in
 * _mail, so CoGetMailAttachments must run before it.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;

#endregion

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations
{
    public class MailOperations : OperationsBase
    {
        public MailOperations()
        {
        }

        /// <summary>
        /// Returns true as soon as one mail still needs attention, and shows or hides the main-menu
        /// tip to match. A mail with an attachment counts as pending only while the attachment is
        /// uncollected, whether or not it was read. A mail without one counts as pending while
        /// unread. Example: one read plain mail plus one collected attachment mail gives false and
        /// hides the tip. An empty list also gives false.
        /// </summary>
        public bool HasNotReadMail()
        {
            foreach (var mail in Client.CurrentPlayer.Mails)
            {
                if (mail.HasAttachment)
                {
                    if (mail.HasGetAttachment == false)
                    {
                        UIEventHolder.OnShowHideMailTipInMainMenu(true);
                        return true;
                    }
                }
                else
                {
                    if (mail.HasRead == false)
                    {
                        UIEventHolder.OnShowHideMailTipInMainMenu(true);
                        return true;
                    }
                }
            }
            UIEventHolder.OnShowHideMailTipInMainMenu(false);
            return false;
        }

        /// <summary>
        /// Calls the callback only on success, after the tip has been refreshed. The final yield
        /// hands back the error code, the same way this method reads ReturnValue from the network
        /// coroutine.
        /// </summary>
        public IEnumerator CoMailListToServer(Action callback)
        {
            var result = StartCoroutine<GameErrorCode>(Network.Mail.CoOpenMailBox());
            yield return result.ActualCoroutine;
            if (result.ReturnValue == GameErrorCode.Success)
            {
                HasNotReadMail();
                callback();
            }
            else
            {
                DebugTools.DebugLog.LogDebug("[Debug] {0}",result.ReturnValue);
            }
            yield return result.ReturnValue;
        }

        /// <summary>
        /// Discards every cached mail and replaces it with the response's list, so flags set
        /// locally before this point are lost.
        /// </summary>
        internal void SetMailListFromResponse(GetMailListResponse response)
        {
            UpdateCurrentPlayerMailData(response.MailList);
        }

        private void UpdateCurrentPlayerMailData(IEnumerable<MailEntity> mailEntities)
        {
            Client.CurrentPlayer.Mails.Clear();
            foreach (var entity in mailEntities)
            {
                Client.CurrentPlayer.Mails.Add(Mail.FromServer(entity));
            }
        }

        /// <summary>
        /// The mail must still be in Client.CurrentPlayer.Mails when the request succeeds. Find
        /// matches by Id and returns null when nothing matches, and setting HasRead on that null
        /// would throw.
        /// </summary>
        public IEnumerator CoReadMail(Mail pdata)
        {
            var result = StartCoroutine<GameErrorCode>(Network.Mail.CoReadMail(pdata.Id));
            yield return result.ActualCoroutine;
            if (result.ReturnValue == GameErrorCode.Success)
            {
                Client.CurrentPlayer.Mails.Find(mail => mail.Id == pdata.Id).HasRead = true;
                HasNotReadMail();
            }
            else
            {
                DebugTools.DebugLog.LogDebug("[DEBUG] CoReadMail returned {0}.", result.ReturnValue);
            }
            yield return result.ReturnValue;
        }

        /// <summary>
        /// Purely local check with no network call. It asks a MailOperator built on this mail
        /// whether its attachment fits the player's Pokemon and equipment inventories, and returns
        /// the resulting code.
        /// </summary>
        public GameErrorCode CanGetAttachment(Mail pdata)
        {
            var mo = new MailOperator<string>(pdata);
            var pokemonInventory = new PokemonInventoryOperator<Entities.Pokemon>(Client.CurrentPlayer.PokemonInventory);
            return mo.CanGetAttachment<Entities.Pokemon, PlayerEquipment>(pokemonInventory,
                                                                 Client.CurrentPlayer.PlayerEquipmentInventory);
        }

        /// <summary>
        /// The mail whose attachments were last requested. GetMailAttachmentsCallback reads it to
        /// know which scalar rewards and items to apply.
        /// </summary>
        private Mail _mail;

        /// <summary>
        /// Stores the mail before the request so GetMailAttachmentsCallback can find it. Unlike the
        /// other coroutines, this one calls the callback on failure as well, passing the code
        /// through.
        /// </summary>
        public IEnumerator CoGetMailAttachments(Mail data, Action<GameErrorCode> callback)
        {
            _mail = data;

            var result = StartCoroutine<GameErrorCode>(Network.Mail.CoGetMailAttachments(data.Id));
            yield return result.ActualCoroutine;
            if (result.ReturnValue == GameErrorCode.Success)
            {
                Client.CurrentPlayer.Mails.Find(mail => mail.Id == data.Id).HasGetAttachment = true;
                HasNotReadMail();
            }
            else
            {
                DebugTools.DebugLog.LogDebug("[DEBUG] CoGetMailAttachments returned {0}.", result.ReturnValue);
            }
            callback(result.ReturnValue);
            yield return result.ReturnValue;
        }

        /// <summary>
        /// Rewards come from two sources. Money, exp, honor and items come from the cached _mail,
        /// while Pokemon and equipment come from the response. If _mail was never set, reading its
        /// fields throws.
        /// </summary>
        internal void GetMailAttachmentsCallback(GetMailAttachmentResponse response)
        {
            var gotAwardStrs = new List<string>();
            UpdateAttarchmentDataAndShowTips(_mail, response.Pokemons, response.PlayerEquipments, gotAwardStrs);
            if (gotAwardStrs.Count > 0)
            {
                StartCoroutine(CoShowGotStr(gotAwardStrs));
            }
        }

        /// <summary>
        /// Fills gotAwardStrs with one line per reward applied, in a fixed order: money, premium
        /// currency, exp, honor, items, Pokemon, equipment. Zero-valued scalar rewards are skipped
        /// entirely.
        /// </summary>
        private void UpdateAttarchmentDataAndShowTips(Mail mail,
                                                      IEnumerable<PokemonEntity> pokemonEntities,
                                                      IEnumerable<PlayerEquipmentEntity> equipmentEntities,
                                                      List<string> gotAwardStrs)
        {
            if (mail.GameMoney != 0)
            {
                GameManager.Instance.PlayerLogic.SharedPlayerOperator.IncreaseGameMoney(mail.GameMoney,
                                                                                        mail.GameMoney,
                                                                                        LogEventTypes.
                                                                                            GameMoneyChangeReasons.
                                                                                            OtherReasons, "");
                gotAwardStrs.Add(string.Format(@_("获得 金币 +{0}"), mail.GameMoney));
            }
            if (mail.RealMoney != 0)
            {
                GameManager.Instance.PlayerLogic.SharedPlayerOperator.IncreaseRealMoney(mail.RealMoney,
                                                                                        mail.RealMoney,
                                                                                        LogEventTypes.
                                                                                            RealMoneyChangeReasons.
                                                                                            MailAttachment, "", "");
                gotAwardStrs.Add(string.Format(@_("获得 钻石 +{0}"), mail.RealMoney));
            }
            if (mail.Exp != 0)
            {
                // The out values are required by the call signature but are not used afterwards.
                uint currentExp;
                byte newLevel;
                int actuallyIncreased;
                GameManager.Instance.PlayerLogic.SharedPlayerOperator.IncreasePlayerExperince(mail.Exp, out currentExp,
                                                                                              out newLevel,
                                                                                              out actuallyIncreased);

                gotAwardStrs.Add(string.Format(@_("获得 经验 +{0}"), mail.Exp));
            }
            // Honor only produces a tip line here; no player value is changed for it.
            if (mail.Honor != 0)
            {
                gotAwardStrs.Add(string.Format(@_("获得 荣誉值 +{0}"), mail.Honor));
            }
            foreach (var itemPair in mail.Items)
            {
                // The Item is built with id 0 only to resolve the template name for the tip. The
                // inventory itself is updated by template id and count.
                var item = new Item(0, itemPair.Value.TemplateId, itemPair.Value.Count);
                Client.CurrentPlayer.ItemInventory.AddItem(item.TemplateId, item.Count,
                                                           LogEventTypes.ItemChangeReason.MailAward);
                gotAwardStrs.Add(string.Format(@_("获得 {0} +{1}"), item.Template.Name, item.Count));
            }
            foreach (var pokemonEntity in pokemonEntities)
            {
                // Skips any Pokemon whose id is already in the inventory, so applying the same
                // response twice adds nothing and shows no line for it.
                if (!Client.CurrentPlayer.PokemonInventory.Pokemons.ContainsKey(pokemonEntity.Id))
                {
                    var pokemon = Entities.Pokemon.FromServer(pokemonEntity);
                    Client.CurrentPlayer.PokemonInventory.AddPokemon(pokemon.Id, pokemon);
                    gotAwardStrs.Add(string.Format(@_("获得 {0} +{1}"), pokemon.Temeplate.Name, 1));
                }
            }
            foreach (var equipmentEntity in equipmentEntities)
            {
                // The same id check as for Pokemon keeps equipment from being added twice.
                if (!Client.CurrentPlayer.PlayerEquipmentInventory.Equipments.ContainsKey(equipmentEntity.Id))
                {
                    var playerEquipment = PlayerEquipment.FromServer(equipmentEntity);
                    Client.CurrentPlayer.PlayerEquipmentInventory.AddEquipment(playerEquipment.Id, playerEquipment,
                                                                               LogEventTypes.
                                                                                   PlayerEquipmentChangeReason.MailAward);
                    gotAwardStrs.Add(string.Format(@_("获得 {0} +{1}"), playerEquipment.Template.Name, 1));
                }
            }
        }

        public IEnumerator CoDeleteMailToServer(Mail toDeleteMail, Action refreshmaillistcallback)
        {
            // The delete request takes a list of ids; here it always holds exactly one.
            var toDeleteMailIds = new List<ulong> {toDeleteMail.Id};
            var result = StartCoroutine<GameErrorCode>(Network.Mail.CoDeleteMail(toDeleteMailIds));
            yield return result.ActualCoroutine;
            if (result.ReturnValue == GameErrorCode.Success)
            {
                // The mail is removed by object, so the instance passed in must be the one held in
                // the list.
                Client.CurrentPlayer.Mails.Remove(toDeleteMail);
            }
            else
            {
                DebugTools.DebugLog.LogDebug("[DEBUG] CoDeleteMailToServer returned {0}.", result.ReturnValue);
            }
            yield return result.ReturnValue;
        }

        /// <summary>
        /// This method does not touch the mail list itself. GetAllMailAttachmentsCallback is what
        /// rebuilds it from a response.
        /// </summary>
        public IEnumerator CoGetAllMailAttachments()
        {
            var result = StartCoroutine<GameErrorCode>(Network.Mail.CoGetAllMailAttachments());
            yield return result.ActualCoroutine;
            if (result.ReturnValue == GameErrorCode.Success)
            {
                HasNotReadMail();
            }
            else
            {
                DebugTools.DebugLog.LogDebug("[DEBUG] CoGetAllMailAttachments returned {0}.", result.ReturnValue);
            }
            yield return result.ReturnValue;
        }

        /// <summary>
        /// Replaces the list first, then matches each received id against the fresh list. The
        /// response's Pokemon and equipment are passed to every matched mail, but the id checks
        /// mean only the first call adds them. Example: two received ids and three Pokemon give
        /// three Pokemon lines on the first mail and none on the second. A null or empty id list
        /// still replaces the list but grants nothing.
        /// </summary>
        internal void GetAllMailAttachmentsCallback(GetAllMailAttachmentsResponse response)
        {
            UpdateCurrentPlayerMailData(response.MailList);
            var gotAwardStrs = new List<string>();
            if (response.ReceivedMailIds != null && response.ReceivedMailIds.Count > 0)
            {
                foreach (var receivedId in response.ReceivedMailIds)
                {
                    foreach (var mail in Client.CurrentPlayer.Mails)
                    {
                        if (receivedId == mail.Id)
                        {
                            UpdateAttarchmentDataAndShowTips(mail, response.Pokemons, response.PlayerEquipments,
                                                             gotAwardStrs);
                        }
                    }
                }
            }
            if (gotAwardStrs.Count > 0)
            {
                StartCoroutine(CoShowGotStr(gotAwardStrs));
            }
        }

        /// <summary>
        /// Shows one green tip every 0.1 seconds, so five reward lines take about half a second to
        /// appear.
        /// </summary>
        private IEnumerator CoShowGotStr(IEnumerable<string> strings)
        {
            foreach (var text in strings)
            {
                UIManager.Instance.ShowAttributeChangeTipBox(text, Color.green);
                yield return new WaitForSeconds(0.1f);
            }
        }

        /// <summary>
        /// Walks the list backwards so each removal only shifts entries that have already been
        /// visited. Locally, it drops exactly the mails HasNotReadMail treats as done: collected
        /// attachment mails and read plain mails.
        /// </summary>
        public IEnumerator CoDeleteAllMails()
        {
            var result = StartCoroutine<GameErrorCode>(Network.Mail.CoDeleteAllMails());
            yield return result.ActualCoroutine;
            if (result.ReturnValue == GameErrorCode.Success)
            {
                for (var i = Client.CurrentPlayer.Mails.Count - 1; i >= 0; i--)
                {
                    if (Client.CurrentPlayer.Mails[i].HasAttachment)
                    {
                        if (Client.CurrentPlayer.Mails[i].HasGetAttachment)
                        {
                            Client.CurrentPlayer.Mails.Remove(Client.CurrentPlayer.Mails[i]);
                        }
                    }
                    else
                    {
                        if (Client.CurrentPlayer.Mails[i].HasRead)
                        {
                            Client.CurrentPlayer.Mails.Remove(Client.CurrentPlayer.Mails[i]);
                        }
                    }
                }
            }
            else
            {
                DebugTools.DebugLog.LogDebug("[DEBUG] {0}", result.ReturnValue); //"批量删除邮件时的错误."
            }
            yield return result.ReturnValue;
        }
    }
}
