/*
 * Holds references to the widgets of one fusion item slot: border sprite and texture, icon,
 * background, level label and a table. Start looks each one up by child name on this object's
 * transform, so values set in the inspector are replaced by those children.
 */
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;

namespace Assets.Scripts.UI.UIPlayerEquipment
{
    public class UIEquipFusionItem : ExtendedMonoBehaviour
    {
        public UISprite IconBorderSprite;
        public UITexture IconBorderTexture;
        public UITexture Icon;
        public UISprite IconBG;
        public UILabel LVLabel;   // 等级
        public UITable JewelTable;   //传家宝镶嵌数量
        public int index;

        private void Start()
        {
            IconBorderSprite = gameObject.transform.FindChild("IconBorderSprite").GetComponent<UISprite>();
            IconBorderTexture = gameObject.transform.FindChild("IconBorderTexture").GetComponent<UITexture>();
            Icon = gameObject.transform.FindChild("Icon").GetComponent<UITexture>();
            // The child is looked up as lowercase iconBG, unlike the field name.
            IconBG = gameObject.transform.FindChild("iconBG").GetComponent<UISprite>();
            LVLabel = gameObject.transform.FindChild("LVLabel").GetComponent<UILabel>();
            JewelTable = gameObject.transform.FindChild("Table").GetComponent<UITable>();
        }
    }
}
