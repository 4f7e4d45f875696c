/*
 * Byte-sized sender kinds with fixed values 0, 1 and 2.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    public enum SenderType : byte
    {
        Player = 0,
        GameMaster = 1,
        Server = 2,
    }
}
