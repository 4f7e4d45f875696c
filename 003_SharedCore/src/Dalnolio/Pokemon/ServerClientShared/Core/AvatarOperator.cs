/*
 * Builds an avatar file name from the configured server id and the player id, joined by an
 * underscore and ending in .png.
 */
using System;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    /// <summary>
    /// Avatar 行为库
    /// </summary>
    public static class AvatarOperator
    {        
        public static string SaveName(Guid playerId)
        {
            return string.Format("{0}_{1}.png",  OperatorBase.CoreSetting.ServerId, playerId);
        }
    }
}
