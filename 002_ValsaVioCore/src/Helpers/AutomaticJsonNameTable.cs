using Newtonsoft.Json;

namespace ValsaVio.Core.Helpers
{
    /// <summary>
    /// A fall-back JsonNameTable that automatically adds all names it encounters -
    /// up to a pre-defined number of names
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public class AutomaticJsonNameTable : DefaultJsonNameTable
    {
        private int _nAutoAdded;
        private readonly int _maxToAutoAdd;

        public AutomaticJsonNameTable(int maxToAdd)
        {
            _maxToAutoAdd = maxToAdd;
        }

        public override string Get(char[] key, int start, int length)
        {
            var value = base.Get(key, start, length);
            // Names beyond the limit are not stored, which caps memory growth from many distinct
            // property names in parsed JSON.
            if ((value == null) && (_nAutoAdded < _maxToAutoAdd))
            {
                // The name is copied out of the reader's character buffer because that buffer is
                // reused.
                value = new string(key, start, length);
                Add(value);
                _nAutoAdded++;
            }
            return value;
        }
    }
}
