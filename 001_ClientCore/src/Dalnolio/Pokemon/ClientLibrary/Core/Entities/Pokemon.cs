/*
 * Wraps a shared PokemonEntity for the client, forwarding most properties to it while adding
 * change notifications and a few client-only values. Level and PokemonFightPoint raise a logic
 * event only when the stored value actually changes; SetEffortAttributes raises one after writing
 * all six stats. FromServer is the only construction path: it attaches the entity, caches the
 * PokemonTemplate by id and loads the IsNew flag from PlayerPrefs, and the _creating flag keeps
 * that load from being written back. TemplateId refreshes the cached template when it changes, and
 * IsInFight reads the current player's fight list.
 */
#region using
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using UnityEngine;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
#endregion

namespace Dalnolio.Pokemon.ClientLibrary.Core.Entities
{
    public class Pokemon : IEntity, IPokemonEntity
    {
        private PokemonEntity _sharedPokemonEntity;

        private Pokemon() { }

        /// <summary>
        /// 该Entity只定义了客户端的对象 服务器端有对应的另一个Entity
        /// </summary>
        public bool IsClientEntity { get { return true; } }

        /// <summary>
        /// Needs ClientApplication.Instance.CurrentPlayer to be set; membership is checked by this
        /// pokemon's Id.
        /// </summary>
        public bool IsInFight
        {
            get { return ClientApplication.Instance.CurrentPlayer.FightPokemons.Contains(Id); }
        }

        #region _sharedPokemonEntity shortcuts

        public Guid Id
        {
            get { return _sharedPokemonEntity.Id; }
            set { _sharedPokemonEntity.Id = value; }
        }
        public byte Level
        {
            get { return _sharedPokemonEntity.Level; }
            set
            {
                // The old value is compared with what the entity holds after the write, so setting
                // the same level, say 12 to 12, raises no OnPokemonLevelChanged.
                byte oldLevel = _sharedPokemonEntity.Level;
                _sharedPokemonEntity.Level = value;
                if(_sharedPokemonEntity.Level!=oldLevel)
                {
                    LogicEventHolder.OnPokemonLevelChanged(Id);
                }
            }
        }
        public bool IsMale
        {
            get { return _sharedPokemonEntity.IsMale; }
            set { _sharedPokemonEntity.IsMale = value; }
        }
        public uint Exp
        {
            get { return _sharedPokemonEntity.Exp; }
            set { _sharedPokemonEntity.Exp = value; }
        }
        public string TemplateId
        {
            get { return _sharedPokemonEntity.TemplateId; }
            set
            {
                // Only a different id updates the entity and re-reads the template from the cache,
                // so assigning the same id does no lookup.
                if (_sharedPokemonEntity.TemplateId != value)
                {
                    _sharedPokemonEntity.TemplateId = value;
                    _template = TemplateManager.Instance.FindTemplateFromCache<PokemonTemplate>(value); //限制一次读取
                }
            }
        }
        public List<byte> SkillLevels
        {
            get { return _sharedPokemonEntity.SkillLevels; }
            set { _sharedPokemonEntity.SkillLevels = value; }
        }
        public void UpdateSkillLevel(byte skillPositionNum)
        {
            ((IPokemonEntity)_sharedPokemonEntity).UpdateSkillLevel(skillPositionNum);
        }
        public PokemonAttribute EffortAttributes
        {
            get { return _sharedPokemonEntity.EffortAttributes; }
            set { _sharedPokemonEntity.EffortAttributes = value; }
        }
        public bool IsLock
        {
            get { return _sharedPokemonEntity.IsLock; }
            set { _sharedPokemonEntity.IsLock = value; }
        }
        public DateTime GeneratePokemonTime
        {
            get { return _sharedPokemonEntity.GeneratePokemonTime; }
            set { _sharedPokemonEntity.GeneratePokemonTime = value; }
        }
        public byte GeneratePokemonCount
        {
            get { return _sharedPokemonEntity.GeneratePokemonCount; }
            set { _sharedPokemonEntity.GeneratePokemonCount = value; }
        }
        public byte CanGeneratePokemonCount
        {
            get { return _sharedPokemonEntity.CanGeneratePokemonCount; }
            set { _sharedPokemonEntity.CanGeneratePokemonCount = value; }
        }
        public uint PokemonFightPoint
        {
            get { return _sharedPokemonEntity.PokemonFightPoint; }
            set
            {
                // Same pattern as Level: OnPokemonFightPointChanged fires only when the stored
                // value differs from the previous one, for example 1500 to 1620 but not 1500 to
                // 1500.
                uint oldValue = _sharedPokemonEntity.PokemonFightPoint;
                _sharedPokemonEntity.PokemonFightPoint = value;
                if (_sharedPokemonEntity.PokemonFightPoint != oldValue)
                {
                    LogicEventHolder.OnPokemonFightPointChanged(Id);
                }
            }
        }
        public bool SecondGeneration
        {
            get { return _sharedPokemonEntity.SecondGeneration; }
            set { _sharedPokemonEntity.SecondGeneration = value; }
        }
        public bool Variant
        {
            get { return _sharedPokemonEntity.Variant; }
            set { _sharedPokemonEntity.Variant = value; }
        }
        /// <summary>
        /// All six stats are written before the single OnPokemonEffortChanged, so listeners never
        /// see a half-updated set.
        /// </summary>
        public void SetEffortAttributes(uint hp, uint attack, uint defense, uint spatk, uint apdef, uint speed)
        {
            EffortAttributes.Hp = hp;
            EffortAttributes.Attack = attack;
            EffortAttributes.Defense = defense;
            EffortAttributes.SpAtk = spatk;
            EffortAttributes.SpDef = apdef;
            EffortAttributes.Speed = speed;
            LogicEventHolder.OnPokemonEffortChanged(Id);
        }

