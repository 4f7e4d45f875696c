/*
 * Plays a short entrance whenever the effect is enabled: X scale grows from 0 to 1 and alpha from
 * 0 to 1 over 0.2 seconds. One second after enabling, the sprite is cleared and the object is
 * deactivated, ready to be enabled again.
 */
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
namespace Assets.Scripts.UI.Fight
{
    using System.Collections;
    using UnityEngine;

    internal class UIFightEffect : ExtendedMonoBehaviour
    {
        #region MonoBehaviour

        private void OnEnable()
        {
            CommonUtility.AddTweenScale(this.gameObject, new Vector3(0,1,1), new Vector3(1, 1, 1), 0f, 0.2f, UITweener.Style.Once);
            CommonUtility.AddTweenAlpha(this.gameObject,0f,1f,0f,0.2f,UITweener.Style.Once);
            StartCoroutine(WaitForDestory());
        }
        #endregion
        #region Private Method
        private IEnumerator WaitForDestory()
        {
            yield return new WaitForSeconds(1);
            gameObject.GetComponent<UISprite>().spriteName = string.Empty;
            // Sets X scale back to the scale tween's start value, so the object is collapsed
            // before it is deactivated.
            gameObject.transform.localScale = new Vector3(0, 1, 1);
            gameObject.SetActive(false);
        }
        #endregion
    }
}
