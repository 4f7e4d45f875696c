using System;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Entities
{
    /// <summary>
    /// 红包接口
    /// </summary>
    public interface IRedEnvelopeEntity : IEntity
    {
        ///<summary>
        ///红包Id
        ///</summary>
        Guid EnvelopeId { get; set; }

        ///<summary>
        ///红包内容
        ///</summary>
        RedEnvelopeContentTypes Content { get; set; }

        ///<summary>
        ///红包能开多少次
        ///</summary>
        int SendCount { get; set; }

        ///<summary>
        ///红包获取方式
        ///</summary>
        RedEnvelopeTriggers Trigger { get; set; }

        ///<summary>
        ///发红包玩家名字
        ///</summary>
        string PlayerName { get; set; }

        ///<summary>
        ///红包显示图片的模板Id
        ///</summary>
        string TemplateId { get; set; }
    }
}
