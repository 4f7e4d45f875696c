/*
 * Wraps a shared PlayerEquipmentEntity received from the server and exposes it to the client as an
 * IPlayerEquipmentEntity. Almost every property and operation reads, writes or forwards to that
 * one wrapped object. FromServer is how an instance gets its entity and its cached
 * PlayerEquipmentTemplate, which is looked up once by template id. Every member that touches the
 * entity needs that wrapped entity in place. On top of the shared data it adds a relic-based
 * attribute classification and a client-side view of the jewel sockets built from JewelList.
 */
#region using
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Templates;

#endregion

namespace Dalnolio.Pokemon.ClientLibrary.Core.Entities
{
    public class PlayerEquipment : IEntity, IPlayerEquipmentEntity
    {
        #region Private Members

        /// <summary>
        /// The single source of state: every shortcut property below reads and writes this object,
        /// so changes made through this wrapper are changes to the server-shaped entity itself.
        /// </summary>
        private PlayerEquipmentEntity _playerEquipmentEntity;

        #endregion

        #region Public Static methods

        /// <summary>
        /// The template is resolved from TemplateManager's cache once here and stored; later
        /// changes to TemplateId through the property below do not refresh Template.
        /// </summary>
        public static PlayerEquipment FromServer(PlayerEquipmentEntity playerEquipmentEntity)
        {
            var playerEquipment = new PlayerEquipment
            {
                _playerEquipmentEntity = playerEquipmentEntity,
                Template = TemplateManager.Instance.FindTemplateFromCache<PlayerEquipmentTemplate>(playerEquipmentEntity.TemplateId),
            };

            return playerEquipment;
        }

        #endregion

        #region IEntity

        public bool IsClientEntity
        {
            get { return true; }
        }

        #endregion

        #region IPlayerEquipmentEntity
        /// <summary>
        /// Classifies by how many relic attributes are present: exactly 1 gives RelicOne, exactly 2
        /// gives RelicTwo, and any other count, including 0 or 3, falls back to Normal.
        /// </summary>
        public EquipAttribType GetAttribType()
        {
            if (RelicAttributes.Count == 1)
                return EquipAttribType.RelicOne;
            else if (RelicAttributes.Count == 2)
                return EquipAttribType.RelicTwo;
            else
                return EquipAttribType.Normal;
        }

        public Guid Id
        {
            get { return _playerEquipmentEntity.Id; }
            set { _playerEquipmentEntity.Id = value; }
        }

        public string TemplateId
        {
            get { return _playerEquipmentEntity.TemplateId; }
            set { _playerEquipmentEntity.TemplateId = value; }
        }
        
        public byte EnhanceLevel
        {
            get { return _playerEquipmentEntity.EnhanceLevel; }
            set { _playerEquipmentEntity.EnhanceLevel = value; }
        }
        
        public bool IsEquipped
        {
            get { return _playerEquipmentEntity.IsEquipped; }
            set { _playerEquipmentEntity.IsEquipped = value; }
        }
        
        public uint RelicExp
        {
            get { return _playerEquipmentEntity.RelicExp; }
            set { _playerEquipmentEntity.RelicExp = value; }
        }
        
        public uint ProvideRelicExp
        {
            get { return _playerEquipmentEntity.ProvideRelicExp; }
            set { _playerEquipmentEntity.ProvideRelicExp = value; }
        }

        public uint BaseFightPoint
        {
            get { return _playerEquipmentEntity.BaseFightPoint; }
            set { _playerEquipmentEntity.BaseFightPoint = value; }
        }

        public uint EnhanceFightPoint
        {
            get { return _playerEquipmentEntity.EnhanceFightPoint; }
            set { _playerEquipmentEntity.EnhanceFightPoint = value; }
        }

        /// <summary>
        /// Read-only on this wrapper; the value comes entirely from the wrapped entity.
        /// </summary>
        public uint TotalFightPoint
        {
            get { return _playerEquipmentEntity.TotalFightPoint; }
        }

        #endregion

        #region Random Attributes

        public Dictionary<FightAttributeTypes, PlayerEquipmentAttribute> RandomAttributes
        {
            get { return _playerEquipmentEntity.RandomAttributes; }
            set { _playerEquipmentEntity.RandomAttributes = value; }
        }

