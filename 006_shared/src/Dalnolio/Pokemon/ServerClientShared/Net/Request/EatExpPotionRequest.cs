/*
 * Carries a pokemon id and a map of potion template ids to counts for CEatExpPotion. The body is
 * the Guid, then a one-byte entry count, then each key string followed by its Int32 count.
 */
using System;
using System.Collections.Generic;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Request
{
    [RequestBodyFor(CommandCodes.CEatExpPotion)]
    public class EatExpPotionRequest : PacketBodyBase
    {
        public EatExpPotionRequest()
        {
            this.ExpPotions = new Dictionary<string, int>();
        }

        /// <summary>
        /// the pokemon that eats the potions
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// potion template id - count
        /// </summary>
        public Dictionary<string, int> ExpPotions { get; set; }

        protected override void UnpackBody(IByteStreamSerializer reader)
        {
            this.Id = reader.ReadGuid();
            // A fresh map replaces the earlier one, so entries from the constructor or an earlier
            // unpack never mix in. A key repeated in the stream makes Dictionary.Add throw.
            this.ExpPotions = new Dictionary<string, int>();
            var count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                this.ExpPotions.Add(reader.ReadString(), reader.ReadInt32());
            }
        }

        protected override void PackBody(IByteStreamSerializer writer)
        {
            writer.Write(this.Id);
            // A null map is replaced by an empty one, so a count of 0 and no entries are written,
            // and the property is left non-null.
            this.ExpPotions = this.ExpPotions ?? new Dictionary<string, int>();
            writer.Write((byte)this.ExpPotions.Count);
            foreach (var potion in this.ExpPotions)
            {
                writer.Write(potion.Key);
                writer.Write(potion.Value);
            }
        }
    }
}
