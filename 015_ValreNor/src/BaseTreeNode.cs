/*
 * Keeps a string-keyed tree in which a branch node holds its children in a dictionary and a leaf
 * has no dictionary, so a leaf can never take children. Paths are IDs joined by '/'. They are
 * walked from the called node one segment at a time through Node, which throws on an empty ID.
 * AddByPath creates missing branches, while NodeByPath and RemoveByPath return null or do nothing
 * at a gap. Verify compares the ID structure of two trees, and Validate edits one tree in place to
 * match another.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValreNor
{
    public class BaseTreeNode : ICloneable
    {
        public const char PathDelimeter = '/';
        protected Dictionary<string, BaseTreeNode> _Collection;

        public BaseTreeNode(bool isLeaf)
        {
            if (!isLeaf)
            {
                _Collection = new Dictionary<string, BaseTreeNode>();
            }
        }

        /// <summary>
        /// Builds a branch. AddByPath needs a public parameterless constructor on the runtime type,
        /// because it creates intermediate nodes through Activator.
        /// </summary>
        public BaseTreeNode()
            : this(false)
        {
            if (!IsLeaf)
            {
                _Collection = new Dictionary<string, BaseTreeNode>();
            }
        }

        public bool IsLeaf
        {
            get
            {
                return _Collection == null;
            }
        }

        /// <summary>
        /// Searches depth-first below this node, in dictionary order, and returns the path relative
        /// to it with rootPath in front. Example: if child "a" holds node as "b", "a" is passed
        /// down and the child returns "a/b". Null means the node was not found, or it is this node
        /// and no rootPath was given.
        /// </summary>
        public string GetPath(BaseTreeNode node, string rootPath = null)
        {
            if (node == this)
            {
                if (!string.IsNullOrEmpty(rootPath))
                {
                    return rootPath;
                }
                return null;
            }

            if (IsLeaf)
                return null;
            foreach (var kv in _Collection)
            {
                string path = string.IsNullOrEmpty(rootPath) ? kv.Key : rootPath + "/" + kv.Key;
                if (node == kv.Value)
                    return path;
                path = kv.Value.GetPath(node, path);
                if (!string.IsNullOrEmpty(path))
                    return path;
            }
            return null;
        }

        /// <summary>
        /// The loop body is empty: each step of the for header descends one segment, and the null
        /// check stops at the first gap. So "a/b" gives this.Node("a").Node("b"), or null. An empty
        /// segment, as in "" or "a//b", makes Node throw ArgumentNullException.
        /// </summary>
        public BaseTreeNode NodeByPath(string path)
        {
            var parts = path.Split(PathDelimeter);
            BaseTreeNode node = this;
            for (int i = 0; i < parts.Length && node != null; node = node.Node(parts[i]), i++)
            {
            }
            return node;
        }

        public T NodeByPath<T>(string path) where T : BaseTreeNode
        {
            var node = NodeByPath(path);
            return node as T;
        }

        /// <summary>
        /// Each missing branch before the last segment is created with the parameterless
        /// constructor of this node's runtime type. For "a/b/c" on an empty tree it makes "a" and
        /// "a/b", then adds node as "c". An existing "c" makes the dictionary throw, and a leaf on
        /// the way makes Add throw InvalidOperationException.
        /// </summary>
        public void AddByPath(string path, BaseTreeNode node)
        {
            var parts = SplitPath(path);
            BaseTreeNode cnode = this;
            BaseTreeNode parentnode = null;
            for (int i = 0; i < parts.Length - 1; i++)
            {
                parentnode = cnode.Node(parts[i]);
                if (parentnode == null)
                {
                    parentnode = (BaseTreeNode)Activator.CreateInstance(GetType());
                    cnode.Add(parts[i], parentnode);
                }
                cnode = parentnode;
            }
            cnode.Add(parts[parts.Length - 1], node);
        }

        /// <summary>
        /// Stops at the parent of the last segment. A missing or leaf parent, or a missing last ID,
        /// leaves the tree unchanged.
        /// </summary>
        public void RemoveByPath(string path)
        {
            var parts = SplitPath(path);
            BaseTreeNode node = this;
            for (int i = 0; i < parts.Length - 1 && node != null; node = node.Node(parts[i]), i++)
            {
            }
            if (node != null)
                node.Remove(parts[parts.Length - 1]);
        }

        protected void CheckNodeID(string id)
        {
            if (String.IsNullOrEmpty(id))
            {
                string msg = "This node doesn't contain node with (ID == null or ID == '').";
                throw new ArgumentNullException("id", msg);
            }
        }

        public bool Contains(string id)
        {
            CheckNodeID(id);
            if (IsLeaf)
                return false;
            return _Collection.ContainsKey(id);
        }

        public BaseTreeNode Node(string id)
        {
            CheckNodeID(id);
            if (IsLeaf)
                return null;
            BaseTreeNode info;
            if (!_Collection.TryGetValue(id, out info))
            {
                return null;
            }
            return info;
        }

        public T Node<T>(string id) where T : BaseTreeNode
        {
            BaseTreeNode info = Node(id);
            if (info == null)
                return default(T);
            return info as T;
        }

        /// <summary>
        /// A duplicate ID makes the dictionary throw ArgumentException.
        /// </summary>
        public void Add(string id, BaseTreeNode node)
        {
            if (IsLeaf)
                throw new InvalidOperationException("");
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }
            _Collection.Add(id, node);
        }

        /// <summary>
        /// Node returns null both for a missing ID and on a leaf, so both cases are ignored.
        /// </summary>
        public void Remove(string id)
        {
            if (Node(id) != null)
            {
                _Collection.Remove(id);
            }
        }

        public void Clear()
        {
            if (IsLeaf)
                return;
            _Collection.Clear();
        }

        /// <summary>
        /// A branch returns the dictionary's live key view, which throws if it is enumerated while
        /// the node changes; a leaf gets a new empty list.
        /// </summary>
        public IEnumerable<string> IDs
        {
            get
            {
                if (IsLeaf)
                    return new List<string>();
                return _Collection.Keys;
            }
        }

        public IEnumerable<BaseTreeNode> Nodes
        {
            get
            {
                if (IsLeaf)
                    return new List<BaseTreeNode>();
                return _Collection.Values;
            }
        }

        public int Count
        {
            get
            {
                if (IsLeaf)
                    return 0;
                return _Collection.Count;
            }
        }

        /// <summary>
        /// Needs a public constructor on the runtime type that takes the node to copy; Validate
        /// copies subtrees this way.
        /// </summary>
        public object Clone()
        {
            return Activator.CreateInstance(GetType(), this);
        }

        public static string[] SplitPath(string path)
        {
            return path.Split(PathDelimeter);
        }

        /// <summary>
        /// Example: "a/b/c" gives "c", and a string without '/' comes back whole.
        /// </summary>
        public static string GetID(string path)
        {
            var parts = SplitPath(path);
            if (parts == null || parts.Length < 0)
                return null;
            return parts[parts.Length - 1];
        }

        /// <summary>
        /// True when both trees have the same IDs at every level, and with useType the same runtime
        /// types as well. A null src throws, while a null tree gives false.
        /// </summary>
        public static bool Verify(BaseTreeNode src, BaseTreeNode tree, bool useType)
        {
            if (src == null)
                throw new ArgumentNullException("src");
            if (tree == null)
                return false;
            if (tree == src)
                return true;
            if (useType && tree.GetType() != src.GetType())
                return false;
            if (src.Count != tree.Count)
                return false;
            if (src.Count == 0)
                return true;
            // Since the counts are equal, the union stays at src.Count only when both key sets
            // match. Example: {x, y} and {x, z} give a union of 3, so the result is false.
            List<string> intersection = src.IDs.Union(tree.IDs).ToList();
            if (src.Count != intersection.Count)
                return false;
            foreach (var id in intersection)
                if (!Verify(src.Node(id), tree.Node(id), useType))
                    return false;
            return true;
        }

        /// <summary>
        /// Edits tree in place. IDs found only in tree are removed when delete is set, and IDs
        /// found only in src are added as clones when add is set. Children of a different type are
        /// replaced by clones whatever the flags, and children of the same type are processed
        /// recursively.
        /// </summary>
        public static void Validate(BaseTreeNode src, BaseTreeNode tree, bool add = true, bool delete = true)
        {
            if (src == null)
                throw new ArgumentNullException("src");
            if (tree == null)
                throw new ArgumentNullException("tree");
            if (tree == src)
                return;
            if (tree.GetType() != src.GetType())
            {
                tree = (BaseTreeNode)src.Clone();
                return;
            }
            if (src.Count == 0 && tree.Count == 0)
                return;
            // ToList snapshots the IDs because the loop adds to and removes from tree's
            // dictionary, and enumerating its live key view during that would throw.
            List<string> intersection = src.IDs.Union(tree.IDs).ToList();
            foreach (var id in intersection)
            {
                BaseTreeNode snode = src.Node(id);
                if (snode == null)
                {
                    if (delete)
                        tree.Remove(id);
                }
                else
                {
                    BaseTreeNode tnode = tree.Node(id);
                    if (tnode == null)
                    {
                        if (add)
                            tree.Add(id, (BaseTreeNode)snode.Clone());
                    }
                    else if (tnode.GetType() != snode.GetType())
                    {
                        tree.Remove(id);
                        tree.Add(id, (BaseTreeNode)snode.Clone());
                    }
                    else
                    {
                        Validate(snode, tnode, add, delete);
                    }
                }
            }
        }
    }
}
