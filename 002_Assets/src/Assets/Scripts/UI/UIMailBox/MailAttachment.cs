/*
 * Holds the display data for one mail attachment: an icon key, count, rarity, claimed flag, name,
 * description and kind. Values enter only through the internal constructor, and every property has
 * a private setter, so an attachment cannot be changed once it is built.
 */
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
namespace Assets.Scripts.UI.UIMailBox
{
    class MailAttachment
    {
        /// <summary>
        /// A private parameterless constructor means outside code can only create an attachment by
        /// supplying all seven values.
        /// </summary>
        private MailAttachment() { }

        /// <summary>
        /// UIMailDetails builds one of these for each pokemon, item or equipment and for each
        /// non-zero currency, exp or honor field. Pokemon and equipment get count 1, and the
        /// non-template kinds get rarity 0.
        /// </summary>
        internal MailAttachment(string icon, ulong count, byte rarity, bool hasgot,string name,string description,AttachmentType enumAttachmentType)
        {
            this.Icon = icon;
            this.Count = count;
            this.Rarity = rarity;
            this.HasGot = hasgot;
            this.Name = name;
            Description = description;
            this.EnmAttachmentType = enumAttachmentType;
        }

        /// <summary>
        /// Records which mail field the attachment was built from.
        /// </summary>
        internal enum AttachmentType
        {
            Pokemon,
            Equipment,
            Item,
            GameMoney,
            RealMoney,
            Exp,
            Honor
        }

        /// <summary>
        /// 附件类型
        /// </summary>
        internal AttachmentType EnmAttachmentType { get; private set; }
        /// <summary>
        /// 附件ID
        /// </summary>
        internal string Icon { get; private set; }
        /// <summary>
        /// 附件数量
        /// </summary>
        internal ulong Count { get; private set; }
        /// <summary>
        /// 附件稀有度
        /// </summary>
        internal byte Rarity { get; private set; }
        /// <summary>
        /// 附件领取情况
        /// </summary>
        internal bool HasGot { get; private set; }
        /// <summary>
        /// 附件名称
        /// </summary>
        internal string Name { get; private set; }
        /// <summary>
        /// 附件描述
        /// </summary>
        internal string Description { get; private set; }
    }
}
