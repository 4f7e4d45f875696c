using System.Collections;
using UnityEngine;
using Dalnolio.Daldedor.ClientLibrary.Core.Bases;
using Dalnolio.Daldedor.ClientLibrary.Core.Components;
using Dalnolio.Daldedor.ClientLibrary.Core.DependencyInject;
using Dalnolio.Daldedor.ClientLibrary.Core.Loaders;

namespace Dalnolio.Daldedor.ClientLibrary.Core.Scenes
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
