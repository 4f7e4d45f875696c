/*
 * Sends player skill requests to the server as coroutines. Each Co method builds a request and
 * yields on the base CoSendRequest with a callback. It then yields the last error code recorded
 * for that command, so a caller iterating the coroutine reads the outcome as its final value. Both
 * callbacks return early on a failed status and otherwise change no state.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Dalnolio.Pokemon.ClientLibrary.Core.Definations;

using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Networking
{
    public class PlayerSkillNetworking : NetworkingBase
    {
        #region levelUpSkill
        internal IEnumerator CoLevelUpPlayerSkill(string templateId, byte reachLevel)
        {
            var request = new LevelUpPlayerSkillRequest();
            request.SkillName = templateId;
            request.RearchLevel = reachLevel;
            // Waiting for the send coroutine to finish first means the next line reads the code
            // recorded for this request, not for an earlier one.
            yield return StartCoroutine(CoSendRequest<LevelUpPlayerSkillResponse>(CommandCodes.LevelUpPlayerSkill, request, this.LevelUpPlayerSkillCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.LevelUpPlayerSkill];
        }

        private void LevelUpPlayerSkillCallback(NetworkRequestStatus status, ServerClientShared.Net.IPacketHeader header, LevelUpPlayerSkillResponse response)
        {
            if (status != NetworkRequestStatus.Ok)
                return;
            if (response.Result == GameErrorCode.Ok)
            {
            }
        }
        #endregion

        internal IEnumerator CoLearnPlayerSkill(string templateId)
        {
            var request = new SimpleStringRequest();
            request.Name = templateId;
            // The reply is parsed as SimpleGameMoneyResponse, so the callback's response type must
            // match it.
            yield return StartCoroutine(CoSendRequest<SimpleGameMoneyResponse>(CommandCodes.LearnSkill, request, this.LearnPlayerSkillCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.LearnSkill];
        }

        private void LearnPlayerSkillCallback(NetworkRequestStatus status, ServerClientShared.Net.IPacketHeader header, SimpleGameMoneyResponse response)
        {
            if (status != NetworkRequestStatus.Ok)
                return;
            if (response.Result == GameErrorCode.Ok)
            {
            }
        }

        protected override TResponseBody GetFakeResponseBodyForTest<TResponseBody>(CommandCodes command, PacketBodyBase requestPacketBody)
        {
            // Fake responses are not provided here, so any test path that asks this class for one
            // throws.
            throw new NotSupportedException();
        }
    }
}
