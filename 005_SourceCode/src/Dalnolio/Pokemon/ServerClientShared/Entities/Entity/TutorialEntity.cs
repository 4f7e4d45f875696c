/*
 * Wraps a BigFlags bit set that records finished tutorial steps by bit index. Instances come only
 * from the two static factories, since the constructor is private. Reads, writes and raw int
 * export all pass straight through to the wrapped flags.
 */
using Dalnolio.Utilities;

namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    public class TutorialEntity : IEntity, ITutorialEntity
    {
        private readonly BigFlags _finishTutorial;

        private TutorialEntity(BigFlags bigFlags)
        {
            _finishTutorial = bigFlags;
        }

        public bool IsClientEntity
        {
            get { return false; }
        }

        public int[] GetInt32RawData()
        {
            return _finishTutorial.GetInt32RawData();
        }

        public static TutorialEntity CreateTutorialEntity(BigFlags bigFlags)
        {
            return new TutorialEntity(bigFlags);
        }

        public static TutorialEntity CreateEmptyTutorialEntity()
        {
            return new TutorialEntity(new BigFlags(0));
        }

        /// <summary>
        /// The flag argument defaults to true, so SetFlag(3) is the same call as SetFlag(3, true).
        /// </summary>
        public void SetFlag(int bit, bool flag = true)
        {
            _finishTutorial.SetFlag(bit, flag);
        }

        public bool HasFlag(int bit)
        {
            return _finishTutorial.HasFlag(bit);
        }
    }
}
