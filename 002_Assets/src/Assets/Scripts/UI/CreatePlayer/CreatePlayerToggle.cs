/*
 * Pairs a UIToggle's state with a mask that fades out when the toggle is selected and back in when
 * it is not.
 */
using System;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;

namespace Assets.Scripts.UI.CreatePlayer
{
    class CreatePlayerToggle : ExtendedMonoBehaviour
    {
        public UITexture Icon;
        public UIWidget Mask;

        public int Index { get; set; }

        public bool Selected
        {
            get
            {
                // Reads the UIToggle on the same GameObject, which must be present.
                return GetComponent<UIToggle>().value;
            }
            set
            {
                GetComponent<UIToggle>().value = value;
            }
        }

        public void ChangeMaskStatus()
        {
            // The mask fades over 0.15 seconds, to alpha 0 when selected and to 1 otherwise.
            TweenAlpha.Begin(Mask.gameObject, 0.15f, Selected ? 0 : 1);
        }
    }
}
