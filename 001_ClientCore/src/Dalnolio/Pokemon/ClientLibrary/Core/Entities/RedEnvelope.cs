/*
 * Client view of a red envelope that can be grabbed. Each property reads and writes the matching
 * field of the wrapped RedEnvelopEntity, and the wrapper keeps no state of its own. It declares
 * IsClientEntity itself but, unlike the inventory and recharge wrappers, does not list IEntity
 * among its interfaces.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Entities
{
    /// <summary>
    /// 可抢的红包(客户端实体)
    /// </summary>
    public class RedEnvelope : IRedEnvelopeEntity
    {
        private RedEnvelopEntity _sharedRedEnvelopeEntity;

        private RedEnvelope()
        { }

        public static RedEnvelope FromServer(RedEnvelopEntity serverEntity)
        {
            // Unlike RechargeInfo and Tutorial, a null serverEntity is stored as is, and any later
            // property access then throws NullReferenceException.
            return new RedEnvelope { _sharedRedEnvelopeEntity = serverEntity };
        }

        /// <summary>
        /// 客户端实体
        /// </summary>
        public bool IsClientEntity
        {
            get { return true; }
        }

        /// <summary>
        /// 红包的唯一ID
        /// </summary>
        public Guid EnvelopeId
        {
            get { return _sharedRedEnvelopeEntity.EnvelopeId; }
            set { _sharedRedEnvelopeEntity.EnvelopeId = value; }
        }

        /// <summary>
        /// 红包内容(红包或粽子)
        /// </summary>
        public RedEnvelopeContentTypes Content
        {
            // Content and Trigger pass enum values through unchecked; an undefined underlying
            // value is stored as given.
            get { return _sharedRedEnvelopeEntity.Content; }
            set { _sharedRedEnvelopeEntity.Content = value; }
        }

        /// <summary>
        /// 红包能开多少次
        /// </summary>
        public int SendCount
        {
            // SendCount is a signed int, so the wrapper itself places no lower bound on the number
            // of opens.
            get { return _sharedRedEnvelopeEntity.SendCount; }
            set { _sharedRedEnvelopeEntity.SendCount = value; }
        }

        /// <summary>
        /// 红包获取方式
        /// </summary>
        public RedEnvelopeTriggers Trigger
        {
            get { return _sharedRedEnvelopeEntity.Trigger; }
            set { _sharedRedEnvelopeEntity.Trigger = value; }
        }

        /// <summary>
        /// 发红包玩家名字
        /// </summary>
        public string PlayerName
        {
            get { return _sharedRedEnvelopeEntity.PlayerName; }
            set { _sharedRedEnvelopeEntity.PlayerName = value; }
        }

        /// <summary>
        /// 红包显示图片的模板Id
        /// </summary>
        public string TemplateId
        {
            get { return _sharedRedEnvelopeEntity.TemplateId; }
            set { _sharedRedEnvelopeEntity.TemplateId = value; }
        }
    }
}
