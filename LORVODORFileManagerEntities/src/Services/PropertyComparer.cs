using System.Collections;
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
        /// Value types and strings use Equals. Arrays and lists must match in length and element by
        /// element. Anything else goes through ArePropertiesEqual with its own type.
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
            if (typeof(IList).IsAssignableFrom(type))
            {
                var list1 = (IList)value1;
                var list2 = (IList)value2;

                if (list1.Count != list2.Count) return false;

                for (int i = 0; i < list1.Count; i++)
                {
                    if (!AreValuesEqual(list1[i]?.GetType(), list1[i], list2[i]))
                    {
                        return false;
                    }
                }

                return true;
            }
            
            // Si es una clase, hacer comparación recursiva
            return (bool)typeof(PropertyComparer).GetMethod(nameof(ArePropertiesEqual))
                .MakeGenericMethod(type).Invoke(null, new[] { value1, value2 });
        }
    }
}
