/*
 * Carries an experience total and a level together with the amounts added to each, as four
 * settable properties. Level is a byte (0 to 255) while AddLevel is a uint, so the added amount
 * can exceed any level that Level can store.
 */
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;


namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    public class ExpAndLevel
    {
        private uint _Exp;
        private uint _AddExp;
        private byte _Level;
        private uint _AddLevel;

        public uint Exp { get { return _Exp; } set { _Exp = value; } }
        public uint AddExp { get { return _AddExp; } set { _AddExp = value; } }
        public byte Level { get { return _Level; } set { _Level = value; } }
        public uint AddLevel { get { return _AddLevel; } set { _AddLevel = value; } }
    }
}
