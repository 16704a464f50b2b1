using System;

namespace CachingFramework
{
    public static class BindChanger
    {
        /// <summary>
        /// Finds a type by the full name part of an assembly-qualified name in the loaded
        /// assemblies, whatever assembly, version or key the name gives; null if none has it.
        /// </summary>
        public static Type ResolveType(string assemblyQualifiedName)
        {
            int depth = 0, end = assemblyQualifiedName.Length;
            for (int i = 0; i < assemblyQualifiedName.Length && end == assemblyQualifiedName.Length; i++)
            {
                char c = assemblyQualifiedName[i];
                if (c == '[')
                    depth++;
                else if (c == ']')
                    depth--;
                else if (c == ',' && depth == 0)
                    end = i;
            }
            string fullName = assemblyQualifiedName.Substring(0, end).Trim();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(fullName, false);
                if (type != null)
                    return type;
            }
            return null;
        }
    }
}
