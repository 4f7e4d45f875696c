/*
 * Shows one fighter in the battle UI: a name-and-level label, an HP bar with a thumb marker, and a
 * dead marker. It also spawns hit, heal, HP-number and skill-name effect prefabs. Awake caches the
 * child widgets that every other method uses, so it must run before SetPokeMonInfo or SetHp.
 * SetPokeMonInfo sets MaxHp, which SetHp divides by. Movement and shake are chains of short
 * position tweens whose finish callbacks start the next step, so each chain returns the item to
 * where it began.
 */
using System;
using Assets.Scripts.UI;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Assets.Scripts.UI.Fight
{
	public class FightPokemonItem : ExtendedMonoBehaviour
	{
		/// <summary>
		/// Each lookup searches direct children by name, and "Thumb" is searched under the slider;
		/// a missing child makes the lookup fail here.
		/// </summary>
		private void Awake()
		{
			this.Icon = base.gameObject.transform.FindChild("Icon").gameObject.GetComponent<UITexture>();
			this.NameAndLevel = base.gameObject.transform.FindChild("NameLevel").gameObject.GetComponent<UILabel>();
			this.HPSlider = base.gameObject.transform.FindChild("Progress Bar").gameObject.GetComponent<UISlider>();
			this.dead = base.gameObject.transform.FindChild("dead").gameObject;
			this.Thumb = this.HPSlider.transform.FindChild("Thumb").gameObject;
			this.ChangeHpParent = base.gameObject.transform.FindChild("ChangeHP").gameObject;
		}

		public void SetPokeMonInfo(FightPokemonInfo Info, int currentHp)
		{
			// PokemonInfo is stored even when null, but a null returns before any widget changes,
			// so the display keeps its previous content.
			this.PokemonInfo = Info;
			if (this.PokemonInfo == null)
			{
				return;
			}
			// The label reads as the name followed directly by "LV." and the level, with no
			// separator.
			this.NameAndLevel.text = string.Format("{0}LV.{1}", this.PokemonInfo.Name, this.PokemonInfo.Level);
			this.MaxHp = this.PokemonInfo.MaxHp;
			this._currentHp = currentHp;
			// The thumb and dead marker are cleared first so SetHp and the zero check set them
			// again; with currentHp 0 the bar ends empty and the dead marker shows.
			this.Thumb.SetActive(false);
			this.SetHp(this._currentHp);
			this.dead.SetActive(false);
			if (this._currentHp == 0)
			{
				this.SetPokemonIsDead(true);
			}
		}

		public void SetPokemonIsDead(bool isDead)
		{
			if (isDead)
			{
				this._currentHp = 0;
				this.HPSlider.value = 0f;
				this.dead.SetActive(true);
			}
			else
			{
				this.dead.SetActive(false);
			}
		}

		public void SetHp(int hp)
		{
			this._currentHp = hp;
			// The bar shows the HP fraction against the MaxHp from SetPokeMonInfo; for example, 30
			// of 120 gives 0.25.
			this.HPSlider.value = (float)this._currentHp / (float)this.MaxHp;
			// The thumb shows only for fractions strictly between 0 and 0.94: 0.25 shows it, while
			// 0.95 and 0 hide it.
			if ((float)this._currentHp / (float)this.MaxHp < 0.94 && (float)this._currentHp / (float)this.MaxHp > 0f)
			{
				this.Thumb.SetActive(true);
			}
			else
			{
				this.Thumb.SetActive(false);
			}
		}

		/// <summary>
		/// Returns the cached icon widget for the caller to use; this method changes nothing.
		/// </summary>
		public UITexture SetIconTexture()
		{
			return this.Icon;
		}

		public void PlayBeAttackedAni()
		{
			// The icon is a direct child of this item, so placing the effect, parented to this
			// item, at the icon's local position puts it on the icon.
			Vector3 localPosition = this.Icon.gameObject.transform.localPosition;
			GameObject gameObject = UnityEngine.Object.Instantiate(this.BeAttackedPrefab) as GameObject;
			gameObject.transform.parent = base.gameObject.transform;
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localPosition = localPosition;
		}

		public void PlayAddHpAni()
		{
			Vector3 localPosition = this.Icon.gameObject.transform.localPosition;
			GameObject gameObject = UnityEngine.Object.Instantiate(this.AddHpEffectPrefab) as GameObject;
			gameObject.transform.parent = base.gameObject.transform;
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localPosition = localPosition;
		}

		public void PlayerChangeHpNum(int num, bool critical = false)
		{
			// The floating number sits at the origin of the ChangeHP child, and
			// FightChangeHpEffect receives the amount and the critical flag.
			GameObject gameObject = UnityEngine.Object.Instantiate(this.ChangeHPEffectPrefab) as GameObject;
			gameObject.transform.parent = this.ChangeHpParent.transform;
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.GetComponent<FightChangeHpEffect>().SetHp(num, critical);
		}

		public void ShowSkillEffect(string skillName)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(this.SkillNameEffectPrefab) as GameObject;
			gameObject.transform.parent = this.ChangeHpParent.transform;
			gameObject.transform.localScale = Vector3.one;
			// The y of -44 matches the point that FightSkillEffect tweens from.
			gameObject.transform.localPosition = new Vector3(0f, -44f, 0f);
			gameObject.GetComponent<FightSkillEffect>().SetLabelString(skillName);
		}

		public void MoveToLeft(float delay = 0f, bool reset = false)
		{
			// With reset false, a 0.1 s step left by 30 finishes by calling MoveToRight(0, true),
			// which moves back 30 and stops, so the item ends where it began; MoveToRight mirrors
			// this.
			Vector3 localPosition = base.gameObject.transform.localPosition;
			TweenPosition tweenPosition = CommonUtility.AddTweenPosition(base.gameObject, localPosition, new Vector3(localPosition.x - 30f, localPosition.y, localPosition.z), delay, 0.1f, UITweener.Style.Once);
			if (!reset)
			{
				tweenPosition.SetOnFinished(new EventDelegate.Callback(this.OnMoveToLeftFinished));
			}
		}

		public void OnMoveToLeftFinished()
		{
			this.MoveToRight(0f, true);
		}

		public void OnMoveToRightFinished()
		{
			this.MoveToLeft(0f, true);
		}

		public void MoveToRight(float delay = 0f, bool reset = false)
		{
			Vector3 localPosition = base.gameObject.transform.localPosition;
			TweenPosition tweenPosition = CommonUtility.AddTweenPosition(base.gameObject, localPosition, new Vector3(localPosition.x + 30f, localPosition.y, localPosition.z), delay, 0.1f, UITweener.Style.Once);
			if (!reset)
			{
				tweenPosition.SetOnFinished(new EventDelegate.Callback(this.OnMoveToRightFinished));
			}
		}

		/// <summary>
		/// Plays only the heal effect; the HP value and bar are unchanged.
		/// </summary>
		public void RecoverHp()
		{
			this.PlayAddHpAni();
		}

		/// <summary>
		/// The shake and the hit effect start together; the callback waits for the shake only.
		/// </summary>
		public void BeAttacked(FightShowInfoArgs args, FightPokemonItem pokemon, Action<FightShowInfoArgs, FightPokemonItem> action = null, float delay = 0f)
		{
			this.ShakeToleft(args, pokemon, true, delay, action);
			this.PlayBeAttackedAni();
		}

		private void ShakeToleft(FightShowInfoArgs args, FightPokemonItem pokemon, bool isBegin = true, float delay = 0f, Action<FightShowInfoArgs, FightPokemonItem> callback = null)
		{
			// Each shake step takes 0.05 s: -25, then +50 in ShakeToRight, then -25 with isBegin
			// false, so from x 100 the path is 75, 125, 100. Only the first step uses the delay,
			// and the callback runs after the last step.
			Vector3 localPosition = base.gameObject.transform.localPosition;
			TweenPosition tweenPosition = CommonUtility.AddTweenPosition(base.gameObject, localPosition, new Vector3(localPosition.x - 25f, localPosition.y, localPosition.z), delay, 0.05f, UITweener.Style.Once);
			if (isBegin)
			{
				tweenPosition.SetOnFinished(delegate()
				{
					this.ShakeToRight(args, pokemon, false, 0f, callback);
				});
			}
			else
			{
				tweenPosition.SetOnFinished(delegate()
				{
					if (callback != null)
					{
						callback(args, pokemon);
					}
				});
			}
		}

		private void ShakeToRight(FightShowInfoArgs args, FightPokemonItem pokemon, bool isBegin = true, float delay = 0f, Action<FightShowInfoArgs, FightPokemonItem> callback = null)
		{
			Vector3 localPosition = base.gameObject.transform.localPosition;
			TweenPosition tweenPosition = CommonUtility.AddTweenPosition(base.gameObject, localPosition, new Vector3(localPosition.x + 50f, localPosition.y, localPosition.z), 0f, 0.05f, UITweener.Style.Once);
			tweenPosition.SetOnFinished(delegate()
			{
				this.ShakeToleft(args, pokemon, false, 0f, callback);
			});
		}

		private void OnDestroy()
		{
		}

		private int MaxHp;

		private int _currentHp;

		private UITexture Icon;

		public FightPokemonInfo PokemonInfo = new FightPokemonInfo();

		private UILabel NameAndLevel;

		private UISlider HPSlider;

		private GameObject dead;

		private GameObject Thumb;

		public GameObject ChangeHpParent;

		public GameObject BeAttackedPrefab;

		public GameObject AddHpEffectPrefab;

		public GameObject ChangeHPEffectPrefab;

		public GameObject SkillNameEffectPrefab;
	}
}
