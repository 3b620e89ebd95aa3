using System.ComponentModel;
using System.Globalization;
using System.Resources;




namespace UMod.Shared.Properties
{
    /// <summary>
    /// A strongly-typed resource class for looking up the support mail settings.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class MailSettings
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal MailSettings()
        {
        }

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    ResourceManager temp = new ResourceManager("UMod.Core.Properties.MailSettings", typeof(MailSettings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Overrides the current thread's CurrentUICulture property for all
        /// resource lookups using this strongly typed resource class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string SecureAddress
        {
            get { return ResourceManager.GetString("SecureAddress", resourceCulture); }
        }

        internal static string SecureHost
        {
            get { return ResourceManager.GetString("SecureHost", resourceCulture); }
        }

        internal static string SecurePassword
        {
            get { return ResourceManager.GetString("SecurePassword", resourceCulture); }
        }

        internal static string SecureSender
        {
            get { return ResourceManager.GetString("SecureSender", resourceCulture); }
        }
    }
}