        /// <summary>
        /// Backing field for Template, filled by FromServer from the template cache.
        /// </summary>
        private PlayerEquipmentTemplate _template;

        #endregion

        #region Fixed Attributes

        public Dictionary<FightAttributeTypes, PlayerEquipmentAttribute> FixedAttributes
        {
            get { return _playerEquipmentEntity.FixedAttributes; }
            set { _playerEquipmentEntity.FixedAttributes = value; }
        }

        /// <summary>
        /// The explicit interface cast reaches the entity's interface implementation; its bool
        /// result is passed back unchanged, as in AddFixedAttribute below.
        /// </summary>
        public bool UpdateFixedAttribute(FightAttributeTypes type, ushort baseAttributeValue, ushort enhanceAttributeValue)
        {
            return ((IPlayerEquipmentEntity)_playerEquipmentEntity).UpdateFixedAttribute(type, baseAttributeValue, enhanceAttributeValue);
        }

        public bool AddFixedAttribute(FightAttributeTypes type, ushort baseAttributeValue, ushort enhanceAttributeValue)
        {
            return ((IPlayerEquipmentEntity)_playerEquipmentEntity).AddFixedAttribute(type, baseAttributeValue, enhanceAttributeValue);
        }

        #endregion

        #region RelicAttribute
        public Dictionary<string, RelicAttribute> RelicAttributes
        {
            get { return _playerEquipmentEntity.RelicAttributes; }
            set { _playerEquipmentEntity.RelicAttributes = value; }
        }

        /// <summary>
        /// Unlike the fixed-attribute methods, the relic add and update return nothing, so callers
        /// get no success signal from here.
        /// </summary>
        public void AddRelicAttribute(string templateId,byte level,ushort attributeValue)
        {
            ((IPlayerEquipmentEntity)_playerEquipmentEntity).AddRelicAttribute(templateId, level, attributeValue);
        }

        public void UpdateRelicAttribute(string templateId,byte level,ushort attributeValue)
        {
            ((IPlayerEquipmentEntity)_playerEquipmentEntity).UpdateRelicAttribute(templateId, level, attributeValue);
        }

        /// <summary>
        /// Clears the entity's own dictionary in place, so GetAttribType returns Normal afterwards.
        /// </summary>
        public void ClearRelicAttributes()
        {
            RelicAttributes.Clear();
        }
        #endregion

        #region Jewel

        public Dictionary<byte, PlayerEquipmentJewelInfo> JewelList
        {
            get { return _playerEquipmentEntity.JewelList; }
            set { _playerEquipmentEntity.JewelList = value; }
        }

        #region Drill

        /// <summary>
        /// Drill, InlayJewel and DigoutJewel each forward to the wrapped entity and return its
        /// GameErrorCode as is; this wrapper adds no checks of its own.
        /// </summary>
        public GameErrorCode Drill(byte position)
        {
            return ((IPlayerEquipmentEntity)_playerEquipmentEntity).Drill(position);
        }

        #endregion

        #region InlayJewel

        public GameErrorCode InlayJewel(byte position, string jewelId)
        {
            return ((IPlayerEquipmentEntity)_playerEquipmentEntity).InlayJewel(position, jewelId);
        }

        #endregion

        #region DigoutJewel

        public GameErrorCode DigoutJewel(byte position)
        {
            return ((IPlayerEquipmentEntity)_playerEquipmentEntity).DigoutJewel(position);
        }

        #endregion

        #endregion

        #region Template

        public PlayerEquipmentTemplate Template { get => _template; set => _template = value; }

        #endregion

        #region Client

        /// <summary>
        /// Returns null both when JewelList is null and when it is empty, so callers must test for
        /// null rather than for an empty dictionary.
        /// </summary>
        public Dictionary<byte, PlayerEquipmentJewel> PlayerEquipmentJewelList
        {
            get
            {
                if (JewelList == null)
                    return null;
                else if (JewelList.Count <= 0)
                    return null;

                // Builds a new dictionary of new PlayerEquipmentJewel objects on each read, keyed
                // by the same byte socket position; editing the result does not change JewelList,
                // and every read repeats the template lookups.
                return JewelList.ToDictionary(variable => variable.Key, variable => PlayerEquipmentJewel.ByPlayerEquipmentJewelInfo(variable.Value));
            }
        }

        #endregion
    }
}
