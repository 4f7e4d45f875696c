/*
 * Event data for SelectEvolutionPokemonFinished: the chosen material pokemon and its slot index,
 * both fixed at construction.
 */
using System;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs
{
    /// <summary>
    /// 选择了一只进化材料宠物，放在第 IndexParamerter 个位置
    /// </summary>
    public class SelectPokemonToEvolutionEventArgs : System.EventArgs
    {
        public SelectPokemonToEvolutionEventArgs(Entities.Pokemon pokemon, int index)
        {
            PokemonParameter = pokemon;
            IndexParamerter = index;
        }

        public Entities.Pokemon PokemonParameter { get; private set; }

        public int IndexParamerter { get; private set; }
    }
}
