// Stand-in for the Godot 3 C# API (GodotSharp): Node, NodePath and the SceneTree's frame loop. Not the engine:
// _Ready once per node, children before parents; _Process every frame in tree order; deferred calls and frees at
// the frame's end; an exception from a callback is printed (once per node and message) and the frame goes on.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Godot
{
    public class NodePath
    {
        readonly string path;

        public NodePath(string path) => this.path = path;
        public static implicit operator NodePath(string path) => new NodePath(path);
        public override string ToString() => path;
    }

    public class Node : Object
    {
        readonly List<Node> children = new List<Node>();
        Node parent;
        bool ready;
        internal SceneTree Tree;

        public string Name { get; set; } = "";

        public virtual void _Ready() { }
        public virtual void _Process(float delta) { }
        internal virtual void ProcessInternal(float delta) { }

        public void AddChild(Node node, bool legibleUniqueName = false)
        {
            string name = node.Name == "" ? node.GetType().Name : node.Name;
            node.Name = name;
            // The legibleUniqueName argument is ignored in this stub: an empty name becomes the
            // class name and a clash gets a number, as Sprite2; Godot gives such names only when
            // that flag is set, otherwise @-marked ones.
            for (int i = 2; children.Any(c => c.Name == node.Name); i++) node.Name = name + i;
            node.parent = this;
            children.Add(node);
            if (Tree == null) return;
            node.Enter(Tree);
            node.MakeReady();
        }

        void Enter(SceneTree tree)
        {
            Tree = tree;
            children.ForEach(c => c.Enter(tree));
        }

        void MakeReady()
        {
            children.ToList().ForEach(c => c.MakeReady());
            if (ready) return;
            ready = true;
            SceneTree.Guard(this, _Ready);
        }

        internal IEnumerable<Node> Walk()
        {
            return new[] { this }.Concat(children.ToList().SelectMany(c => c.Walk()));
        }

        public Node GetParent() => parent;
        public int GetChildCount() => children.Count;
        public Node GetChild(int idx) => children[idx];
        public bool IsInsideTree() => Tree != null;
        public bool HasNode(NodePath path) => Find(path.ToString()) != null;

        Node Find(string path)
        {
            Node node = this;
            IEnumerable<string> names = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (path.StartsWith("/"))
            {
                node = Tree?.Root;
                if (names.FirstOrDefault() != node?.Name) return null;
                names = names.Skip(1);
            }
            foreach (string name in names)
            {
                node = name == ".." ? node?.parent : name == "." ? node : node?.children.FirstOrDefault(c => c.Name == name);
            }
            return node;
        }

        public Node GetNode(NodePath path)
        {
            Node node = Find(path.ToString());
            if (node == null) GD.Print($"ERROR: node not found: {path} (from {Name})");
            return node;
        }

        public T GetNode<T>(NodePath path) where T : class => (T)(object)GetNode(path);

        public void QueueFree()
        {
            SceneTree.Frees.Add(this);
        }

        /// <summary>
        /// The object is only detached and flagged here, its subtree taken out of the tree; Godot
        /// deletes the node at once.
        /// </summary>
        public override void Free()
        {
            parent?.children.Remove(this);
            parent = null;
            foreach (Node node in Walk())
            {
                node.Freed = true;
                node.Tree = null;
            }
        }
    }

    /// <summary>The tree under /root and the loop that the host calls once a frame.</summary>
    public class SceneTree
    {
        internal static readonly Queue<Action> Deferred = new Queue<Action>();
        internal static readonly HashSet<Node> Frees = new HashSet<Node>();
        static readonly HashSet<(Object, string)> Printed = new HashSet<(Object, string)>();

        public Viewport Root { get; } = new Viewport { Name = "root" };
        internal float Delta;

        public SceneTree()
        {
            Root.Tree = this;
        }

        internal static void Guard(Object owner, Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception cause = e.GetBaseException();
                if (Printed.Add((owner, cause.Message)))
                    GD.Print($"ERROR: {(owner as Node)?.Name}: {cause.GetType().Name}: {cause.Message}");
            }
        }

        public void Frame(float delta)
        {
            Delta = delta;
            foreach (Node node in Root.Walk().ToList().Where(n => n.Tree == this))
            {
                Guard(node, () => node.ProcessInternal(delta));
                Guard(node, () => node._Process(delta));
            }
            while (Deferred.Count > 0 || Frees.Count > 0)
            {
                while (Deferred.Count > 0) Deferred.Dequeue()();
                foreach (Node node in Frees.ToList())
                {
                    Frees.Remove(node);
                    node.Free();
                }
            }
        }
    }
}
