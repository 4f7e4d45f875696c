/*
 * Client-side account used for login, wrapping a UserEntity. One Create builds a fresh entity from
 * locally saved credentials; the other wraps the entity from a login response. Account fields read
 * and write the wrapped entity. Password and DeviceId are stored on this wrapper rather than
 * written into the UserEntity.
 */
using System;
using UnityEngine;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Entities
{
    /// <summary>
    /// 登录所用的账号（客户端实体），包装服务器传来的UserEntity
    /// </summary>
    public class User : IUserEntity
    {
        private UserEntity _sharedUserEntity;

        private User()
        { }

        /// <summary>
        /// 由本地保存的账号信息创建
        /// </summary>
        public static User Create(Guid id, string userName, string password, string nickName)
        {
            // The entity must be set in the initializer before Id, UserName and the rest are
            // assigned below, because those setters write into it.
            var user = new User
            {
                _sharedUserEntity = UserEntity.CreateUserEntityForNet(),
                DeviceId = SystemInfo.deviceUniqueIdentifier
            };
            // Each of these setters writes into the newly created entity, not into the wrapper.
            user.Id = id;
            user.UserName = userName;
            user.Password = password;
            user.NickName = nickName;
            return user;
        }

        /// <summary>
        /// 由登录响应中的账号创建
        /// </summary>
        public static User Create(UserEntity serverEntity)
        {
            // DeviceId comes from Unity's SystemInfo for the current device, not from the server
            // entity, and Password stays null on this path. A null serverEntity is stored as is,
            // so later property reads throw.
            return new User
            {
                _sharedUserEntity = serverEntity,
                DeviceId = SystemInfo.deviceUniqueIdentifier
            };
        }

        public bool IsClientEntity
        {
            get { return true; }
        }

        /// <summary>
        /// 密码（仅客户端保存）
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 设备Id
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        /// 第三方账号的Uid
        /// </summary>
        public string ThirdPartyUid
        {
            get
            {
                var thirdPartyUser = _sharedUserEntity.ThirdPartyUser;
                // Read-only: an account with no third-party user yields an empty string rather
                // than null.
                return thirdPartyUser == null ? string.Empty : thirdPartyUser.ThirdPartyUid;
            }
        }

        public Guid Id
        {
            get { return _sharedUserEntity.Id; }
            set { _sharedUserEntity.Id = value; }
        }

        public string UserName
        {
            get { return _sharedUserEntity.UserName; }
            set { _sharedUserEntity.UserName = value; }
        }

        public string NickName
        {
            get { return _sharedUserEntity.NickName; }
            set { _sharedUserEntity.NickName = value; }
        }

        public DateTime RegisterTime
        {
            get { return _sharedUserEntity.RegisterTime; }
            set { _sharedUserEntity.RegisterTime = value; }
        }

        public bool IsActivated
        {
            get { return _sharedUserEntity.IsActivated; }
            set { _sharedUserEntity.IsActivated = value; }
        }

        public bool HasUserNameBound
        {
            get { return _sharedUserEntity.HasUserNameBound; }
            set { _sharedUserEntity.HasUserNameBound = value; }
        }

        public DateTime BannedUntil
        {
            // The ban end time is only stored here; nothing in this class compares it with the
            // current time.
            get { return _sharedUserEntity.BannedUntil; }
            set { _sharedUserEntity.BannedUntil = value; }
        }

        public bool IsThirdParty
        {
            get { return _sharedUserEntity.IsThirdParty; }
            set { _sharedUserEntity.IsThirdParty = value; }
        }
    }
}
