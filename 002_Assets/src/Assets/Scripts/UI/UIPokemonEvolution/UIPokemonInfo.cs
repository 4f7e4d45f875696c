/*
 * Fills one Pokemon card on the evolution screen: frame colour, attribute background and label,
 * effects, small icon, star width, name line, six combat stats and fight point. UpdateData draws a
 * Pokemon as it is now. UpdateNewData draws the same Pokemon's level with the template named by
 * its EvolveId, and gives each stat row both the new and the current value. Icons load
 * asynchronously and are registered in UIPokemonEvolution.Instance.IconsDictionary so they can be
 * released later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Assets.Scripts.UI.UIPokemonEvolution
{
    class UIPokemonInfo : ExtendedMonoBehaviour 
    {

        public UISprite SprFrameColor;
        /// <summary>
        /// The tex.
        /// </summary>
        public UITexture TexFrame;
        /// <summary>
        /// The tex type bg.
        /// </summary>
        public UITexture TexTypeBg;
        /// <summary>
        /// The lbl type.
        /// </summary>
        public UILabel LblType;
        /// <summary>
        /// The tex icon.
        /// </summary>
        public UITexture TexIcon;
        /// <summary>
        /// The lbl enhance level.
        /// </summary>
        public UILabel LblEnhanceLevel;
        /// <summary>
        /// The spr star.
        /// </summary>
        public UISprite SprStar;
        /// <summary>
        /// The lbl level name.
        /// </summary>
        public UILabel LblLevelName;
        /// <summary>
        /// The lbl fight point.
        /// </summary>
        public UILabel LblFightPoint;
        /// <summary>
        /// The grd attrs.
        /// </summary>
        public UIGrid GrdAttrs;

        /// <summary>
        /// Both effect objects are passed to CommonUtility.SetPokemonEffect along with the race
        /// serial number.
        /// </summary>
        public GameObject EffectChangeFirst;
        public GameObject EffectChangeSecond;
        /// <summary>
        /// The pokemon.
        /// </summary>
        public Pokemon OldPokemon;

        /// <summary>
        /// UpdateNewData sets this to the Pokemon it was given before evolving, not to an evolved
        /// copy.
        /// </summary>
        public Pokemon NewPokemon;

        /// <summary>
        /// Rows in grid child order: 0 Hp, 1 Attack, 2 Defense, 3 SpAtk, 4 SpDef, 5 Speed; the grid
        /// needs at least six.
        /// </summary>
        private List<UIPokemonAttrEntry> _pokemonAttrList;

        /// <summary>
        /// The awake.
        /// </summary>
        void Awake()
        {
            // Collected when the object awakens, so the rows exist before either update method
            // indexes them.
            _pokemonAttrList = GrdAttrs.GetComponentsInChildren<UIPokemonAttrEntry>().ToList();
        }

        /// <summary>
        /// The update data.
        /// </summary>
        /// <param name="pokemon">
        /// The pokemon.
        /// </param>
        internal void UpdateData(Pokemon pokemon)
        {
            // OldPokemon is read by UIPokemonEvolution when it opens the depot. The frame and
            // attribute background are set only when both Pokemon and template exist. The star
            // sprite is 29 wide per rarity point, so rarity 4 gives 116.
            OldPokemon = pokemon;
            //精灵边框
            if (pokemon != null && pokemon.Temeplate != null)
                CommonUtility.SetBorderColor(UIBase.HSBShader, TexFrame, SprFrameColor, pokemon.Temeplate.Rarity);

            //属性底框
            if (pokemon != null && pokemon.Temeplate != null) 
                CommonUtility.SetTextureHSB(TexTypeBg, UIBase.HSBShader, CommonUtility.GetHSB(pokemon.Temeplate.Attribute));
            //属性标签
            LblType.text = CommonUtility.GetPokemonAttribName(pokemon.Temeplate.Attribute);
            // Label text and colour both follow the template's attribute.
            LblType.color = CommonUtility.GetColorByPokemonAttributes(pokemon.Temeplate.Attribute);
            //特效
            CommonUtility.SetPokemonEffect(pokemon.Temeplate.RaceSerialNumber, EffectChangeFirst, EffectChangeSecond);
            //头像
            StartCoroutine(CoLoadIcon(pokemon.Temeplate.PictureLittle));
            //进化后缀
            LblEnhanceLevel.text = pokemon.Temeplate.EvolvePostfix;
            //星级
            SprStar.width = 29 * pokemon.Temeplate.Rarity;
            //姓名
            LblLevelName.text = string.Format("Lv.{0} {1} {2}".__(), pokemon.Level, pokemon.Temeplate.Name, pokemon.Temeplate.EvolvePostfix);
            
            //属性
            var attr = GameManager.Instance.PokemonLogic.CalculatePokemonFightAttribute(pokemon);
            // Stats come from CalculatePokemonFightAttribute with the current template, and the
            // same result feeds GetFightPoint below.
            _pokemonAttrList[0].UpdateData(CommonUtility.GetFightAttributeName(FightAttributeTypes.Hp), attr.Hp.ToString());
            _pokemonAttrList[1].UpdateData(CommonUtility.GetFightAttributeName(FightAttributeTypes.Attack), attr.Attack.ToString());
            _pokemonAttrList[2].UpdateData(CommonUtility.GetFightAttributeName(FightAttributeTypes.Defense), attr.Defense.ToString());
            _pokemonAttrList[3].UpdateData(CommonUtility.GetFightAttributeName(FightAttributeTypes.SpAtk), attr.SpAtk.ToString());
            _pokemonAttrList[4].UpdateData(CommonUtility.GetFightAttributeName(FightAttributeTypes.SpDef), attr.SpDef.ToString());
            _pokemonAttrList[5].UpdateData(CommonUtility.GetFightAttributeName(FightAttributeTypes.Speed), attr.Speed.ToString());

            //战力
            LblFightPoint.text = GameManager.Instance.PokemonLogic.GetFightPoint(pokemon, attr).ToString();
        }

        /// <summary>
        /// Previews the evolution: everything is drawn from the template named by EvolveId, while
        /// the level comes from the current Pokemon.
        /// </summary>
        internal void UpdateNewData(Pokemon pokemon)
        {
            NewPokemon = pokemon;
            //获得新精灵模板
            var template = TemplateManager.Instance.FindTemplateFromCache<PokemonTemplate>(pokemon.Temeplate.EvolveId);
            // When no template is cached, for example when EvolveId is empty, the method returns
            // before drawing, so the panel keeps its earlier content.
            if (template == null)
                return;
            //精灵边框
            CommonUtility.SetBorderColor(UIBase.HSBShader, TexFrame, SprFrameColor, template.Rarity);

            //属性底框
            CommonUtility.SetTextureHSB(TexTypeBg, UIBase.HSBShader, CommonUtility.GetHSB(template.Attribute));
            //属性标签
            LblType.text = CommonUtility.GetPokemonAttribName(template.Attribute);
            LblType.color = CommonUtility.GetColorByPokemonAttributes(template.Attribute);
            //特效
            CommonUtility.SetPokemonEffect(template.RaceSerialNumber, EffectChangeFirst, EffectChangeSecond);
            //头像
            StartCoroutine(CoLoadIcon(template.PictureLittle));
            //进化后缀
            LblEnhanceLevel.text = template.EvolvePostfix;
            //星级
            SprStar.width = 29 * template.Rarity;
            //姓名
            LblLevelName.text = string.Format("Lv.{0} {1} {2}".__(), pokemon.Level, template.Name, template.EvolvePostfix);

            //属性
            var oattr = GameManager.Instance.PokemonLogic.CalculatePokemonFightAttribute(pokemon);
            // oattr uses the current template and attr the target one; each row receives both to
            // show the change, and the fight point uses the target values.
            var attr = GameManager.Instance.PokemonLogic.CalculatePokemonFightAttribute(pokemon, template);
            _pokemonAttrList[0].UpdateNewData(CommonUtility.GetFightAttributeName(FightAttributeTypes.Hp), attr.Hp, oattr.Hp);
            _pokemonAttrList[1].UpdateNewData(CommonUtility.GetFightAttributeName(FightAttributeTypes.Attack), attr.Attack, oattr.Attack);
            _pokemonAttrList[2].UpdateNewData(CommonUtility.GetFightAttributeName(FightAttributeTypes.Defense), attr.Defense, oattr.Defense);
            _pokemonAttrList[3].UpdateNewData(CommonUtility.GetFightAttributeName(FightAttributeTypes.SpAtk), attr.SpAtk, oattr.SpAtk);
            _pokemonAttrList[4].UpdateNewData(CommonUtility.GetFightAttributeName(FightAttributeTypes.SpDef), attr.SpDef, oattr.SpDef);
            _pokemonAttrList[5].UpdateNewData(CommonUtility.GetFightAttributeName(FightAttributeTypes.Speed), attr.Speed, oattr.Speed);

            //战力
            LblFightPoint.text = GameManager.Instance.PokemonLogic.GetFightPoint(pokemon, attr).ToString();
        }

        /// <summary>
        /// Clears the texture, then on load assigns it and records the first texture per asset id
        /// in the evolution screen's dictionary for release on destroy.
        /// </summary>
        private IEnumerator CoLoadIcon(string assetId)
        {
            TexIcon.mainTexture = null;
            yield return StartCoroutine(SingletonMonoBehaviourBase<ResourceManager>.Instance.CoLoadResource<Texture2D, string>(assetId, (id, o, v, result, data) =>
             {
                 TexIcon.mainTexture = o;
                 if (!UIPokemonEvolution.Instance.IconsDictionary.ContainsKey(assetId))
                 {
                     UIPokemonEvolution.Instance.IconsDictionary.Add(assetId, o);
                 }
             }));
        }
    }
}
