// Stand-in for Java.Interop (the JNI layer under Xamarin.Android bindings): peer members whose
// constructors, methods and fields are served by the in-process Java VM stand-in (StandIns.Jvm).
using System;
using StandIns;

namespace Java.Interop
{
    public interface IJavaPeerable : IDisposable
    {
        JniObjectReference PeerReference { get; }
    }

    public enum JniObjectReferenceType
    {
        Invalid = 0,
        Local = 1,
        Global = 2,
        WeakGlobal = 3,
    }

    public struct JniObjectReference
    {
        public JniObjectReference(IntPtr handle, JniObjectReferenceType type = JniObjectReferenceType.Invalid) { Handle = handle; Type = type; }
        public IntPtr Handle { get; }
        public JniObjectReferenceType Type { get; }
    }

    /// <summary>One JNI argument: its value and its kind.</summary>
    public struct JniArgumentValue
    {
        readonly long value;
        readonly double real;
        readonly char kind;

        public JniArgumentValue(bool value) { this.value = value ? 1 : 0; real = 0; kind = 'Z'; }
        public JniArgumentValue(sbyte value) { this.value = value; real = 0; kind = 'B'; }
        public JniArgumentValue(char value) { this.value = value; real = 0; kind = 'C'; }
        public JniArgumentValue(short value) { this.value = value; real = 0; kind = 'S'; }
        public JniArgumentValue(int value) { this.value = value; real = 0; kind = 'I'; }
        public JniArgumentValue(long value) { this.value = value; real = 0; kind = 'J'; }
        public JniArgumentValue(float value) { this.value = 0; real = value; kind = 'F'; }
        public JniArgumentValue(double value) { this.value = 0; real = value; kind = 'D'; }
        public JniArgumentValue(IntPtr value) { this.value = (long)value; real = 0; kind = 'L'; }
        public JniArgumentValue(JniObjectReference value) : this(value.Handle) { }
        public JniArgumentValue(IJavaPeerable value) : this(value == null ? IntPtr.Zero : value.PeerReference.Handle) { }

        internal bool BooleanValue => value != 0;
        internal int Int32Value => (int)value;
        internal long Int64Value => value;
        internal double DoubleValue => kind == 'F' || kind == 'D' ? real : value;
        internal IntPtr ObjectHandle => (IntPtr)value;
    }

    public sealed class JniType
    {
        internal JniType(string name) { Name = name; }
        public string Name { get; }
        public JniObjectReference PeerReference => new JniObjectReference(Jvm.ClassHandle(Name), JniObjectReferenceType.Global);
    }

