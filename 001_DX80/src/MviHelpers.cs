/*
 * Holds byte-sized lookup enums for the device: model numbers, byte offsets inside a point's
 * EEPROM block, serial port baud rate and parity codes, counter input modes, and gateway LCD
 * parameter codes. The baud, parity and counter members carry System.ComponentModel
 * DescriptionAttribute text, which reflection can read to get a display label such as "19200" in
 * place of the member name. The values are fixed codes, and the names add no conversion logic.
 */
using System.ComponentModel;
using System.Linq.Expressions;

namespace DX80
{
    #region MVI Helpers
    /// <summary>
    /// Contains the model numbers pertaining to DX80.
    /// </summary>
    public enum DX80Micro : byte
    {
        /// <summary>
        /// RF and LCD take codes 0 and 1, which distinguish the two microcontrollers.
        /// </summary>
        RF = 0x00,
        LCD = 0x01,
    }
    /// <summary>
    /// Contains the bit settings for the EEPROM Locations.
    /// </summary>
    public enum EEPROMLocations : byte
    {
        /// <summary>
        /// These are byte offsets 0 through 30 within one point's EEPROM block.
        /// </summary>
        HighSpeedMask = 0,
        Enabled = 1,
        IOType = 2,
        SampleIntervalLow = 3,
        /// <summary>
        /// Each 16-bit setting takes two adjacent offsets, low byte first; for example,
        /// SampleIntervalLow is 3 and SampleIntervalHigh is 4.
        /// </summary>
        SampleIntervalHigh = 4,
        ReportIntervalLow = 5,
        ReportIntervalHigh = 6,
        WarmupTime = 7,
        SampleRising = 8,
        SampleFalling = 9,
        ActiveThresholdLow = 10,
        ActiveThresholdHigh = 11,
        HysteresisLow = 12,
        HysteresisHigh = 13,
        MultipleInReport = 14,
        Voltage = 15,
        Units = 16,
        PowerSupplyNumber = 17,
        ReportType = 18,
        DeltaLow = 19,
        DeltaHigh = 20,
        InvertIO = 21,
        DefaultValueLow = 22,
        DefaultValueHigh = 23,
        FilterSetting = 24,
        /// <summary>
        /// A single offset, 25, is shared by the baseline threshold and the serial configuration.
        /// </summary>
        BaselineThresh_SerialConfig = 25,
        BaselineFilter = 26,
        Misc = 27,
        CounterEnable = 28,
        SerialMemoryAddress = 29,
        InternalMapping = 30,
    }
    /// <summary>
    /// Contains the supported baud rates for the serial ports.
    /// </summary>
    public enum GatewayBaudRate : byte
    {
        /// <summary>
        /// The stored code is a small index from 0x0 to 0x03, not the rate itself, and the
        /// Description attribute supplies the numeric rate as text.
        /// </summary>
        [System.ComponentModel.Description("1200")]
        twelvehundred = 0x0,
        [System.ComponentModel.Description("9600")]
        ninetysixhundred = 0x01,
        [System.ComponentModel.Description("19200")]
        nineteentwok = 0x02,
        [System.ComponentModel.Description("38400")]
        thirtyeightfour = 0x03
    }
    /// <summary>
    /// Contains the supported parity values for the serial ports.
    /// </summary>
    public enum GatewayParity : byte
    {
        /// <summary>
        /// The parity codes are 0x00, 0x20 and 0x30, so they are not consecutive and cannot be
        /// treated as an index.
        /// </summary>
        [System.ComponentModel.Description("None")]
        None = 0x00,
        [System.ComponentModel.Description("Even")]
        Even = 0x20,
        [System.ComponentModel.Description("Odd")]
        Odd = 0x30
    }

    /// <summary>
    /// Contains the counter input configurations.
    /// </summary>
    public enum CounterConfig : ushort
    {
        /// <summary>
        /// The ushort backing allows these values to be stored directly in a 16-bit EEPROM slot.
        /// </summary>
        [System.ComponentModel.Description("None")]
        None=0,
        [System.ComponentModel.Description("16 bit")]
        SixteenBit = 1,
        [System.ComponentModel.Description("32 bit")]
        ThirtyTwoBit = 2,
        [System.ComponentModel.Description("Toggle")]
        Toggle = 3,
        [System.ComponentModel.Description("Latch")]
        Latch = 4,

    }

    /// <summary>
    /// Enumerates the gateway LCD register locations.
    /// </summary>
    public enum GatewayLCDParameters : byte
    {
        /// <summary>
        /// The codes run from 0x20 to 0x2f, with 0x27 not assigned.
        /// </summary>
        PARAMETER_LCD_GW_MODBUS_SLAVE_ID = 0x20,
        PARAMETER_LCD_GW_MODBUS_BAUD_RATE = 0x21,
        PARAMETER_LCD_GW_PASSWORD = 0x22,
        PARAMETER_LCD_GW_MODBUS_TIMEOUT = 0x23,
        PARAMETER_LCD_GW_UART_CONTROL = 0x24,
        PARAMETER_LCD_GW_ERROR_RECOVERY = 0x25,
        PARAMETER_LCD_GW_REMOVED_TDMA_BYTE = 0x26,
        PARAMETER_LCD_GW_RUN_MENU_DISPLAY_TIME = 0x28,
        PARAMETER_LCD_GW_SITE_SURVEY_DISPLAY_TIME = 0x29,
        PARAMETER_LCD_GW_ADVANCED_LOGIC_FUNCTION = 0x2a,
        PARAMETER_LCD_GW_CHANNEL_SEARCH_MODE = 0x2b,
        PARAMETER_LCD_GW_CHANNEL_SEARCH_DURATION = 0x2c,
        /// <summary>
        /// The last three members use descriptive names instead of the PARAMETER_LCD_GW_ prefix,
        /// but they continue the same code sequence at 0x2d through 0x2f.
        /// </summary>
        SetPllFrequency = 0x2d,
        RFPowerOutput = 0x2e,
        RFPollingInterval = 0x2f,
    };
    #endregion
}
