namespace Dalnolio.Pokemon.ClientLibrary.Core.Extensions
{
    public static class I10NExtensions
    {
        /// <summary>
        /// The text in the current language.
        /// </summary>
        public static string _(this string original)
        {
            return SingletonMonoBehaviourBase<Utilities.I10N>.Instance.GetI10NString(original);
        }
    }
}
