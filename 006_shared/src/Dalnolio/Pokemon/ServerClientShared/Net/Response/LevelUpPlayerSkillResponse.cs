namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    /// <summary>
    /// The answer to leveling up a player skill: as learning one, the player's game money after the cost.
    /// </summary>
    [ResponseBodyFor(CommandCodes.CLevelUpPlayerSkill)]
    public class LevelUpPlayerSkillResponse : SimpleGameMoneyResponse
    {
        /// <summary>
        /// The body is the inherited single UInt64 game money; nothing is added here.
        /// </summary>
        public LevelUpPlayerSkillResponse()
            : base()
        {
        }
    }
}
