/*
 * Event data for SelectPokemonFinished: a client pokemon plus an OperationType, both fixed at
 * construction.
 */
using System;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs
{
    public class PokemonEventArgs : System.EventArgs
    {
        public PokemonEventArgs(Entities.Pokemon pokemon, OperationType operationType)
        {
            Pokemon = pokemon;
            OperationType = operationType;
        }

        public Entities.Pokemon Pokemon { get; private set; }

        public OperationType OperationType { get; private set; }
    }
}
