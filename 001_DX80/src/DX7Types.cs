/*
 * Defines the byte codes for DX80 device settings: power source, polling and receive intervals,
 * report type, special control parameters, system-control read and write subcommands, and TDMA
 * options. Each enum value is a raw code, and where a DescriptionAttribute is present it holds the
 * text shown for that code. Nothing here holds state or calls methods.
 */
using System;


namespace DX80 {
    public enum PowerSupply : byte {
        [System.ComponentModel.Description("External")]
        ext = 0,
        [System.ComponentModel.Description("Switch Power 1")]
        sp1 = 0x01,
        [System.ComponentModel.Description("Switch Power 2")]
        sp2 = 0x02,
        [System.ComponentModel.Description("Switch Power 3")]
        sp3 = 0x03,
        [System.ComponentModel.Description("Switch Power 4")]
        sp4 = 0x04
    }

    /// <summary>
    /// Each code from 0x01 to 0x0F stands for twice the description of the code before it, so a
    /// code n gives 2^(n-5). For example, 0x05 gives 1, 0x01 gives 0.0625 and 0x0F gives 1024. Code
    /// 0x00 is outside this rule and is described as 0.
    /// </summary>
    public enum PollingIntervals : byte {
        [System.ComponentModel.Description("0")]
        none = 0x00,
        [System.ComponentModel.Description("0.0625")]
        sixtytwofive = 0x01,
        [System.ComponentModel.Description("0.125")]
        onetwentyfive = 0x02,
        [System.ComponentModel.Description("0.25")]
        quarter_s = 0x03,
        [System.ComponentModel.Description("0.5")]
        half_s = 0x04,
        [System.ComponentModel.Description("1")]
        one_s = 0x05,
        [System.ComponentModel.Description("2")]
        two_s = 0x06,
        [System.ComponentModel.Description("4")]
        four_s = 0x07,
        [System.ComponentModel.Description("8")]
        eight_s = 0x08,
        [System.ComponentModel.Description("16")]
        sixteen_s = 0x09,
        [System.ComponentModel.Description("32")]
        thirtytwo_s = 0x0A,
        [System.ComponentModel.Description("64")]
        sixtyfour = 0x0B,
        [System.ComponentModel.Description("128")]
        onetwenty_eight = 0x0C,
        [System.ComponentModel.Description("256")]
        twohunfiftysix = 0x0D,
        [System.ComponentModel.Description("512")]
        fivetwelve = 0x0E,
        [System.ComponentModel.Description("1024")]
        onek = 0x0F
    }

    /// <summary>
    /// Used for setting the power supply scale. This changes the number of 
    /// ms per tick when determining top IO level port refresh.
    /// </summary>
    public enum PowerSupplyScale : byte {
        /// <summary>
        /// The four codes use only the top two bits of the byte (0x00, 0x40, 0x80, 0xC0). Each step
        /// doubles the ms per tick.
        /// </summary>
        [System.ComponentModel.Description("62.5 ms/tick")]
        SixtyTwo5 = 0x00,
        [System.ComponentModel.Description("125 ms/tick")]
        OneTwenty5 = 0x40,
        [System.ComponentModel.Description("250 ms/tick")]
        TwoFifty = 0x80,
        [System.ComponentModel.Description("500 ms/tick")]
        FiveHundred = 0xC0
    }

    /// <summary>Used for setting/viewing the device's report state</summary>
    public enum ReportType {
        Discrete = 0,
        Analog = 1,
        /// <summary>
        /// With no explicit value, Double takes 2, the next value after Analog.
        /// </summary>
        Double
    }

    public enum RXInterval : ushort {
        [System.ComponentModel.Description("Full")]
        Full = 0,
        /// <summary>
        /// Apart from Full, each value equals the interval in seconds shown in its description.
        /// </summary>
        [System.ComponentModel.Description("1 second")]
        pwrsave = 1,
        [System.ComponentModel.Description("2 seconds")]
        twos = 2,
        [System.ComponentModel.Description("4 seconds")]
        fours = 4
    }

    /// <summary>Contains the various special control parameters</summary>
    public enum SpecialControlParamters : byte {
        DEVICE_BAT_THRESHOLD = 32,
        DEVICE_TEMP_THRESHOLD = 33,
        DEVICE_TEMP_LW_THRESHOLD = 34,
        DEVICE_LEFT_PUSHBUTTON_FUNCTION = 35,
        DEVICE_RIGHT_PUSHBUTTON_FUNCTION = 36,
        DEVICE_LEFT_ROTARY_SWITCH_FUNCTION = 37,
        DEVICE_RIGHT_ROTARY_SWITCH_FUNCTION = 38,
        DEVICE_LEFT_BANK_DIP_SWITCH_FUNCTION = 39,
        DEVICE_RIGHT_BANK_DIP_SWITCH_FUNCTION = 40,
        DEVICE_LEFT_GREEN_LED_FUNCTION = 41,
        DEVICE_RIGHT_YELLOW_LED_FUNCTION = 42,
        DEVICE_LEFT_RED_LED_FUNCTION = 43,
        DEVICE_RIGHT_RED_LED_FUNCTION = 44,
        DEVICE_LCD_DISPLAY_FUNCTION = 45,
        /// <summary>
        /// The augmented network ID codes run in reverse order of the bytes they cover: bytes 0–1
        /// use 48 and bytes 4–5 use 46.
        /// </summary>
        DEVICE_AUGMENTED_NETWORK_ID_BYTE_0_1 = 48,
        DEVICE_AUGMENTED_NETWORK_ID_BYTE_2_3 = 47,
        DEVICE_AUGMENTED_NETWORK_ID_BYTE_4_5 = 46,
        DEVICE_BINDING_TIMEOUT_IN_SECONDS = 49,
        DEVICE_ENTER_BINDING_FROM_RUNTIME = 50,
        DEVICE_EXIT_BINDING_AND_SAVE = 51,
        DEVICE_EXIT_BINDING_AND_DO_NOT_SAVE = 52,
        DEVICE_PHOTO_BUTTON_SETUP = 53,
        DEVICE_PHOTO_BUTTON_PERIOD = 54
    }

    public enum SystemControlReadSubcommand : byte {
        /// <summary>
        /// Read subcommands are even. Each one is one more than the matching write subcommand, so
        /// ReadEEPROM 0x04 pairs with WriteEEPROM 0x03.
        /// </summary>
        ReadIO = 0x02,
        ReadEEPROM = 0x04,
        ReadRegisterByte = 0x06,
    }

    public enum SystemControlWriteSubcommand : byte {
        WriteIO = 0x01,
        WriteEEPROM = 0x03,
        WriteRegister = 0x05
    }

    /// <summary>The setting (in milliseconds) of the TDMA bandwidth</summary>
    public enum TDMASettings : byte {
        [System.ComponentModel.Description("8")]
        eightAnd625 = 0x00,
        [System.ComponentModel.Description("16")]
        sixteenAnd125 = 0x11,
        [System.ComponentModel.Description("32")]
        thritytwoAnd250 = 0x32,
        [System.ComponentModel.Description("48")]
        fortyeightAnd500 = 0x53
    }

    public enum TDMAType : byte {
        [System.ComponentModel.Description("Default TDMA")]
        normal = 0x00,
        /// <summary>
        /// Only these three TDMA modes have codes, 0x00 to 0x02.
        /// </summary>
        [System.ComponentModel.Description("Fast Sync")]
        fastsync = 0x01,
        [System.ComponentModel.Description("Power Save Gateway")]
        powersaveGW = 0x02
    }
}
