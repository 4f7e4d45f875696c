using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Managers
{
    public class SceneManager : SingletonMonoBehaviourBase<SceneManager>
    {
        #region FIELDS
        /// <summary>
        /// Must be set before any load is attempted, since its Name is read first.
        /// </summary>
        private IScene _mCurrentScene;
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Provides the reference to the current active scene.
        /// </summary>
        public IScene CurrentScene { get { return this._mCurrentScene; } private set { this._mCurrentScene = value; } }
        #endregion

        #region EVENTS
        public Action<IScene> SceneInitializing;
        /// <summary>
        /// Raised only after the current scene's own unloading coroutine has finished and before
        /// the new level starts loading, so handlers still receive the outgoing scene.
        /// </summary>
        public Action<IScene> SceneUnloading;
        #endregion

        #region LIFE CYCLE
        protected override void OnAwake()
        {
        }
        #endregion

        #region PRIVATE
        /// <summary>
        /// Tries to load a new scene asynchronously and waits until the unloading of current scene has complete.
        /// </summary>
        /// <param name="sceneName">name of the scene to load</param>
        /// <returns>returns true if the scene loading has been instantiated, otherwise false</returns>
        private IEnumerator CoTryLoadSceneAsync(String sceneName)
        {
            //if the new scene to load is the same as the current scene, notify no new load has been instantiated and return
            if (this.CurrentScene.Name == sceneName)
            {
                // The result comes back as a yielded value, so a caller driving this enumerator
                // reads false from Current when the requested scene is already current, and
                // nothing is unloaded.
                yield return false;
                yield break;
            }

            //unload the current scene
            yield return this.StartCoroutine(this.CurrentScene.CoOnUnloading());

            //invoke the on-unloading event
            if (this.SceneUnloading != null)
                this.SceneUnloading(this.CurrentScene);

            //start to load the scene asynchronously and await its completion
            yield return Application.LoadLevelAsync(sceneName);

            //notify the load has been instantiated
            yield return true;
        }
        #endregion
    }
}
