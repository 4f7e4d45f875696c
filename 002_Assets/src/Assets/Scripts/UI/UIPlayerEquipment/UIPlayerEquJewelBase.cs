/*
 * Shows one jewel socket. UpdateData takes a PlayerEquipmentJewel or null and sets the rarity
 * frame, the icon, the name and the optional level, type and description labels. A null jewel, an
 * unopened socket and an opened socket with an empty JewelId all show rarity 0, no icon and an
 * empty name. Only a filled socket loads an icon and uses its template's rarity and name. The name
 * goes through the virtual SetName, so a subclass can replace the text. Icon textures come from
 * ResourceManager and are returned to its cache when replaced or destroyed.
 */
using System.Collections;
using Assets.Scripts.UI.Tools;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;

namespace Assets.Scripts.UI.UIPlayerEquipment
{
    internal class UIPlayerEquJewelBase : ExtendedMonoBehaviour
    {
        /// <summary>
        /// The jewel last passed to UpdateData, kept for subclasses; it may be null.
        /// </summary>
        protected PlayerEquipmentJewel _playerEquipmentJewel;

        public UISprite sprFrame;

        public UITexture texFrame;

        public UITexture texIcon;

        public UILabel lblName;

        public UILabel lblLevel;

        /// <summary>
        /// 珠宝类型
        /// </summary>
        public UILabel lblType;

        /// <summary>
        /// 珠宝描述
        /// </summary>
        public UILabel lblDescription;

        internal void UpdateData(PlayerEquipmentJewel playerEquipmentJewel)
        {
            _playerEquipmentJewel = playerEquipmentJewel;
            if (_playerEquipmentJewel == null)
            {
                SetFrame(0);
                texIcon.mainTexture = null;
                SetName(string.Empty);
                lblLevel.text = string.Empty;
                if (lblType != null)
                {
                    lblType.text = string.Empty;
                }

                if (lblDescription != null)
                {
                    lblDescription.text = string.Empty;
                }
            }
            else
            {
                if (_playerEquipmentJewel.IsOpened)
                {
                    if (_playerEquipmentJewel.JewelId.Equals(string.Empty))
                    {
                        SetFrame(0);
                        texIcon.mainTexture = null;
                        SetName(string.Empty);
                    }
                    else
                    {
                        // The icon coroutine starts only while the object is active in the
                        // hierarchy, because Unity cannot start coroutines on inactive objects.
                        // When the object is inactive, the previous texture stays on the widget.
                        SetFrame(_playerEquipmentJewel.ItemTemplateData.Rarity);
                        if (gameObject.activeInHierarchy)
                        {
                            StartCoroutine(CoLoadIcon(_playerEquipmentJewel.ItemTemplateData.Picture));
                        }

                        SetName(_playerEquipmentJewel.ItemTemplateData.Name);
                    }
                }
                else
                {
                    SetFrame(0);
                    texIcon.mainTexture = null;
                    SetName(string.Empty);
                }

                // For any non-null jewel, opened or not, level, type and description are read from
                // its templates. This means JewelTemplateData and ItemTemplateData are used even
                // for an empty socket.
                if (lblLevel != null)
                {
                    lblLevel.text = string.Format(_("LV{0}"), _playerEquipmentJewel.JewelTemplateData.Level);
                }

                if (lblType != null)
                {
                    lblType.text = _playerEquipmentJewel.ItemTemplateData.Name;
                }

                if (lblDescription != null)
                {
                    lblDescription.text = _playerEquipmentJewel.ItemTemplateData.Discribe;
                }
            }
        }

        /// <summary>
        /// Releases the current icon before loading, then assigns whatever texture the callback
        /// delivers, whatever its result.
        /// </summary>
        private IEnumerator CoLoadIcon(string assetId)
        {
            DestroyIcon();

            yield return
                StartCoroutine(
                    SingletonMonoBehaviourBase<ResourceManager>.Instance.CoLoadResource<Texture2D, string>(assetId,
                        (id, o, data, result, v) => { texIcon.mainTexture = o; }));
        }

        /// <summary>
        /// Clears the widget first, then passes the old texture, which may be null, to
        /// DestroyCachedResource.
        /// </summary>
        private void DestroyIcon()
        {
            var tmp = texIcon.mainTexture;
            texIcon.mainTexture = null;
            SingletonMonoBehaviourBase<ResourceManager>.Instance.DestroyCachedResource(tmp);
        }

        private void OnDestroy()
        {
            DestroyIcon();
        }

        /// <summary>
        /// Virtual so that UIPlayerEquJewelBaseInlay can replace the plain name with state text and
        /// show markers.
        /// </summary>
        protected virtual void SetName(string jewelName)
        {
            lblName.text = jewelName;
        }

        private void SetFrame(byte rarity)
        {
            SpriteTools.Instance.SetTextureColorByRarity(texFrame, rarity, sprFrame);
        }
    }
}
