/*
 * Shows the current monster in the match panel: portrait, name, HP bar, charge bar, and a preview
 * of the next mythical beast with its progress panel. InitData stores the monster and starts one
 * ResourceManager load coroutine for each texture. UIPlayerEntry then calls BeAttacked,
 * PlayerChangeHpNum and UpdateMythicalBeastApearCountDown after each normal attack. AoeFunction
 * plays a shake and invokes a stored action 0.3 s later, and OnDestroy releases the portrait
 * texture.
 */
using System;
using System.Collections;
using Assets.Scripts.UI.Fight;
using Assets.Scripts.UI.Tools;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using UnityEngine;

namespace Assets.Scripts.UI.UIMagnificentMatch
{
    class UIPokemonEntry : ExtendedMonoBehaviour
    {
        public UITexture TexIcon;

        public UISprite SprHp;

        public UISprite SprCharge;

        public UISprite SprLight;

        public UILabel LblName;

        public UIPanel PalMythicalBeastApear;

        public UITexture TexMythicalBeast;

        public GameObject BeAttackedPrefab;

        public GameObject ChangeHpEffectPrefab;

        private MonsterInfo _monster;

        /// <summary>
        /// Holds the action from the latest AoeFunction call. A later call replaces it before the
        /// earlier delay has run out.
        /// </summary>
        private Action _aoeAction;
        internal void InitData(MonsterInfo monster)
        {
            _monster = monster;

            // A null monster is still stored, but nothing on screen is refreshed.
            if(_monster == null){return;}

            #region 下一只神兽浏览
            var pokemonContestMobTemplates = GameManager.Instance.MagnificentMatchLogic.GetNextMythicalBeastByCurrentMonster(_monster.Template.SerialNumber);
            var pokemonTemplate = TemplateManager.Instance.FindTemplateFromCache<PokemonTemplate>(pokemonContestMobTemplates.PokemonTemplateId);
            // A missing template passes an empty asset id to the load coroutine.
            StartCoroutine(CoLoadIcon(TexMythicalBeast, pokemonTemplate == null ? String.Empty : pokemonTemplate.PictureBig));
            
            UpdateMythicalBeastApearCountDown();
            #endregion

            var monsterTemplate = TemplateManager.Instance.FindTemplateFromCache<PokemonTemplate>(_monster.Template.PokemonTemplateId);

            StartCoroutine(CoLoadIcon(TexIcon, monsterTemplate == null ? String.Empty : monsterTemplate.PictureBig));
            UpdateName();
            UpdateHp(_monster);
            UpdateCharge();
        }

       

        /// <summary>
        /// Each call first releases whatever TexIcon currently shows, whichever widget is being
        /// loaded. The loaded Texture2D is then assigned to the given widget in the load callback.
        /// </summary>
        private IEnumerator CoLoadIcon(UITexture assetTexture, string assetId)
        {
            DestroyIcon();
           
            yield return StartCoroutine(SingletonMonoBehaviourBase<ResourceManager>.Instance.CoLoadResource<Texture2D, string>(assetId, (id, o, v, result, data) =>
            {
                assetTexture.mainTexture = o;
            }));
        }

        private void UpdateName()
        {
            LblName.text = _monster.Template.Name;
        }
        private void UpdateHp(MonsterInfo monster)
        {
            // Multiplying by 1f forces float division. For example, 250 HP of a 1000 template
            // gives a fill of 0.25 instead of integer 0.
            float value = monster.Hp*1f/monster.Template.Hp;
            SprHp.fillAmount = value;

            // BOSS 加血
            UITools.Instance.HideGameObject(UIMagnificentMatch.Instance.LblBuff.gameObject);
            // Hidden first, so the label disappears when a normal monster follows a big one.
            if (monster.Template.IsBigMonster)
            {
                UITools.Instance.ShowGameObject(UIMagnificentMatch.Instance.LblBuff.gameObject);
            }

        }
        internal void UpdateCharge()
        {
            SprCharge.fillAmount = (float)GameManager.Instance.MagnificentMatchLogic.GetMonsterChargePercent();
            // The marker's x is measured from the bar's centre. A fill of 0.75 on a 200-wide
            // sprite gives (0.75 - 0.5) * 200 = 50, and its y stays at 3.
            SprLight.transform.localPosition = new Vector3((SprCharge.fillAmount - 0.5f) * SprCharge.width, 3f, 0);
        }

        internal void UpdateMythicalBeastApearCountDown()
        {
            // Reads _monster.Template, so InitData must have stored a non-null monster first.
            UIMagnificentMatch.Instance.SetHpPercent(PalMythicalBeastApear, GameManager.Instance.MagnificentMatchLogic.GetNextMythicalBeastAppearPercent(_monster.Template.SerialNumber));
        }

        private void DestroyIcon()
        {
            if (TexIcon != null)
            {
                var resource = TexIcon.mainTexture;
                TexIcon.mainTexture = null;
                if (resource == null)
                { return;}
                // The portrait is always released as a cached resource.
                SingletonMonoBehaviourBase<ResourceManager>.Instance.DestroyCachedResource(resource);
            }
        }
        private void OnDestroy()
        {
            DestroyIcon();
        }

        internal void AoeFunction(Action action)
        {
            _aoeAction = action;
            // The icon rotates to +10 degrees and scales to 1.1 in 0.2 s ping-pong tweens, which
            // are destroyed after 0.4 s. The coroutine invokes the stored action at 0.3 s, near
            // the end of the shake.
            var rotation = CommonUtility.AddTweenRotation(TexIcon.gameObject, Vector3.zero, new Vector3(0, 0, 10), 0, 0.2f,
                UITweener.Style.PingPong);
            var scale = CommonUtility.AddTweenScale(TexIcon.gameObject, Vector3.one, new Vector3(1.1f, 1.1f, 1.1f), 0, 0.2f,
                UITweener.Style.PingPong);
            Destroy(rotation,0.4f);
            Destroy(scale,0.4f);

            StartCoroutine(OnFinishTweenRotation());
        }
        private IEnumerator OnFinishTweenRotation()
        {
            yield return new WaitForSeconds(0.3f);

            if (_aoeAction != null)
            {
                _aoeAction();
            }
        }

        internal void BeAttacked(MonsterInfo monster)
        {
            PlayBeAttacked();
            // Refreshes the bar from the monster object passed in, not from the stored _monster.
            UpdateHp(monster);
        }


        private void PlayBeAttacked()
        {
            var position = TexIcon.gameObject.transform.localPosition;
            var go = Instantiate(BeAttackedPrefab) as GameObject;
            if (go != null)
            {
                go.transform.parent = gameObject.transform;
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = position;
            }
        }

        internal void PlayerChangeHpNum(int num,bool critical = false)
        {
            var go = Instantiate(ChangeHpEffectPrefab) as GameObject;
            if (go != null)
            {
                go.transform.parent = TexIcon.transform;
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
                // The amount is negated, so 120 damage is shown as a change of -120. The critical
                // flag is passed on unchanged.
                go.GetComponent<FightChangeHpEffect>().SetHp(-num,critical);
            }
        }
    }
}
