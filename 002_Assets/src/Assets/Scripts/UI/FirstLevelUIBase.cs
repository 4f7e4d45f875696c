/*
 * Base for pages that hide themselves when another page of the same kind is shown. From Start it
 * listens for UI-shown events and hides itself when a different FirstLevelUIBase appears.
 * Subclasses can load a background through CoLoadBackgroundImage. OnDestroy unsubscribes and
 * releases that texture through the resource manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Assets.Scripts.UI
{
    using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;

    abstract class FirstLevelUIBase : UIBase
    {
        #region Public Member
        protected Texture2D BackgroundTexture;
        #endregion
        #region Public Property
        public override bool NeedMainMenuMask
        {
            get { return false; }
        }
        #endregion

        #region MonoBehaviour
        /// <summary>
        /// A subclass that overrides Start must call this base, or the listener is never
        /// registered.
        /// </summary>
        protected virtual void Start()
        {
            EventCenter.UiEvents.UIShowed += UiEvents_NewUiShowed;
        }
        #endregion
        #region Protected Methord

        protected IEnumerator CoLoadBackgroundImage(string assetId)
        {
            yield return StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, string>(assetId, (id, o, v, result, data) =>
            {
                if (result != ResourceLoadResult.Successful)
                {
                    return;
                }
                // Strips the "(Clone)" suffix from the loaded texture's name. A failed load
                // returns early and leaves BackgroundTexture unchanged.
                o.name = o.name.Replace("(Clone)", string.Empty);
                BackgroundTexture = o;
            }, false));
        }
        #endregion


        #region Private Method

        private void OnDestroy()
        {
            EventCenter.UiEvents.UIShowed -= UiEvents_NewUiShowed;

            if (BackgroundTexture != null)
            {
                // The field is cleared before the resource is released, so it never refers to a
                // destroyed texture.
                var texture = BackgroundTexture;
                BackgroundTexture = null;
                ResourceManager.Instance.DestroyResource(texture);
            }
        }

        private void UiEvents_NewUiShowed(object sender, UIEventArgs e)
        {
            if (!(e.UI is FirstLevelUIBase))
            {
                return;
            }

            if (e.UI.Id == Id)
            {
                return;
            }

            UIManager.Instance.HideUI(Id);
        }
        #endregion


    }
}
