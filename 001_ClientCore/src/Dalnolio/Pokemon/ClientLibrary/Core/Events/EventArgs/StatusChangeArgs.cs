/*
 * Event data for NewStatusChange, built in one constructor call from two change flags and two
 * counts of new items.
 */
using System;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs
{
    /// <summary>
    /// 玩家状态变化（服务器推送的 StatusEntity）
    /// </summary>
    public class StatusChangeArgs : System.EventArgs
    {
        /// <summary>
        /// The counts are uint and cannot be negative; the flags and counts are independent, so any
        /// combination may arrive.
        /// </summary>
        public StatusChangeArgs(bool generateRoomChange, bool newPokemonFromGenerateRoom, uint newIndividualMailCount, uint newFriendRequestCount)
        {
            GenerateRoomChange = generateRoomChange;
            NewPokemonFromGenerateRoom = newPokemonFromGenerateRoom;
            NewIndividualMailCount = newIndividualMailCount;
            NewFriendRequestCount = newFriendRequestCount;
        }

        public bool GenerateRoomChange { get; private set; }

        public bool NewPokemonFromGenerateRoom { get; private set; }

        public uint NewIndividualMailCount { get; private set; }

        public uint NewFriendRequestCount { get; private set; }
    }
}
