// Stand-in for Java.Util (Mono.Android): BitSet, as WifiConfiguration's allowed-sets use it.
using System.Collections.Generic;

namespace Java.Util
{
    public class BitSet : Java.Lang.Object
    {
        readonly HashSet<int> bits = new HashSet<int>();
        public void Set(int bitIndex) => bits.Add(bitIndex);
        public void Clear() => bits.Clear();
    }
}
