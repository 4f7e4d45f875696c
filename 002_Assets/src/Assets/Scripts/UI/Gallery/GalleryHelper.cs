/*
 * Maps a pokemon attribute to a sprite name on the given icon and writes the attribute's display
 * name, taken from CommonUtility, into the given label. The list items and the gallery popup both
 * call it.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;


namespace Assets.Scripts.UI.Gallery
{
    internal static class GalleryHelper
    {
        public static void SetPokemonTypeLabel(PokemonAttributes attribute, UISprite typeIcon, UILabel typeLabel)
        {

            // Any attribute not listed here leaves the sprite unchanged, but the label below is
            // still set.
            switch (attribute)
            {
                case PokemonAttributes.Light:
                    typeIcon.spriteName = "light";
                    break;
                case PokemonAttributes.Fire:
                    typeIcon.spriteName = "fire";
                    break;
                case PokemonAttributes.Water:
                    typeIcon.spriteName = "water";
                    break;
                case PokemonAttributes.Grass:
                    typeIcon.spriteName = "grass";
                    break;
                case PokemonAttributes.Dark:
                    typeIcon.spriteName = "dark";
                    break;
            }
            typeLabel.text = CommonUtility.GetPokemonAttribName(attribute);

        }
    }
}
