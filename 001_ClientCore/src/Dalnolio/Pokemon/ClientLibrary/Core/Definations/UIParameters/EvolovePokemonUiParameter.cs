/*
 * UI parameter that carries the Pokemon entity to be shown by the evolve-Pokemon UI.
 */
using System;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters
{
    public class EvolovePokemonUiParameter : IUIParameter
    {
        private Action _callback;

        public EvolovePokemonUiParameter()
        {
        }

        public Entities.Pokemon Entity { get; set; }
    }
}
