/*
 * Declares three parameterless events for when a network request starts, completes or fails.
 */
using System;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Events {
    /// <summary>
    /// 网络事件：请求开始、完成、失败。
    /// </summary>
    public interface INetworkEvents {
        event EventHandler NetworkRequestStarted;

        event EventHandler NetworkRequestCompleted;

        event EventHandler NetworkRequestFailed;
    }
}
