/*
 * Returns only whether a pokemon's skill level-up succeeded, as a single boolean after the base
 * result code.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CLevelUpSkill)]
    public class LevelUpSkillResponse : ResponseBodyBase
    {
        public LevelUpSkillResponse()
        {
        }

        /// <summary>
        /// whether the pokemon's skill leveled up (the try may fail)
        /// </summary>
        public bool Success { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            this.Success = reader.ReadBoolean();
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // The whole body is this one boolean, and Unpack reads nothing else.
            writer.Write(this.Success);
        }
    }
}
