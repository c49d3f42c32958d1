// Stand-in for the JNI helpers of Android.Runtime (JNIEnv, JValue, XAPeerMembers, JavaList,
// JavaArray, CharSequence, JNINativeWrapper) over the in-process Java VM stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIns;

namespace Android.Runtime
{
    public class XAPeerMembers : Java.Interop.JniPeerMembers
    {
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType) : base(jniPeerTypeName, managedPeerType) { }
        /// <summary>
        /// In this stub the isInterface argument is ignored. Xamarin passes it on to
        /// JniPeerMembers.
        /// </summary>
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType, bool isInterface) : base(jniPeerTypeName, managedPeerType) { }
    }

    public struct JValue
    {
        public JValue(IntPtr value) { Value = value; }
        public JValue(int value) { Value = (IntPtr)value; }
        public JValue(long value) { Value = (IntPtr)value; }
        public JValue(bool value) { Value = (IntPtr)(value ? 1 : 0); }
        public JValue(IJavaObject value) { Value = value == null ? IntPtr.Zero : value.Handle; }
        public IntPtr Value { get; }
    }

    /// <summary>A method id: the method's name and signature.</summary>
    sealed class MethodId
    {
        public string Name, Signature;
        public string Encoded => Name + "." + Signature;
    }

    public static class JNIEnv
    {
        public static IntPtr ToLocalJniHandle(IJavaObject value) => value == null ? IntPtr.Zero : value.Handle;
        /// <summary>
        /// In this stub deleting a reference does nothing, and NewGlobalRef returns the same
        /// handle, so a handle stays usable after it is deleted. In JNI, a global reference is a
        /// new handle that is no longer valid once deleted.
        /// </summary>
        public static void DeleteLocalRef(IntPtr handle) { }
        public static void DeleteGlobalRef(IntPtr handle) { }
        public static IntPtr NewGlobalRef(IntPtr handle) => handle;

        public static IntPtr GetObjectClass(IntPtr handle)
        {
            var inst = Jvm.Instance(handle);
            return Jvm.ClassHandle(inst?.Class.Name ?? "java/lang/Object");
        }

        public static bool IsInstanceOf(IntPtr handle, IntPtr classHandle)
        {
            var inst = Jvm.Instance(handle);
            var cls = Jvm.Resolve(classHandle) as JavaClass;
            return inst == null || cls == null || inst.Class.IsSubclassOf(cls.Name) || inst.Class.Name.StartsWith("mono/");
        }

        public static string GetClassNameFromInstance(IntPtr handle) => (Jvm.Instance(handle)?.Class.Name ?? "java/lang/Object").Replace('/', '.');

        public static IntPtr GetMethodID(IntPtr kls, string name, string signature) => Jvm.Box(new MethodId { Name = name, Signature = signature });

        public static unsafe void CallVoidMethod(IntPtr jobject, IntPtr jmethod, JValue* parms)
        {
            var id = (MethodId)Jvm.Resolve(jmethod);
            var kinds = Jvm.ParameterKinds(id.Encoded);
            var args = new object[kinds.Count];
            for (int i = 0; i < kinds.Count; i++)
                args[i] = kinds[i] == 'L' ? Jvm.Resolve(parms[i].Value) : (object)(long)parms[i].Value;
            Call(jobject, id, args);
        }

        public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod) => Call(jobject, (MethodId)Jvm.Resolve(jmethod), new object[0]);

        static void Call(IntPtr jobject, MethodId id, object[] args)
        {
            if (Jvm.TryInvoke(jobject, id.Encoded, args, out _)) return;
            Jvm.CallListener(Jvm.Peer(jobject), id.Name, id.Encoded, args);
        }

        public static IntPtr NewString(string text) => text == null ? IntPtr.Zero : Jvm.Box(text);

        public static string GetString(IntPtr value, JniHandleOwnership transfer) => Jvm.Resolve(value)?.ToString();

        public static IntPtr NewArray(string[] array) => array == null ? IntPtr.Zero : Jvm.Box(array.ToArray());

        public static void CopyArray(IntPtr src, string[] dest)
        {
            if (Jvm.Resolve(src) is string[] a) Array.Copy(a, dest, Math.Min(a.Length, dest.Length));
        }

        public static void CopyArray(string[] src, IntPtr dest)
        {
            if (Jvm.Resolve(dest) is string[] a) Array.Copy(src, a, Math.Min(a.Length, src.Length));
        }

        public static Array GetArray(IntPtr array_ptr, JniHandleOwnership transfer, Type element_type)
        {
            var v = Jvm.Resolve(array_ptr);
            if (v is string[] s) return s.ToArray();
            if (v is Array a) return (Array)a.Clone();
            return null;
        }

        /// <summary>Creates the Java object of a generated class (a listener implementor): it has no Java
        /// members, so calls on it reach the managed peer.</summary>
        public static IntPtr StartCreateInstance(string jniClassName, string signature, params JValue[] constructorParameters) => Jvm.Allocate(jniClassName);

        public static void FinishCreateInstance(IntPtr instance, string signature, params JValue[] constructorParameters) { }
    }

    public static class JNINativeWrapper
    {
        /// <summary>
        /// In this stub the delegate is returned as given. Xamarin's version wraps it so that an
        /// exception thrown in the callback is caught and passed to Android's unhandled-exception
        /// handling.
        /// </summary>
        public static Delegate CreateDelegate(Delegate dlg) => dlg;
    }

    public static class CharSequence
    {
        public static IntPtr ToLocalJniHandle(Java.Lang.ICharSequence value) => value == null ? IntPtr.Zero : Jvm.Box(value.ToString());
        public static IntPtr ToLocalJniHandle(string value) => value == null ? IntPtr.Zero : Jvm.Box(value);
    }

    public static class JavaList<T>
    {
        public static IntPtr ToLocalJniHandle(IList<T> items) => items == null ? IntPtr.Zero : Jvm.Box(new List<T>(items));
        public static IList<T> FromJniHandle(IntPtr handle, JniHandleOwnership transfer)
        {
            var v = Jvm.Resolve(handle);
            return v is IEnumerable<T> e ? new List<T>(e) : null;
        }
    }

    public static class JavaArray<T>
    {
        public static IntPtr ToLocalJniHandle(IList<T> items) => items == null ? IntPtr.Zero : Jvm.Box(items.ToArray());
        public static IList<T> FromJniHandle(IntPtr handle, JniHandleOwnership transfer)
        {
            var v = Jvm.Resolve(handle);
            return v is IEnumerable<T> e ? e.ToArray() : null;
        }
    }
}

namespace Android.Preferences
{
    using Android.Runtime;

    public class Preference : Java.Lang.Object
    {
        protected Preference(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public interface IOnPreferenceClickListener : IJavaObject
        {
            bool OnPreferenceClick(Preference preference);
        }
    }
}
