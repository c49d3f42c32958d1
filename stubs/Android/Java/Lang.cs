// Stand-in for Java.Lang (Mono.Android): the peer base object, strings and char sequences.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IJavaObject, Java.Interop.IJavaPeerable, IDisposable
    {
        static readonly Java.Interop.JniPeerMembers members = new Android.Runtime.XAPeerMembers("java/lang/Object", typeof(Object));

        /// <summary>A managed-side object: it gets a handle of its own in the Java VM stand-in.</summary>
        public Object()
        {
            Handle = StandIns.Jvm.NewHandle();
            StandIns.Jvm.RegisterPeer(this);
        }

        /// <summary>Binds to an existing Java object (or, with a zero handle, waits for SetHandle).</summary>
        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            Handle = handle;
            StandIns.Jvm.RegisterPeer(this);
        }

        public IntPtr Handle { get; private set; }

        public Java.Interop.JniObjectReference PeerReference => new Java.Interop.JniObjectReference(Handle);

        public virtual Java.Interop.JniPeerMembers JniPeerMembers => members;
        protected virtual IntPtr ThresholdClass => members.JniPeerType.PeerReference.Handle;
        protected virtual Type ThresholdType => typeof(Object);

        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            Handle = value;
            StandIns.Jvm.RegisterPeer(this);
        }

        /// <summary>The managed peer of the handle; a wrapper is made for a Java object that has none.</summary>
        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
        {
            if (handle == IntPtr.Zero) return null;
            var v = StandIns.Jvm.Resolve(handle);
            if (v is T t) return t;
            if (v is string s && typeof(T).IsAssignableFrom(typeof(String))) return (T)(object)new String(s);
            var type = typeof(T);
            if (type.IsInterface) type = type.Assembly.GetType(type.FullName + "Invoker") ?? type;
            var ctor = type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                null, new[] { typeof(IntPtr), typeof(JniHandleOwnership) }, null);
            if (ctor == null) throw new InvalidCastException("no wrapper of " + typeof(T).Name + " for handle " + handle);
            // The transfer argument is ignored and the wrapper always gets DoNotTransfer, unlike
            // Xamarin.Android, which honours the ownership asked for.
            return (T)ctor.Invoke(new object[] { handle, JniHandleOwnership.DoNotTransfer });
        }

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
            => GetObject<T>(handle, transfer);

        /// <summary>
        /// Unlike Xamarin.Android, whose Dispose releases the Java handle, this keeps Handle and
        /// leaves the peer registered; only Dispose(bool) overrides run.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }

    public interface ICharSequence : IJavaObject { }

    public interface IComparable : IJavaObject
    {
        int CompareTo(Object o);
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string value;
        public String(string value) { this.value = value ?? ""; }
        public override string ToString() => value;
    }
}
