// Stand-in for the Java VM that Xamarin.Android bindings talk to through JNI: an in-process
// object model. Handles name managed peers (Java.Lang.Object), strings, string arrays, lists and
// Java-side instances; Java-side classes (fields, constructors, methods) are written in C# and
// registered by name; calls that a binding makes through JniPeerMembers are dispatched to them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Java.Interop;

namespace StandIns
{
    public static class Jvm
    {
        static readonly object gate = new object();
        static long next = 0x7000_0000;
        static readonly Dictionary<IntPtr, object> values = new Dictionary<IntPtr, object>();
        static readonly Dictionary<IntPtr, WeakReference<Java.Lang.Object>> peers = new Dictionary<IntPtr, WeakReference<Java.Lang.Object>>();
        static readonly Dictionary<string, JavaClass> classes = new Dictionary<string, JavaClass>();
        static readonly Dictionary<string, IntPtr> classHandles = new Dictionary<string, IntPtr>();

        static Jvm() { FilePickerLibrary.Register(); }

        public static IntPtr NewHandle() => (IntPtr)Interlocked.Increment(ref next);

        /// <summary>A handle for a plain value (string, array, list, Java-side instance).</summary>
        public static IntPtr Box(object value)
        {
            if (value == null) return IntPtr.Zero;
            if (value is Java.Lang.Object o) return o.Handle;
            var h = NewHandle();
            lock (gate) values[h] = value;
            return h;
        }

        static int registrations;

        public static void RegisterPeer(Java.Lang.Object peer)
        {
            if (peer.Handle == IntPtr.Zero) return;
            lock (gate) {
                peers[peer.Handle] = new WeakReference<Java.Lang.Object>(peer);
                // Forget collected peers now and then, as the GC bridge does.
                if (++registrations % 50000 == 0)
                    foreach (var h in peers.Where(p => !p.Value.TryGetTarget(out _)).Select(p => p.Key).ToList()) peers.Remove(h);
            }
        }

        public static Java.Lang.Object Peer(IntPtr handle)
        {
            lock (gate) return peers.TryGetValue(handle, out var w) && w.TryGetTarget(out var p) ? p : null;
        }

        /// <summary>What the handle names: the managed peer if there is one, else the value.</summary>
        public static object Resolve(IntPtr handle)
        {
            if (handle == IntPtr.Zero) return null;
            var p = Peer(handle);
            if (p != null) return p;
            lock (gate) return values.TryGetValue(handle, out var v) ? v : null;
        }

        public static JavaInstance Instance(IntPtr handle)
        {
            lock (gate) return values.TryGetValue(handle, out var v) ? v as JavaInstance : null;
        }

        public static void DefineClass(JavaClass c)
        {
            lock (gate) classes[c.Name] = c;
        }

        public static JavaClass Class(string name)
        {
            lock (gate) {
                if (!classes.TryGetValue(name, out var c)) {
                    // A class the stand-in does not implement (e.g. a generated implementor): no members.
                    c = new JavaClass(name, null);
                    classes[name] = c;
                }
                return c;
            }
        }

        public static IntPtr ClassHandle(string name)
        {
            lock (gate) {
                if (!classHandles.TryGetValue(name, out var h)) {
                    h = NewHandle();
                    classHandles[name] = h;
                    values[h] = Class(name);
                }
                return h;
            }
        }

        /// <summary>A new Java-side object of the class; the handle names it until a peer takes it.</summary>
        public static IntPtr Allocate(string className)
        {
            var h = NewHandle();
            var inst = new JavaInstance(Class(className), h);
            lock (gate) values[h] = inst;
            return h;
        }

        /// <summary>Runs the Java method on the object's Java side (searching its superclasses);
        /// false when the Java class does not define it.</summary>
        public static bool TryInvoke(IntPtr self, string encodedMember, object[] args, out object result)
        {
            result = null;
            var inst = Instance(self);
            var m = inst?.Class.FindMethod(encodedMember);
            if (m == null) return false;
            result = m(inst, args);
            return true;
        }

        public static object Invoke(IntPtr self, string encodedMember, object[] args)
        {
            if (TryInvoke(self, encodedMember, args, out var r)) return r;
            var inst = Instance(self);
            throw new InvalidOperationException("no Java method " + encodedMember + " in " + (inst?.Class.Name ?? "an object without a Java side"));
        }

