/*
 * Signature for readers that build one ITemplate from a single NanoXMLNode.
 */
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Generated {
    internal delegate ITemplate ReadTemplateDelegate(NanoXMLNode node);
}
