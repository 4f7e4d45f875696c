/*
 * Pairs a byte level with an unsigned money amount, both read and written without any checks.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class EquipmentLevelUpAttribute
    {
        /// <summary>
        /// The byte type limits the level to 0 through 255.
        /// </summary>
        private byte level;

        public byte Level
        {
            get { return this.level; }
            set { this.level = value; }
        }

        private uint consumeGameMoney;

        public uint ConsumeGameMoney
        {
            get { return this.consumeGameMoney; }
            set { this.consumeGameMoney = value; }
        }
    }
}
