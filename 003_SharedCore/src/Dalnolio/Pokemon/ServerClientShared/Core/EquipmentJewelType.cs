namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    /// <summary>
    /// The jewel slots of an equipment, by the drill that opens them; MaxCount is the number of slots.
    /// </summary>
    public enum EquipmentJewelType : byte
    {
        /// <summary>
        /// MaxCount equals 4 and bounds slot indices 0 to 3. Indices 1 to 3 match Copper, Silver
        /// and Gold.
        /// </summary>
        Copper = 1,
        Silver,
        Gold,
        MaxCount,
    }
}
