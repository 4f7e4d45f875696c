namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    internal static class TemplateLists
    {
        /// <summary>
        /// The entries of a comma-separated list field of a template (none for an absent field).
        /// </summary>
        internal static string[] Split(string text)
        {
            // A null text gives an empty array. Entries are not trimmed, so "a, b" yields "a" and
            // " b".
            return (text ?? "").Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
