/*
 * Makes ChoosePokemonLabel visible again whenever this component is disabled, so the prompt label
 * is back in place when the component is switched off.
 */
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.UI.UIPokemonEvolution
{
    class UIEvolutionRemovePokemon : ExtendedMonoBehaviour
    {
        public UILabel ChoosePokemonLabel;

        void OnDisable()
        {
            ChoosePokemonLabel.gameObject.SetActive(true);
        }
    }
}
