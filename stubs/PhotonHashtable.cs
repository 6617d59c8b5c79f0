// Stands in for ExitGames.Client.Photon.Hashtable, Photon's table of custom properties: a dictionary whose
// missing keys read as null and whose foreach gives DictionaryEntry items.
using System.Collections;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object value; return TryGetValue(key, out value) ? value : null; }
            set { base[key] = value; }
        }

        public new IEnumerator<DictionaryEntry> GetEnumerator()
        {
            foreach (var p in (Dictionary<object, object>)this) yield return new DictionaryEntry(p.Key, p.Value);
        }
    }
}
