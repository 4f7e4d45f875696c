/*
 * UI parameter for the item UI. It carries the item, the context it was opened from and an
 * optional backpack GameObject.
 */
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using UnityEngine;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters
{
    public class ItemUIParameter : IUIParameter
    {
        #region 对外属性

        public enum FromFlag: int
        {
            Backpack = 0,
            PokemonEvolution = 1,
            Drop = 2,
            Other = 3,
            /// <summary>
            /// An alias with the same value 1 as PokemonEvolution, so the two compare equal.
            /// </summary>
            Evolvition = PokemonEvolution,
        }

        public ItemUIParameter()
        {
        }

        public Item Item{get;set;}

        public  FromFlag EnmFromFlag { get; set; }

        public GameObject BackpackGameObject{get;set;}

        #endregion
    }
}
