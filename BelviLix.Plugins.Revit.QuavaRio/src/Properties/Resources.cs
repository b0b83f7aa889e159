/*
 * Each property builds a new Bitmap, without caching, from a PNG embedded in this assembly under
 * the property's own name plus ".png".
 */
using System.Drawing;

namespace BelviLix.Plugins.Revit.QuavaRio.Properties
{
    /// <summary>
    /// The add-in's images, embedded in its assembly.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap customerLogo => Load(nameof(customerLogo));
        internal static Bitmap customerLogoRibbon => Load(nameof(customerLogoRibbon));
        internal static Bitmap Insert_16 => Load(nameof(Insert_16));
        internal static Bitmap Insert_32 => Load(nameof(Insert_32));

        private static Bitmap Load(string name)
        {
            // The resource must be embedded under exactly that name, with no namespace prefix;
            // GetManifestResourceStream gives null for a name the assembly doesn't hold.
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream(name + ".png"));
        }
    }
}
