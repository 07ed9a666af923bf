/*
 * Extension methods that write a JSON property name and then its value through a JsonWriter in one
 * call, with overloads for long, string, bool and double values.
 */
namespace LitJson.Extensions
{
    public static class Extensions
    {
        #region Properties

        /// <summary>
        /// Name and value go out as a pair, so the writer must already be inside an object when any
        /// overload is called.
        /// </summary>
        public static void WriteProperty(this JsonWriter w, string name, long value)
        {
            w.WritePropertyName(name);
            w.Write(value);
        }

        public static void WriteProperty(this JsonWriter w, string name, string value)
        {
            w.WritePropertyName(name);
            w.Write(value);
        }

        public static void WriteProperty(this JsonWriter w, string name, bool value)
        {
            w.WritePropertyName(name);
            w.Write(value);
        }

        public static void WriteProperty(this JsonWriter w, string name, double value)
        {
            w.WritePropertyName(name);
            w.Write(value);
        }

        #endregion
    }
}
