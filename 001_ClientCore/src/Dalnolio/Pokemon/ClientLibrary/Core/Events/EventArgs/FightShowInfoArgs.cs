/*
 * Event data for PlayerFightRecord, pairing one action to play with its fight record. Both are set
 * once in the constructor and either may be null.
 */
using System;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs
{
    /// <summary>
    /// 播放一条战斗过程（两者都为空时表示等待战斗文字）
    /// </summary>
    public class FightShowInfoArgs : System.EventArgs
    {
        public FightShowInfoArgs(ActionShowInfo fightShowInfo, Record rrcordInfo)
        {
            FightShowInfo = fightShowInfo;
            RrcordInfo = rrcordInfo;
        }

        public ActionShowInfo FightShowInfo { get; private set; }

        public Record RrcordInfo { get; private set; }
    }
}
