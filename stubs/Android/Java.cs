// Stand-in for Mono.Android's Java.Lang and Android.Runtime types the head calls: plain .NET
// objects in place of Java peers.
using System;

namespace Android.Runtime
{
    public interface IJavaObject { }

    public static class Extensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            return (TResult)instance;
        }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute { }

    // Names the app's Resource class, as the build's Resource.Designer.cs does.
    [AttributeUsage(AttributeTargets.Assembly)]
    public class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }
        public bool IsApplication { get; set; }
    }

    public static class ResourceIdManager
    {
        // The ids are final already: there is no library to renumber.
        public static void UpdateIdValues() { }
    }
}

namespace Java.Lang
{
    public class Object : Android.Runtime.IJavaObject, IDisposable
    {
        /// <summary>
        /// Empty, because there is no Java peer to release, unlike Mono.Android, where Dispose
        /// frees the object's Java reference.
        /// </summary>
        public void Dispose() { }
    }

    public class Throwable : System.Exception
    {
        public Throwable(string message) : base(message) { }

        public void PrintStackTrace()
        {
            System.Console.WriteLine(this);
        }
    }

    public class Exception : Throwable
    {
        public Exception(string message) : base(message) { }
    }

    public class Class : Object
    {
        internal Type Type;

        public static Class FromType(Type type)
        {
            return new Class { Type = type };
        }
    }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }

    public class Runtime : Object
    {
        public static Runtime GetRuntime()
        {
            return new Runtime();
        }

        public long TotalMemory()
        {
            return GC.GetGCMemoryInfo().HeapSizeBytes;
        }

        public long FreeMemory()
        {
            return Math.Max(0, TotalMemory() - GC.GetTotalMemory(false));
        }
    }
}