        #endregion

        public DateTime CreateTime
        {
            get { return _sharedPokemonEntity.CreateTime; }
            set { _sharedPokemonEntity.CreateTime = value; }
        }

        public bool ForbiddenWonder
        {
            get { return _sharedPokemonEntity.ForbiddenWonder; }
            set { _sharedPokemonEntity.ForbiddenWonder = value; }
        }

        internal static Pokemon FromServer(PokemonEntity serverEntity)
        {
            var pokemon = new Pokemon();
            pokemon._sharedPokemonEntity = serverEntity;
            // The template is cached here and afterwards refreshed only through the TemplateId
            // setter.
            pokemon._template = TemplateManager.Instance.FindTemplateFromCache<PokemonTemplate>(pokemon.TemplateId); //限制一次读取
            // Reads the per-Id PlayerPrefs value with a default of 1, so a pokemon with no stored
            // value starts as new; because _creating is still true, this assignment is not written
            // back.
            pokemon.IsNew = PlayerPrefsHelper.GetIntProperty(pokemon.Id, "IsNew", 1)==1;
            // From here on, changes to IsNew are persisted.
            pokemon._creating = false;
            return pokemon;
        }

        /// <summary>
        /// True until FromServer finishes, which suppresses the PlayerPrefs write in the IsNew
        /// setter during construction.
        /// </summary>
        private bool _creating = true;
        private bool _isNew;

        public bool IsNew
        {
            get { return _isNew; }
            set
            {
                var oldValue = _isNew;
                _isNew = value;
                // Writes only after construction and only on a real change, storing 1 for true and
                // 0 for false under the key "IsNew" for this Id.
                if(!_creating && oldValue!=value)
                {
                    PlayerPrefsHelper.SetIntProperty(Id, "IsNew", value ? 1 : 0);
                }
            }
        }

        private PokemonTemplate _template;

        /// <summary>
        /// Returns the template cached by FromServer or by the TemplateId setter; nothing here
        /// looks it up again.
        /// </summary>
        public PokemonTemplate Temeplate
        {
            get
            {
                return _template;
            }
        }
    }
}
