/*
 * Describes one equipment level-up step: a level number, a float rate, and the material and game
 * money it consumes. Each value can be read anywhere but set only inside this assembly.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class PlayerEquipmentLevelUpInfo
    {
        public PlayerEquipmentLevelUpInfo()
        {
        
        }

		private byte _Level;
		public byte Level
        {
            get { return _Level; }
            internal set { _Level = value; }
        }

		private float _Rate;
		public float Rate
        {
            get { return _Rate; }
            internal set { _Rate = value; }
        }

		/// <summary>
		/// This count is a signed int, unlike the unsigned money cost below.
		/// </summary>
		private int _ConsumeMaterial;
		public int ConsumeMaterial
        {
            get { return _ConsumeMaterial; }
            internal set { _ConsumeMaterial = value; }
        }

		private uint _ConsumeGameMoney;
		public uint ConsumeGameMoney
        {
            get { return _ConsumeGameMoney; }
            internal set { _ConsumeGameMoney = value; }
        }
  	}
}
