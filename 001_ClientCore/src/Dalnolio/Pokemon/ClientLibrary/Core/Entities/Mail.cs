/*
 * Presents a server MailEntity to the client through IMailEntity<string>, with each property
 * reading and writing the wrapped entity. Only FromServer creates instances, because the
 * constructor is private. HasRead and HasGetAttachment are the only properties with side effects:
 * their setters raise the mail-state-changed event when the stored value actually changes.
 * HasAttachment and AttachmentCount have getters only.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;


namespace Dalnolio.Pokemon.ClientLibrary.Core.Entities
{
    public class Mail : IMailEntity<string>, IEntity
    {
        private MailEntity _mailEntity;
        private Mail()
        {
        }

        public static Mail FromServer(MailEntity serverEntity)
        {
            var playerMail = new Mail
            {
                _mailEntity = serverEntity,
            };
            return playerMail;
        }

        public bool IsClientEntity
        {
            get
            { 
                return true;
            }
            
        }

        /// <summary>
        /// 邮件唯一标识
        /// </summary>
        public ulong Id
        {
            get { return _mailEntity.Id; }
            set { _mailEntity.Id = value; }
        }

        /// <summary>
        /// 邮件主题
        /// </summary>
        public string Title
        {
            get { return _mailEntity.Title; }
            set { _mailEntity.Title = value; }
        }

        /// <summary>
        /// 邮件内容
        /// </summary>
        public string Content
        {
            get { return _mailEntity.Content; }
            set { _mailEntity.Content = value; }
        }

        /// <summary>
        /// 荣誉值
        /// </summary>
        public uint Honor
        {
            get { return _mailEntity.Honor; }
            set { _mailEntity.Honor = value; }
        }

        /// <summary>
        /// 邮件分类【系统、排行榜】
        /// </summary>
        public string MailType
        {
            get { return _mailEntity.MailType; }
            set { _mailEntity.MailType = value; }
        }

        /// <summary>
        /// 发送者类型【System, PlayerGM】
        /// </summary>
        public SenderType SenderType
        {
            get { return _mailEntity.SenderType; }
            set { _mailEntity.SenderType = value; }
        }

        /// <summary>
        /// 邮件发送时间
        /// </summary>
        public DateTime SendTime
        {
            get { return _mailEntity.SendTime; }
            set { _mailEntity.SendTime = value; }
        }

        /// <summary>
        /// 发件人:如果是SenderType=Player,则Sender=发件人昵称;如果是SenderType=System,则Sender=服务名
        /// </summary>
        public string Sender
        {
            get { return _mailEntity.Sender; }
            set { _mailEntity.Sender = value; }
        }

        /// <summary>
        /// 是否已被玩家阅读
        /// </summary>
        public bool HasRead
        {
            get { return _mailEntity.HasRead; }
            set
            {
                // The previous value is kept so that assigning the same value again raises no
                // event; for example, setting HasRead to true on a mail already read does nothing
                // visible.
                var lastHasRead = _mailEntity.HasRead;
                _mailEntity.HasRead = value;
                // Compares the value the entity holds after the write, so the event follows the
                // stored state.
                if (_mailEntity.HasRead != lastHasRead)
                {
                    LogicEventHolder.OnMailStateChanged();
                }
            }
        }

        /// <summary>
        /// 是否已被玩家领取物品
        /// </summary>
        public bool HasGetAttachment
        {
            get { return _mailEntity.HasGetAttachment; }
            set
            {
                // Same rule as HasRead: the event is raised only on a change from false to true or
                // from true to false.
                var lastHasGetAttachment = _mailEntity.HasGetAttachment;
                _mailEntity.HasGetAttachment = value;
                if (_mailEntity.HasGetAttachment != lastHasGetAttachment)
                {
                    LogicEventHolder.OnMailStateChanged();
                }
            }
        }

        /// <summary>
        /// 是否有附件
        /// </summary>
        public bool HasAttachment
        {
            // Read-only here; whether a mail carries an attachment comes from the wrapped entity
            // and cannot be set through this class.
            get { return _mailEntity.HasAttachment; }
        }

        /// <summary>
        /// 道具列表
        /// </summary>
        public Dictionary<string, TemplateWithCount> Items
        {
            get { return _mailEntity.Items; }
            set { _mailEntity.Items = value; }
        }


        /// <summary>
        /// 宠物列表
        /// </summary> 
        public List<string> Pokemons
        {
            get { return _mailEntity.Pokemons; }
            set { _mailEntity.Pokemons = value; }
        }

        /// <summary>
        /// 装备列表
        /// </summary>
        public List<string> PlayerEquipmentTemplates
        {
            get { return _mailEntity.PlayerEquipmentTemplates; }
            set { _mailEntity.PlayerEquipmentTemplates = value; }
        }

        /// <summary>
        /// 充值币数量
        /// </summary>
        public uint RealMoney
        {
            get { return _mailEntity.RealMoney; }
            set { _mailEntity.RealMoney = value; }
        }

        /// <summary>
        /// 游戏币
        /// </summary>
        public ulong GameMoney
        {
            get { return _mailEntity.GameMoney; }
            set { _mailEntity.GameMoney = value; }
        }

        /// <summary>
        /// 玩家经验值
        /// </summary>
        public uint Exp
        {
            get { return _mailEntity.Exp; }
            set { _mailEntity.Exp = value; }
        }

        /// <summary>
        /// 附件总数
        /// </summary>
        public int AttachmentCount
        {
            // Also read-only; the total comes from the wrapped entity rather than being counted
            // from Items, Pokemons or the other lists exposed here.
            get { return _mailEntity.AttachmentCount; }
        }
    }
}
