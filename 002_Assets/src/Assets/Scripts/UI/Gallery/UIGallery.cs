/*
 * Shows the gallery screen: a scrolling list of gallery entries and a detail popup for collected
 * ones. CoOnLoad asks PlayerLogic for the gallery and waits for ReadGalleryCallback to store the
 * entries, whose count then sizes the list in InitializeComponents. As the wrap list recycles
 * cells, _list_ItemUpdateEvent binds each cell and CoLoadIcon fetches its small picture into
 * _icons. Clicking a collected entry runs CoLoadAndShowPopup, which loads the big pictures for the
 * pokemon and its evolve routes and fills in stats, sliders and route slots. Hiding the popup or
 * destroying the screen releases those pictures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.UI.NGuiExtend;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;
namespace Assets.Scripts.UI.Gallery
{

    class UIGallery : UIBase
    {
        /// <summary>
        /// Divisor that turns a stat into a slider value: a stat of 514 gives 514 / 1028 = 0.5.
        /// </summary>
        private const float GalleryTemplateMaxAptitude = 1028f;
        /// <summary>
        /// Small icon textures keyed by asset id, kept so OnDestroyInternal can release them
        /// through the resource cache.
        /// </summary>
        private readonly Dictionary<string, Texture2D> _icons = new Dictionary<string, Texture2D>();
        private UIWrapContentItemExt _list;
        /// <summary>
        /// Set by ReadGalleryCallback, whether it succeeds or fails. CoOnLoad polls it every frame.
        /// </summary>
        private bool _serverDataReadComplete;
        /// <summary>
        /// Gallery entries from the server, each paired with a flag for whether it is collected.
        /// The list's item index selects an entry.
        /// </summary>
        private List<KeyValuePairClass<GalleryTemplate, bool>> _templates;
        private UIRect _popupWindow;
        private UILabel _windowTitle;
        private UITexture _bigTexture;
        private UISprite _attributeSprite;
        private UILabel _attributeLabel;
        private UILabel _hpNameLabel;
        private UILabel _atkNameLabel;
        private UILabel _defNameLabel;
        private UILabel _magNameLabel;
        private UILabel _mrNameLabel;
        private UILabel _spdNameLabel;
        private UILabel _hpValueLabel;
        private UILabel _atkValueLabel;
        private UILabel _defValueLabel;
        private UILabel _magValueLabel;
        private UILabel _mrValueLabel;
        private UILabel _spdValueLabel;
        private UISlider _hpSlider;
        private UISlider _atkSlider;
        private UISlider _defSlider;
        private UISlider _magSlider;
        private UISlider _mrSlider;
        private UISlider _spdSlider;
        /// <summary>
        /// Gallery template id the popup shows. OpenPopup sets it, and the popup coroutine reads it
        /// a frame later.
        /// </summary>
        private string _selectedGalleryTemplateId;
        private Texture2D _myBigPic;
        /// <summary>
        /// The popup has four route slots, and these three arrays share the slot index.
        /// </summary>
        private readonly Transform[] _envolveRoutes = new Transform[4];
        private readonly UITexture[] _envolveRouteTextures = new UITexture[4];
	    private readonly GameObject[] _envolveRouteBlink = new GameObject[4];
		/// <summary>
		/// Maps each evolve route to its big picture, which stays null until that route's load
		/// callback runs. CoLoadAndShowPopup fills it and CleanupPopupResource releases its
		/// textures.
		/// </summary>
		private readonly Dictionary<PokemonOperations.PokemonEnvolveRouteInfo, Texture2D> _envolveInfo = new Dictionary<PokemonOperations.PokemonEnvolveRouteInfo, Texture2D>();

        public override bool NeedMainMenuMask
        {
            get { return true; }
        }

        protected override void OnEnableInternal()
        {
            
        }

        protected override void OnStartInternal(IUIParameter param)
        {

            // Starts with the popup hidden. Hiding also runs CleanupPopupResource.
            OnPopupCloseClicked();
        }

        protected override void OnDisableInternal()
        {
            
        }

        protected override void OnDestroyInternal()
        {
            // Each cell's icon is cleared before the cached textures it may show are released
            // below.
            if (_list != null)
            {
                for (int i = 0; i < _list.GetCellNum(); i++)
                {
                    var item = _list.GetChildItem(i).GetComponent<PokemonGalleryItem>();
                    item.SetIcon(null);
                }
            }
            foreach (Texture2D v in _icons.Values)
            {
                if (v != null)
                {
                    ResourceManager.Instance.DestroyCachedResource(v);
                }
            }
            // Popup pictures are released with DestroyResource, while list icons go through
            // DestroyCachedResource.
            CleanupPopupResource();
        }

        protected override void InitializeComponents()
        {
            //background
            var btnClose = transform.Find("BackgroundAndTitle/btnClose").GetComponent<UIButton>();
            btnClose.onClick.Add(new EventDelegate(OnCloseClicked));

            _list = transform.Find("ListArea/Scroll/Container").GetComponent<UIWrapContentItemExt>();
            // Only the fixed pool of cells gets the click handler, and list items reuse those
            // cells as the list scrolls.
            for (int i = 0, cnt = _list.GetCellNum(); i < cnt; i++)
            {
                _list.GetChildItem(i).GetComponent<UIEventListener>().onClick += OnListItemClicked;
            }

            _popupWindow = transform.Find("Popup").GetComponent<UIRect>();
            var popwindowClose = _popupWindow.transform.Find("BackgroundAndTitle/btnClose").GetComponent<UIButton>();
            popwindowClose.onClick.Add(new EventDelegate(OnPopupCloseClicked));
            _windowTitle = _popupWindow.transform.Find("BackgroundAndTitle/lblTitle").GetComponent<UILabel>();

            _envolveRoutes[0] = _popupWindow.transform.Find("LowerPanel/UpgradeRoute0");
            _envolveRoutes[1] = _popupWindow.transform.Find("LowerPanel/UpgradeRoute1");
            _envolveRoutes[2] = _popupWindow.transform.Find("LowerPanel/UpgradeRoute2");
            _envolveRoutes[3] = _popupWindow.transform.Find("LowerPanel/UpgradeRoute3");
            _envolveRouteTextures[0] = _popupWindow.transform.Find("LowerPanel/UpgradeRoute0/Icon").GetComponent<UITexture>();
            _envolveRouteTextures[1] = _popupWindow.transform.Find("LowerPanel/UpgradeRoute1/Icon").GetComponent<UITexture>();
            _envolveRouteTextures[2] = _popupWindow.transform.Find("LowerPanel/UpgradeRoute2/Icon").GetComponent<UITexture>();
            _envolveRouteTextures[3] = _popupWindow.transform.Find("LowerPanel/UpgradeRoute3/Icon").GetComponent<UITexture>();
            _envolveRouteBlink[0] = _popupWindow.transform.Find("LowerPanel/UpgradeRoute0/Blink").gameObject;
            // Blink markers start hidden, and CoLoadAndShowPopup sets each one per route.
            _envolveRouteBlink[0].SetActive(false);
            _envolveRouteBlink[1] = _popupWindow.transform.Find("LowerPanel/UpgradeRoute1/Blink").gameObject;
            _envolveRouteBlink[1].SetActive(false);
            _envolveRouteBlink[2] = _popupWindow.transform.Find("LowerPanel/UpgradeRoute2/Blink").gameObject;
            _envolveRouteBlink[2].SetActive(false);
            _envolveRouteBlink[3] = _popupWindow.transform.Find("LowerPanel/UpgradeRoute3/Blink").gameObject;
            _envolveRouteBlink[3].SetActive(false);

            _bigTexture = _popupWindow.transform.Find("IconAndAttributes/BigIcon").GetComponent<UITexture>();
            _attributeSprite = _popupWindow.transform.Find("IconAndAttributes/Attribute_bg").GetComponent<UISprite>();
            _attributeLabel = _popupWindow.transform.Find("IconAndAttributes/Attribute_bg/Label").GetComponent<UILabel>();
            _hpNameLabel = _popupWindow.transform.Find("IconAndAttributes/Attributes/lblHp").GetComponent<UILabel>();
            _hpNameLabel.text = ExtendedMonoBehaviour._("生命");
            _atkNameLabel = _popupWindow.transform.Find("IconAndAttributes/Attributes/lblAtk").GetComponent<UILabel>();
            _atkNameLabel.text = ExtendedMonoBehaviour._("物攻");
            _defNameLabel = _popupWindow.transform.Find("IconAndAttributes/Attributes/lblDef").GetComponent<UILabel>();
            _defNameLabel.text = ExtendedMonoBehaviour._("物防");
            _magNameLabel = _popupWindow.transform.Find("IconAndAttributes/Attributes/lblMag").GetComponent<UILabel>();
            _magNameLabel.text = ExtendedMonoBehaviour._("特攻");
            _mrNameLabel = _popupWindow.transform.Find("IconAndAttributes/Attributes/lblMr").GetComponent<UILabel>();
            _mrNameLabel.text = ExtendedMonoBehaviour._("特防");
            _spdNameLabel = _popupWindow.transform.Find("IconAndAttributes/Attributes/lblSpd").GetComponent<UILabel>();
            _spdNameLabel.text = ExtendedMonoBehaviour._("速度");
            _hpValueLabel = _hpNameLabel.transform.Find("lblHpValue").GetComponent<UILabel>();
            _atkValueLabel = _atkNameLabel.transform.Find("lblAtkValue").GetComponent<UILabel>();
            _defValueLabel = _defNameLabel.transform.Find("lblDefValue").GetComponent<UILabel>();
            _magValueLabel = _magNameLabel.transform.Find("lblMagValue").GetComponent<UILabel>();
            _mrValueLabel = _mrNameLabel.transform.Find("lblMrValue").GetComponent<UILabel>();
            _spdValueLabel = _spdNameLabel.transform.Find("lblSpdValue").GetComponent<UILabel>();
            _hpSlider = _hpNameLabel.transform.Find("barHp").GetComponent<UISlider>();
            _atkSlider = _atkNameLabel.transform.Find("barAtk").GetComponent<UISlider>();
            _defSlider = _defNameLabel.transform.Find("barDef").GetComponent<UISlider>();
            _magSlider = _magNameLabel.transform.Find("barMag").GetComponent<UISlider>();
            _mrSlider = _mrNameLabel.transform.Find("barMr").GetComponent<UISlider>();
            _spdSlider = _spdNameLabel.transform.Find("barSpd").GetComponent<UISlider>();
            // Needs _templates from ReadGalleryCallback here, since its count sets how many items
            // the list holds.
            _list.ItemUpdateEvent += _list_ItemUpdateEvent;
            _list.Init(_templates.Count);
        }

        private void OpenPopup(string templateId)
        {
            // The id is kept in a field because the coroutine reads it only after its first yield.
            _selectedGalleryTemplateId = templateId;
            StartCoroutine(CoLoadAndShowPopup());
        }

        private void _list_ItemUpdateEvent(int cellIndex, int itemIndex)
        {
            // Negative item indices are skipped without binding the cell.
            if (itemIndex < 0)
            {
                return;
            }

            var ctrl = _list.GetChildItem(cellIndex).GetComponent<PokemonGalleryItem>();
            var pair = _templates[itemIndex];
            // The gallery entry holds only a pokemon template id. The name, number, attribute and
            // picture come from that cached template.
            var pokemon = TemplateManager.Instance.FindTemplateFromCache<PokemonTemplate>(pair.Key.PokemonTemplateId);
            ctrl.BindData(pair.Key.Id, pair.Value, pokemon);
            // BindData has already cleared this cell's icon, so the old picture does not show
            // while this load runs.
            StartCoroutine(CoLoadIcon(pokemon.PictureLittle, itemIndex, cellIndex));
        }

        private IEnumerator CoLoadIcon(string assetId, int itemIndex, int cellIndex)
        {
            Texture2D tex = null;
            yield return StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, string>(assetId,
                (id, o, v, result, data) =>
                {
                    tex = o;
                    // Cached by asset id even if the cell has since scrolled away, so
                    // OnDestroyInternal still releases the texture.
                    _icons[assetId] = tex;
                }, cancalOnUIClose: true));
            // The cell may have been recycled during the load. For example, if cell 2 asked for
            // item 10 but now shows item 14, the texture is not applied.
            if (_list.GetItemIndexByCell(cellIndex) != itemIndex)
            {
                DebugLog.LogDebug("Has move out of window");
                yield break;
            }
            var item = _list.GetChildItem(cellIndex).GetComponent<PokemonGalleryItem>();
            item.SetIcon(tex);
        }

        private void OnListItemClicked(GameObject sender)
        {
            var item = sender.GetComponent<PokemonGalleryItem>();
            // Uncollected entries never open the popup.
            if (!item.HasCollectd)
            {
                return;
            }
            OpenPopup(item.Value);
        }

        private void OnPopupCloseClicked()
        {
            ShowHidePopup(false);
        }

        private IEnumerator CoLoadAndShowPopup()
        {
            yield return null;

            var galleryTemplate = TemplateManager.Instance.FindTemplateFromCache<GalleryTemplate>(_selectedGalleryTemplateId);
            var template = TemplateManager.Instance.FindTemplateFromCache<PokemonTemplate>(galleryTemplate.PokemonTemplateId);
            // Routes from an earlier opening are dropped before the new ones are added.
            _envolveInfo.Clear();
			var infos = GameManager.Instance.PokemonLogic.GetPokemonEnvolveRouteInfo(galleryTemplate);
			foreach (var info in infos)
			{
				// Each route is added with a null picture before its load starts, so the
				// callback's indexer assignment finds the key. The loads run one after another.
				_envolveInfo.Add(info, null);
				yield return StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, string>(info.Template.PictureBig,
					// bigpicture
					(id, o, v, result, data) =>
					{
						if (result == ResourceLoadResult.Success)
						{
							// A successful load has the "(Clone)" suffix stripped from its name,
							// but the texture is stored whatever the result.
							o.name = o.name.Replace("(Clone)", String.Empty);
						}
						_envolveInfo[info] = o;
					},
					cancalOnUIClose: false));
			}

            yield return StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, string>(template.PictureBig, // bigpicture
                (id, o, v, result, data) =>
                {
                    if (result == ResourceLoadResult.Success)
                    {
                        o.name = o.name.Replace("(Clone)", String.Empty);
                    }
                    _myBigPic = o;
                }, cancalOnUIClose: false));

            // The popup is shown only after every picture load above has finished.
            ShowHidePopup(true);

            GalleryHelper.SetPokemonTypeLabel(template.Attribute, _attributeSprite, _attributeLabel);

            _bigTexture.mainTexture = _myBigPic;
            _windowTitle.text = template.Name;

            // Slots are filled in the order of the dictionary's keys. With 2 routes, slots 0 and 1
            // get pictures and blink flags, and slots 2 and 3 are hidden by the next loop.
            var keys = _envolveInfo.Keys.ToList();
            int i = 0;
            while (i < _envolveInfo.Count)
            {
				_envolveRoutes[i].gameObject.SetActive(true);
				var tmp = _envolveInfo[keys[i]];
				
				 _envolveRouteTextures[i].mainTexture = tmp;
				_envolveRouteBlink[i].SetActive(keys[i].IsBlinkEnvolve);

                i++;
            }
            // Hides the remaining slots up to the fixed count of four.
            while (i < 4)
            {
                _envolveRoutes[i].gameObject.SetActive(false);
                i++;
            }

            _hpValueLabel.text = galleryTemplate.Gallery.Hp.ToString();
            _atkValueLabel.text = galleryTemplate.Gallery.Attack.ToString();
            _defValueLabel.text = galleryTemplate.Gallery.Defense.ToString();
            _magValueLabel.text = galleryTemplate.Gallery.SpAtk.ToString();
            _mrValueLabel.text = galleryTemplate.Gallery.SpDef.ToString();
            _spdValueLabel.text = galleryTemplate.Gallery.Speed.ToString();

            // Float division by the constant gives the fill: an Hp of 257 gives 0.25.
            _hpSlider.value = galleryTemplate.Gallery.Hp / GalleryTemplateMaxAptitude;
            _atkSlider.value = galleryTemplate.Gallery.Attack / GalleryTemplateMaxAptitude;
            _defSlider.value = galleryTemplate.Gallery.Defense / GalleryTemplateMaxAptitude;
            _magSlider.value = galleryTemplate.Gallery.SpAtk / GalleryTemplateMaxAptitude;
            _mrSlider.value = galleryTemplate.Gallery.SpDef / GalleryTemplateMaxAptitude;
            _spdSlider.value = galleryTemplate.Gallery.Speed / GalleryTemplateMaxAptitude;
        }

        /// <summary>
        /// Releases the popup pictures that were loaded and skips null entries.
        /// </summary>
        private void CleanupPopupResource()
        {
            foreach (var kvp in _envolveInfo)
            {
                if (kvp.Value != null)
                {
                    ResourceManager.Instance.DestroyResource(kvp.Value);
                }
            }

            if (_myBigPic != null)
            {
                ResourceManager.Instance.DestroyResource(_myBigPic);
            }
        }

        private void ShowHidePopup(bool show)
        {
            _popupWindow.gameObject.SetActive(show);
            // Hiding always releases the popup pictures, so they are held only while the popup is
            // open.
            if (!show)
            {
                CleanupPopupResource();
            }
        }

        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            // The callback may run later, so the loop yields one frame at a time until it has set
            // the flag.
            GameManager.Instance.PlayerLogic.GetGallery(ReadGalleryCallback);
            while (!_serverDataReadComplete)
            {
                yield return null;
            }
        }

        private void ReadGalleryCallback(GameErrorCode code, List<KeyValuePairClass<GalleryTemplate, bool>> data)
        {
            // The flag is set before the error check so that CoOnLoad stops waiting on failure
            // too.
            _serverDataReadComplete = true;
            _templates = data;
            if (code != GameErrorCode.Success)
            {
                // On failure the error text is shown in a tip box with the argument 5, and loading
                // is cancelled.
                UIManager.Instance.ShowTipBox(GameManager.Instance.GetGameErrorCodeString(code), 5);
                CancelLoad();
            }
        }

        private void OnCloseClicked()
        {
            UIManager.Instance.HideUI(Id);
        }
    }
}
