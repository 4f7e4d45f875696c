/*
 * Three notifications without arguments mark a request starting, completing or failing, and
 * nothing identifies which request.
 */
using System;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Events {
    /// <summary>
    /// 网络事件的发送者：每个网络请求的开始、完成和失败通过它发出。
    /// </summary>
    public interface INetworkEventHolder {
        void OnNetworkRequest();

        void OnNetworkRequestCompleted();

        void OnNetworkRequestFailed();
    }
}
