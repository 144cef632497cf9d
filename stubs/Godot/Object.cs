// Stand-in for the Godot 3 C# API (GodotSharp): Godot.Object. Not the engine: members reach fields, properties
// and methods by their C# name through reflection, signals call their connections, deferred calls wait for the
// frame's end. Only what the game's scripts call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace Godot
{
    /// <summary>
    /// Routes signals by name. Connect records a target and method; EmitSignal calls those whose
    /// target is not freed, with the signal's arguments followed by the binds. A ToSignal awaiter
    /// is removed on its first emission and resumes its await with those arguments.
    /// </summary>
    public class Object
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        class Connection
        {
            public string Signal;
            public Object Target;
            public string Method;
            public Collections.Array Binds;
            public SignalAwaiter Awaiter;
        }

        readonly List<Connection> connections = new List<Connection>();
        internal bool Freed;

        T Find<T>(Func<Type, T> lookUp) where T : class
        {
            for (Type type = GetType(); type != null; type = type.BaseType)
            {
                T found = lookUp(type);
                if (found != null) return found;
            }
            return null;
        }

        static object Coerce(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value) || !(value is IConvertible) || !typeof(IConvertible).IsAssignableFrom(type))
                return value;
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        object Missing(string name)
        {
            GD.Print($"ERROR: {GetType().Name} has no member '{name}'");
            return null;
        }

        public object Get(string property)
        {
            FieldInfo field = Find(type => type.GetField(property, Members));
            if (field != null) return field.GetValue(this);
            PropertyInfo info = Find(type => type.GetProperty(property, Members));
            return info != null ? info.GetValue(this) : Missing(property);
        }

        public void Set(string property, object value)
        {
            FieldInfo field = Find(type => type.GetField(property, Members));
            if (field != null)
            {
                field.SetValue(this, Coerce(value, field.FieldType));
                return;
            }
            PropertyInfo info = Find(type => type.GetProperty(property, Members));
            if (info != null) info.SetValue(this, Coerce(value, info.PropertyType));
            else Missing(property);
        }

        public object Call(string method, params object[] args)
        {
            MethodInfo info = Find(type => type.GetMethods(Members).FirstOrDefault(m => m.Name == method
                && m.GetParameters().Length >= args.Length && m.GetParameters().Skip(args.Length).All(p => p.HasDefaultValue)));
            if (info == null) return Missing(method);
            object[] values = info.GetParameters().Select((p, i) => i < args.Length ? Coerce(args[i], p.ParameterType) : p.DefaultValue).ToArray();
            try
            {
                return info.Invoke(this, values);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        public void CallDeferred(string method, params object[] args)
        {
            SceneTree.Deferred.Enqueue(() => { if (!Freed) SceneTree.Guard(this, () => Call(method, args)); });
        }

        public bool IsConnected(string signal, Object target, string method)
        {
            return connections.Any(c => c.Signal == signal && c.Target == target && c.Method == method);
        }

        public Error Connect(string signal, Object target, string method, Collections.Array binds = null, uint flags = 0)
        {
            if (IsConnected(signal, target, method))
            {
                GD.Print($"ERROR: {signal} is already connected to {method}");
                return Error.InvalidParameter;
            }
            connections.Add(new Connection { Signal = signal, Target = target, Method = method, Binds = binds });
            return Error.Ok;
        }

        public void Disconnect(string signal, Object target, string method)
        {
            connections.RemoveAll(c => c.Signal == signal && c.Target == target && c.Method == method);
        }

        public void EmitSignal(string signal, params object[] args)
        {
            foreach (Connection connection in connections.Where(c => c.Signal == signal).ToList())
            {
                if (connection.Awaiter != null)
                {
                    connections.Remove(connection);
                    SceneTree.Guard(this, () => connection.Awaiter.Complete(args));
                }
                else if (!connection.Target.Freed)
                {
                    object[] all = connection.Binds == null ? args : args.Concat(connection.Binds).ToArray();
                    SceneTree.Guard(connection.Target, () => connection.Target.Call(connection.Method, all));
                }
            }
        }

        public SignalAwaiter ToSignal(Object source, string signal)
        {
            var awaiter = new SignalAwaiter();
            source.connections.Add(new Connection { Signal = signal, Awaiter = awaiter });
            return awaiter;
        }

        public virtual void Free()
        {
            // Only sets the flag that EmitSignal and CallDeferred check, whereas Godot's Free
            // destroys the object at once.
            Freed = true;
        }
    }

    /// <summary>One-shot awaiter: the code after the await runs when the signal is emitted, with its arguments.</summary>
    public class SignalAwaiter : INotifyCompletion
    {
        object[] result;
        Action continuation;

        public SignalAwaiter GetAwaiter() => this;
        public bool IsCompleted => result != null;
        public void OnCompleted(Action action) => continuation = action;
        public object[] GetResult() => result;

        internal void Complete(object[] args)
        {
            result = args;
            continuation?.Invoke();
        }
    }
}
