/*
 * Shows one destiny tower layer: a label with the layer number, the layer boss's small icon loaded
 * asynchronously, and a dark cover over the icon when the player has not reached that layer.
 * SetLayerData sets all three, and each texture it loads is kept in a list and handed back to the
 * resource manager in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using UnityEngine;
using ClientApplication = Dalnolio.Pokemon.ClientLibrary.Core.ClientApplication;
namespace Assets.Scripts.UI.DestinyTower
{
    internal class UITowerLayerItem : ExtendedMonoBehaviour
    {
       
        public int Index = 0;
        public UITexture IconTexture;
        public GameObject IconBlackBg;
        public UILabel LayerLabel;

        public byte TowerLayer;
        /// <summary>
        /// Textures loaded by this item, kept so OnDestroy can release them.
        /// </summary>
        List<Texture2D> _cacheIcon = new List<Texture2D>();

        public void SetLayerData(byte layer)
        {
            TowerLayer = layer;
            DestinyTowerTemplate layerTemp = GameManager.Instance.DestinyTowerLogic.GetTowerTempByLayer(layer);
            LayerLabel.text = string.Format(@_("第{0}层"), TowerLayer);
            PokemonTemplate bossTemp = TemplateManager.Instance.FindTemplateFromCache<PokemonTemplate>(layerTemp.BossId);
            // Every call starts another load, and each loaded texture stays in the list until
            // OnDestroy releases it.
            StartCoroutine(ColoadPokemonIcon(bossTemp.PictureLittle, IconTexture));
            // Layers up to and including the player's reached layer are open; with the player at
            // layer 5, layer 5 shows plainly and layer 6 is covered.
            if (TowerLayer <= ClientApplication.Instance.CurrentPlayer.DestinyTowerLayer)
            {
                SetIsOpenState(true);
            }
            else
            {
                SetIsOpenState(false);
            }
           
        }

        public void SetIsOpenState(bool isOpen)
        {
            if (isOpen)
            {
                IconBlackBg.SetActive(false);
            }
            else
            {
                IconBlackBg.SetActive(true);
            }
        }

        IEnumerator ColoadPokemonIcon(string assetId, UITexture icon)
        {
            Texture2D tex = null;
            // Yielding the nested coroutine waits for the load to end, so tex holds whatever the
            // callback delivered.
            yield return StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, string>(assetId, delegate(string id, Texture2D o, string v, ResourceLoadResult result, string data)
            {
                tex = o;
            }, true, false, false, null));
            icon.mainTexture = tex;
            _cacheIcon.Add(tex);
        }

        public void OnDestroy()
        {
            if (_cacheIcon != null)
            {
                for (int i = 0; i < _cacheIcon.Count; i++)
                {
                    if (_cacheIcon[i] == null)
                        continue;
                    ResourceManager.Instance.DestroyCachedResource(_cacheIcon[i]);
                }
            }
        }
    }
}
