/*
 * Describes one red envelope: its id, the sender's nickname, a template id, the total to be
 * claimed, a content type and a trigger. The constructor is private, so instances come from
 * CreateForNet, and each gets a freshly generated Guid. The string properties start null and
 * SendCount starts at zero.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    public class RedEnvelopEntity : IRedEnvelopeEntity
    {
        #region IEntity Members

        #region Constructors
        /// <summary>
        /// Guid.NewGuid gives each envelope its own random id at creation. The public setter can
        /// still overwrite it afterwards, for example when data is filled in from elsewhere.
        /// </summary>
        private RedEnvelopEntity()
        {
            EnvelopeId = Guid.NewGuid();
        }
        #endregion

        #region Properties
        /// <summary>
        /// 红包的唯一ID
        /// </summary>
        public Guid EnvelopeId { get; set; }

        /// <summary>
        /// 玩家昵称
        /// </summary>
        public string PlayerName { get; set; }

        /// <summary>
        /// 模板ID
        /// </summary>
        public string TemplateId { get; set; }
        /// <summary>
        /// 领取总数
        /// </summary>
        public int SendCount { get; set; }
        /// <summary>
        /// 内容类型
        /// </summary>
        public RedEnvelopeContentTypes Content { get; set; }

        /// <summary>
        /// 触发条件
        /// </summary>
        public RedEnvelopeTriggers Trigger { get; set; }
        #endregion

        #endregion
        /// <summary>
        /// Enum properties start at their default value, and the strings stay null until assigned.
        /// </summary>
        public static RedEnvelopEntity CreateForNet()
        {
            return new RedEnvelopEntity();
        }

        /// <summary>
        /// This is a constant, so every instance reports itself as not a client entity.
        /// </summary>
        public bool IsClientEntity
        {
            get { return false; }
        }
    }
}
