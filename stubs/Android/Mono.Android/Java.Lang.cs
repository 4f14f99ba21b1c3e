// Stand-in for the Java.Lang part of Mono.Android (Xamarin.Android, not available here): the Java object base
// with a handle that the JNIEnv stand-in resolves back to the object, its Class, and Runtime.LoadLibrary,
// which loads lib<name>.so from the app's base directory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        private IntPtr _handle;

        public Object()
        {
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
        }

        /// <summary>
        /// A handle that JNIEnv turns back into this object (a weak GC handle, freed by Dispose).
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                lock (this)
                {
                    if (_handle == IntPtr.Zero)
                    {
                        _handle = GCHandle.ToIntPtr(GCHandle.Alloc(this, GCHandleType.Weak));
                    }
                    return _handle;
                }
            }
        }

        public Class Class => Class.FromType(GetType());

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            lock (this)
            {
                if (_handle != IntPtr.Zero)
                {
                    GCHandle.FromIntPtr(_handle).Free();
                    _handle = IntPtr.Zero;
                }
            }
        }
    }

    public sealed class Class : Object
    {
        private static readonly Dictionary<Type, Class> _classes = new Dictionary<Type, Class>();

        private Class(Type type)
        {
            Type = type;
        }

        internal Type Type { get; }

        internal static Class FromType(Type type)
        {
            lock (_classes)
            {
                if (!_classes.TryGetValue(type, out var cls))
                {
                    cls = new Class(type);
                    _classes[type] = cls;
                }
                return cls;
            }
        }
    }

    public class Throwable : System.Exception
    {
        public Throwable()
        {
        }

        public Throwable(string message) : base(message)
        {
        }

        public Throwable(string message, System.Exception innerException) : base(message, innerException)
        {
        }
    }

    public class UnsatisfiedLinkError : Throwable
    {
        public UnsatisfiedLinkError(string message) : base(message)
        {
        }

        public UnsatisfiedLinkError(string message, System.Exception innerException) : base(message, innerException)
        {
        }
    }

    public class Runtime : Object
    {
        private static readonly Runtime _runtime = new Runtime();

        private Runtime()
        {
        }

        public static Runtime GetRuntime()
        {
            return _runtime;
        }

        /// <summary>
        /// Loads lib&lt;libname&gt;.so from the app's base directory, as Android loads it from the app's native
        /// library folder.
        /// </summary>
        public void LoadLibrary(string libname)
        {
            var fileName = "lib" + libname + ".so";
            var path = Path.Combine(AppContext.BaseDirectory, fileName);
            if (!File.Exists(path))
            {
                throw new UnsatisfiedLinkError("dlopen failed: library \"" + fileName + "\" not found");
            }

            // netstandard2.0 has no NativeLibrary; the .NET runtime that runs the app has it.
            var nativeLibrary = typeof(Marshal).Assembly.GetType("System.Runtime.InteropServices.NativeLibrary");
            var load = nativeLibrary?.GetMethod("Load", new[] { typeof(string) });
            if (load == null)
            {
                throw new UnsatisfiedLinkError("no native library loader in this runtime");
            }
            try
            {
                load.Invoke(null, new object[] { path });
            }
            catch (TargetInvocationException ex)
            {
                throw new UnsatisfiedLinkError("dlopen failed: " + ex.InnerException?.Message, ex.InnerException);
            }
        }
    }
}
