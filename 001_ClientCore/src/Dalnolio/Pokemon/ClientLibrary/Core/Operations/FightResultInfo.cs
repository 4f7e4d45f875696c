/*
 * Carries a fight's outcome: the fight record, the player changes awarded afterward, and the name
 * for the next fight.
 */
namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations
{
    public class FightResultInfo
    {
        public FightResultInfo()
        {
            FightRecord = new Dalnolio.Pokemon.ServerClientShared.Entities.Entity.Record();
            FightAward = new Dalnolio.Pokemon.ServerClientShared.Entities.Entity.PlayerChangesAfterFight();
        }

        public Dalnolio.Pokemon.ServerClientShared.Entities.Entity.Record FightRecord { get; set; }

        public Dalnolio.Pokemon.ServerClientShared.Entities.Entity.PlayerChangesAfterFight FightAward { get; set; }

        public string NextFightPlayerName { get; set; }
    }
}
