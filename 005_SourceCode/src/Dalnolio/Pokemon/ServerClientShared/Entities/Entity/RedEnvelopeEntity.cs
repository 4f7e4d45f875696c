/*
 * Serializable pairing of the sending player with an envelope count; Player starts null and Count
 * starts at zero.
 */
using System;

namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    [Serializable]
    public class RedEnvelopeEntity
    {
        #region Properties
        /// <summary>
        /// 发送红包的玩家
        /// </summary>
        public BasePlayerEntity Player { get; set; }
        /// <summary>
        /// 红包的数量
        /// </summary>
        public uint Count { get; set; }
        #endregion

    }
}
