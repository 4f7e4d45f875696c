/*
 * A key-value pair as a mutable class, so a pair can be null and its key and value can be changed
 * after creation.
 */
namespace Dalnolio.Pokemon.ClientLibrary.Core.Utilities
{
    /// <summary>
    /// 键值对(引用类型, 可为null)
    /// </summary>
    public class KeyValuePairClass<TKey, TValue>
    {
        public KeyValuePairClass(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; set; }

        public TValue Value { get; set; }
    }
}
