/*
 * Passes one Pokemon entity to a single-Pokemon screen, with a flag for whether detailed
 * information is shown.
 */
using System;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters
{
    public class SinglePokemonUIParameter : IUIParameter
    {
        private Dalnolio.Pokemon.ClientLibrary.Core.Entities.Pokemon _entity;
        /// <summary>
        /// Stays false until a caller sets DetailInfo.
        /// </summary>
        private bool _detailInfo;
        private bool _global;
        private Action _onClosed;

        public Dalnolio.Pokemon.ClientLibrary.Core.Entities.Pokemon Entity
        {
            get { return _entity; }
            set { _entity = value; }
        }

        public bool DetailInfo
        {
            get { return _detailInfo; }
            set { _detailInfo = value; }
        }
    }
}
