/*
 * Tests that a packet built for sending, packed into bytes and parsed back keeps its header and
 * body. The RoundTrip helper runs the full chain: create for sending, SetBody, Pack, then create
 * for receiving from the written bytes. The cases cover a client request, a server response
 * holding entities and dictionaries, a compressed body, an error status with no body, and
 * rejecting cut or arbitrary bytes.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Xunit;

namespace Pokemon.Tests.Shared
{
    public class PacketTests
    {
        /// <summary>
        /// Packs into a 64 KiB scratch buffer and parses only the first count bytes, so the
        /// receiving side sees exactly the packet that was written. The tests pass 1 for a request
        /// sent by a client and Packet.ServerClientType for a server response. Each time, the body
        /// comes back as the matching request or response class.
        /// </summary>
        private static IPacket RoundTrip(CommandCodes command, short clientType, PacketBodyBase body, int compressThreshold = 1024)
        {
            var packet = Packet.CreatePacketForSending(command, clientType, compressThreshold);
            packet.SetBody(body);
            var buffer = new byte[65536];
            // Pack returns how many bytes it wrote, which bounds what the receiver may read.
            var count = packet.Pack(buffer, 0, buffer.Length);
            return Packet.CreatePacketForReceiving(buffer, 0, count);
        }

        [Fact]
        public void RequestFromClientIsReadBackAsItsRequestBody()
        {
            var request = new SellItemsRequest();
            request.Items.Add(new TemplateWithCount { TemplateId = "item0001", Count = 3 });

            var received = RoundTrip(CommandCodes.CSellItems, 1, request);

            Assert.Equal(CommandCodes.CSellItems, received.Header.Command);
            // IsType checks that the parser built the request class for CSellItems sent by a
            // client, not merely some body.
            var body = Assert.IsType<SellItemsRequest>(received.Body);
            Assert.Equal("item0001", Assert.Single(body.Items).TemplateId);
            Assert.Equal(3, body.Items[0].Count);
        }

        [Fact]
        public void ResponseWithEntitiesFromServerIsReadBackEqual()
        {
            var pokemon = PokemonEntity.CreateForNet();
            pokemon.Id = Guid.NewGuid();
            pokemon.TemplateId = "pokemon001";
            pokemon.Level = 12;
            // Variable-length list; read back at the end and compared element by element with a
            // byte array.
            pokemon.SkillLevels = new List<byte> { 1, 2 };
            var equipment = PlayerEquipmentEntity.CreateForNet();
            equipment.Id = Guid.NewGuid();
            equipment.TemplateId = "equipment001";
            // The dictionary key and the value's Type carry the same attribute, so both must
            // survive the trip.
            equipment.RandomAttributes.Add(FightAttributeTypes.Attack,
                new PlayerEquipmentAttribute { Type = FightAttributeTypes.Attack, BaseAttributeValue = 7, EnhanceAttributeValue = 2 });
            var response = new ViewPlayerResponse { Result = GameErrorCode.Success, PlayerAttribute = new PokemonAttribute { Hp = 100, Speed = 9 } };
            response.FightPokemonEntities.Add(pokemon);
            // Keyed by equipment part, so the read-back dictionary must keep the Head key for the
            // lookup further down.
            response.EquippedEquipmentEntities.Add(PlayerEquipmentPart.Head, equipment);

            var received = RoundTrip(CommandCodes.CViewPlayer, Packet.ServerClientType, response);

            var body = Assert.IsType<ViewPlayerResponse>(received.Body);
            Assert.Equal(GameErrorCode.Success, body.Result);
            var readPokemon = Assert.Single(body.FightPokemonEntities);
            Assert.Equal(pokemon.Id, readPokemon.Id);
            Assert.Equal("pokemon001", readPokemon.TemplateId);
            Assert.Equal(12, readPokemon.Level);
            // xUnit compares sequences element-wise, so a List<byte> can equal this byte array.
            Assert.Equal(new byte[] { 1, 2 }, readPokemon.SkillLevels);
            var readEquipment = body.EquippedEquipmentEntities[PlayerEquipmentPart.Head];
            Assert.Equal(equipment.Id, readEquipment.Id);
            Assert.Equal(7, readEquipment.RandomAttributes[FightAttributeTypes.Attack].BaseAttributeValue);
            // Hp and Speed are compared as unsigned values, hence the u suffix.
            Assert.Equal(100u, body.PlayerAttribute.Hp);
            Assert.Equal(9u, body.PlayerAttribute.Speed);
        }

        [Fact]
        public void LargeBodyIsCompressedAndReadBack()
        {
            var request = new SellItemsRequest();
            for (var i = 0; i < 200; i++)
                request.Items.Add(new TemplateWithCount { TemplateId = "item" + i, Count = i });

            // With a 64-byte threshold, 200 items lie far above it, so the header must report
            // compression. The count check then proves the body was decompressed intact.
            var received = RoundTrip(CommandCodes.CSellItems, 1, request, compressThreshold: 64);

            Assert.True(received.Header.IsBodyCompressed);
            Assert.Equal(200, ((SellItemsRequest)received.Body).Items.Count);
        }

        [Fact]
        public void ErrorStatusCarriesNoBody()
        {
            // No SetBody call: only a header with a failure status is packed.
            var packet = Packet.CreatePacketForSending(CommandCodes.CSellItems, Packet.ServerClientType, 1024);
            packet.Header.StatusCode = ProtocolStatusCodes.UnknownCommand;
            // A small buffer is enough because nothing but the header is written.
            var buffer = new byte[256];
            var count = packet.Pack(buffer, 0, buffer.Length);

            var received = Packet.CreatePacketForReceiving(buffer, 0, count);

            Assert.Equal(ProtocolStatusCodes.UnknownCommand, received.Header.StatusCode);
            // A non-success status means the receiver builds no body at all.
            Assert.Null(received.Body);
        }

        [Fact]
        public void TruncatedOrForeignBytesAreASerializationError()
        {
            var packet = Packet.CreatePacketForSending(CommandCodes.CSellItems, 1, 1024);
            packet.SetBody(new SellItemsRequest { Items = { new TemplateWithCount { TemplateId = "item0001", Count = 1 } } });
            var buffer = new byte[256];
            var count = packet.Pack(buffer, 0, buffer.Length);

            // Dropping the last 3 bytes leaves a packet shorter than its header claims. Parsing
            // must then throw instead of returning a partial body.
            Assert.Throws<PacketSerializationException>(() => Packet.CreatePacketForReceiving(buffer, 0, count - 3));
            // Forty zero bytes are not a valid packet and must also be rejected with the same
            // exception.
            Assert.Throws<PacketSerializationException>(() => Packet.CreatePacketForReceiving(new byte[40], 0, 40));
        }
    }
}
