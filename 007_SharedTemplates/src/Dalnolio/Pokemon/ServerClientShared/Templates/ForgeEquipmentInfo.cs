/*
 * Holds a byte rarity and a float rate, readable anywhere but settable only within this assembly.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class ForgeEquipmentInfo
    {
        private byte rarity;

        public byte Rarity
        {
            get { return this.rarity; }
            internal set { this.rarity = value; }
        }

        /// <summary>
        /// Any float value is stored unchecked.
        /// </summary>
        private float rate;

        public float Rate
        {
            get { return this.rate; }
            internal set { this.rate = value; }
        }
    }
}
