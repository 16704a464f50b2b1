using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace EnvironmentVariables
{
    public static class Extensions
    {
        /// <summary>
        /// The text of the member's [Description] attribute, else its name.
        /// </summary>
        public static string GetDisplayName(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attributes = field == null ? null : (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes != null && attributes.Length > 0 ? attributes[0].Description : value.ToString();
        }

        public static void AddRange<T>(this HashSet<T> set, IEnumerable<T> items)
        {
            foreach (T item in items)
                set.Add(item);
        }

        /// <summary>
        /// Splits one line of a delimited text file: a separator inside double quotes does not split,
        /// the quotes around a field are dropped and a doubled quote inside one stands for a quote.
        /// </summary>
        public static string[] ContextSplit(this string line, char separator)
        {
            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (c == '"' && quoted && i + 1 < line.Length && line[i + 1] == '"')
                {
                    field.Append('"');
                    i++;
                }
                else if (c == '"')
                    quoted = !quoted;
                else if (c == separator && !quoted)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else
                    field.Append(c);
            }
            fields.Add(field.ToString());
            return fields.ToArray();
        }

        /// <summary>
        /// Fisher-Yates shuffle in place; a null Random takes a new one.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list, Random random)
        {
            if (random == null)
                random = new Random();
            for (int n = list.Count - 1; n > 0; n--)
            {
                int k = random.Next(n + 1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }
    }
}
