/*
 * Carries an id and a flag for CViewAttackOrDefensePokemons, sent as a Guid and then one boolean.
 */
using System;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Request
{
    [RequestBodyFor(CommandCodes.CViewAttackOrDefensePokemons)]
    public class ViewAttackOrDefensePokemonsRequest : PacketBodyBase
    {
        public ViewAttackOrDefensePokemonsRequest()
        {
        }

        public Guid Id { get; set; }

        /// <summary>
        /// true: the attack pokemons; false: the defense pokemons
        /// </summary>
        public bool Attack { get; set; }

        protected override void UnpackBody(IByteStreamSerializer reader)
        {
            this.Id = reader.ReadGuid();
            // The boolean is read after the Guid, matching the order PackBody writes them.
            this.Attack = reader.ReadBoolean();
        }

        protected override void PackBody(IByteStreamSerializer writer)
        {
            writer.Write(this.Id);
            writer.Write(this.Attack);
        }
    }
}
