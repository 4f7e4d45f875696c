/*
 * Event data carrying a texture and a cache flag; only the texture can be read from outside the
 * class.
 */
using System;
using UnityEngine;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs
{
    public class UpLoadFileArgs : System.EventArgs
    {
        public Texture2D Picture { get; private set; }

        private bool IsChche { set; get; }

        public UpLoadFileArgs(Texture2D pic, bool cache)
        {
            Picture = pic;
            IsChche = cache;
        }
    }
}
