using System.Text;




namespace UMod.Shared
{
    /// <summary>
    /// Just has some features the dev team uses for bug reporting ext.
    /// </summary>
    internal static class SupportUtility
    {
        /// <summary>
        /// Gets a string formatted collection of all the usefull information we need about the
        /// current hardware and software the user is using - good for support bug reports and ext.
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentHardwareSoftware()
        {
            // Sections use an INI-style "[Header]" and "key = value" layout, with a blank line
            // after each section.
            var sb = new StringBuilder();
            sb.AppendLine("[Hardware]");
            sb.AppendLine("Processor = " + UnityEngine.SystemInfo.processorType);
            sb.AppendLine("Processor count = " + UnityEngine.SystemInfo.processorCount);
            sb.AppendLine();

            sb.AppendLine("[Software]");
            sb.AppendLine("Operating system = " + UnityEngine.SystemInfo.operatingSystem);
            sb.AppendLine("Unity version = " + UnityEngine.Application.unityVersion);
            // This is Unity's system language setting, not the language of the scripts.
            sb.AppendLine("Target language = " + UnityEngine.Application.systemLanguage);
            sb.AppendLine();

            return sb.ToString();
        }
    }
}
