/*
 * Fills one attribute row with a name and a value, and when it is also given the previous value it
 * shows an up arrow only if the new value is higher.
 */
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Assets.Scripts.UI.Tools;

namespace Assets.Scripts.UI.UIPokemonEvolution
{
    class UIPokemonAttrEntry : ExtendedMonoBehaviour
    {
        public UILabel lblAttrType;
        public UILabel lblAttr;
        public UISprite sprArrowUp;

        internal void UpdateData(string attrType, string attrValue)
        {
            lblAttrType.text = attrType;
            lblAttr.text = attrValue;
            // The arrow is optional on this path, so rows without one can still use UpdateData.
            if (sprArrowUp != null)
            {
                UITools.Instance.HideGameObject(sprArrowUp.gameObject);
            }
        }

        internal void UpdateNewData(string attrType, uint attrValue, uint oldAttrValue)
        {
            UpdateData(attrType, attrValue.ToString());
            UITools.Instance.HideGameObject(sprArrowUp.gameObject);
            // An equal or lower value leaves the arrow hidden, e.g. 120 against an old 120.
            if (attrValue > oldAttrValue)
            {
                UITools.Instance.ShowGameObject(sprArrowUp.gameObject);
            }
        }
    }
}
