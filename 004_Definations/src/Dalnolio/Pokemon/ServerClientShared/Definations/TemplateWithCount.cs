namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// A count of the thing a template id names (items, pokemons, equipments).
    /// </summary>
    public class TemplateWithCount
    {
        public string TemplateId { get; set; }
        /// <summary>
        /// An int, so zero and negative values are not rejected here.
        /// </summary>
        public int Count { get; set; }
    }
}
