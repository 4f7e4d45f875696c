namespace Dalnolio.Pokemon.ClientLibrary.Core.Definations
{
    /// <summary>
    /// How a request to the server ended on the client's side.
    /// </summary>
    public enum NetworkRequestStatus
    {
        /// <summary>
        /// Ok is value 0, so a status left at its default reads as Ok.
        /// </summary>
        Ok,
        Failed,
        Error,
        ConnectFailed,
        TimedOut,
        PacketStreamError,
    }
}
