/*
 * Shows one required evolve item: its rarity frame, its icon, and how many the player holds
 * against how many are needed; clicking it opens the item details screen.
 */
using System.Collections;
using Assets.Scripts.UI.Tools;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;

namespace Assets.Scripts.UI.UIPokemonEvolution
{
    class UIPokemonEvolutionItemEntry : ExtendedMonoBehaviour
    {
        private Item _item;

        public UISprite sprFrameColor;
        public UITexture texFrame;
        public UITexture texIcon;
        public UILabel lblNumNeed;

        /// <summary>
        /// The held count comes from the current player's inventory. Holding 1 of 3 shows a red
        /// "1/3"; holding 3 or more of 3 shows green.
        /// </summary>
        internal void UpdateData(Item item)
        {
            _item = item;
            SpriteTools.Instance.SetTextureColorByRarity(texFrame, _item.Template.Rarity, sprFrameColor);
            StartCoroutine(CoLoadIcon(_item.Template.Picture));
            var count = SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.ItemInventory.GetItemCount(_item.TemplateId);
            lblNumNeed.color = count < _item.Count ? Color.red : Color.green;
            lblNumNeed.text = string.Format("{0}/{1}".__(), count, _item.Count);
        }

        private IEnumerator CoLoadIcon(string assetId)
        {
            // Cleared first so a reused entry does not show its previous icon while loading.
            texIcon.mainTexture = null;
            yield return StartCoroutine(SingletonMonoBehaviourBase<ResourceManager>.Instance.CoLoadResource<Texture2D, string>(assetId, (id, o, v, result, data) =>
            {
                texIcon.mainTexture = o;
                // Only the first texture per asset id is stored, since Add throws on a duplicate
                // key; the evolution screen releases it on destroy.
                if (!UIPokemonEvolution.Instance.IconsDictionary.ContainsKey(assetId))
                {
                    UIPokemonEvolution.Instance.IconsDictionary.Add(assetId, o);
                }
            }));
        }

        /// <summary>
        /// NGUI calls this when the object's collider is clicked; it shows the item from the last
        /// UpdateData, parented to the evolution screen.
        /// </summary>
        private void OnClick()
        {
            var param = new ItemUIParameter()
            {
                EnmFromFlag = ItemUIParameter.FromFlag.Evolvition,
                Item = _item,
            };
            StartCoroutine(SingletonMonoBehaviourBase<UIManager>.Instance.CoShowUI("UI_BackpackGoodsDetails",
                UIPokemonEvolution.Instance, param));
        }
    }
}
