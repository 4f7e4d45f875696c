/*
 * Shows a floating HP change on this object's UILabel and then removes the object. Negative values
 * show in red with their own minus sign, positive ones in green with a "+", and zero as "MISS" in
 * red.
 */
namespace Assets.Scripts.UI.Fight
{
    #region

    using UnityEngine;

    using Color = UnityEngine.Color;

    #endregion

    internal class FightChangeHpEffect : Dalnolio.Pokemon.ClientLibrary.Core.Extensions.ExtendedMonoBehaviour
    {
        public void SetHp(int hp,bool critical = false)
        {
            var label = gameObject.GetComponent<UILabel>();
            if (hp < 0)
            {
                label.text = hp.ToString();
                label.color = Color.red;
            }
            else if (hp > 0)
            {
                label.text = "+" + hp.ToString();
                label.color = Color.green;
            }
            else
            {
                label.text = "MISS";
                label.color = Color.red;
            }

            // A critical hit overrides the colour from any branch above and sets the font size to
            // 53.
            if (critical)
            {
                label.color = new Color(252f/255f, 236f/255f, 137f/255f);
                label.fontSize = 53;
            }

            CommonUtility.AddTweenPosition(this.gameObject, Vector3.zero, new Vector3(0, 50, 0), 0, 1.6f, UITweener.Style.Once);
            CommonUtility.AddTweenAlpha(gameObject, 1, 0, 0.8f, 0.8f,UITweener.Style.Once);

            // The object is deactivated and destroyed 0.8 seconds after SetHp runs.
            StartCoroutine(WaitForDestory());
        }

        private System.Collections.IEnumerator WaitForDestory()
        {
            yield return new WaitForSeconds(0.8f);
            gameObject.SetActive(false);
            Destroy(gameObject);
        }
    }
}
