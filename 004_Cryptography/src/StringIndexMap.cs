/*
 * Holds a static, shared map from names to integer indices.
 */
using System.Collections.Generic;
using System.Resources;

class StringIndexMap
{
    internal static Dictionary<string, int> NameIndex;
}
