using System.Collections.Generic;

public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
}
