/*
 * Client-side guild logic that checks each guild action against the cached player, member list and
 * guild templates, then runs a coroutine that calls the network layer and passes its GameErrorCode
 * to the caller's callback. Several actions first stage pending state (announcement, join limit,
 * kicked ids, position changes), and the internal methods AnnouncementChanged, JoinLimitChanged,
 * KickMembers and ConfirmPositionChange later apply that staged state to the cached guild and
 * member list. The member list comes from SetMembers and is dropped when the UI closes or the
 * player leaves, so member-based checks need it loaded first. Level templates are loaded lazily
 * into a static dictionary shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;
using System.Collections;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations
{
    public class GuildOperations : OperationsBase
	{
		/// <summary>
		/// Level-keyed template cache, null until PrepareTemplates first runs, then reused by all
		/// instances.
		/// </summary>
		private static Dictionary<byte, GuildTemplate> _guildTepTemplatesByLevel;
		private IGuildEntity _myGuildInfo;
		private readonly List<Guild> _recommendGuilds = new List<Guild>();
		private GuildMembers _members;
		/// <summary>
		/// Position changes staged before a request; ConfirmPositionChange applies and clears them,
		/// and a failed request removes its own entries.
		/// </summary>
		private List<KeyValuePairClass<Guid, Positions>> _positionChangingMembers = new List<KeyValuePairClass<Guid, Positions>>();
		/// <summary>
		/// Holds the latest donation result until GetLastDonationChangeResult reads it once.
		/// </summary>
		private DonationChangedResult _lastCheckInResult;
		/// <summary>
		/// Holds the caller's list by reference, not a copy, so KickMembers removes whatever that
		/// list contains when it runs.
		/// </summary>
		private List<Guid> _kickingMembers;
		/// <summary>
		/// Staged by ChangeJoinPrerequsite and copied into the cached guild by JoinLimitChanged.
		/// </summary>
		private uint _newLimit;
		/// <summary>
		/// Staged by EditAnnouncement and copied into the cached guild's Title by
		/// AnnouncementChanged.
		/// </summary>
		private string _newAnnouncement;
		public GuildOperations() : base() { }
		public IGuildEntity MyGuild { get { return _myGuildInfo; } }
		/// <summary>
		/// Bag space is checked before contribution, so a full bag (for example 50 Pokemon in 50
		/// cells) reports PokemonBagFull even when contribution is also short.
		/// </summary>
		public void Buy(string itemId, Action<GameErrorCode> callback)
		{
			var tp = TemplateManager.Instance.FindTemplateFromCache<GuildShopTemplate>(itemId);
			if (Client.CurrentPlayer.PokemonInventory.Pokemons.Count >= Client.CurrentPlayer.PokemonInventory.PokemonBagCellCount)
			{
				callback(GameErrorCode.PokemonBagFull);
				return;
			}
			if (Client.CurrentPlayer.GuildContribution < tp.Contribution)
			{
				callback(GameErrorCode.NotEnoughGuildContribution);
				return;
			}
			StartCoroutine(CoBuy(itemId, callback));
		}
		/// <summary>
		/// Starts the network coroutine, waits for it to finish and hands its return value to the
		/// callback; the other Co methods follow the same pattern.
		/// </summary>
		IEnumerator CoBuy(string itemId, Action<GameErrorCode> callback)
		{
			var co = StartCoroutine<GameErrorCode>(Network.Guild.CoBuy(itemId));
			yield return co.ActualCoroutine;
			callback(co.ReturnValue);
		}
		public IEnumerable<GuildShopTemplate> GetShopItems()
        {
			return TemplateManager.Instance.FindTemplateFromCache<GuildShopTemplate>();
        }

		/// <summary>
		/// Only the president passes; the text is staged before the request, and it stays staged
		/// whatever the request returns.
		/// </summary>
		public void EditAnnouncement(string text, Action<GameErrorCode> callback)
		{
			if (MyGuild.PresidentId != Client.CurrentPlayer.Id)
			{
				callback(GameErrorCode.NotSufficientGuildPrivilege);
				return;
			}
			_newAnnouncement = text;
			StartCoroutine(CoEditAnnouncement(text, callback));
		}

		/// <summary>
		/// Same president check as EditAnnouncement; the fight point limit is staged for
		/// JoinLimitChanged.
		/// </summary>
		public void ChangeJoinPrerequsite(uint fightPoint, Action<GameErrorCode> callback)
		{
			if (MyGuild.PresidentId != Client.CurrentPlayer.Id)
			{
				callback(GameErrorCode.NotSufficientGuildPrivilege);
				return;
			}
			_newLimit = fightPoint;
			StartCoroutine(CoChangeJoinPrerequsite(fightPoint, callback));
		}

		IEnumerator CoEditAnnouncement(string text, Action<GameErrorCode> callback)
		{
			var co = StartCoroutine<GameErrorCode>(Network.Guild.CoEditAnnouncement(text));
			yield return co.ActualCoroutine;
			callback(co.ReturnValue);
		}

		IEnumerator CoChangeJoinPrerequsite(uint limit, Action<GameErrorCode> callback)
		{
			var co = StartCoroutine<GameErrorCode>(Network.Guild.CoSetFightPointLimit(limit));
			yield return co.ActualCoroutine;
			callback(co.ReturnValue);
		}

		/// <summary>
		/// Copies whatever announcement was last staged, so it relies on EditAnnouncement having
		/// run first.
		/// </summary>
		internal void AnnouncementChanged()
		{
			_myGuildInfo.Title = _newAnnouncement;
		}

		internal void JoinLimitChanged()
		{
			_myGuildInfo.JoinInFightPointLimit = _newLimit;
		}

		/// <summary>
		/// A president may quit only as the sole member: with 3 members the result is
		/// GuildPresidentCantQuit, with 1 the request goes ahead. Needs the member list from
		/// SetMembers.
		/// </summary>
		public void QuitGuild(Action<GameErrorCode> callback)
		{
			if (_members.President.Id == Client.CurrentPlayer.Id && _members.Members.Count > 1)
			{
				callback(GameErrorCode.GuildPresidentCantQuit);
				return;
			}
			StartCoroutine(CoQuitGuild(callback));
		}

		IEnumerator CoQuitGuild(Action<GameErrorCode> callback)
		{
			var co = StartCoroutine<GameErrorCode>(Network.Guild.CoQuit());
			yield return co.ActualCoroutine;
			callback(co.ReturnValue);
		}

		/// <summary>
		/// Passing false clears both the cached guild and the member list.
		/// </summary>
		internal void QuitGuildCallback()
		{
			UpdateMyGuildInfo(false, null);
		}

		/// <summary>
		/// MemberCount drops once per staged id, so kicking 3 ids lowers it by 3.
		/// </summary>
		internal void KickMembers()
		{
			foreach (var id in _kickingMembers)
			{
				_members.RemoveMember(id);
				_myGuildInfo.MemberCount -= 1;
			}
		}

		/// <summary>
		/// The member list is updated first; then the first staged President entry, if any, becomes
		/// the cached guild's PresidentId. Clearing the list afterwards keeps the next request from
		/// reapplying old changes.
		/// </summary>
		internal void ConfirmPositionChange()
		{
			_members.ChangePosition(_positionChangingMembers);
			foreach (var kv in _positionChangingMembers)
			{
				if (kv.Value == Positions.President)
				{
					_myGuildInfo.PresidentId = kv.Key;
					break;
				}
			}
			_positionChangingMembers.Clear();
		}

		internal void SetMembers(List<BasePlayerEntity> members, Guid president, List<Guid> vicePresidents)
		{
			_members = new GuildMembers(members, president, vicePresidents);
		}

		/// <summary>
		/// Cost comes from the template for the guild's current level; the indexer throws
		/// KeyNotFoundException if no template has that level.
		/// </summary>
		public uint GetDonateConsume()
		{
			PrepareTemplates();
			var tp = _guildTepTemplatesByLevel[MyGuild.Level];
			return tp.DonationConsumeRealmoney;
		}

		public uint GetDonatePointCountByDonation()
		{
			PrepareTemplates();
			var tp = _guildTepTemplatesByLevel[MyGuild.Level];
			return tp.DonationAwardPlayerContribution;
		}

		/// <summary>
		/// On a new server day the full VIP allowance is left; otherwise today's donations are
		/// subtracted, for example allowance 5 with 2 done today leaves 3.
		/// </summary>
		public int GetDailyDonationCountLeft()
		{
			var vipTep = Player.FindVipTemplateByVipLevel(Client.CurrentPlayer.VipLevel);

			if (Client.CurrentPlayer.LastDonationTime.Date != Game.ServerTimerLogic.GetCaculatedServerTime().Date)
			{
				return vipTep.GuildDonationCount;
			}
			else
			{
				return vipTep.GuildDonationCount - Client.CurrentPlayer.HasDonatedCountToday;
			}
		}
		/// <summary>
		/// Stages two changes: the target becomes president and the current player becomes a plain
		/// member, in that order, which ChangePosition relies on.
		/// </summary>
		public void ChangePresident(Guid id, Action<GameErrorCode> callback)
		{
			if (_members.President.Id == id)
			{
				callback(GameErrorCode.NotSufficientGuildPrivilege);
				return;
			}
			if (!_members.MemberIds.Contains(id))
			{
				callback(GameErrorCode.PlayerNotExist);
				return;
			}
			_positionChangingMembers.Add(new KeyValuePairClass<Guid, Positions>(id, Positions.President));
			_positionChangingMembers.Add(new KeyValuePairClass<Guid, Positions>(Client.CurrentPlayer.Id, Positions.Member));
			StartCoroutine(CoChangePresident(id, callback));
		}

		/// <summary>
		/// On failure both staged entries are removed so a later ConfirmPositionChange cannot apply
		/// them.
		/// </summary>
		IEnumerator CoChangePresident(Guid id, Action<GameErrorCode> callback)
		{
			var co = StartCoroutine<GameErrorCode>(Network.Guild.CoChangePresident(id));
			yield return co.ActualCoroutine;
			if (co.ReturnValue != GameErrorCode.Success) _positionChangingMembers.RemoveAll(kv => kv.Key == id || kv.Key == Client.CurrentPlayer.Id);
			callback(co.ReturnValue);
		}

		public void Donate(Action<GameErrorCode> callback)
		{
			GameErrorCode err;
			if (!CheckDonateConditions(out err))
			{
				callback(err);
				return;
			}

			StartCoroutine(CoDonate(callback));
		}

		/// <summary>
		/// Money is checked before the daily limit, so a player short on both gets
		/// NotEnoughRealMoney.
		/// </summary>
		bool CheckDonateConditions(out GameErrorCode err)
		{
			err = GameErrorCode.Success;
			if (Client.CurrentPlayer.RealMoney < GetDonateConsume())
			{
				err = GameErrorCode.NotEnoughRealMoney;
				return false;
			}

			if (GetDailyDonationCountLeft() <= 0)
			{
				err = GameErrorCode.TodayDonationLimitReached;
				return false;
			}

			return true;
		}

		/// <summary>
		/// The callback runs before the NoGuild event is raised.
		/// </summary>
		IEnumerator CoDonate(Action<GameErrorCode> callback)
		{
			var co = StartCoroutine<GameErrorCode>(Network.Guild.CoDonate());
			yield return co.ActualCoroutine;
			callback(co.ReturnValue);

			if (co.ReturnValue == GameErrorCode.NoGuild)
			{
				LogicEventHolder.OnMyGuildNotExistAnymore();
			}
		}

		/// <summary>
		/// The operation comes from the target's current role, not from isPromote; the checks make
		/// them agree, for example a vice president with isPromote false yields Demote and stages
		/// Member.
		/// </summary>
		public void ManagePrivilege(Guid id, bool isPromote, Action<GameErrorCode> callback)
		{
			GameErrorCode err;
			if (!CheckManagePrivilegeConditions(id, isPromote, out err))
			{
				callback(err);
				return;
			}

			var op = _members.VicePresidentIds.Contains(id) ? ChangeTitleOfGuildMember.Demote : ChangeTitleOfGuildMember.Promote;
			_positionChangingMembers.Add(new KeyValuePairClass<Guid, Positions>(id, op == ChangeTitleOfGuildMember.Demote ? Positions.Member : Positions.VicePresident));
			StartCoroutine(CoManagePrivilege(id, op, callback));
		}

		/// <summary>
		/// A failure removes only this target's staged entries.
		/// </summary>
		IEnumerator CoManagePrivilege(Guid id, ChangeTitleOfGuildMember op, Action<GameErrorCode> callback)
		{
			var co = StartCoroutine<GameErrorCode>(Network.Guild.CoManagePrivilege(id, op));
			yield return co.ActualCoroutine;
			if (co.ReturnValue != GameErrorCode.Success) _positionChangingMembers.RemoveAll(kv => kv.Key == id);
			callback(co.ReturnValue);
		}

		public bool CanKickPlayer()
		{
			return Client.CurrentPlayer.Id == _members.President.Id || _members.VicePresidentIds.Contains(Client.CurrentPlayer.Id);
		}

		/// <summary>
		/// Reads the president from the cached guild rather than from the member list.
		/// </summary>
		public bool CanManagePosition()
		{
			return Client.CurrentPlayer.Id == MyGuild.PresidentId;
		}
		/// <summary>
		/// Reuses the kick rules with a single-element list and discards the error code.
		/// </summary>
		public bool CanPlayerBeKicked(Guid id)
		{
			GameErrorCode err;
			List<Guid> kickingMembers = new List<Guid>() { id };
			return CheckKickConditions(kickingMembers, out err);
		}

		public bool CanPlayerBePromoted(Guid id)
		{
			GameErrorCode err;
			return CheckManagePrivilegeConditions(id, true, out err);
		}

		public bool CanPlayerBeRevoked(Guid id)
		{
			GameErrorCode err;
			return CheckManagePrivilegeConditions(id, false, out err);
		}

		/// <summary>
		/// Checks run in order: target is president, target not a member, caller not president,
		/// then role rules. With two vice presidents already, promoting a third gives
		/// GuildVicePresidentCountReachesLimit; revoking a non-vice-president gives
		/// PlayerNotVicePresident.
		/// </summary>
		bool CheckManagePrivilegeConditions(Guid id, bool isPromote, out GameErrorCode err)
		{
			err = GameErrorCode.Success;
			if (_members.President.Id == id)
			{
				err = GameErrorCode.NotSufficientGuildPrivilege;
				return false;
			}
			if (!_members.MemberIds.Contains(id))
			{
				err = GameErrorCode.PlayerNotExist;
				return false;
			}
			if (_members.President.Id != Client.CurrentPlayer.Id)
			{
				err = GameErrorCode.NotSufficientGuildPrivilege;
				return false;
			}
			if (_members.VicePresidentIds.Contains(id))
			{
				if (isPromote)
				{
					err = GameErrorCode.NotSufficientGuildPrivilege;
					return false;
				}
			}
			else
			{
				if (isPromote)
				{
					if (_members.VicePresidentIds.Count >= 2)
					{
						err = GameErrorCode.GuildVicePresidentCountReachesLimit;
						return false;
					}
				}
				else
				{
					err = GameErrorCode.PlayerNotVicePresident;
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Starts the member-list request; the callback runs before any NoGuild event.
		/// </summary>
		public void GetMembers(Action<GameErrorCode> callback)
		{
			StartCoroutine(CoGetMembers(callback));
		}
		IEnumerator CoGetMembers(Action<GameErrorCode> callback)
		{
			var co = StartCoroutine<GameErrorCode>(Network.Guild.CoGetMemberList());
			yield return co.ActualCoroutine;
			callback(co.ReturnValue);
			if (co.ReturnValue == GameErrorCode.NoGuild)
			{
				LogicEventHolder.OnMyGuildNotExistAnymore();
			}
		}

		/// <summary>
		/// Only the list reference is stored for KickMembers, after the checks pass.
		/// </summary>
		public void KickMember(List<Guid> kickIds, Action<GameErrorCode> callback)
		{
			GameErrorCode err;
			if (!CheckKickConditions(kickIds, out err))
			{
				callback(err);
				return;
			}
			_kickingMembers = kickIds;
			StartCoroutine(CoKick(kickIds, callback));
		}

		IEnumerator CoKick(List<Guid> kickIds, Action<GameErrorCode> callback)
		{
			var co = StartCoroutine<GameErrorCode>(Network.Guild.CoKickMember(kickIds));
			yield return co.ActualCoroutine;
			callback(co.ReturnValue);
			if (co.ReturnValue == GameErrorCode.NoGuild)
			{
				LogicEventHolder.OnMyGuildNotExistAnymore();
			}
		}

		/// <summary>
		/// After this, member-based checks need the list loaded again.
		/// </summary>
		public void OnGuildUIClosed()
		{
			_members = null;
		}

		public GuildMembers GetGuildMembers()
		{
			return _members;
		}

		/// <summary>
		/// Read-once: returns the stored result and clears it, so a second call returns null.
		/// </summary>
		public DonationChangedResult GetLastDonationChangeResult()
		{
			var ret = _lastCheckInResult;
			_lastCheckInResult = null;
			return ret;
		}

		/// <summary>
		/// Overwrites any result not yet read.
		/// </summary>
		internal void OnDonationChanged(ulong myContributeAddend, ulong guildContributeAddend)
		{
			_lastCheckInResult = new DonationChangedResult() { GuildContributeAddend = guildContributeAddend, MyContributeAddend = myContributeAddend };
		}

		public void CheckIn(Action<GameErrorCode> callback)
		{
			GameErrorCode err;
			if (!CheckCheckInConditions(out err))
			{
				callback(err);
				return;
			}

			StartCoroutine(CoCheckIn(callback));
		}

		IEnumerator CoCheckIn(Action<GameErrorCode> callback)
		{
			var co = StartCoroutine<GameErrorCode>(Network.Guild.CoCheckIn());
			yield return co.ActualCoroutine;
			callback(co.ReturnValue);
			if (co.ReturnValue == GameErrorCode.NoGuild)
			{
				LogicEventHolder.OnMyGuildNotExistAnymore();
			}
		}

		/// <summary>
		/// Any listed id equal to the president fails, whoever the caller is. An empty list passes
		/// for a president or vice president.
		/// </summary>
		bool CheckKickConditions(List<Guid> kickingIds, out GameErrorCode err)
		{
			err = GameErrorCode.Success;

			// GuildPresident can't be kicked.
			if (kickingIds.Contains(_members.President.Id))
			{
				err = GameErrorCode.NotSufficientGuildPrivilege;
				return false;
			}

			// President can kick anyone. Vice presidents can kick his/her subordinates. Normal member cannot kick anyone.
			if (_members.President.Id == Client.CurrentPlayer.Id) return true;

			if (_members.VicePresidentIds.Contains(Client.CurrentPlayer.Id))
			{
				// A vice president is refused if any listed id is a vice president, including
				// their own id.
				foreach (var id in kickingIds)
				{
					if (_members.VicePresidentIds.Contains(id))
					{
						err =GameErrorCode.NotSufficientGuildPrivilege;
						return false;
					}
				}
				return true;
			}
			err = GameErrorCode.NotSufficientGuildPrivilege;
			return false;
		}

		/// <summary>
		/// Allows one check-in per server calendar day, comparing only the date parts.
		/// </summary>
		public bool CheckCheckInConditions(out GameErrorCode err)
		{
			err = GameErrorCode.Success;
			if (Client.CurrentPlayer.LastGuildCheckInTime.Date == GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime().Date)
			{
				err = GameErrorCode.CheckedInAlready;
				return false;
			}
			return true;
		}

		public void CreateGuild(string guildName, Action<GameErrorCode> callback)
		{
			GameErrorCode err;
			if (!CheckCreateGuildConditions(guildName, out err))
			{
				callback(err);
				return;
			}

			StartCoroutine(CoCreateGuild(guildName, callback));
		}
        /// <summary>
        /// Public so callers can yield on it directly.
        /// </summary>
        public IEnumerator CoGetGuildInfo(Action<GameErrorCode> callback)
        {
			var co = StartCoroutine<GameErrorCode>(Network.Guild.CoGetMyGuildBasicInfo());
            yield return co.ActualCoroutine;
            callback(co.ReturnValue);
        }
        public void JoinGuild(Guid guildId, Action<GameErrorCode> callback)
		{
			GameErrorCode err;
			if (!CheckJoinGuildConditions(out err))
			{
				callback(err);
				return;
			}

			StartCoroutine(CoJoinGuild(guildId, callback));
		}

		IEnumerator CoJoinGuild(Guid guildId, Action<GameErrorCode> callback)
		{
			var co = StartCoroutine<GameErrorCode>(Network.Guild.CoJoinGuild(guildId));
			yield return co.ActualCoroutine;
			callback(co.ReturnValue);
		}

		/// <summary>
		/// Same join checks as JoinGuild, but the guild is given by its numeric id.
		/// </summary>
		public void SearchAndJoinGuild(UInt64 guildId, Action<GameErrorCode> callback)
		{
			GameErrorCode err;
			if (!CheckJoinGuildConditions(out err))
			{
				callback(err);
				return;
			}

			StartCoroutine(CoSearchAndJoinGuild(guildId, callback));
		}

		IEnumerator CoSearchAndJoinGuild(UInt64 guildId, Action<GameErrorCode> callback)
		{
			var co = StartCoroutine<GameErrorCode>(Network.Guild.CoSearchAndJoinGuild(guildId));
			yield return co.ActualCoroutine;
			callback(co.ReturnValue);
		}

		/// <summary>
		/// Compares the player level with the configured join level; JoinGuild and CreateGuild use
		/// it too.
		/// </summary>
		public bool CanAccessGuildUI()
		{
			return Client.CurrentPlayer.Level >= OperatorBase.CoreSetting.JoinGuildLevelLimited;
		}

		/// <summary>
		/// Guild membership is checked before level, so a member of a guild gets AlreadyInAGuild
		/// regardless of level.
		/// </summary>
		bool CheckJoinGuildConditions(out GameErrorCode err)
		{
			err = GameErrorCode.Success;
			if (Client.CurrentPlayer.GuildId != Guid.Empty)
			{
				err = GameErrorCode.AlreadyInAGuild;
				return false;
			}

			if (!CanAccessGuildUI())
			{
				err = GameErrorCode.YourLevelTooLowToJoinGuild;
				return false;
			}

			return true;
		}

		/// <summary>
		/// Join rules come first, then cost, then the name check; err carries the first failure.
		/// </summary>
		bool CheckCreateGuildConditions(string guildName, out GameErrorCode err)
		{
			if (!CheckJoinGuildConditions(out err))
			{
				return false;
			}

			if (Client.CurrentPlayer.RealMoney < OperatorBase.CoreSetting.CreateGuildConsume)
			{
				err = GameErrorCode.NotEnoughRealMoney;
				return false;
			}
			err = GuildChecker.CheckGuildNameArgs(guildName);
			return err == GameErrorCode.Success;
		}

		IEnumerator CoCreateGuild(string guildName, Action<GameErrorCode> callback)
		{
			var co = StartCoroutine<GameErrorCode>(Network.Guild.CoCreateGuild(guildName));
			yield return co.ActualCoroutine;
			callback(co.ReturnValue);
		}

		/// <summary>
		/// A level with no template returns uint.MaxValue rather than throwing.
		/// </summary>
		public uint GetGuildLevelMaxExp(byte level)
		{
			PrepareTemplates();
			if (_guildTepTemplatesByLevel.ContainsKey(level))
			{
				return _guildTepTemplatesByLevel[level].MaxExp;
			}
			return uint.MaxValue;
		}

		/// <summary>
		/// Builds the dictionary once; Dictionary.Add throws if two templates share a level.
		/// </summary>
		void PrepareTemplates()
		{
			if (_guildTepTemplatesByLevel == null)
			{
				var tps = TemplateManager.Instance.FindTemplateFromCache<GuildTemplate>();
				var dic = new Dictionary<byte, GuildTemplate>();
				foreach (var tp in tps)
				{
					dic.Add(tp.Level, tp);
				}
				_guildTepTemplatesByLevel = dic;
			}
		}

		/// <summary>
		/// A level with no template logs an error and returns 0.
		/// </summary>
		public ushort GetMaxMemberCountByLevel(byte level)
		{
			PrepareTemplates();
			if (_guildTepTemplatesByLevel.ContainsKey(level)) return _guildTepTemplatesByLevel[level].MaxMemberCount;
			DebugLog.LogError("[ERROR] Guild template for level {0} not found.", level);
			return 0;
		}

		/// <summary>
		/// After the callback, the recommend list is yielded as the last value, so a caller
		/// stepping the enumerator can read it from Current.
		/// </summary>
		public IEnumerator CoGetRecommendGuilds(Action<GameErrorCode> callback)
		{
			var co = StartCoroutine<GameErrorCode>(Network.Guild.CoGetRecommendGuilds());
			yield return co.ActualCoroutine;
			callback(co.ReturnValue);
			yield return _recommendGuilds;
		}

		/// <summary>
		/// Refills the readonly list in place, so references handed out earlier see the new
		/// contents.
		/// </summary>
		internal void GetRecommendGuildsCallback(List<GuildEntity> list)
		{
			_recommendGuilds.Clear();
			foreach (var item in list)
			{
				_recommendGuilds.Add(Guild.FromServer(item));
			}
		}

		/// <summary>
		/// When hasGuild is false the guild argument is ignored and the member list is dropped too.
		/// </summary>
		internal void UpdateMyGuildInfo(bool hasGuild, IGuildEntity guild)
		{
			_myGuildInfo = hasGuild ? guild : null;
			if (!hasGuild) _members = null;
			Client.CurrentPlayer.UpdateGuildInfo(_myGuildInfo);
		}

		public class DonationChangedResult
		{
			public ulong MyContributeAddend { get; set; }
			public ulong GuildContributeAddend { get; set; }
		}

		/// <summary>
		/// Keeps parallel lists of players and their ids for all members and for vice presidents;
		/// each change updates both sides of a pair.
		/// </summary>
		public class GuildMembers
		{
			internal GuildMembers(List<BasePlayerEntity> members, Guid president, List<Guid> vicePresidents)
			{
				Members = new List<BasePlayer>();
				VicePresidents = new List<BasePlayer>();
				VicePresidentIds = new List<Guid>();
				MemberIds = new List<Guid>();
				foreach (var entity in members)
				{
					var player = BasePlayer.FromServer(entity);
					Members.Add(player);
					MemberIds.Add(player.Id);
					// President stays null if the given president id is not among the members.
					if (president == player.Id) President = player;
					if (vicePresidents.Contains(player.Id))
					{
						VicePresidents.Add(player);
						VicePresidentIds.Add(player.Id);
					}
				}
				Members.Sort(Compare);
			}

			public List<BasePlayer> Members { get; set; }
			public BasePlayer President { get; set; }
			internal List<Guid> VicePresidentIds { get; set; }
			public List<BasePlayer> VicePresidents { get; set; }
			internal List<Guid> MemberIds { get; set; }

			public Positions GetPositionOfMember(Guid id)
			{
				if (President.Id == id) return Positions.President;
				if (VicePresidentIds.Contains(id)) return Positions.VicePresident;
				return Positions.Member;
			}

			/// <summary>
			/// Sorts descending: president, then vice presidents, then members, with ties broken by
			/// higher level, then fight points, then contribution. Two members at level 30 with 900
			/// and 700 fight points sort 900 first.
			/// </summary>
			int Compare(BasePlayer x, BasePlayer y)
			{
				int result = GetPositionOfMember(y.Id).CompareTo(GetPositionOfMember(x.Id));
				if (result == 0) result = y.Level.CompareTo(x.Level);
				if (result == 0) result = y.TotalFightPoint.CompareTo(x.TotalFightPoint);
				if (result == 0) result = y.GuildContribution.CompareTo(x.GuildContribution);
				return result;
			}

			/// <summary>
			/// If the id is not found, removing stays null and the player-list removals find
			/// nothing.
			/// </summary>
			internal void RemoveMember(Guid id)
			{
				BasePlayer removing = null;
				foreach (var member in Members)
				{
					if (member.Id == id)
					{
						removing = member;
						break;
					}
				}
				Members.Remove(removing);
				MemberIds.Remove(id);
				VicePresidents.Remove(removing);
				VicePresidentIds.Remove(id);
				Members.Sort(Compare);
			}

			/// <summary>
			/// Entries apply in order. From ChangePresident, the new president is set first; the
			/// old president's Member entry then does not clear President, since President.Id is
			/// now the new id.
			/// </summary>
			internal void ChangePosition(List<KeyValuePairClass<Guid, Positions>> changing)
			{
				foreach (var kv in changing)
				{
					var id = kv.Key;
					var position = kv.Value;
					BasePlayer player = null;
					foreach (var member in Members)
					{
						if (member.Id == id)
						{
							player = member;
							break;
						}
					}
					switch (position)
					{
						case Positions.Member:
							VicePresidentIds.Remove(id);
							VicePresidents.Remove(player);
							if (President.Id == id) President = null;
							break;
						case Positions.VicePresident:
							VicePresidentIds.Add(id);
							VicePresidents.Add(player);
							if (President.Id == id) President = null;
							break;
						case Positions.President:
							President = player;
							VicePresidentIds.Remove(id);
							VicePresidents.Remove(player);
							break;
					}
				}
				Members.Sort(Compare);
			}
		}

		/// <summary>
		/// Compare sorts on these numeric values, so higher positions come first; the two aliases
		/// share values with President and VicePresident.
		/// </summary>
		public enum Positions
		{
			Member = 0,
			VicePresident = 1,
			President = 2,
			GUILD_MASTER = President,
			SUB_GUILD_MASTER = VicePresident,
		}
	}
}
