namespace Dalnolio.Pokemon.ClientLibrary.Core.Extensions
{
    public static class I10NExtensions
    {
        /// <summary>
        /// The text in the current language.
        /// </summary>
        public static string _(this string original)
        {
            // Reading Instance creates the I10N singleton on first use, so Scripts/Singletons must
            // already exist.
            return SingletonMonoBehaviourBase<Utilities.I10N>.Instance.GetI10NString(original);
        }

        /// <summary>
        /// The text in the current language (the form the screens use on a literal).
        /// </summary>
        public static string __(this string original)
        {
            // Gives the same result as _.
            return original._();
        }
    }
}
