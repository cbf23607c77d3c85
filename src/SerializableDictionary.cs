using System;
using System.Collections.Generic;

/// <summary>
/// Dictionary that data assets can hold; assets store it as a JSON object of key to value.
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
}
