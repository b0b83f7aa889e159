namespace BelviLix.Plugins.Models.Ventilation
{
    /// <summary>
    /// Puts a selected air device into the host platform's project.
    /// </summary>
    public abstract class VentilationService
    {
        public CustomerData CustomerSpecificData
        {
            get { return CustomerData.CustomerSpecificData; }
        }

        /// <summary>Returns the inserted variant's product code, or null when nothing was inserted.</summary>
        public abstract string InsertAirDevice(AirDevice airDevice);
    }
}
