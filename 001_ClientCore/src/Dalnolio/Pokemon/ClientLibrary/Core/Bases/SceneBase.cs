using System.Collections;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Bases
{
    /// <summary>
    /// A scene named after its class, with nothing to do when it unloads.
    /// </summary>
    public abstract class SceneBase : IScene
    {
        /// <summary>
        /// Defaults to the runtime class name. A subclass gets its own name unless it overrides
        /// this.
        /// </summary>
        public virtual string Name
        {
            get { return GetType().Name; }
        }

        public abstract IEnumerator CoOnLoaded();

        /// <summary>
        /// Ends at once. Override only when a scene has something to tear down before it unloads.
        /// </summary>
        public virtual IEnumerator CoOnUnloading()
        {
            yield break;
        }
    }
}
