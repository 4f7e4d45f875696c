namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    /// <summary>
    /// Award from red envelope
    /// </summary>
    public class AwardFromRedEnvelope
    {
        /// <summary>
        /// Addition from real money
        /// </summary>
        public uint RealMoneyAddition { get; set; }

        /// <summary>
        /// Addition from game money
        /// </summary>
        public ulong GameMoneyAddition { get; set; }

        /// <summary>
        /// Items addition
        /// </summary>
        public AddItems ItemsAddition { get; set; }

        /// <summary>
        /// Both money additions start at zero and ItemsAddition is an empty AddItems, so an award
        /// with nothing set adds nothing.
        /// </summary>
        public AwardFromRedEnvelope()
        {
            RealMoneyAddition = 0;
            GameMoneyAddition = 0;
            ItemsAddition = new AddItems();
        }
    }
}
