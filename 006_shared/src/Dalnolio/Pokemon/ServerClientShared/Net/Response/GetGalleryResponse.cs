/*
 * Carries one gallery entity, read and written whole through PacketUnity.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

    [ResponseBodyFor(CommandCodes.CGetGallery)]
    public class GetGalleryResponse : ResponseBodyBase
    {
        public GetGalleryResponse()
        {
        }

        public GalleryEntity Gallery { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            Gallery = PacketUnity.ReadGalleryEntity(reader);
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // A null Gallery is replaced by CreateEmptyGalleryEntity before writing. Packing
            // therefore always sends a gallery and leaves the property set afterwards.
            Gallery = Gallery ?? GalleryEntity.CreateEmptyGalleryEntity();
            PacketUnity.Write(writer, Gallery);
        }
    }
}
