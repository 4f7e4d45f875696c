namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    /// <summary>
    /// Apply friend
    /// </summary>
    public class ApplyFriendEntity : FriendEntity
    {
        /// <summary>
        /// If is new one false
        /// </summary>
        public bool IsNew { get; set; }
    }
}
