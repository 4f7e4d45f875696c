/*
 * Tells the Pokemon depot screen how it was entered and what to work on: the entry mode, a team
 * operation, a grid index, a rarity limit and the currently selected Pokemon. The nested enum
 * gives several entry points names that map onto four modes.
 */
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs;
namespace Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters
{
    public class SpriteDepotParameter:IUIParameter
    {
        /// <summary>
        /// Aliases reuse the four base values: MainMenu and FromMenuBar are 0, FromTrade and
        /// TradeSprite are 1, FromEvolution is 2, and Evolvtion and FromAdventureTeam are 3. An
        /// unset IntoDepot holds 0, which is BrowseMode.
        /// </summary>
        public enum EnterIntoDepot
        { BrowseMode = 0, singleMode = 1 ,EventMode = 2,EvolutionMode=3, MainMenu = BrowseMode,
            FromMenuBar = BrowseMode, FromEvolution = EventMode, Evolvtion = EvolutionMode, FromTrade = singleMode, TradeSprite = singleMode, FromAdventureTeam = EvolutionMode}; 
         private int _gridIndex;
         private EnterIntoDepot _intoDepot;
         private OperationType _operate;
         private int _limitRarity;//限制英雄的星级
         private Dalnolio.Pokemon.ClientLibrary.Core.Entities.Pokemon _currentSelectPokemon;
         public int GridIndex
         {
             set {_gridIndex = value; }
             get { return _gridIndex; }
         }
         public EnterIntoDepot IntoDepot
         {
             set { _intoDepot = value; }
             get { return _intoDepot; }
         }
         public OperationType TeamOperation
         {
             set { _operate = value; }
             get { return _operate; }
         }

         public int LimitRarity
         {
             get { return _limitRarity; }
             set { _limitRarity = value; }
         }

         public Dalnolio.Pokemon.ClientLibrary.Core.Entities.Pokemon CurrentSelectPokemon
         {
             set { _currentSelectPokemon = value; }
             get { return _currentSelectPokemon; }
         }
    }
}
