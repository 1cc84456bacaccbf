namespace DX80
{
    /// <summary>
    /// Structure containing information about the model, serial number, and component fabrication dates
    /// </summary>
    public struct ManufacturingInformation
    {
        /// <summary>
        /// Gets or sets the RF MCU's hex version
        /// </summary>
        public string RFHexVersion { set; get; }
        /// <summary>
        /// Gets or sets the RF MCU's hex part number
        /// </summary>
        public string RFHexPartNumber { set; get; }

        /// <summary>
        /// Gets or sets the LCD MCU's hex version
        /// </summary>
        public string LCDHexVersion { set; get; }
        /// <summary>
        /// Gets or sets the LCD MCU's hex part number
        /// </summary>
        public string LCDHexPartNumber { set; get; }

        /// <summary>
        /// Gets or sets the RF MCU's EEPROM version
        /// </summary>
        public string RFEEPVersion { set; get; }
        /// <summary>
        /// Gets or sets the RF MCU's EEPROM part number
        /// </summary>
        public string RFEEPPartNumber { set; get; }

        /// <summary>
        /// Gets or sets the LCD MCU's EEPROM version
        /// </summary>
        public string LCDEEPVersion { set; get; }
        /// <summary>
        /// Gets or sets the LCD MCU's EEPROM part number
        /// </summary>
        public string LCDEEPPartNumber { set; get; }

        /// <summary>
        /// Gets or sets the device model number
        /// </summary>
        public string ModelNumber { set; get; }
        /// <summary>
        /// Gets or sets the device production date
        /// </summary>
        public string ProductionDate { set; get; }
        /// <summary>
        /// Gets or sets the device serial number
        /// </summary>
        public string SerialNumber { set; get; }
    }
}
