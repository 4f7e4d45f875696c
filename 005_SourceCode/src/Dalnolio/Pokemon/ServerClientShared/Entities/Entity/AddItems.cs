namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    using System.Collections.Generic;

    /// <summary>
    /// Add items
    /// </summary>
    public class AddItems
    {
        /// <summary>
        /// Items list
        /// </summary>
        public Dictionary<string, int> Items { get; set; } 

        /// <summary>
        /// Items starts empty rather than null, so callers can add entries without a null check.
        /// </summary>
        public AddItems()
        {
            Items = new Dictionary<string, int>();
        }
    }
}
