using System.Reflection;
using Newtonsoft.Json;

namespace LORVODOR.FileManager.Entities.Services
{
    public class PropertyComparer
    {
        /// <summary>
        /// Equal only when both objects serialize to identical JSON text, so members that Json.NET
        /// ignores are not compared.
        /// </summary>
        public static bool ArePropertiesEqualUsingJson<T>(T obj1, T obj2)
        {
            if(obj1 == null && obj2 == null) return true;
            if(obj1 == null || obj2 == null) return false;
            
            string json1 = JsonConvert.SerializeObject(obj1);
            string json2 = JsonConvert.SerializeObject(obj2);

            return json1.Equals(json2);
        }
        public static bool ArePropertiesEqual<T>(T obj1, T obj2)
        {
            if (obj1 == null && obj2 == null) return true;
            if (obj1 == null || obj2 == null) return false;

            // Properties are read from the static type T, not from the runtime type.
            var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (var property in properties)
            {
                var value1 = property.GetValue(obj1);
                var value2 = property.GetValue(obj2);

                if (!AreValuesEqual(property.PropertyType, value1, value2))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Value types and strings use Equals. Arrays must match in length and element by element.
        /// Anything else goes through ArePropertiesEqual.
        /// </summary>
        private static bool AreValuesEqual(Type type, object value1, object value2)
        {
            if (value1 == null && value2 == null) return true;
            if (value1 == null || value2 == null) return false;

            // Si es un tipo de valor o una cadena, se usa la comparación estándar
            if (type.IsPrimitive || type.IsValueType || type == typeof(string))
            {
                return value1.Equals(value2);
            }

            // Si es una lista o arreglo, comparar cada elemento
            if (type.IsArray)
            {
                var array1 = (Array)value1;
                var array2 = (Array)value2;

                if (array1.Length != array2.Length) return false;

                for (int i = 0; i < array1.Length; i++)
                {
                    if (!AreValuesEqual(type.GetElementType(), array1.GetValue(i), array2.GetValue(i)))
                    {
                        return false;
                    }
                }

                return true;
            }
            
            // Si es una clase, hacer comparación recursiva
            return ArePropertiesEqual(value1, value2);
        }
    }
}