    public class JniPeerMembers
    {
        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType)
        {
            JniPeerTypeName = jniPeerTypeName;
            ManagedPeerType = managedPeerType;
            JniPeerType = new JniType(jniPeerTypeName);
            InstanceMethods = new JniInstanceMethods(this);
            StaticMethods = new JniStaticMethods(this);
            InstanceFields = new JniInstanceFields(this);
        }

        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType, bool isInterface) : this(jniPeerTypeName, managedPeerType) { }

        public string JniPeerTypeName { get; }
        public Type ManagedPeerType { get; }
        public JniType JniPeerType { get; }
        public JniInstanceMethods InstanceMethods { get; }
        public JniStaticMethods StaticMethods { get; }
        public JniInstanceFields InstanceFields { get; }

        static IntPtr Self(IJavaPeerable self) => self.PeerReference.Handle;

        public sealed class JniInstanceMethods
        {
            readonly JniPeerMembers members;
            internal JniInstanceMethods(JniPeerMembers members) { this.members = members; }

            /// <summary>Allocates the Java object of the members' class (its constructor runs in FinishCreateInstance).</summary>
            public unsafe JniObjectReference StartCreateInstance(string constructorSignature, Type declaringType, JniArgumentValue* parameters)
                => new JniObjectReference(Jvm.Allocate(members.JniPeerTypeName), JniObjectReferenceType.Local);

            public unsafe void FinishCreateInstance(string constructorSignature, IJavaPeerable self, JniArgumentValue* parameters)
            {
                var inst = Jvm.Instance(Self(self));
                if (inst == null) return;
                var args = Jvm.Args(constructorSignature, parameters);
                for (var c = inst.Class; c != null; c = c.Super == null ? null : Jvm.Class(c.Super)) {
                    if (c.Constructors.TryGetValue(constructorSignature, out var ctor)) {
                        ctor(inst, args);
                        return;
                    }
                    if (c.Constructors.Count > 0)
                        throw new InvalidOperationException("no constructor " + constructorSignature + " in " + c.Name);
                }
            }

            public unsafe void InvokeVirtualVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
                => Jvm.Invoke(Self(self), encodedMember, Jvm.Args(encodedMember, parameters));

            public unsafe JniObjectReference InvokeVirtualObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
                => new JniObjectReference(Jvm.Box(Jvm.Invoke(Self(self), encodedMember, Jvm.Args(encodedMember, parameters))), JniObjectReferenceType.Local);

            public unsafe int InvokeVirtualInt32Method(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
                => Convert.ToInt32(Jvm.Invoke(Self(self), encodedMember, Jvm.Args(encodedMember, parameters)));

            public unsafe long InvokeVirtualInt64Method(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
                => Convert.ToInt64(Jvm.Invoke(Self(self), encodedMember, Jvm.Args(encodedMember, parameters)));

            public unsafe bool InvokeVirtualBooleanMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
                => Convert.ToBoolean(Jvm.Invoke(Self(self), encodedMember, Jvm.Args(encodedMember, parameters)));
        }

        public sealed class JniStaticMethods
        {
            readonly JniPeerMembers members;
            internal JniStaticMethods(JniPeerMembers members) { this.members = members; }

            public unsafe void InvokeVoidMethod(string encodedMember, JniArgumentValue* parameters)
                => Jvm.InvokeStatic(members.JniPeerTypeName, encodedMember, Jvm.Args(encodedMember, parameters));

            public unsafe JniObjectReference InvokeObjectMethod(string encodedMember, JniArgumentValue* parameters)
                => new JniObjectReference(Jvm.Box(Jvm.InvokeStatic(members.JniPeerTypeName, encodedMember, Jvm.Args(encodedMember, parameters))), JniObjectReferenceType.Local);

            public unsafe int InvokeInt32Method(string encodedMember, JniArgumentValue* parameters)
                => Convert.ToInt32(Jvm.InvokeStatic(members.JniPeerTypeName, encodedMember, Jvm.Args(encodedMember, parameters)));

            public unsafe bool InvokeBooleanMethod(string encodedMember, JniArgumentValue* parameters)
                => Convert.ToBoolean(Jvm.InvokeStatic(members.JniPeerTypeName, encodedMember, Jvm.Args(encodedMember, parameters)));
        }

        /// <summary>Fields of the object's Java side, by "name.signature".</summary>
        public sealed class JniInstanceFields
        {
            readonly JniPeerMembers members;
            internal JniInstanceFields(JniPeerMembers members) { this.members = members; }

            static JavaInstance Of(IJavaPeerable self)
                => Jvm.Instance(Self(self)) ?? throw new InvalidOperationException("the object has no Java side");

            public JniObjectReference GetObjectValue(string encodedMember, IJavaPeerable self)
                => new JniObjectReference(Jvm.Box(Of(self).Get(encodedMember)), JniObjectReferenceType.Local);

            public int GetInt32Value(string encodedMember, IJavaPeerable self) => Convert.ToInt32(Of(self).Get(encodedMember) ?? 0);

            public void SetValue(string encodedMember, IJavaPeerable self, JniObjectReference value) => Of(self).Set(encodedMember, Jvm.Resolve(value.Handle));

            public void SetValue(string encodedMember, IJavaPeerable self, int value) => Of(self).Set(encodedMember, value);
        }
    }

    /// <summary>Adds and removes C# event handlers through a listener implementor object.</summary>
    public static class EventHelper
    {
        public static void AddEventHandler<TInterface, TImplementor>(ref WeakReference implementor, Func<TImplementor> creator, Action<TInterface> setListener, Action<TImplementor> add)
            where TImplementor : Java.Lang.Object, TInterface
        {
            TImplementor impl = null;
            if (implementor == null || !(implementor.Target is TImplementor existing)) {
                impl = creator();
                implementor = new WeakReference(impl, true);
                setListener(impl);
            } else impl = existing;
            add(impl);
        }

        public static void RemoveEventHandler<TInterface, TImplementor>(ref WeakReference implementor, Func<TImplementor, bool> empty, Action<TInterface> unsetListener, Action<TImplementor> remove)
            where TImplementor : Java.Lang.Object, TInterface
        {
            if (!(implementor?.Target is TImplementor impl)) return;
            remove(impl);
            if (empty(impl)) {
                unsetListener(impl);
                implementor = null;
            }
        }
    }
}
