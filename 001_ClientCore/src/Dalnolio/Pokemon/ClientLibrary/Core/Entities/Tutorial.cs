/*
 * Tracks which tutorial steps are done as bit flags held by the wrapped TutorialEntity; SetFlag
 * and HasFlag pass the bit index on unchanged.
 */
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Entities
{
    /// <summary>
    /// 新手教程完成情况（客户端实体）
    /// </summary>
    public class Tutorial : IEntity, ITutorialEntity
    {
        private TutorialEntity _sharedEntity;

        private Tutorial()
        { }

        public static Tutorial FromServer(TutorialEntity serverEntity)
        {
            // A null server entity falls back to an empty one from CreateEmptyTutorialEntity, so
            // the flag calls never reach a null field.
            return new Tutorial() { _sharedEntity = serverEntity ?? TutorialEntity.CreateEmptyTutorialEntity() };
        }

        public bool IsClientEntity
        {
            get { return true; }
        }

        /// <summary>
        /// 标记某一步教程已完成
        /// </summary>
        public void SetFlag(int bit, bool flag = true)
        {
            // Passing false for flag clears the step again.
            _sharedEntity.SetFlag(bit, flag);
        }

        /// <summary>
        /// 某一步教程是否已完成
        /// </summary>
        public bool HasFlag(int bit)
        {
            return _sharedEntity.HasFlag(bit);
        }
    }
}
