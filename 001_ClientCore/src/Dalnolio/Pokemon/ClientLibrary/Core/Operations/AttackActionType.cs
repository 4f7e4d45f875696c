/*
 * Classifies attack actions; Normal and FinalHit alias Attack and KillMonster.
 */
namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations {
    public enum AttackActionType {
        None,
        Aoe,
        Attack,
        KillMonster,
        Supply,
        Critical,
        Normal = Attack,
        FinalHit = KillMonster,
    }
}
