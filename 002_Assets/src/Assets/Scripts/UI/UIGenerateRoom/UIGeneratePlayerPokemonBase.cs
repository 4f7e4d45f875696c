/*
 * Base widget for one player-and-pokemon card in the generate room. UpdateData stores the pair in
 * the public _player and _pokemon fields, then either fills every label and texture from them or
 * hides them. Subclasses override UpdateData and may set those fields themselves before calling
 * the base. The player avatar and the pokemon picture load asynchronously through CoLoadIcon.
 */
using System.Collections;
using Assets.Scripts.UI.Tools;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;

namespace Assets.Scripts.UI.UIGenerateRoom
{   
    internal class UIGeneratePlayerPokemonBase : ExtendedMonoBehaviour
    {
        /// <summary>
        /// Public so that subclasses and callers can read the pair currently shown;
        /// UIGeneratePlayerPokemonR also writes both fields directly before calling the base
        /// UpdateData.
        /// </summary>
        public IBasePlayerEntity _player;
        public Pokemon _pokemon;

        /// <summary>
        /// Player头像
        /// </summary>
        public UITexture texPlayer;
        /// Player等级
        public UILabel lblPlayerLevel;
        /// Player名字
        public UILabel lblPlayerName;
        /// 精灵头像
        public UITexture texPokemon;
		/// 精灵的框
		public UITexture texFrame;
        /// 精灵属性背景底
        public UITexture texAttrBG;
        /// 属性类型文本
        public UILabel lblPokemonType;
        /// 性别按钮
        public UISprite sprGender;
        /// 星数量
        public UISprite sprStar;
        /// 等级文本
        public UILabel lblPokemonLevel;
        /// 精灵名字
        public UILabel lblPokemonName;
        /// 精灵的战力
        public UILabel lblPokemonPower;
        // Use this for initialization
        void Awake()
        {

        }
        
		/// <summary>
		/// Everything is shown first and filled only when both player and pokemon are non-null. If
		/// either one is null, the same set is hidden again, so a card needs the full pair to
		/// display anything.
		/// </summary>
		internal virtual void UpdateData(IBasePlayerEntity pplayer = null, Pokemon ppokemon = null)
        {
        	_player = pplayer;
        	_pokemon = ppokemon;

            UITools.Instance.ShowGameObject(
                // Player
                texPlayer.gameObject,
                lblPlayerLevel.gameObject,
                lblPlayerName.gameObject,
                //Pokemon框
                texPokemon.gameObject,
                texAttrBG.gameObject,
                lblPokemonType.gameObject,
                sprGender.gameObject,
                sprGender.transform.parent.gameObject,
                sprStar.gameObject,
                sprStar.transform.parent.gameObject,
                lblPokemonLevel.gameObject,
                lblPokemonName.gameObject,
                lblPokemonPower.gameObject
            );
            // The frame and the attribute backdrop are both tinted through the HSB shader with the
            // pokemon attribute's values. The star strip is 33 px per rarity point, so rarity 4
            // gives 132.
            if (_player != null && _pokemon != null)
            {

                //玩家等级
        		lblPlayerLevel.text = string.Format(ExtendedMonoBehaviour.@_(@"Lv.{0}"), _player.Level);
                //玩家名字
        		lblPlayerName.text = _player.Name;

                //精灵框
               CommonUtility.SetTextureHSB(texFrame, UIBase.HSBShader, CommonUtility.GetHSB(_pokemon.Temeplate.Attribute));
                //精灵属性背景底
                CommonUtility.SetTextureHSB(texAttrBG, UIBase.HSBShader, CommonUtility.GetHSB(_pokemon.Temeplate.Attribute));
                //精灵属性类型
                lblPokemonType.text = CommonUtility.GetPokemonAttribName(_pokemon.Temeplate.Attribute);
                // The type label's colour follows the same attribute as the tint.
                lblPokemonType.color = CommonUtility.GetColorByPokemonAttributes(_pokemon.Temeplate.Attribute);
        
                //精灵性别
        		sprGender.spriteName = _pokemon.IsMale ? "male" : "female";
                //精灵星数量
        		sprStar.width = (33 * _pokemon.Temeplate.Rarity);

                //精灵等级
                lblPokemonLevel.text = string.Format(ExtendedMonoBehaviour.@_(@"Lv.{0}"), _pokemon.Level.ToString());
                //精灵名字
				lblPokemonName.text = _pokemon.Temeplate.Name;
                
                //精灵战力
                lblPokemonPower.text = _pokemon.PokemonFightPoint.ToString();


                #region 加载头像

                // Both loads start without waiting. Each texture is set when its load finishes,
                // and a load that doesn't succeed leaves the previous texture in place.
                StartCoroutine(CoLoadIcon(texPlayer, _player.AvatarIconId));      //加载头像
                StartCoroutine(CoLoadIcon(texPokemon, _pokemon.Temeplate.PictureLittle));      //加载头像

                #endregion
            }
            #region 隐藏

            else
            {
                // texFrame is not in this list, so it stays visible; it gets the
                // PokemonAttributes.None tint instead.
                UITools.Instance.HideGameObject(
                    // Player
                    texPlayer.gameObject,
                    lblPlayerLevel.gameObject,
                    lblPlayerName.gameObject,
                    //Pokemon框
                    texPokemon.gameObject,
                    texAttrBG.gameObject,
                    lblPokemonType.gameObject,
                    sprGender.gameObject,
                    sprGender.transform.parent.gameObject,
                    sprStar.gameObject,
                    sprStar.transform.parent.gameObject,
                    lblPokemonLevel.gameObject,
                    lblPokemonName.gameObject,
                    lblPokemonPower.gameObject
                );

                //隐藏框的时候也需要用Hsv设置
                CommonUtility.SetTextureHSB(texFrame, UIBase.HSBShader, CommonUtility.GetHSB(PokemonAttributes.None));
            }
            #endregion
        }
    
        /// <summary>
        /// Sets the texture only when the load result is Success.
        /// </summary>
        public IEnumerator CoLoadIcon(UITexture ptex, string passetid)
        {
            yield return StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, string>(passetid, (id, o, t, result, v) =>
            {
                if (result != ResourceLoadResult.Success) return;
                ptex.mainTexture = o as Texture;
            }));
        }
    }
}
