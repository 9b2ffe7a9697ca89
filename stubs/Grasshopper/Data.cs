// Stand-in for Grasshopper.Kernel.Data: data trees. A path ({0;1}) names a branch; a structure
// keeps its branches in the order they were first used.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Data
{
    [Serializable]
    public partial class GH_Path : IEquatable<GH_Path>
    {
        readonly int[] _indices;

        public GH_Path(params int[] indices)
        {
            _indices = indices.Length == 0 ? new[] { 0 } : (int[])indices.Clone();
        }

        /// <summary>Reads the text form, e.g. "{0;1}".</summary>
        public static GH_Path Parse(string text) =>
            new GH_Path(text.Trim('{', '}', ' ').Split(';').Select(s => int.Parse(s.Trim())).ToArray());

        public bool Equals(GH_Path other) => other != null && _indices.SequenceEqual(other._indices);
        public override bool Equals(object obj) => Equals(obj as GH_Path);
        public override int GetHashCode() => _indices.Aggregate(17, (h, i) => h * 31 + i);
        public override string ToString() => "{" + string.Join(";", _indices) + "}";
    }

    public partial interface IGH_Structure
    {
        int DataCount { get; }
        int PathCount { get; }
        bool IsEmpty { get; }
        IList<GH_Path> Paths { get; }
        IList get_Branch(GH_Path path);
        IEnumerable<IGH_Goo> AllData(bool skipNulls);
        void Clear();
    }

    public partial class GH_Structure<T> : IGH_Structure, IEnumerable<T> where T : IGH_Goo
    {
        readonly List<GH_Path> _paths = new List<GH_Path>();
        readonly Dictionary<GH_Path, List<T>> _branches = new Dictionary<GH_Path, List<T>>();

        public int DataCount => _branches.Values.Sum(b => b.Count);
        public int PathCount => _paths.Count;
        public bool IsEmpty => DataCount == 0;
        public IList<GH_Path> Paths => _paths.AsReadOnly();

        public List<T> EnsurePath(GH_Path path)
        {
            if (!_branches.TryGetValue(path, out List<T> branch))
            {
                branch = new List<T>();
                // Paths stay in the order each was first added in this stub, whereas Grasshopper's
                // GH_Structure keeps its branches sorted by path.
                _paths.Add(path);
                _branches.Add(path, branch);
            }
            return branch;
        }

        public List<T> get_Branch(GH_Path path) => _branches.TryGetValue(path, out List<T> branch) ? branch : null;
        IList IGH_Structure.get_Branch(GH_Path path) => get_Branch(path);

        public void Append(T data) => Append(data, new GH_Path(0));
        public void Append(T data, GH_Path path) => EnsurePath(path).Add(data);
        public void AppendRange(IEnumerable<T> data, GH_Path path) => EnsurePath(path).AddRange(data);

        public IEnumerable<T> AllData(bool skipNulls) =>
            _paths.SelectMany(p => _branches[p]).Where(x => !skipNulls || x != null);

        IEnumerable<IGH_Goo> IGH_Structure.AllData(bool skipNulls) => AllData(skipNulls).Cast<IGH_Goo>();

        public void Clear()
        {
            _paths.Clear();
            _branches.Clear();
        }

        public IEnumerator<T> GetEnumerator() => AllData(false).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => PathCount + " branches, " + DataCount + " items";
    }
}
