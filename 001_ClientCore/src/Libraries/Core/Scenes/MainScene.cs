using System.Collections;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Bases;
using Dalnolio.Pokemon.ClientLibrary.Core.Components;
using Dalnolio.Pokemon.ClientLibrary.Core.DependencyInject;
using Dalnolio.Pokemon.ClientLibrary.Core.Loaders;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Scenes
{
    public class MainScene : SceneBase
    {
        public MainScene()
        {
        }

        public override IEnumerator CoOnLoaded()
        {
            yield break;
        }
    }
}
