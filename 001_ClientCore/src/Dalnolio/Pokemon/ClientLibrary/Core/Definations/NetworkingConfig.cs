/*
 * Groups network commands into parallel-sendable and background sets. These sets decide whether a
 * command should show the network status icon.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Net;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Definations
{
    public static class NetworkingConfig
    {
        public static HashSet<CommandCodes> ParellelSendableCommands = new HashSet<CommandCodes>()
        {
            CommandCodes.CODE_NONBLOCKING_TASK_RESUME, //急速完成
            CommandCodes.CODE_EGG_SPEEDUP //急速孵化
        };

        public static HashSet<CommandCodes> BackgoundSendableCommands = new HashSet<CommandCodes>()
        {
            CommandCodes.CODE_BG_STATUS_UPDATE, //后台状态更新
            CommandCodes.CODE_SERVER_TIMER_SYNC, //时间戳同步
            CommandCodes.CODE_GET_CHAT_MESSAGE, //拉取聊天消息
            CommandCodes.CODE_CLIENT_HEART_BEAT //客户端心跳包
        };

        /// <summary>
        /// Returns true only for commands in neither set. For example, CODE_EGG_SPEEDUP and
        /// CODE_CLIENT_HEART_BEAT both return false. Both sets are public and mutable, so changes
        /// made elsewhere change the result.
        /// </summary>
        public static bool ShouldShowNetworkStatusIcon(CommandCodes command)
        {
            return !ParellelSendableCommands.Contains(command) && !BackgoundSendableCommands.Contains(command);
        }
    }
}
