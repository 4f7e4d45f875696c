/*
 * Wraps a single boss id string with an internal setter.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class BossId
    {
        public string Id { get; internal set; }
    }
}
