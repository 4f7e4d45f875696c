using System;
using System.Collections;
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Networking
{
    /// <summary>
    /// Guild requests. Each callback first checks the packet header's StatusCode, not the
    /// NetworkRequestStatus argument, and then checks the game Result. Local state only changes
    /// when both succeed.
    /// </summary>
    public class GuildNetworking : NetworkingBase
    {
        public GuildNetworking() : base() { }

        /// <summary>
        /// The test hook supplies no fake data. It returns default, which is null when the response
        /// body type is a class.
        /// </summary>
        protected override TResponseBody GetFakeResponseBodyForTest<TResponseBody>(CommandCodes command, PacketBodyBase requestPacketBody)
        {
            return default(TResponseBody);
        }

        #region Change

        /// <summary>
        /// Coroutine for buy item in guild shop
        /// </summary>
        /// <param name="itemId">Item Id</param>
        /// <returns>Coroutine</returns>
        public IEnumerator CoBuy(string itemId)
        {
           
            yield return StartCoroutine(CoSendRequest<BuyGuildShop>(CommandCodes.BuyGuildShop,
                new SimpleStringRequest { Name = itemId },
                BuyCallback));

            yield return LastGameErrorCodeByCommand[CommandCodes.BuyGuildShop];
        }

        /// <summary>
        /// Call back for buy item in guild shop
        /// </summary>
        /// <param name="status">Network request status</param>
        /// <param name="header">Packet header</param>
        /// <param name="response">Response body</param>
        void BuyCallback(NetworkRequestStatus status, IPacketHeader header, BuyGuildShop response)
        {
            // A header failure is dropped silently. A game failure is only written to the debug
            // log, and the player's state stays as it was.
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result != GameErrorCode.Success)
                {
                    DebugTools.DebugLog.LogDebug("[DEBUG] Buy returned :{0}", response.Result);
                }
                else
                {
                    // AddPokemons is enumerated directly, so a null list throws; an empty list
                    // adds nothing. The contribution is then set only after every pokemon is
                    // added.
                    foreach (var newPokemon in response.AddPokemons)
                    {
                        Client.CurrentPlayer.PokemonInventory.AddPokemon(newPokemon.Id, Entities.Pokemon.FromServer(newPokemon));
                    }

                    // The balance is replaced with the server's value, not decreased locally, so
                    // client and server cannot drift apart.
                    Client.CurrentPlayer.GuildContribution = response.Contribution;


                }
            }
        }

        /// <summary>
        /// Coroutine for edit the guild announcement
        /// </summary>
        /// <param name="text">Announcement text</param>
        /// <returns>Coroutine</returns>
        public IEnumerator CoEditAnnouncement(string text)
        {
           
            yield return StartCoroutine(CoSendRequest<ErrorCodeResponse>(CommandCodes.EditGuildAnnouncement,
                new SimpleStringRequest { Name = text },
                EditAnnouncementCallback));

            yield return LastGameErrorCodeByCommand[CommandCodes.EditGuildAnnouncement];
        }

        /// <summary>
        /// Call back for edit the guild announcement
        /// </summary>
        /// <param name="status">Network request status</param>
        /// <param name="header">Packet header</param>
        /// <param name="response">Response body</param>
        void EditAnnouncementCallback(NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
        {
            // Only the success path notifies GuildLogic. On a failed edit the announcement shown
            // stays as before.
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result != GameErrorCode.Success)
                {
                    DebugTools.DebugLog.LogDebug("[DEBUG] EditAnnouncement returned :{0}", response.Result);
                }
                else
                    Game.GuildLogic.AnnouncementChanged();
            }
        }

        /// <summary>
        /// Coroutine for edit the join limit
        /// </summary>
        /// <param name="limit">Join limit</param>
        /// <returns>Coroutine</returns>
        public IEnumerator CoSetFightPointLimit(uint limit)
        {
            
            // The limit travels as SimpleUInt32Request.Number, so it cannot be negative and can be
            // at most uint.MaxValue.
            yield return StartCoroutine(CoSendRequest<ErrorCodeResponse>(CommandCodes.SetFightPointLimit,
                new SimpleUInt32Request { Number = limit },
                SetFightPointLimitCallback));

            yield return LastGameErrorCodeByCommand[CommandCodes.SetFightPointLimit];
        }

        /// <summary>
        /// Call back for edit the join limit
        /// </summary>
        /// <param name="status">Network request status</param>
        /// <param name="header">Packet header</param>
        /// <param name="response">Response body</param>
        void SetFightPointLimitCallback(NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result != GameErrorCode.Success)
                {
                    DebugTools.DebugLog.LogDebug("[DEBUG] EditAnnouncement returned :{0}", response.Result);
                }
                else
                    Game.GuildLogic.JoinLimitChanged();
            }
        }

        #endregion

        #region management

        /// <summary>
        /// Coroutine for quit the guild
        /// </summary>
        /// <returns>Coroutine</returns>
        public IEnumerator CoQuit()
        {

            yield return StartCoroutine(CoSendRequest<ErrorCodeResponse>(CommandCodes.QuitGuild,
                new EmptyRequest(),
                QuitCallback));

            yield return LastGameErrorCodeByCommand[CommandCodes.QuitGuild];
        }


        /// <summary>
        /// Call back for quit the guild
        /// </summary>
        /// <param name="status">Network request status</param>
        /// <param name="header">Packet header</param>
        /// <param name="response">Response body</param>
        void QuitCallback(NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
        {
            // QuitGuildCallback runs only after the server accepts the quit, so local guild state
            // is cleared only once the player has really left.
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result != GameErrorCode.Success)
                {
                    DebugTools.DebugLog.LogDebug("[DEBUG] Quit returned :{0}", response.Result);
                }
                else
                    Game.GuildLogic.QuitGuildCallback();
            }
        }

        /// <summary>
        /// Coroutine for change president
        /// </summary>
        /// <param name="newPresidentId">New president id</param>
        /// <returns>Coroutine</returns>
        public IEnumerator CoChangePresident(Guid newPresidentId)
        {
            
            // Changing the president shares ManagePrivilegeCallback with title changes. Both end
            // in ConfirmPositionChange, and the debug log labels both as ManagePrivilege.
            yield return StartCoroutine(CoSendRequest<ErrorCodeResponse>(CommandCodes.ChangePresident,
                new SimpleGuidRequest { Id = newPresidentId },
                ManagePrivilegeCallback));

            yield return LastGameErrorCodeByCommand[CommandCodes.ChangePresident];
        }
        /// <summary>
        /// Coroutine for change member title
        /// </summary>
        /// <param name="id">Member id</param>
        /// <param name="op">Title</param>
        /// <returns>Coroutine</returns>
        public IEnumerator CoManagePrivilege(Guid id, ChangeTitleOfGuildMember op)
        {
          
            // The member id and the title operation go in one request, so each call changes the
            // title of exactly one member.
            yield return StartCoroutine(CoSendRequest<ErrorCodeResponse>(CommandCodes.ManagePrivilege,
                new ChangePostTitleRequest{ Id=id, PostOperation = op},
                ManagePrivilegeCallback));

            yield return LastGameErrorCodeByCommand[CommandCodes.ManagePrivilege];
        }

        /// <summary>
        /// Call back for change member title or the president
        /// </summary>
        /// <param name="status">Network request status</param>
        /// <param name="header">Packet header</param>
        /// <param name="response">Response body</param>
        void ManagePrivilegeCallback(NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result != GameErrorCode.Success)
                {
                    DebugTools.DebugLog.LogDebug("[DEBUG] ManagePrivilege returned :{0}", response.Result);
                }
                else
                    Game.GuildLogic.ConfirmPositionChange();
            }
                
        }


        /// <summary>
        /// Coroutine for kick members
        /// </summary>
        /// <param name="ids">kicked member id list</param>
        /// <returns>Coroutine</returns>
        public IEnumerator CoKickMember(List<Guid> ids)
        {
            
            // All ids go out in a single request, and there is a single result for the whole list.
            // The callback cannot tell which members failed.
            yield return StartCoroutine(CoSendRequest<ErrorCodeResponse>(CommandCodes.KickMember,
                new SimpleGuidListRequest { Ids = ids },
                KickMemberCallback));

            yield return LastGameErrorCodeByCommand[CommandCodes.KickMember];
        }

        /// <summary>
        /// Call back for kick members
        /// </summary>
        /// <param name="status">Network request status</param>
        /// <param name="header">Packet header</param>
        /// <param name="response">Response body</param>
        void KickMemberCallback(NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result != GameErrorCode.Success)
                {
                    DebugTools.DebugLog.LogDebug("[DEBUG] Kick member list returned :{0}", response.Result);
                }
                else
                    Game.GuildLogic.KickMembers();
            }
        }

        /// <summary>
        /// Coroutine for refresh the member list
        /// </summary>
        /// <returns>Coroutine</returns>
        public IEnumerator CoGetMemberList()
        {
            
            yield return StartCoroutine(CoSendRequest<ViewGuildMembersResponse>(CommandCodes.GetMemberList,
                new EmptyRequest(),
                GetMemberListCallback));

            yield return LastGameErrorCodeByCommand[CommandCodes.GetMemberList];
        }

        /// <summary>
        /// Call back for refresh the member list
        /// </summary>
        /// <param name="status">Network request status</param>
        /// <param name="header">Packet header</param>
        /// <param name="response">Response body</param>
        void GetMemberListCallback(NetworkRequestStatus status, IPacketHeader header, ViewGuildMembersResponse response)
        {
            // Members, president id and vice-president ids are passed together. GuildLogic
            // receives them only from one successful response, never piecemeal.
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result != GameErrorCode.Success)
                {
                    DebugTools.DebugLog.LogDebug("[DEBUG] Get member list returned :{0}", response.Result);
                }
                else
                    Game.GuildLogic.SetMembers(response.Memebers, response.PresidentId, response.VicePresisdentIds);
            }
        }
        #endregion

        #region donation
        /// <summary>
        /// Coroutine for guild donate
        /// </summary>
        /// <returns>Coroutine</returns>
        public IEnumerator CoDonate()
        {
            yield return StartCoroutine(CoSendRequest<GuildDonationResponse>(CommandCodes.GuildDonation,
                new EmptyRequest(),
                DonateCallback));

            yield return LastGameErrorCodeByCommand[CommandCodes.GuildDonation];
        }


        /// <summary>
        /// Call back for guild donate
        /// </summary>
        /// <param name="status">Network request status</param>
        /// <param name="header">Packet header</param>
        /// <param name="response">Response body</param>
        void DonateCallback(NetworkRequestStatus status, IPacketHeader header, GuildDonationResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result != GameErrorCode.Success)
                {
                    DebugTools.DebugLog.LogDebug("[DEBUG] Donate returned :{0}", response.Result);
                }
                else
                {
                    // Every value is copied from the server rather than computed. The personal and
                    // guild totals are set before OnDonationChanged, so listeners see the new
                    // totals along with the added amounts.
                    Client.CurrentPlayer.HasDonatedCountToday = response.HasDonatedCountToday;
                    Client.CurrentPlayer.LastDonationTime = response.LastDonationTime;
                    Client.CurrentPlayer.GuildContribution = response.Contribution;
                    Game.GuildLogic.MyGuild.TotalContribution = response.TotalContribution;

                    Game.GuildLogic.OnDonationChanged(response.AddContribution, response.AddTotalContribution);
                }
            }
        }

        /// <summary>
        /// Coroutine for guild check in
        /// </summary>
        /// <returns>Coroutine</returns>
        public IEnumerator CoCheckIn()
        {
            yield return StartCoroutine(CoSendRequest<GuildCheckInResponse>(CommandCodes.GuildCheckIn,
                new EmptyRequest(),
                CheckInCallback));

            yield return LastGameErrorCodeByCommand[CommandCodes.GuildCheckIn];
        }

        /// <summary>
        /// Call back for guild check in
        /// </summary>
        /// <param name="status">Network request status</param>
        /// <param name="header">Packet header</param>
        /// <param name="response">Response body</param>
        void CheckInCallback(NetworkRequestStatus status, IPacketHeader header, GuildCheckInResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result != GameErrorCode.Success)
                {
                    DebugTools.DebugLog.LogDebug("[DEBUG] Guild CheckIn returned :{0}", response.Result);
                }
                else
                {
                    // Check-in also overwrites the guild Level, which donation does not. Totals
                    // and level are set before the change notification.
                    Client.CurrentPlayer.LastGuildCheckInTime = response.LastCheckInTime;
                    Client.CurrentPlayer.GuildContribution = response.Contribution;
                    Game.GuildLogic.MyGuild.TotalContribution = response.TotalContribution;
                    Game.GuildLogic.MyGuild.Level = response.Level;

                    Game.GuildLogic.OnDonationChanged(response.AddContribution, response.AddTotalContribution);
                }
            }
        }
        #endregion

        #region guild search and set

        /// <summary>
        /// Coroutine for apply for join the guild
        /// </summary>
        /// <param name="id">Target guild Id</param>
        /// <returns>Coroutine</returns>
        public IEnumerator CoJoinGuild(Guid id)
        {
            yield return StartCoroutine(CoSendRequest<SimpleGuildResponse>(CommandCodes.JoinGuild,
                new SimpleGuidRequest { Id = id },
                JoinGuildCallback));

            yield return LastGameErrorCodeByCommand[CommandCodes.JoinGuild];

        }


        /// <summary>
        /// Coroutine for get info when login
        /// </summary>
        /// <returns>Coroutine</returns>
        public IEnumerator CoGetMyGuildBasicInfo()
        {
            

            // Used at login. The response says whether the player has a guild at all, and HasGuild
            // is passed on as is.
            yield return StartCoroutine(CoSendRequest<EnterGuildResponse>(CommandCodes.EnterGuild,
                new EmptyRequest(),
                EnterGuildCallback));

            yield return LastGameErrorCodeByCommand[CommandCodes.EnterGuild];
        }

        /// <summary>
        /// Call back for get info when login
        /// </summary>
        /// <param name="status">Network request status</param>
        /// <param name="header">Packet header</param>
        /// <param name="response">Response body</param>
        void EnterGuildCallback(NetworkRequestStatus status, IPacketHeader header, EnterGuildResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result != GameErrorCode.Success)
                {
                    DebugTools.DebugLog.LogDebug("[DEBUG] Enter guild returned :{0}", response.Result);
                }
                else
                    Game.GuildLogic.UpdateMyGuildInfo(response.HasGuild, response.GuildEntity);
            }

        }

        /// <summary>
        /// Coroutine for search a guild by id and join it
        /// </summary>
        /// <param name="id">Target guild Id</param>
        /// <returns>Coroutine</returns>
        public IEnumerator CoSearchAndJoinGuild(ulong id)
        {
            // A search by numeric id is handled by JoinGuildCallback. A successful search
            // therefore updates my guild info with hasGuild true, exactly as a join does.
            yield return StartCoroutine(CoSendRequest<SimpleGuildResponse>(CommandCodes.IdSearchGuild,
                new SimpleUlongIdRequest { Id = id },
                JoinGuildCallback));

            yield return LastGameErrorCodeByCommand[CommandCodes.IdSearchGuild];

        }
        /// <summary>
        /// Call back for join guild
        /// </summary>
        /// <param name="status">Network request status</param>
        /// <param name="header">Packet header</param>
        /// <param name="response">Response body</param>
        void JoinGuildCallback(NetworkRequestStatus status, IPacketHeader header, SimpleGuildResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                // Unlike most callbacks in this class, a failed Result returns without writing a
                // debug log.
                if (response.Result != GameErrorCode.Success)
                    return;

                // HasGuild is forced to true here, because a successful join or search response is
                // taken to mean membership.
                Game.GuildLogic.UpdateMyGuildInfo(true, response.GuildEntity);
            }
        }

        /// <summary>
        /// Coroutine for create guild
        /// </summary>
        /// <param name="guildName">The created guild name</param>
        /// <returns>Coroutine</returns>
        public IEnumerator CoCreateGuild(string guildName)
        {

            yield return StartCoroutine(CoSendRequest<CreateGuildResponse>(CommandCodes.CreateGuild,
                new SimpleStringRequest { Name = guildName },
                CreateGuildCallback));

            yield return LastGameErrorCodeByCommand[CommandCodes.CreateGuild];
        }

        /// <summary>
        /// Call back for create guild
        /// </summary>
        /// <param name="status">Network request status</param>
        /// <param name="header">Packet header</param>
        /// <param name="response">Response body</param>
        void CreateGuildCallback(NetworkRequestStatus status, IPacketHeader header, CreateGuildResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result != GameErrorCode.Success)
                    return;

                // A newly created guild is treated as the player's own guild right away, with no
                // extra EnterGuild round trip.
                Game.GuildLogic.UpdateMyGuildInfo(true, response.GuildEntity);
            }
        }

        /// <summary>
        /// Coroutine for get the recommended guild
        /// </summary>
        /// <returns>Coroutine</returns>
        public IEnumerator CoGetRecommendGuilds()
        {
            yield return StartCoroutine(CoSendRequest<GetRecommendGuildsResponse>(CommandCodes.GetRecommendGuilds,
                new EmptyRequest(),
                GetRecommendGuildsCallback));

            yield return LastGameErrorCodeByCommand[CommandCodes.GetRecommendGuilds];
        }

        /// <summary>
        /// Call back for get recommended guild
        /// </summary>
        /// <param name="status">Network request status</param>
        /// <param name="header">Packet header</param>
        /// <param name="response">Response body</param>
        void GetRecommendGuildsCallback(NetworkRequestStatus status, IPacketHeader header, GetRecommendGuildsResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                // On failure GuildLogic is not called, so any previous recommendation list stays
                // as it was.
                if (response.Result != GameErrorCode.Success)
                    return;

                Game.GuildLogic.GetRecommendGuildsCallback(response.RecommendGuildEntities);
            }
        }
        #endregion 
    }
}
