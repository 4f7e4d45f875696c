/*
 * Sends three kinds of gacha requests: normal and rare draws with a byte count, and opening a
 * Pokémon egg by template id. Each coroutine waits on CoSendRequest with its own callback, then
 * yields the error code stored for its command, so callers read the outcome from the last yielded
 * value. Callbacks forward the response to the game manager's GachaLogic only when the header
 * status and the response result are both Success. Any other outcome leaves GachaLogic untouched.
 */
using System.Collections;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Networking
{
    public class GachaNetworking : NetworkingBase
    {
        public GachaNetworking()
            : base()
        {

        }

        #region 假資料測試用
        /// <summary>
        /// Supplies no fake data for any command, so reference-type responses come back as null.
        /// </summary>
        protected override TResponseBody GetFakeResponseBodyForTest<TResponseBody>(CommandCodes command, PacketBodyBase requestPacketBody)
        {
            return default(TResponseBody);
        }
        #endregion 假資料測試用

        /// <summary>
        /// 取得普通扭蛋
        /// </summary>
        public IEnumerator CoGetNormalGachaRequest(byte count)
        {
            SimpleCountRequest _SimpleCountRequest = new SimpleCountRequest();
            // Count is a byte, so a single request can ask for 0 to 255 draws.
            _SimpleCountRequest.Count = count;
            yield return StartCoroutine(CoSendRequest<GachaResponse>(CommandCodes.NormalGacha, _SimpleCountRequest, GetNormalGachaCallback));

            yield return LastGameErrorCodeByCommand[CommandCodes.NormalGacha];
        }

        private void GetNormalGachaCallback(NetworkRequestStatus status, IPacketHeader header, GachaResponse response)
        {
            // Nothing is forwarded unless both checks pass, and the outcome still reaches the
            // caller through the error code the coroutine yields.
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
				if (response.Result == GameErrorCode.Success)
					Core.Extensions.SingletonMonoBehaviourBase<Managers.GameManager>.Instance.GachaLogic.GetNormalGachaData(response);
            }
        }

        /// <summary>
        /// 取得稀有扭蛋
        /// </summary>
        public IEnumerator CoGetRareGachaRequest(byte count)
        {
            SimpleCountRequest _SimpleCountRequest = new SimpleCountRequest();
            _SimpleCountRequest.Count = count;
			// The rare draw is sent under CommandCodes.SpecialGacha, and its error code is read
			// back under the same key.
			yield return StartCoroutine(CoSendRequest<GachaResponse>(CommandCodes.SpecialGacha, _SimpleCountRequest, GetRareGachaCallback));

            yield return LastGameErrorCodeByCommand[CommandCodes.SpecialGacha];
        }

        private void GetRareGachaCallback(NetworkRequestStatus status, IPacketHeader header, GachaResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
				if (response.Result == GameErrorCode.Success)
					Core.Extensions.SingletonMonoBehaviourBase<Managers.GameManager>.Instance.GachaLogic.GetRareGachaData(response);
            }
        }
       
        /// <summary>
        /// 取得蛋扭蛋
        /// </summary>
        public IEnumerator CoGetEggGachaRequest(string id)
        {
            OpenPokemonEggRequest _OpenPokemonEggRequest = new OpenPokemonEggRequest();
            _OpenPokemonEggRequest.TemplateId = id;
            // Count is fixed at 1, so each call opens a single egg of the given template.
            _OpenPokemonEggRequest.Count = 1;
            yield return StartCoroutine(CoSendRequest<OpenPokemonEggResponse>(CommandCodes.OpenPokemonEgg, _OpenPokemonEggRequest, GetEggGachaCallback));

            yield return LastGameErrorCodeByCommand[CommandCodes.OpenPokemonEgg];
        }

        private void GetEggGachaCallback(NetworkRequestStatus status, IPacketHeader header, OpenPokemonEggResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
				if (response.Result == GameErrorCode.Success)
				{
					// OpenPokemonEgg is called before the response is handed to GetEggGachaData,
					// and this order holds on every successful open.
					Core.Extensions.SingletonMonoBehaviourBase<Managers.GameManager>.Instance.GachaLogic.OpenPokemonEgg();
					Core.Extensions.SingletonMonoBehaviourBase<Managers.GameManager>.Instance.GachaLogic.GetEggGachaData(response);
				}
            }
        }

    }
}
