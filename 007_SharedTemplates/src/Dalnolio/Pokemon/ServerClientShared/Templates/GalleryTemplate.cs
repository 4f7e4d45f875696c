/*
 * Holds one gallery entry for a pokemon template: serial and race numbers, the ids of the next
 * gallery template and next gallery, and a PokemonAttribute value.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class GalleryTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public string PokemonTemplateId { get; internal set; }
        public int SerialNumber { get; internal set; }
        public int RaceId { get; internal set; }
        public string NextGalleryTemplateId { get; internal set; }
        public string NextGalleryId { get; internal set; }
        public PokemonAttribute Gallery { get; internal set; }
    }
}
