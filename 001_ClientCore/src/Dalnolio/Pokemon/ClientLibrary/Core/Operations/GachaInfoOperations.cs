/*
 * Keeps the client's list of special gacha items. GetGachaInfoData swaps in the list from a server
 * response. CoSendSpecialItemsRequest runs the network request as a coroutine and passes the
 * current list to a callback when the request succeeds.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations
{
    public class GachaInfoOperations : OperationsBase
    {
        /// <summary>
        /// 特等物品列表
        /// </summary>
        public List<GachaSpecialItemInfo> GachaSpecialItemInfos { get; private set; }

        #region Init()
        /// <summary>
        /// Init
        /// </summary>
        internal override void Init()
        {
            base.Init();
            // Created here so that the first Clear in GetGachaInfoData has a list to act on; Init
            // must run before that method.
            GachaSpecialItemInfos = new List<GachaSpecialItemInfo>();
        }
        #endregion

        #region GetGachaInfoData
        /// <summary>
        /// 获得抽卡信息
        /// </summary>
        /// <param name="Response"></param>
        public void GetGachaInfoData(GachaSpecialItemsResponse Response)
        {
            GachaSpecialItemInfos.Clear();
            // Clear empties the old list object, so any caller still holding it sees it empty. The
            // property then points at the response's own list, so a later Clear also empties that
            // response list.
            GachaSpecialItemInfos = Response.GachaSpecialItemInfos;
        }
        #endregion

        #region CoSendSpecialItemsRequest
        public IEnumerator CoSendSpecialItemsRequest(System.Action<List<GachaSpecialItemInfo>> callback)
        {
            // Waits on the nested coroutine through ActualCoroutine; ReturnValue holds the
            // request's GameErrorCode only after the yield.
            Coroutine<GameErrorCode> c = this.StartCoroutine<GameErrorCode>(Network.GachaInfo.CoGetGachaInfoRequest());

            yield return c.ActualCoroutine;

            if (c.ReturnValue == GameErrorCode.Succeed)
            {
                // Passes whatever GachaSpecialItemInfos holds at this point, so the callback sees
                // new data only if GetGachaInfoData ran before the request finished.
                callback(GachaSpecialItemInfos);
            }
            else
            {
                // On failure the callback is never invoked; the error code is only logged.
                DebugTools.DebugLog.LogDebug("[DEBUG] CoSendSpecialItemsRequest returned {0}.", c.ReturnValue);
            }
        }
        #endregion
    }
}
