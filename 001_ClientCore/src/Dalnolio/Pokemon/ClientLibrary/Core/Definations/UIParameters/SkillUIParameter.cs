/*
 * Describes one skill of a selected Pokemon for a skill screen: the skill template id, its level,
 * the slot it sits in, a view-only flag and the required wake-up count.
 */
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations.Filters;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters
{
    public class SkillUIParameter : IUIParameter
    {
        private Dalnolio.Pokemon.ClientLibrary.Core.Entities.Pokemon _pokemon;
        private string _skillId;
        /// <summary>
        /// Written through SkillLevel, which has no getter, so outside code can set the level but
        /// only code inside this class can read it.
        /// </summary>
        private byte _skillLevel;
        /// <summary>
        /// Slot, level and wake-up count are bytes, so each ranges from 0 to 255.
        /// </summary>
        private byte _slot;
        private bool _viewMode;
        private byte _requiredWakeUpCount;

        public Dalnolio.Pokemon.ClientLibrary.Core.Entities.Pokemon SelectedPokemon
        {
            get { return _pokemon; }
            set { _pokemon = value; }
        }

        public string SkillTemplateId
        {
            get { return _skillId; }
            set { _skillId = value; }
        }

        public byte SkillLevel
        {
            set { _skillLevel = value; }
        }

        public byte Slot
        {
            get { return _slot; }
            set { _slot = value; }
        }

        public bool ViewMode
        {
            get { return _viewMode; }
            set { _viewMode = value; }
        }
        public byte RequiredWakeUpCount
        {
            get { return _requiredWakeUpCount; }
            set { _requiredWakeUpCount = value; }
        }
    }
}
