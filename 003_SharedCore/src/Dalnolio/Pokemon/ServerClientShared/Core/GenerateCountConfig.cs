/*
 * Keeps a process-wide cache of GenerateCountTemplate entries keyed by GenerateNum.
 * SetGenerateCountConfig fills it, and GetGenerateCountTemplate reads it, returning null for an
 * unknown number.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    public static class GenerateCountConfig
    {
        private static readonly Dictionary<byte, GenerateCountTemplate> GenerateCountTemplates
            = new Dictionary<byte, GenerateCountTemplate>();

        public static GenerateCountTemplate GetGenerateCountTemplate(byte generateNum)
        {
            if (GenerateCountTemplates.ContainsKey(generateNum))
            {
                return GenerateCountTemplates[generateNum];
            }
            return null;
        }

        /// <summary>
        /// Adds or overwrites entries by GenerateNum without clearing first. For duplicates in one
        /// list the last entry wins, and entries missing from a later list remain.
        /// </summary>
        public static void SetGenerateCountConfig(List<GenerateCountTemplate> generateCounts)
        {
            foreach (var template in generateCounts)
            {
                GenerateCountTemplates[template.GenerateNum] = template;
            }
        }
    }
}
