/*
 * Scene whose load step finishes at once, with no work of its own.
 */
using System.Collections;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Bases;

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
