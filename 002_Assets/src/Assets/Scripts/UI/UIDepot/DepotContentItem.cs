/*
 * Shows one Pokemon as a cell in the depot grid. Awake looks up the cell's child widgets by fixed
 * paths, and every widget field stays null until then, so Awake must run before SetItemInfo.
 * SetItemInfo fills the widgets from the Pokemon and its template: rarity stars and border,
 * attribute tint and name, level, name with evolve suffix, effects, a team/new tag and a lock
 * marker. Depending on eventUpdate, the icon is either cleared or loaded asynchronously through
 * ResourceManager, and SetIcon can also set it directly. On destroy, the texture held by the icon
 * is passed to ResourceManager to destroy it.
 */
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.UI.UIDepot
{
    /// <summary>
    /// 背包界面Item;
    /// </summary>
    internal class DepotContentItem : ExtendedMonoBehaviour
    {
        /// <summary>
        /// 宝可梦图标
        /// </summary>
        public UITexture ItemIconUITexture;

        /// <summary>
        /// 稀有度边框纹理
        /// </summary>
        private UITexture _borderRedUITexture;

        /// <summary>
        /// 稀有度边框精灵
        /// </summary>
        private UISprite _borderUISprite;

        /// <summary>
        /// 属性图标
        /// </summary>
        private UITexture _attributeUITexture;

        /// <summary>
        /// 属性名称
        /// </summary>
        private UILabel _attributeUILabel;

        /// <summary>
        /// 等级
        /// </summary>
        private UILabel _levelUILabel;

        /// <summary>
        /// 名称
        /// </summary>
        private UILabel _nameUILabel;

        /// <summary>
        /// 标签图标
        /// </summary>
        private UISprite _tagUISprite;

        /// <summary>
        /// 标签文字：已上阵/NEW
        /// </summary>
        private UILabel _tagUILabel;

        /// <summary>
        /// 锁定图标
        /// </summary>
        private UISprite _isLockUISprite;

        /// <summary>
        /// StarBg 下的星级图标
        /// </summary>
        private List<UISprite> _starList;

        /// <summary>
        /// StarBg
        /// </summary>
        private GameObject _starGameObject;

        /// <summary>
        /// 特效
        /// </summary>
        private GameObject _effect_change_First;

        /// <summary>
        /// 特效
        /// </summary>
        private GameObject _effect_change_Second;

        /// <summary>
        /// 当前显示的宝可梦
        /// </summary>
        public Pokemon PokemonInfo { get; private set; }

        /// <summary>
        /// 获取子物体上的组件
        /// </summary>
        public void Awake()
        {
            // The public ItemIconUITexture is overwritten here with the "Texture" child, replacing
            // any inspector value. If a named child is missing, FindChild returns null and the
            // .gameObject access throws.
            ItemIconUITexture = gameObject.transform.FindChild("Texture").gameObject.GetComponent<UITexture>();
            _borderRedUITexture = gameObject.transform.FindChild("Light").gameObject.GetComponent<UITexture>();
            _borderUISprite = gameObject.transform.FindChild("Light2").gameObject.GetComponent<UISprite>();
            _attributeUITexture = gameObject.transform.FindChild("Attrib").gameObject.GetComponent<UITexture>();
            _attributeUILabel = gameObject.transform.FindChild("Attrib/Label").gameObject.GetComponent<UILabel>();

            _starGameObject = gameObject.transform.FindChild("StarBg").gameObject;
            _effect_change_First = gameObject.transform.FindChild("effect_change_First").gameObject;
            _effect_change_Second = gameObject.transform.FindChild("effect_change_Second").gameObject;

            _levelUILabel = gameObject.transform.FindChild("Level").gameObject.GetComponent<UILabel>();
            _nameUILabel = gameObject.transform.FindChild("Name").gameObject.GetComponent<UILabel>();
            _tagUISprite = gameObject.transform.FindChild("Tag").gameObject.GetComponent<UISprite>();
            _tagUILabel = gameObject.transform.FindChild("Tag/Label").gameObject.GetComponent<UILabel>();
            _isLockUISprite = gameObject.transform.FindChild("Lock").gameObject.GetComponent<UISprite>();
            // Collects every UISprite under StarBg in hierarchy order, including one on StarBg
            // itself if it has one. SetSpriteListEnable later turns these on according to the
            // template rarity.
            _starList = _starGameObject.transform.GetComponentsInChildren<UISprite>().ToList();
        }

        /// <summary>
        /// 设置宝可梦图标信息
        /// </summary>
        /// <param name="pInfo">The p info.</param>
        /// <param name="IsShowTag">是否显示已上阵/NEW 标签</param>
        /// <param name="eventUpdate">为 true 时加载图标，否则清空图标</param>
        public void SetItemInfo(Pokemon pInfo, bool IsShowTag = true, bool eventUpdate = false)
        {
            PokemonInfo = pInfo;

            // Without eventUpdate nothing is loaded and the old icon is dropped. A texture can
            // still be supplied later through SetIcon.
            if (!eventUpdate)
            {

                ItemIconUITexture.mainTexture = null;
            }
            else
            {
                // The load runs as a coroutine, so the icon appears once the resource is ready,
                // while the labels below are set at once.
                StartCoroutine(CoLoadPokemonIcon(PokemonInfo.Temeplate.PictureLittle));
            }
            var attribute = PokemonInfo.Temeplate.Attribute;
            CommonUtility.SetSpriteListEnable(_starList, PokemonInfo.Temeplate.Rarity);
            // The border colour depends only on the template rarity, drawn with the shared HSB
            // shader.
            CommonUtility.SetBorderColor(UIBase.HSBShader, _borderRedUITexture, _borderUISprite, PokemonInfo.Temeplate.Rarity);
            // The attribute icon is tinted with HSB values looked up for the attribute; the label
            // below takes that attribute's name and colour.
            CommonUtility.SetTextureHSB(_attributeUITexture, UIBase.HSBShader, CommonUtility.GetHSB(attribute));
            _attributeUILabel.text = CommonUtility.GetPokemonAttribName(attribute);
            _attributeUILabel.color = CommonUtility.GetColorByPokemonAttributes(attribute);
            // For example, level 12 shows "Lv.12".
            _levelUILabel.text = "Lv." + PokemonInfo.Level;
            _nameUILabel.text = PokemonInfo.Temeplate.Name + PokemonInfo.Temeplate.EvolvePostfix;

            CommonUtility.SetPokemonEffect(PokemonInfo.Temeplate.RaceSerialNumber, _effect_change_First, _effect_change_Second);

            // Being in the team outranks being new: a Pokemon that is both shows the team tag.
            // When IsShowTag is false, the tag is hidden whatever the flags are.
            if (IsShowTag)
            {
                if (PokemonInfo.IsInFight)
                {
                    _tagUISprite.gameObject.SetActive(true);
                    _tagUISprite.spriteName = "IconTeam";
                    _tagUILabel.text = _("已上阵");
                }
                else if (PokemonInfo.IsNew)
                {
                    _tagUISprite.gameObject.SetActive(true);
                    _tagUISprite.spriteName = "IconNew";
                    _tagUILabel.text = _("NEW");
                }
                else
                {
                    _tagUISprite.gameObject.SetActive(false);
                }
            }
            else
            {
                _tagUISprite.gameObject.SetActive(false);
            }

            // The lock marker simply mirrors ForbiddenWonder.
            if (PokemonInfo.ForbiddenWonder)
            {
                _isLockUISprite.gameObject.SetActive(true);
            }
            else
            {
                _isLockUISprite.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 协程加载宝可梦图标
        /// </summary>
        /// <param name="assetId">The asset identifier.</param>
        private IEnumerator CoLoadPokemonIcon(string assetId)
        {
            // Holds whatever object the load callback passes. If the callback isn't invoked it
            // stays null, and SetIcon then clears the icon.
            Texture2D tex = null;
            // Yielding on the nested coroutine waits for the load to finish before SetIcon runs.
            yield return StartCoroutine(
                ResourceManager.Instance.CoLoadResource<Texture2D, string>(assetId, (id, o, data, result, ex) =>
                {
                    tex = o;
                }));
            SetIcon(tex);
        }

        /// <summary>
        /// 设置图标
        /// </summary>
        /// <param name="tex">The tex.</param>
        public void SetIcon(Texture2D tex)
        {
            // OnDestroy only releases the texture that is present when the cell is destroyed.
            ItemIconUITexture.mainTexture = tex;

        }

        /// <summary>
        /// 在销毁时删除UITexture纹理。
        /// </summary>
        public void OnDestroy()
        {
            // Read before clearing, so the UITexture no longer refers to the texture when the
            // cache destroys it.
            var cachedTexture = ItemIconUITexture.mainTexture;
            ItemIconUITexture.mainTexture = null;
            // An icon that was never loaded, or was cleared, has nothing to release.
            if (cachedTexture == null)
            {
                return;
            }
            ResourceManager.Instance.DestroyCachedResource(cachedTexture);
        }
    }
}
