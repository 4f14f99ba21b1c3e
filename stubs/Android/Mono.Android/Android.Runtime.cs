// Stand-in for the Android.Runtime part of Mono.Android (Xamarin.Android, not available here): JNI handle
// ownership and the few JNIEnv calls the code makes. A "JNI handle" here is a GC handle of the managed
// object (Java.Lang.Object.Handle, or a new handle for an array), and a method id names a public method of
// the object's class found by its Java name and argument count, so CallVoidMethod really calls it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    public struct JValue
    {
        private readonly IntPtr _l;

        public JValue(IntPtr value)
        {
            _l = value;
        }

        internal IntPtr Value => _l;
    }

    public static class JNIEnv
    {
        private static readonly List<MethodInfo> _methods = new List<MethodInfo>();

        /// <summary>
        /// Finds the public instance method named like the Java one ("load" -> Load) with as many
        /// parameters as the JNI signature lists, and returns its id (never zero).
        /// </summary>
        public static IntPtr GetMethodID(IntPtr kls, string name, string signature)
        {
            var cls = (Java.Lang.Class)ToObject(kls);
            var count = CountParameters(signature);
            var method = cls.Type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase)
                    && m.GetParameters().Length == count);
            if (method == null)
            {
                throw new Java.Lang.Throwable("NoSuchMethodError: " + name + signature);
            }

            lock (_methods)
            {
                _methods.Add(method);
                return new IntPtr(_methods.Count);
            }
        }

        public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod, JValue[] parms)
        {
            MethodInfo method;
            lock (_methods)
            {
                method = _methods[jmethod.ToInt32() - 1];
            }
            var args = (parms ?? new JValue[0]).Select(p => ToObject(p.Value)).ToArray();
            try
            {
                method.Invoke(ToObject(jobject), args);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        public static IntPtr NewArray(char[] array)
        {
            if (array == null)
            {
                return IntPtr.Zero;
            }
            return GCHandle.ToIntPtr(GCHandle.Alloc((char[])array.Clone()));
        }

        public static void CopyArray(IntPtr src, char[] dest)
        {
            var array = (char[])ToObject(src);
            Array.Copy(array, dest, Math.Min(array.Length, dest.Length));
        }

        public static void DeleteLocalRef(IntPtr jobject)
        {
            if (jobject != IntPtr.Zero)
            {
                GCHandle.FromIntPtr(jobject).Free();
            }
        }

        private static object ToObject(IntPtr handle)
        {
            return handle == IntPtr.Zero ? null : GCHandle.FromIntPtr(handle).Target;
        }

        private static int CountParameters(string signature)
        {
            var count = 0;
            var i = signature.IndexOf('(') + 1;
            while (i < signature.Length && signature[i] != ')')
            {
                while (signature[i] == '[')
                {
                    i++;
                }
                if (signature[i] == 'L')
                {
                    i = signature.IndexOf(';', i);
                }
                i++;
                count++;
            }
            return count;
        }
    }
}
