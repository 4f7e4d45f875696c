/*
 * UI parameter that carries the summary of offline fighting: the time span in seconds, counts of
 * fights, wins and losses, and the player changes that resulted. It is a plain holder with no
 * logic of its own. Each property reads and writes its backing field directly.
 */
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters
{
    public class OffLineFightingUIParameter : IUIParameter
    {
        public OffLineFightingUIParameter()
        {
        }

        private long _timeInSecond;
        private int _winCount;
        private int _lossCount;
        /// <summary>
        /// Nothing here ties FightCount to WinCount and LossCount. Callers set each value
        /// separately, and no check keeps their sum consistent.
        /// </summary>
        private int _fightCount;
        private PlayerChangesAfterFight _playerChangesAfterFight;

        public long TimeInSecond
        {
            get { return _timeInSecond; }
            set { _timeInSecond = value; }
        }

        public int WinCount
        {
            get { return _winCount; }
            set { _winCount = value; }
        }

        public int LossCount
        {
            get { return _lossCount; }
            set { _lossCount = value; }
        }

        public int FightCount
        {
            get { return _fightCount; }
            set { _fightCount = value; }
        }

        public PlayerChangesAfterFight PlayerChangesAfterFight
        {
            get { return _playerChangesAfterFight; }
            set { _playerChangesAfterFight = value; }
        }
    }
}
