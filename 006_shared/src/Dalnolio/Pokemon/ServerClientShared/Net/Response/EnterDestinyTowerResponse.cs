/*
 * Carries the tower state a player sees on entering the destiny tower, as a single entity that
 * both methods pass through PacketUnity.
 */
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CEnterDestinyTower)]
    public class EnterDestinyTowerResponse : ResponseBodyBase
    {
        public EnterDestinyTowerResponse()
        {
        }

        /// <summary>
        /// 命运塔相关信息
        /// </summary>
        public DestinyTowerEntity DestinyTower { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            DestinyTower = PacketUnity.ReadDestinyTowerEntity(reader);
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // No empty default is substituted here, so DestinyTower is passed to PacketUnity.Write
            // as it stands.
            PacketUnity.Write(writer, DestinyTower);
        }
    }
}
