/*
 * Chat message kinds as bytes; Text, value 0, is the only one.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 消息类型
    /// </summary>
    public enum MessageType : byte
    {
        Text,
    }
}
