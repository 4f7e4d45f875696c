/*
 * Carries the state an equipment screen needs: the part and byte position in focus, up to two
 * equipment items, the page to show and the page it came from, a preview flag, an optional
 * equipment filter and a jewel item. Callers fill the fields before passing the object as an
 * IUIParameter.
 */
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations.Filters;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters
{
    public class PlayerEquipmentUIParameter:IUIParameter
    {
        private PlayerEquipmentPart _part;
        private PlayerEquipment _equipment;
        /// <summary>
        /// A second equipment reference kept apart from Equipment; setting one leaves the other
        /// unchanged.
        /// </summary>
        private PlayerEquipment _equipment2;
        private PlayerEquipmentUIPages _showPage;
        private PlayerEquipmentUIPages _previousPage;
        private bool _previewMode;
        private IFilter<PlayerEquipment> _equipmentFilter;
        private byte _position;
        private Item _jewelItemInfo;
        /// <summary>
        /// Starts at LevelUpEquippedJewel (1), which is the same value as PlayerEquipment, so an
        /// unset instance takes the equipped-jewel case.
        /// </summary>
        public LevelupJewelFlag EnmLevelupJewelFlag = LevelupJewelFlag.LevelUpEquippedJewel;

        public bool IsClickJewelLevelupButton = false;

        public PlayerEquipment Equipment
        {
            get { return _equipment; }
            set { _equipment = value; }
        }

        public PlayerEquipment Equipment2
        {
            get { return _equipment2; }
            set { _equipment2 = value; }
        }

        public PlayerEquipmentUIPages ShowPage
        {
            get { return _showPage; }
            set { _showPage = value; }
        }

        public PlayerEquipmentUIPages PreviousPage
        {
            get { return _previousPage; }
            set { _previousPage = value; }
        }

        public bool PreviewMode
        {
            get { return _previewMode; }
            set { _previewMode = value; }
        }

        public IFilter<PlayerEquipment> EquipmentFilter
        {
            get { return _equipmentFilter; }
            set { _equipmentFilter = value; }
        }

        public byte Position
        {
            get { return _position; }
            set { _position = value; }
        }

        public Item JewelItemInfo
        {
            get { return _jewelItemInfo; }
            set { _jewelItemInfo = value; }
        }


        /// <summary>
        /// Each alias shares its partner's value: Backpack and LevelUpJewel are both 0, and
        /// PlayerEquipment and LevelUpEquippedJewel are both 1. Comparisons cannot tell aliases
        /// apart, and a switch can list only one name per value.
        /// </summary>
        public enum LevelupJewelFlag : int
        { LevelUpJewel = 0, LevelUpEquippedJewel = 1, Backpack = LevelUpJewel, PlayerEquipment = LevelUpEquippedJewel };
    }
}
