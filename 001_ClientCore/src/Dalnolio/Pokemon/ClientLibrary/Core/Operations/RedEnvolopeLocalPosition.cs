/*
 * Pairs a UI asset id with the local position for the red-envelope panel on that UI;
 * RedEnvelopeOperations.Init creates the entries.
 */
using UnityEngine;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations {
    public class RedEnvolopeLocalPosition {
        string uiAssetId;
        Vector3 panelLocalPosition;

        /// <summary>
        /// The id can only be written; it is stored in uiAssetId, and no getter exposes it.
        /// </summary>
        public RedEnvolopeLocalPosition(string uiAssetId, Vector3 localPosition) {
            this.UiAssetId = uiAssetId;
            this.PanelLocalPosition = localPosition;
        }

        /// <summary>
        /// UiAssetNameMapping.GetUINameString(UiAssets.UI_MainMenu)
        /// </summary>
        public string UiAssetId { set { this.uiAssetId = value; } }
        /// <summary>
        /// Vector3(0, -270, 0)
        /// </summary>
        public Vector3 PanelLocalPosition {
            get {
                return this.panelLocalPosition;
            }
            set {
                this.panelLocalPosition = value;
            }
        }
    }
}
