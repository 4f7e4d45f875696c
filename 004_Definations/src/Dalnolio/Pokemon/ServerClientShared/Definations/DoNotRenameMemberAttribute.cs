using System;

namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// Marks a type whose member names are kept as written (they are read by name, e.g. from template data).
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public sealed class DoNotRenameMemberAttribute : Attribute
    {
    }
}
