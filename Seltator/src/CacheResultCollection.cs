/*
 * Wraps an ObservableCollection of CacheResultInfo that the constructor creates empty, so
 * CacheResults is non-null until a caller assigns another collection, or null, through the setter.
 */
using System.Collections.ObjectModel;

namespace Seltator
{
    public class CacheResultCollection
    {
        ObservableCollection<CacheResultInfo> _results;

        public ObservableCollection<CacheResultInfo> CacheResults
        {
            get { return _results; }
            set { _results = value; }
        }

        public CacheResultCollection() 
        {
            _results = new ObservableCollection<CacheResultInfo>();
        }
    }
}
