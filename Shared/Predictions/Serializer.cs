using System;
using System.Text.Json;

namespace Jalmebex.PhonoWriter.Shared.Predictions
{
    /// <summary>
    /// Turns objects of one type into single JSON lines and back.
    /// </summary>
    public class Serializer
    {
        private readonly Type _type;

        public Serializer(Type type)
        {
            _type = type;
        }

        public string Serialize(object value)
        {
            return JsonSerializer.Serialize(value, _type);
        }

        public object Deserialize(string json)
        {
            return JsonSerializer.Deserialize(json, _type);
        }
    }
}
