/*
 * Four byte-sized skill slots, numbered 0 to 3 by position.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    public enum SkillSlotKeys : byte
    {
        First,
        Second,
        Third,
        Fourth,
    }
}
