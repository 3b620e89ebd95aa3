/*
 * Marks a class with an asset file extension and a priority that defaults to 100. It is limited to
 * classes and leaves AllowMultiple at its default of false, so it can appear at most once per
 * class.
 */
using System;

namespace UMod.BuildEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class UModBuildProcessorAttribute : System.Attribute
    {
        public const int defaultPriority = 100;

        public string AssetExtension
        {
            get { return assetExtension; }
        }

        public int Priority
        {
            get { return priority; }
        }

        string assetExtension = string.Empty;
        int priority = defaultPriority;

        public UModBuildProcessorAttribute(string assetExtension, int priority = defaultPriority)
        {
            this.assetExtension = assetExtension;
            this.priority = priority;
        }
    }
}
