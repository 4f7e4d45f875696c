/*
 * Carries cost figures for player equipment: an experience amount and two game-money amounts for
 * relic operations. Each can be read anywhere but set only inside this assembly.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class PlayerEquipmentLevelInfo
    {
        /// <summary>
        /// Every cost starts at zero here, and the unsigned fields cannot hold negatives.
        /// </summary>
        public PlayerEquipmentLevelInfo()
        {
        
        }

		private uint _LevelUpConsumeExp;
		public uint LevelUpConsumeExp
        {
            get { return _LevelUpConsumeExp; }
            internal set { _LevelUpConsumeExp = value; }
        }

		private uint _RelicInheritConsumeGameMoney;
		public uint RelicInheritConsumeGameMoney
        {
            get { return _RelicInheritConsumeGameMoney; }
            internal set { _RelicInheritConsumeGameMoney = value; }
        }

		private uint _RelicLevelUpConsumeGameMoney;
		public uint RelicLevelUpConsumeGameMoney
        {
            get { return _RelicLevelUpConsumeGameMoney; }
            internal set { _RelicLevelUpConsumeGameMoney = value; }
        }
  	}
}
