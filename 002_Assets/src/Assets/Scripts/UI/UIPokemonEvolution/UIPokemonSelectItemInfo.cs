/*
 * A slot background for a Pokemon to consume: it stores its slot Index and required rarity, and
 * shows or hides a child label naming that rarity.
 */
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;

namespace Assets.Scripts.UI.UIPokemonEvolution
{
    class UIPokemonSelectItemInfo : ExtendedMonoBehaviour
    {
        public int Index;
        public int NeedPokemonRarity;

        private UILabel _rarityLabel;

        void Awake()
        {
            // Needs a child object named Label that carries a UILabel.
            _rarityLabel = gameObject.transform.FindChild("Label").GetComponent<UILabel>();
        }

        public void SetRarity(int rarity)
        {
            _rarityLabel.gameObject.SetActive(true);
            _rarityLabel.text = string.Format("{0}星精灵", rarity);
            // Read back as LimitRarity when the slot opens the depot.
            NeedPokemonRarity = rarity;
        }

        public void ShowLabel(bool active)
        {
            _rarityLabel.gameObject.SetActive(active);
        }
    }
}
