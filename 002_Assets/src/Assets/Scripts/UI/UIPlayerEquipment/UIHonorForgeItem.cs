/*
 * Shows one honor-forge equipment entry. Awake looks up the child widgets by path and fills fixed
 * placeholder texts. SetItemInfo then stores the given template and fills the part name, level and
 * name, the positive fixed attributes, the rarity border and an icon that loads asynchronously.
 * The icon texture goes back to ResourceManager's cache when the component is destroyed.
 * SetItemInfo depends on Awake having run first, because every widget reference is null until Init
 * has found it.
 */
using Assets.Scripts.UI.Tools;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using UnityEngine;

namespace Assets.Scripts.UI.UIPlayerEquipment
{
    public class UIHonorForgeItem : ExtendedMonoBehaviour
    {
        private UILabel EquipTypeUILabel;
        private UITexture IconFrameUITexture;
        private UISprite IconFrameSpriteUISprite;
        private UITexture IconTextureUITexture;
        private UILabel EquipNameUILabel;
        private UILabel FixedAttributeUILabel;
        private UILabel RelicAttributeUILabel;
        public UIButton ForgeButtonUIButton;
        private UILabel ForgeLabelUILabel;
        /// <summary>
        /// Holds the template last passed to SetItemInfo so other code can read it; it stays null
        /// until SetItemInfo is first called.
        /// </summary>
        public PlayerEquipmentTemplate HonorForgePlayerEquipmentInfo;

        private void Awake()
        {
            Init();
        }

        /// <summary>
        /// Each lookup uses a fixed child path, so a missing or renamed child makes FindChild
        /// return null and the chained gameObject access throw. Both frame widgets start disabled;
        /// after this only SetItemInfo's border call touches them.
        /// </summary>
        private void Init()
        {
            EquipTypeUILabel = gameObject.transform.FindChild("EquipType").gameObject.GetComponent<UILabel>();
            IconFrameUITexture = gameObject.transform.FindChild("IconFrame").gameObject.GetComponent<UITexture>();
            IconFrameSpriteUISprite = gameObject.transform.FindChild("IconFrameSprite").gameObject.GetComponent<UISprite>();
            IconTextureUITexture = gameObject.transform.FindChild("IconTexture").gameObject.GetComponent<UITexture>();
            EquipNameUILabel = gameObject.transform.FindChild("EquipName").gameObject.GetComponent<UILabel>();
            FixedAttributeUILabel = gameObject.transform.FindChild("FixedAttribute").gameObject.GetComponent<UILabel>();
            RelicAttributeUILabel = gameObject.transform.FindChild("RelicAttribute").gameObject.GetComponent<UILabel>();
            ForgeButtonUIButton = gameObject.transform.FindChild("ForgeButton").gameObject.GetComponent<UIButton>();
            ForgeLabelUILabel = gameObject.transform.FindChild("ForgeButton/ForgeLabel").gameObject.GetComponent<UILabel>();
            IconFrameUITexture.enabled = false;
            IconFrameSpriteUISprite.enabled = false;

            EquipTypeUILabel.text = string.Empty;
            EquipNameUILabel.text = string.Empty;
            FixedAttributeUILabel.text = string.Empty;
            RelicAttributeUILabel.text = "随机获得1-2条神器属性";
            ForgeLabelUILabel.text = "打造";
        }

        public void SetItemInfo(PlayerEquipmentTemplate itemInfo)
        {
            HonorForgePlayerEquipmentInfo = itemInfo;

            EquipTypeUILabel.text = CommonUtility.GetEquipPartName(itemInfo.Part);

            EquipNameUILabel.text = string.Format("LV{0} {1}", itemInfo.Level, itemInfo.Name);

            // Builds one line per attribute whose value is above zero, named through
            // GetFightAttributeName. For values {A:5, B:0, C:3} the text is "A +5\nC +3", with B
            // skipped. The empty-string test decides whether a line needs a leading newline. With
            // no positive value the label stays empty.
            string fixedAttribute = string.Empty;
            foreach (var fixedAttr in itemInfo.FixedAttributeDictionary)
            {
                if (fixedAttr.Value <= 0)
                {
                    continue;
                }

                string attrName = CommonUtility.GetFightAttributeName(fixedAttr.Key);
                if (fixedAttribute == string.Empty)
                {
                    fixedAttribute = string.Format("{0} +{1}", attrName, fixedAttr.Value);
                }
                else
                {
                    fixedAttribute += string.Format("\n{0} +{1}", attrName, fixedAttr.Value);
                }
            }

            FixedAttributeUILabel.text = fixedAttribute;

            // The icon arrives later, so calling SetItemInfo twice starts two loads, and whichever
            // finishes last sets the texture.
            StartCoroutine(CoLoadEquipIcon(itemInfo.PictureSmall, IconTextureUITexture));

            CommonUtility.SetBorderColor(UIBase.HSBShader, IconFrameUITexture, IconFrameSpriteUISprite, itemInfo.Rarity);
        }

        /// <summary>
        /// Keeps the loaded texture only when the callback reports Success; on any other result tex
        /// stays null and the icon is cleared. The null check covers the widget being destroyed
        /// while the load was pending.
        /// </summary>
        private System.Collections.IEnumerator CoLoadEquipIcon(string resId, UITexture icon)
        {
            Texture2D tex = null;
            yield return StartCoroutine(SingletonMonoBehaviourBase<ResourceManager>.Instance.CoLoadResource<Texture2D, string>(resId, (id, o, data, result, v) =>
            {
                if (result != ResourceLoadResult.Success)
                {
                    return;
                }

                tex = o;
            }));

            if (icon == null)
            {
                yield break;
            }

            icon.mainTexture = tex;
        }

        private void LoadItemIconCallback(Texture2D tex)
        {
            IconTextureUITexture.mainTexture = tex;
        }

        /// <summary>
        /// Detaches the texture from the widget before handing it to DestroyCachedResource, and
        /// skips the call when no icon was ever set.
        /// </summary>
        public void OnDestroy()
        {
            Texture tmp = IconTextureUITexture.mainTexture;
            IconTextureUITexture.mainTexture = null;
            if(tmp == null)
            {
                return;
            }

            SingletonMonoBehaviourBase<ResourceManager>.Instance.DestroyCachedResource(tmp);
        }
    }
}
