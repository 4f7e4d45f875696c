/*
 * Shows a countdown that starts from the fight logic's Timer and drops by one each second. Each
 * pass restarts itself as a new coroutine and adds another ping-pong alpha tween to the sprite.
 * Timer and interval are read only once, in Awake.
 */
using System.Collections;
using Assets.Scripts.UI.Fight;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;

namespace Assets.Scripts.UI.Fight
{
	public class UICountDown : ExtendedMonoBehaviour
	{
		private void Awake()
		{
			this.timeLabel = base.gameObject.transform.FindChild("Label").GetComponent<UILabel>();
			this.searchUISprite = base.gameObject.transform.FindChild("Sprite").GetComponent<UISprite>();
			this.FixedTime = SingletonMonoBehaviourBase<GameManager>.Instance.FightLogic.FightTimeInterval;
			this._startTime = SingletonMonoBehaviourBase<GameManager>.Instance.FightLogic.Timer;
		}

		public IEnumerator StartCountDown()
		{
			base.gameObject.SetActive(true);
			this.timeLabel.text = this._startTime.ToString();
			CommonUtility.AddTweenAlpha(this.searchUISprite.gameObject, 1f, 0.6f, 0f, 0.5f, UITweener.Style.PingPong);
			// Starting from 3, the label shows 3, 2, 1, 0 a second apart. At 0 the counter is
			// reset to FixedTime and the object hides, so a later run counts from FixedTime
			// instead of the current Timer.
			if (this._startTime <= 0)
			{
				this._startTime = this.FixedTime;
				base.gameObject.SetActive(false);
				yield break;
			}
			this._startTime--;
			yield return new WaitForSeconds(1f);
			if (this._startTime >= 0)
			{
				base.StartCoroutine(this.StartCountDown());
			}
			yield break;
		}

		private void OnDestroy()
		{
		}

		private UILabel timeLabel;

		private UISprite searchUISprite;

		private int FixedTime;

		private int _startTime;
	}
}
