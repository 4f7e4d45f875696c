/*
 * Shows one required item for a level-up, with its icon, a rarity border and an owned/needed
 * count. InitializeComponents stores the parent UI, caches the widgets and hooks the click
 * listener. SetData releases the previous icon before loading the new one. A click opens the
 * backpack goods-detail UI for the item that SetData last stored.
 */
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Assets.Scripts.UI.Skill
{
    // ReSharper disable once InconsistentNaming
    class SkillLevelUpItem: ExtendedMonoBehaviour
    {
        private UISprite _rarity6Border = null;
        private UITexture _icon = null;
        private UITexture _border = null;
        private UILabel _lblCount = null;

        /// <summary>
        /// Set by SetData and read by OnClicked, so a click before any SetData call has no template
        /// to use.
        /// </summary>
        private PokemonItemTemplate _itemTemplate = null;
        private IUI _parent = null;
        public void InitializeComponents(IUI parent)
        {
            _parent = parent;
            
            _border = transform.Find("IconBg").GetComponent<UITexture>();
            _icon = transform.Find("IconBg/Icon").GetComponent<UITexture>();
            _rarity6Border = transform.Find("IconBg/Level10").GetComponent<UISprite>();

            _lblCount = transform.Find("countbg/lblCount").GetComponent<UILabel>();

            GetComponent<UIEventListener>().onClick += OnClicked;
        }

        private void OnClicked(GameObject go)
        {
            // Builds an Item from the stored template id so the goods-detail UI can show it. The
            // FromFlag value Other is passed to that UI.
            ItemUIParameter paramiter = new ItemUIParameter{ EnmFromFlag = ItemUIParameter.FromFlag.Other , Item=new Item(0, _itemTemplate.Id, 0)};
            StartCoroutine(UIManager.Instance.CoShowUI("UI_BackpackGoodsDetails", _parent,paramiter,false));
        }
         

        public void SetData(PokemonItemTemplate item, int count,int need)
        {
            _itemTemplate = item;
            // Calling OnDestroy here releases the icon from the previous SetData call before the
            // new one loads, so reusing this item does not keep old textures in the cache.
            OnDestroy();

            CommonUtility.SetBorderColor(UIBase.HSBShader, _border, _rarity6Border, item.Rarity);
            // The count turns green once the owned amount covers the need, and red otherwise: 5/3
            // is green and 3/5 is red.
            _lblCount.text = CommonUtility.GetColoredTextString(string.Format("{0}/{1}", count, need),count >= need ? "00FF00" : "FF0000");
            StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, string>(item.Picture,
                                                                                                    (id, o, v, result, data) =>
                                                                                                         {
                                                                                                             _icon.mainTexture = o;
                                                                                                         }, true));
        }

        /// <summary>
        /// Detaches the icon texture and returns it to the resource cache. It returns at once when
        /// InitializeComponents never ran.
        /// </summary>
        public void OnDestroy()
        {
            if (_icon == null) return;

            Texture tex = _icon.mainTexture;
            _icon.mainTexture = null;
            if (tex != null)
                ResourceManager.Instance.DestroyCachedResource(tex);
        }

    }
}
