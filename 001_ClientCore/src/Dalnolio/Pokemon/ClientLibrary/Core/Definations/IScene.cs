using System.Collections;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Definations
{
    /// <summary>
    /// A scene that SceneManager loads and unloads.
    /// </summary>
    public interface IScene
    {
        string Name { get; }
        /// <summary>
        /// Both return coroutines, so the caller steps them, for example with StartCoroutine.
        /// </summary>
        IEnumerator CoOnLoaded();
        IEnumerator CoOnUnloading();
    }
}
