/*
 * Runs a floating skill-name label: it sets white 30-point text, tweens the label up from y -44 to
 * 50 over 1.8 s with an alpha fade, and a coroutine destroys the object 0.8 s after it starts.
 */
using System.Collections;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;

namespace Assets.Scripts.UI.Fight
{
	internal class FightSkillEffect : ExtendedMonoBehaviour
	{
		public void SetLabelString(string str)
		{
			UILabel component = base.gameObject.GetComponent<UILabel>();
			component.text = str;
			component.fontSize = 30;
			component.color = Color.white;
			CommonUtility.AddTweenPosition(base.gameObject, new Vector3(0f, -44f, 0f), new Vector3(0f, 50f, 0f), 0f, 1.8f, UITweener.Style.Once);
			CommonUtility.AddTweenAlpha(base.gameObject, 1f, 0f, 0.8f, 1f, UITweener.Style.Once);
			base.StartCoroutine(this.WaitForDestory());
		}

		private IEnumerator WaitForDestory()
		{
			// The object is destroyed here, long before the 1.8 s rise would end.
			yield return new WaitForSeconds(0.8f);
			base.gameObject.SetActive(false);
			UnityEngine.Object.Destroy(base.gameObject);
			yield break;
		}
	}
}
