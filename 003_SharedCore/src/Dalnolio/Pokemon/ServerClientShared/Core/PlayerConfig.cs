/*
 * A static table of player level-up templates keyed by level, filled by SetPlayerConfig. It is
 * used to test whether a player is at the configured maximum level.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    public static class PlayerConfig
    {
        private static readonly Dictionary<byte, PlayerLevelUpTemplate> PlayerLevelUpTemplates = new Dictionary<byte, PlayerLevelUpTemplate>();

        public static PlayerLevelUpTemplate GetPlayerLevelUpTemplate(byte level)
        {
            // The Dictionary indexer throws KeyNotFoundException for a level that was never
            // registered.
            return PlayerLevelUpTemplates[level];
        }

        public static bool RearchMaxLevelAndExperince(byte level, uint experience)
        {
            // The && short-circuits, so the max-level template is looked up only when level
            // already equals MaxLevel.
            return level == OperatorBase.CoreSetting.MaxLevel && experience == GetPlayerLevelUpTemplate(OperatorBase.CoreSetting.MaxLevel).CurrentLevelMaxExp;

        }

        public static bool RearchMaxLevel(byte level)
        {
            return level == OperatorBase.CoreSetting.MaxLevel;
        }

        public static void SetPlayerConfig(List<PlayerLevelUpTemplate> playerLevelUp)
        {
            foreach (var template in playerLevelUp)
            {
                // Keyed assignment lets a later template with the same Level replace an earlier
                // one.
                PlayerLevelUpTemplates[template.Level] = template;
            }
        }
    }
}
