/*
 * Sends this match mode's requests to the server and passes successful replies to the game logic.
 * Each public coroutine builds a request body (empty, a single uint, or a Guid). It then runs the
 * base class's send coroutine with a command code and a private callback, and yields the last game
 * error code the base stored for that command. Each callback forwards the response to
 * GameManager's MagnificentMatchLogic only when both the protocol status and the game result show
 * no error. On failure the logic is not called, and callers learn the outcome from the yielded
 * error code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Networking
{
	public class MagnificentMatchNetworking : NetworkingBase
	{
		public MagnificentMatchNetworking()
		{
		}

		/// <summary>
		/// Requests group PvE fight info with no payload. The last value this coroutine yields is
		/// the GameErrorCode stored for this command, so a caller can branch on success or failure
		/// without seeing the response body.
		/// </summary>
		public IEnumerator CoGetGroupPveFightInfo()
		{
			EmptyRequest emptyRequest = new EmptyRequest();
			// Yielding the nested StartCoroutine suspends this coroutine until the base send
			// coroutine finishes, so the error code read on the next line is read after this
			// request has completed.
			yield return base.StartCoroutine(base.CoSendRequest<GroupPveFightInfoResponse>(CommandCodes.GetGroupPveFightInfo, emptyRequest, new Action<NetworkRequestStatus, IPacketHeader, GroupPveFightInfoResponse>(this.GetGroupPveFightInfoCallback)));
			yield return base.LastGameErrorCodeByCommand[CommandCodes.GetGroupPveFightInfo];
		}

		private void GetGroupPveFightInfoCallback(NetworkRequestStatus status, IPacketHeader header, GroupPveFightInfoResponse response)
		{
			// Both checks must pass. A protocol-level error, or a nonzero game result from the
			// server, skips the logic call entirely, leaving whatever state the logic already
			// held.
			if (header.StatusCode == ProtocolStatusCodes.NoError && response.Result == (GameErrorCode)0u)
			{
				SingletonMonoBehaviourBase<GameManager>.Instance.MagnificentMatchLogic.GetGroupPveFightInfoCallback(response);
			}
		}

		public IEnumerator CoViewGroupCompetitionSummary()
		{
			EmptyRequest emptyRequest = new EmptyRequest();
			yield return base.StartCoroutine(base.CoSendRequest<ViewGroupCompetitionSummaryResponse>(CommandCodes.ViewGroupCompetitionSummary, emptyRequest, new Action<NetworkRequestStatus, IPacketHeader, ViewGroupCompetitionSummaryResponse>(this.ViewGroupCompetitionSummaryCallback)));
			yield return base.LastGameErrorCodeByCommand[CommandCodes.ViewGroupCompetitionSummary];
		}

		private void ViewGroupCompetitionSummaryCallback(NetworkRequestStatus status, IPacketHeader header, ViewGroupCompetitionSummaryResponse response)
		{
			if (header.StatusCode == ProtocolStatusCodes.NoError && response.Result == (GameErrorCode)0u)
			{
				SingletonMonoBehaviourBase<GameManager>.Instance.MagnificentMatchLogic.ViewGroupCompetitionSummaryCallback(response);
			}
		}

		/// <summary>
		/// The number is sent as the Number field of a SimpleUInt32Request. The reply is read as a
		/// RevivalPlayerInGroupCompetitionResponse and handed on under the
		/// InviciblePlayerInGroupCompetition names.
		/// </summary>
		public IEnumerator CoInviciblePlayerInGroupCompetition(uint number)
		{
			SimpleUInt32Request sendData = new SimpleUInt32Request
			{
				Number = number
			};
			SimpleUInt32Request simpleUInt32Request = sendData;
			yield return base.StartCoroutine(base.CoSendRequest<RevivalPlayerInGroupCompetitionResponse>(CommandCodes.InviciblePlayerInGroupCompetition, simpleUInt32Request, new Action<NetworkRequestStatus, IPacketHeader, RevivalPlayerInGroupCompetitionResponse>(this.InviciblePlayerInGroupCompetitionCallback)));
			yield return base.LastGameErrorCodeByCommand[CommandCodes.InviciblePlayerInGroupCompetition];
		}

		private void InviciblePlayerInGroupCompetitionCallback(NetworkRequestStatus status, IPacketHeader header, RevivalPlayerInGroupCompetitionResponse response)
		{
			if (header.StatusCode == ProtocolStatusCodes.NoError && response.Result == (GameErrorCode)0u)
			{
				SingletonMonoBehaviourBase<GameManager>.Instance.MagnificentMatchLogic.InviciblePlayerInGroupCompetitionCallback(response);
			}
		}

		/// <summary>
		/// Sends the given Guid as SimpleGuidRequest.Id. The reply type is shared with
		/// CoPvpInGroupCompetition; the two methods differ only in command code and in which logic
		/// callback receives the response.
		/// </summary>
		public IEnumerator CoRevengeInCroupCompetition(Guid guid)
		{
			SimpleGuidRequest sendData = new SimpleGuidRequest
			{
				Id = guid
			};
			SimpleGuidRequest simpleGuidRequest = sendData;
			yield return base.StartCoroutine(base.CoSendRequest<PvpInGroupCompetitionResponse>(CommandCodes.RevengeInCroupCompetition, simpleGuidRequest, new Action<NetworkRequestStatus, IPacketHeader, PvpInGroupCompetitionResponse>(this.RevengeInCroupCompetitionCallback)));
			yield return base.LastGameErrorCodeByCommand[CommandCodes.RevengeInCroupCompetition];
		}

		private void RevengeInCroupCompetitionCallback(NetworkRequestStatus status, IPacketHeader header, PvpInGroupCompetitionResponse response)
		{
			if (header.StatusCode == ProtocolStatusCodes.NoError && response.Result == (GameErrorCode)0u)
			{
				SingletonMonoBehaviourBase<GameManager>.Instance.MagnificentMatchLogic.RevengeInCroupCompetitionCallback(response);
			}
		}

		/// <summary>
		/// Uses the same Guid request shape as CoRevengeInCroupCompetition but sends the
		/// PvpInGroupCompetition command. The result reaches the logic through its own callback.
		/// </summary>
		public IEnumerator CoPvpInGroupCompetition(Guid guid)
		{
			SimpleGuidRequest sendData = new SimpleGuidRequest
			{
				Id = guid
			};
			SimpleGuidRequest simpleGuidRequest = sendData;
			yield return base.StartCoroutine(base.CoSendRequest<PvpInGroupCompetitionResponse>(CommandCodes.PvpInGroupCompetition, simpleGuidRequest, new Action<NetworkRequestStatus, IPacketHeader, PvpInGroupCompetitionResponse>(this.PvpInGroupCompetitionCallback)));
			yield return base.LastGameErrorCodeByCommand[CommandCodes.PvpInGroupCompetition];
		}

		private void PvpInGroupCompetitionCallback(NetworkRequestStatus status, IPacketHeader header, PvpInGroupCompetitionResponse response)
		{
			if (header.StatusCode == ProtocolStatusCodes.NoError && response.Result == (GameErrorCode)0u)
			{
				SingletonMonoBehaviourBase<GameManager>.Instance.MagnificentMatchLogic.PvpInGroupCompetitionCallback(response);
			}
		}

		/// <summary>
		/// Takes no payload, and the reply is a bare ErrorCodeResponse. On success it is still
		/// forwarded, so the logic can react to the reset.
		/// </summary>
		public IEnumerator CoResetPvpTime()
		{
			EmptyRequest emptyRequest = new EmptyRequest();
			yield return base.StartCoroutine(base.CoSendRequest<ErrorCodeResponse>(CommandCodes.ResetPvpTime, emptyRequest, new Action<NetworkRequestStatus, IPacketHeader, ErrorCodeResponse>(this.ResetPvpTimeCallback)));
			yield return base.LastGameErrorCodeByCommand[CommandCodes.ResetPvpTime];
		}

		private void ResetPvpTimeCallback(NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
		{
			if (header.StatusCode == ProtocolStatusCodes.NoError && response.Result == (GameErrorCode)0u)
			{
				SingletonMonoBehaviourBase<GameManager>.Instance.MagnificentMatchLogic.ResetPvpTimeCallback(response);
			}
		}

		/// <summary>
		/// Returns default(TResponseBody) for every command, which is null for reference types, so
		/// this class supplies no fake response bodies to the base class.
		/// </summary>
		protected override TResponseBody GetFakeResponseBodyForTest<TResponseBody>(CommandCodes command, PacketBodyBase requestPacketBody)
		{
			return default(TResponseBody);
		}
	}
}
