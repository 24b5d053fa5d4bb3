// Stand-in for Java.Lang and Android.Runtime (Mono.Android): Java objects as plain .NET objects.
using System;
using System.Linq;

namespace Java.Lang
{
    /// <summary>
    /// The base of every Java object; here a plain class that can also carry an array (FromArray).
    /// </summary>
    public class Object : IDisposable
    {
        private System.Array array;

        public static Object FromArray<T>(T[] value) => new Object { array = value };

        public T[] ToArray<T>() => array.Cast<T>().ToArray();

        public void Dispose()
        {
        }
    }

    public interface ICharSequence : IDisposable
    {
    }

    public class String : Object, ICharSequence
    {
        private readonly string value;

        public String(string value)
        {
            this.value = value;
        }

        public override string ToString() => value;
    }

    public class Exception : System.Exception
    {
    }
}

namespace Android.Runtime
{
    public static class Extensions
    {
        public static T JavaCast<T>(this object instance) where T : class => instance as T;
    }

    /// <summary>
    /// What an adapter's GetItem hands out for a .NET item: the item under Instance.
    /// </summary>
    internal sealed class JavaObject : Java.Lang.Object
    {
        public JavaObject(object instance)
        {
            Instance = instance;
        }

        public object Instance { get; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    /// <summary>
    /// Names the app's Resource class (Resource.designer.cs), where layouts, menus and ids are found.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}
