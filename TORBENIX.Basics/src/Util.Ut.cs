namespace TORBENIX.Basics
{
    public partial class Util
    {
        /// <summary>
        /// Path helpers of the dialogs.
        /// </summary>
        public static class Ut
        {
            /// <summary>
            /// Joins a folder and a name with one separator between them; the folder may still hold
            /// environment variables (%...%) to expand later.
            /// </summary>
            public static string Combine(string folder, string name)
            {
                if (string.IsNullOrEmpty(folder))
                    return name;
                return folder.TrimEnd('\\', '/') + "\\" + (name ?? "").TrimStart('\\', '/');
            }
        }
    }
}
