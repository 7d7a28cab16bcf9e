/*
 * Makes Json.NET write byte arrays as JSON arrays of numbers, and read such arrays back into byte
 * arrays.
 */
namespace DortaTor.Peitho
{
    using System;
    using Newtonsoft.Json;

    public class ByteArrayConverter : JsonConverter
    {
        /// <summary>
        /// While this is true, CanConvert refuses, so the nested Serialize and Deserialize calls
        /// use default handling instead of re-entering this converter.
        /// </summary>
        private bool isConverting = false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var oldFormatting = writer.Formatting;
            try
            {
                this.isConverting = true;

                if (value is byte[] byteArray)
                {
                    // For example, the bytes {1, 255} are written as [1,255].
                    value = Array.ConvertAll(byteArray, element => (int)element);
                }

                // Keeps the number array on one line; the finally block restores the caller's
                // formatting.
                writer.Formatting = Formatting.None;

                serializer.Serialize(writer, value);
            }
            finally
            {
                writer.Formatting = oldFormatting;
                this.isConverting = false;
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                this.isConverting = true;
                if (objectType == typeof(byte[]) && reader.TokenType == JsonToken.StartArray)
                {
                    var intArray = (int[])serializer.Deserialize(reader, typeof(int[]));
                    // The cast is unchecked by default, so 300 would become 44.
                    return Array.ConvertAll(intArray, element => (byte)element);
                }
                else
                {
                    return serializer.Deserialize(reader, objectType);
                }
            }
            finally
            {
                this.isConverting = false;
            }
        }

        public override bool CanConvert(Type objectType)
        {
            return !this.isConverting && objectType.IsArray && objectType.GetElementType() == typeof(byte);
        }
    }
}
