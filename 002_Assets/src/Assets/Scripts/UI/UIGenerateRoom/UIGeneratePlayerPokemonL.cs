/*
 * Left-side card that adds no behaviour: its UpdateData override passes both arguments straight to
 * the base. Unlike the base, the override declares no default values, so calls made through this
 * type must pass both arguments.
 */
using Assets.Scripts.UI.Tools;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ServerClientShared.Definations;
namespace Assets.Scripts.UI.UIGenerateRoom
{   
    internal class UIGeneratePlayerPokemonL : UIGeneratePlayerPokemonBase
    {    
        internal override void UpdateData(IBasePlayerEntity pplayer, Pokemon ppokemon)
        {
            base.UpdateData(pplayer,ppokemon);
        }      
    }
}
