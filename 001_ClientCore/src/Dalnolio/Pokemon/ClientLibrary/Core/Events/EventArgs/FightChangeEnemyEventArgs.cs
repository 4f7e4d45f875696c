/*
 * Event data shared by ChangePlayerFightEnemy and SetNextPlayerFightInfo: a fight record and the
 * next opponent's name, both fixed at construction.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs
{
    /// <summary>
    /// 战斗换了对手（或下一场战斗的信息）
    /// </summary>
    public class FightChangeEnemyEventArgs : System.EventArgs
    {
        public FightChangeEnemyEventArgs(Record recordInfo, string nextFightPlayerName)
        {
            RecordInfo = recordInfo;
            NextFightPlayerName = nextFightPlayerName;
        }

        public Record RecordInfo { get; private set; }

        public string NextFightPlayerName { get; private set; }
    }
}
