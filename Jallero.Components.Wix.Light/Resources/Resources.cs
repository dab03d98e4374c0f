/*
 * Creates a single ResourceManager over the embedded Resources table the first time it is asked
 * for, then reuses it. License reads the entry named License for the current UI culture.
 */
namespace Jallero.Components.Wix.Light.Resources
{
    /// <summary>
    /// Strongly-typed access to Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("Jallero.Components.Wix.Light.Resources.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// The licence text, in RTF.
        /// </summary>
        internal static string License
        {
            get { return ResourceManager.GetString("License"); }
        }
    }
}
