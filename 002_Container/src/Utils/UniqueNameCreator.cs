using System.Collections.Generic;

namespace Utils
{
    /// <summary>
    /// Makes a display name unique against the names already in use.
    /// </summary>
    public static class UniqueNameCreator
    {
        /// <summary>
        /// The name itself when unused, otherwise the first free "name (2)", "name (3)", ...
        /// </summary>
        public static string GetUniqueName(List<string> existingNames, string name)
        {
            string result = name;
            for (int i = 2; existingNames.Contains(result); i++)
            {
                result = string.Format("{0} ({1})", name, i);
            }

            return result;
        }
    }
}
