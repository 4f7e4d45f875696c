/*
 * One entry of a quick equipment swap: the equipment put on, the one taken off, and whether jewels
 * move across.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 一键换装的一项: 换上的装备, 换下的装备(可为空), 是否转移宝石
    /// </summary>
    public class FastChangePlayerEquipmentInfo<T>
    {
        /// <summary>
        /// Leaves the old equipment as default(T), which is null for reference types, for a slot
        /// that had nothing equipped.
        /// </summary>
        public FastChangePlayerEquipmentInfo(T newPlayerEquipment, bool isSwapJewel)
            : this(newPlayerEquipment, default(T), isSwapJewel)
        {
        }

        public FastChangePlayerEquipmentInfo(T newPlayerEquipment, T oldPlayerEquipment, bool isSwapJewel)
        {
            NewPlayerEquipment = newPlayerEquipment;
            OldPlayerEquipment = oldPlayerEquipment;
            IsSwapJewel = isSwapJewel;
        }

        public T NewPlayerEquipment { get; set; }

        public T OldPlayerEquipment { get; set; }

        public bool IsSwapJewel { get; set; }
    }
}
