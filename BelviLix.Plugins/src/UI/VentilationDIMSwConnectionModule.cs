using System;
using BelviLix.Plugins.Models.Ventilation;

namespace BelviLix.Plugins.UI
{
    /// <summary>
    /// Lets the user select an air device in a vendor's selector.
    /// </summary>
    public abstract class VentilationDIMSwConnectionModule
    {
        /// <summary>The selected device, or null when nothing is to be inserted.</summary>
        public abstract AirDevice StartInsertOperation(string platformId, Version pluginVersion, string applicationName);
    }
}