        public static object InvokeStatic(string className, string encodedMember, object[] args)
        {
            for (var c = Class(className); c != null; c = c.Super == null ? null : Class(c.Super))
                if (c.Statics.TryGetValue(encodedMember, out var m)) return m(args);
            throw new InvalidOperationException("no static Java method " + encodedMember + " in " + className);
        }

        /// <summary>Converts JNI arguments to values, using the member's signature.</summary>
        public static unsafe object[] Args(string encodedMember, JniArgumentValue* parameters)
        {
            var kinds = ParameterKinds(encodedMember);
            var args = new object[kinds.Count];
            for (int i = 0; i < kinds.Count; i++) {
                var v = parameters[i];
                switch (kinds[i]) {
                    case 'Z': args[i] = v.BooleanValue; break;
                    case 'I': case 'S': case 'B': case 'C': args[i] = v.Int32Value; break;
                    case 'J': args[i] = v.Int64Value; break;
                    case 'F': case 'D': args[i] = v.DoubleValue; break;
                    default: args[i] = Resolve(v.ObjectHandle); break;
                }
            }
            return args;
        }

        /// <summary>The JNI type letter of each parameter ('L' for objects and arrays).</summary>
        public static List<char> ParameterKinds(string encodedMember)
        {
            var kinds = new List<char>();
            var start = encodedMember.IndexOf('(');
            var end = encodedMember.IndexOf(')');
            if (start < 0 || end < 0) return kinds;
            for (int i = start + 1; i < end; i++) {
                var c = encodedMember[i];
                if (c == '[') {
                    while (encodedMember[i] == '[') i++;
                    if (encodedMember[i] == 'L') i = encodedMember.IndexOf(';', i);
                    kinds.Add('L');
                } else if (c == 'L') {
                    i = encodedMember.IndexOf(';', i);
                    kinds.Add('L');
                } else kinds.Add(c);
            }
            return kinds;
        }

        /// <summary>Calls a method of a listener object: its Java side when it has one, else the managed
        /// peer's method of that name (as the generated Java callable wrapper would).</summary>
        public static void CallListener(object listener, string javaName, string encodedMember, params object[] args)
        {
            if (listener is Java.Lang.Object peer && TryInvoke(peer.Handle, encodedMember, args, out _)) return;
            if (listener == null) return;
            var name = char.ToUpperInvariant(javaName[0]) + javaName.Substring(1);
            var m = listener.GetType().GetMethods().FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
            if (m == null) throw new InvalidOperationException("the listener has no " + name);
            m.Invoke(listener, args);
        }
    }

    /// <summary>A Java class written in C#: constructors, instance methods and static methods by
    /// "name.signature", with its superclass.</summary>
    public class JavaClass
    {
        public JavaClass(string name, string super) { Name = name; Super = super; }
        public string Name { get; }
        public string Super { get; }
        public Dictionary<string, Action<JavaInstance, object[]>> Constructors { get; } = new Dictionary<string, Action<JavaInstance, object[]>>();
        public Dictionary<string, Func<JavaInstance, object[], object>> Methods { get; } = new Dictionary<string, Func<JavaInstance, object[], object>>();
        public Dictionary<string, Func<object[], object>> Statics { get; } = new Dictionary<string, Func<object[], object>>();

        public Func<JavaInstance, object[], object> FindMethod(string encodedMember)
        {
            for (var c = this; c != null; c = c.Super == null ? null : Jvm.Class(c.Super))
                if (c.Methods.TryGetValue(encodedMember, out var m)) return m;
            return null;
        }

        public bool IsSubclassOf(string name)
        {
            for (var c = this; c != null; c = c.Super == null ? null : Jvm.Class(c.Super))
                if (c.Name == name) return true;
            return false;
        }
    }

    /// <summary>The Java side of an object: its class and its fields.</summary>
    public class JavaInstance
    {
        public JavaInstance(JavaClass c, IntPtr handle) { Class = c; Handle = handle; }
        public JavaClass Class { get; }
        public IntPtr Handle { get; }
        public Dictionary<string, object> Fields { get; } = new Dictionary<string, object>();
        /// <summary>The managed peer bound to this object (the binding's wrapper), if any.</summary>
        public Java.Lang.Object Peer => Jvm.Peer(Handle);

        public object Get(string field) => Fields.TryGetValue(field, out var v) ? v : null;
        public T Get<T>(string field) => Fields.TryGetValue(field, out var v) && v is T t ? t : default(T);
        public void Set(string field, object value) => Fields[field] = value;
    }
}
