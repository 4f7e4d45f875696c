namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Response of cast
    /// </summary>
    public class CastAction
    {
        /// <summary>
        /// Cast type
        /// </summary>
        public CastType CastType { get; set; }

        /// <summary>
        /// Skill id
        /// </summary>
        public string SkillId { get; set; }

        /// <summary>
        /// Cast id 
        /// </summary>
        public Guid CastId { get; set; }

        /// <summary>
        /// Victim list
        /// </summary>
        public List<Victim> Victims { get; set; }

        /// <summary>
        /// Victims starts empty and SkillId empty rather than null; CastId stays Guid.Empty and
        /// CastType its default until set.
        /// </summary>
        public CastAction()
        {
            Victims = new List<Victim>();
            SkillId = string.Empty;
        }
    }
}
