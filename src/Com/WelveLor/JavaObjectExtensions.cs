namespace com.welvelor
{
    /// <summary>
    /// Carries a .NET object where Android expects a Java object, such as filter results.
    /// </summary>
    public class JavaHolder : Java.Lang.Object
    {
        public JavaHolder(object instance)
        {
            Instance = instance;
        }

        public object Instance { get; }
    }

    /// <summary>
    /// Moves .NET objects in and out of Java objects: adapter items and filter results.
    /// </summary>
    public static class JavaObjectExtensions
    {
        /// <summary>
        /// The .NET object inside a Java object from an adapter or a JavaHolder, or null when it is
        /// not a T.
        /// </summary>
        public static T Cast<T>(this Java.Lang.Object obj) where T : class
        {
            return obj.GetType().GetProperty("Instance")?.GetValue(obj) as T;
        }

        public static Java.Lang.Object ToJavaObject<T>(this T value)
        {
            return new JavaHolder(value);
        }

        public static T ToNetObject<T>(this Java.Lang.Object value)
        {
            return (T)((JavaHolder)value).Instance;
        }
    }
}
