using System;

namespace Dalnolio.Pokemon.ServerClientShared.Entities
{
    /// <summary>
    /// 访问玩家信息的接口
    /// </summary>
    public interface IUserEntity:IEntity  
    {
        #region "用户信息"
        /// <summary>
        /// 玩家的唯一标识
        /// </summary>
        Guid Id { get; set; }

        /// <summary>
        /// 玩家用户名
        /// </summary>
        string UserName { get; set; }

        /// <summary>
        /// 玩家昵称
        /// </summary>
        string NickName { get; set; }

        /// <summary>
        /// 玩家注册时间
        /// </summary>
        DateTime RegisterTime { get; set; }

        /// <summary>
        /// 玩家是否已验证
        /// </summary>
        bool IsActivated { get; set; }

        /// <summary>
        /// 玩家是否绑定用户
        /// </summary>
        bool HasUserNameBound { get; set; }

        /// <summary>
        /// 玩家允许登录的最早时间
        /// </summary>
        DateTime BannedUntil { get; set; }

        /// <summary>
        /// 是否以第三方方式进入
        /// </summary> 
        bool IsThirdParty { set; get; }
        #endregion
    }
}
