/*
 * Drives one recycled cell of the gallery list. BindData must run before SetIcon. BindData records
 * whether the pokemon is collected, fills in the name and number, clears the old icon and sets the
 * type. SetIcon then shows the loaded texture and uses HasCollectd to choose its shader.
 */
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;



namespace Assets.Scripts.UI.Gallery
{

    class PokemonGalleryItem : ExtendedMonoBehaviour
    {
		private UITexture _icon;
        private UISprite _typeIcon;
        private UILabel _typeLabel;
		private UILabel _numberLabel;
		private UILabel _nameLabel;
        

        public string Value { get; private set; }
        public bool HasCollectd { get; private set; }

        void Awake()
        {
			_icon = transform.Find("Icon").GetComponent<UITexture>();
            _typeIcon = transform.Find("TypeIcon").GetComponent<UISprite>();
            _typeLabel = transform.Find("TypeIcon/lblType").GetComponent<UILabel>();
			_numberLabel = transform.Find("Number/lblNumber").GetComponent<UILabel>();
			_nameLabel = transform.Find("Name/lblName").GetComponent<UILabel>();
        }

		public void SetIcon(Texture2D tex)
		{
			_icon.mainTexture = tex;

			// Uncollected pokemon get the HSB shader settings through CommonUtility, while
			// collected ones get a new material built on the color shader.
			if (!HasCollectd){
				CommonUtility.SetTextureHSB(_icon, UIBase.HSBShader, new HSB(0,0.5f,0.5f));
			}
			else{					
				_icon.material = new Material(UIBase.ColorShader);
			}
		}

        public void BindData(string templateId, bool hasCollectd, PokemonTemplate pokemon)
        {
            HasCollectd = hasCollectd;
			// Uncollected pokemon hide their name, but the number still shows: a SerialNumber of 7
			// gives "NO 007".
			_nameLabel.text = hasCollectd ? pokemon.Name : "???" ;
			_numberLabel.text = string.Format("NO {0:000}",pokemon.SerialNumber);

			// Clearing the texture keeps a recycled cell from showing the previous item's icon
			// until the new one loads.
			_icon.mainTexture = null;
			Value = templateId;
			GalleryHelper.SetPokemonTypeLabel(pokemon.Attribute, _typeIcon, _typeLabel);
        }
    }
}
