/*
 * Deep-copy extension methods placed in the System namespace so any object can use them. DeepCopy
 * round-trips through PlayFab JSON, keeps only what that serializer writes, and logs the JSON in
 * debug builds. DeepClone uses BinaryFormatter, requires a [Serializable] type and returns default
 * for null.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using PlayFab.Json;

namespace System
{
    public static class ObjectExtensions
    {
        public static T DeepCopy<T>( this T obj )
        {
          string jsonString = JsonWrapper.SerializeObject( obj );
          Helper.Log(jsonString);
          return JsonWrapper.DeserializeObject<T>(jsonString);
        }

        public static T DeepClone<T>(this T source)
        {
            if (!typeof (T).IsSerializable) {
              throw new ArgumentException("The type must be serializable.", "source");
            }

            // Don't serialize a null object, simply return the default for that object
            if (Object.ReferenceEquals(source, null)) {
                return default (T);
            }

            IFormatter formatter = new BinaryFormatter();
            Stream stream = new MemoryStream();
            using (stream) {
                formatter.Serialize(stream, source);
                // The stream is rewound to the start; otherwise reading would begin at the end of
                // what was just written.
                stream.Seek(0, SeekOrigin.Begin);
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
