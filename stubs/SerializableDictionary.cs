// Stand-in for the RotaryHeart SerializableDictionary plug-in (RotaryHeart.Lib.SerializableDictionary):
// a Dictionary that Unity's inspector could show; here just a Dictionary.
using System.Collections.Generic;

namespace RotaryHeart.Lib.SerializableDictionary
{
    public class SerializableDictionaryBase<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
