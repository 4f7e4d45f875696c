/*
 * Carries a skill name and a one-byte RearchLevel for the CLevelUpPlayerSkill command; PackBody
 * and UnpackBody handle the same two fields in the same order.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Request
{
    [RequestBodyFor(CommandCodes.CLevelUpPlayerSkill)]
    public class LevelUpPlayerSkillRequest : PacketBodyBase
    {
        private string skillName;
        private byte rearchLevel;

        public LevelUpPlayerSkillRequest()
        {
        }

        public string SkillName
        {
            get { return this.skillName; }
            set { this.skillName = value; }
        }

        public byte RearchLevel
        {
            get { return this.rearchLevel; }
            set { this.rearchLevel = value; }
        }

        /// <summary>
        /// Reads the string before the byte, mirroring PackBody; changing the order on one side
        /// only would misread every field after it.
        /// </summary>
        protected override void UnpackBody(IByteStreamSerializer reader)
        {
            this.SkillName = reader.ReadString();
            this.RearchLevel = reader.ReadByte();
        }

        protected override void PackBody(IByteStreamSerializer writer)
        {
            writer.Write(this.SkillName);
            writer.Write(this.RearchLevel);
        }
    }
}
