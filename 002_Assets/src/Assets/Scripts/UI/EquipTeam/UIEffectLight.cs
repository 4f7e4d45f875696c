/*
 * Spins its object about the local Z axis each frame at Speed degrees per second; the default 100
 * makes one full turn in 3.6 seconds.
 */
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;

namespace Assets.Scripts.UI.EquipTeam
{
    class UIEffectLight : MonoBehaviour
    {
        public int Speed = 100;
        bool rotatectrl = true;
        void OnEnable()
        {
            rotatectrl = true;
        }

        void Update()
        {
            if (rotatectrl)
            {
                this.gameObject.transform.Rotate(0f, 0f, Time.deltaTime * Speed);
                
            }
        }
    }
}
