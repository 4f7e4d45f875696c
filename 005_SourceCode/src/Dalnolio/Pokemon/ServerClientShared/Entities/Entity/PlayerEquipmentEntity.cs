/*
 * An equipment a player owns. It holds its fight points, fixed and random attributes keyed by
 * fight attribute type, relic attributes keyed by template id, and jewel slots keyed by position.
 * Instances come from CreateForNet, whose private constructor starts all four dictionaries empty.
 * The methods reachable only through IPlayerEquipmentEntity change those dictionaries. Fixed
 * attributes are added once and then updated in place. Relic attributes are added or replaced,
 * updated in place, or cleared. A jewel slot goes from closed to opened, then to inlaid and back
 * to empty through Drill, InlayJewel and DigoutJewel, and each of these reports its outcome as a
 * GameErrorCode.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    public class PlayerEquipmentEntity : IPlayerEquipmentEntity
    {
        private PlayerEquipmentEntity()
        {
            // Every method below assumes these dictionaries exist.
            RandomAttributes = new Dictionary<FightAttributeTypes, PlayerEquipmentAttribute>();
            FixedAttributes = new Dictionary<FightAttributeTypes, PlayerEquipmentAttribute>();
            RelicAttributes = new Dictionary<string, RelicAttribute>();
            JewelList = new Dictionary<byte, PlayerEquipmentJewelInfo>();
        }

        public bool IsClientEntity
        {
            get { return false; }
        }

        public Guid Id { get; set; }

        public string TemplateId { get; set; }

        public byte EnhanceLevel { get; set; }

        public bool IsEquipped { get; set; }

        public uint RelicExp { get; set; }

        public uint ProvideRelicExp { get; set; }

        public uint BaseFightPoint { get; set; }

        public uint EnhanceFightPoint { get; set; }

        public uint TotalFightPoint
        {
            // Computed on each read. Example: BaseFightPoint 800 and EnhanceFightPoint 150 give
            // 950.
            get { return BaseFightPoint + EnhanceFightPoint; }
        }

        public Dictionary<FightAttributeTypes, PlayerEquipmentAttribute> RandomAttributes { get; set; }

        public Dictionary<FightAttributeTypes, PlayerEquipmentAttribute> FixedAttributes { get; set; }

        /// <summary>
        /// Explicit interface implementation, so it can be called only through
        /// IPlayerEquipmentEntity. A type already present is left unchanged and false is returned;
        /// use UpdateFixedAttribute to change it.
        /// </summary>
        bool IPlayerEquipmentEntity.AddFixedAttribute(FightAttributeTypes type, ushort baseAttributeValue, ushort enhanceAttributeValue)
        {
            if (FixedAttributes.ContainsKey(type))
                return false;

            FixedAttributes.Add(type, new PlayerEquipmentAttribute
            {
                Type = type,
                BaseAttributeValue = baseAttributeValue,
                EnhanceAttributeValue = enhanceAttributeValue
            });
            return true;
        }

        // 原地修改: 调用者可能正在遍历 FixedAttributes
        bool IPlayerEquipmentEntity.UpdateFixedAttribute(FightAttributeTypes type, ushort baseAttributeValue, ushort enhanceAttributeValue)
        {
            PlayerEquipmentAttribute attribute;
            // An unknown type returns false and adds nothing, so updating never creates an
            // attribute.
            if (!FixedAttributes.TryGetValue(type, out attribute))
                return false;

            attribute.BaseAttributeValue = baseAttributeValue;
            attribute.EnhanceAttributeValue = enhanceAttributeValue;
            return true;
        }

        public Dictionary<string, RelicAttribute> RelicAttributes { get; set; }

        void IPlayerEquipmentEntity.AddRelicAttribute(string templateId, byte level, ushort attributeValue)
        {
            // Indexer assignment, so an existing entry for the template id is replaced rather than
            // rejected, unlike AddFixedAttribute.
            RelicAttributes[templateId] = new RelicAttribute
            {
                TemplateId = templateId,
                Level = level,
                AttributeValue = attributeValue
            };
        }

        // 原地修改: 调用者可能正在遍历 RelicAttributes
        void IPlayerEquipmentEntity.UpdateRelicAttribute(string templateId, byte level, ushort attributeValue)
        {
            RelicAttribute attribute;
            // A template id that isn't present is ignored, and with no return value the caller
            // can't tell that nothing changed.
            if (!RelicAttributes.TryGetValue(templateId, out attribute))
                return;

            attribute.Level = level;
            attribute.AttributeValue = attributeValue;
        }

        void IPlayerEquipmentEntity.ClearRelicAttributes()
        {
            RelicAttributes.Clear();
        }

        public Dictionary<byte, PlayerEquipmentJewelInfo> JewelList { get; set; }

        /// <summary>
        /// Drill only opens positions that already exist in JewelList; it never creates a slot.
        /// Checks run in order: an unknown position first, then an already opened one.
        /// </summary>
        GameErrorCode IPlayerEquipmentEntity.Drill(byte position)
        {
            PlayerEquipmentJewelInfo jewel;
            if (!JewelList.TryGetValue(position, out jewel))
                return GameErrorCode.JewelPositionError;
            if (jewel.IsOpened)
                return GameErrorCode.JewelPositionIsOpened;

            jewel.IsOpened = true;
            return GameErrorCode.Success;
        }

        GameErrorCode IPlayerEquipmentEntity.InlayJewel(byte position, string jewelId)
        {
            PlayerEquipmentJewelInfo jewel;
            if (!JewelList.TryGetValue(position, out jewel))
                return GameErrorCode.JewelPositionError;
            // Order of use: a slot must be opened by Drill before a jewel goes in, and an inlaid
            // slot must be dug out before it takes another. A null or empty JewelItemId counts as
            // empty.
            if (!jewel.IsOpened)
                return GameErrorCode.JewelPositionNotOpened;
            if (!string.IsNullOrEmpty(jewel.JewelItemId))
                return GameErrorCode.JewelPositionIsInlaid;

            // The id is stored as given, so an empty jewelId still leaves the slot reading as
            // empty.
            jewel.JewelItemId = jewelId;
            return GameErrorCode.Success;
        }

        GameErrorCode IPlayerEquipmentEntity.DigoutJewel(byte position)
        {
            PlayerEquipmentJewelInfo jewel;
            if (!JewelList.TryGetValue(position, out jewel))
                return GameErrorCode.JewelPositionError;
            // Only the presence of a jewel is checked here, not IsOpened.
            if (string.IsNullOrEmpty(jewel.JewelItemId))
                return GameErrorCode.JewelPositionIsNotInlaid;

            // An empty string marks the slot empty again, which InlayJewel accepts. IsOpened stays
            // true, so the slot needs no second Drill.
            jewel.JewelItemId = string.Empty;
            return GameErrorCode.Success;
        }

        /// <summary>
        /// Outside the class, this is the only way to build one, and it comes with empty
        /// dictionaries.
        /// </summary>
        public static PlayerEquipmentEntity CreateForNet()
        {
            return new PlayerEquipmentEntity();
        }
    }
}
