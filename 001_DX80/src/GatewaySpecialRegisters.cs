/*
 * Defines two numeric code tables for a gateway: byte-sized system parameter codes, and 16-bit
 * register addresses stored as Begin/End pairs, one pair per status, discrete, analog input,
 * status register or analog output block.
 */
using System;
using System.Linq.Expressions;




namespace DX80
{
    /// <summary>
    /// Byte-backed codes, contiguous from 0x20 through 0x2E with no gaps, so each member fits in a
    /// single byte of a message.
    /// </summary>
    public enum GatewaySystemParameters : byte
    {
        SYSTEM_GW_DYNAMIC_TDMA = 0x20,
        SYSTEM_GW_NETWORK_ID = 0x21,
        SYSTEM_GW_CHANNEL_SEARCH_DWELL = 0x22,
        SYSTEM_GW_RF_TIMING_CTL = 0x23,
        SYSTEM_GW_POLLING_CODE = 0x24,
        SYSTEM_GW_MAX_FAIL_COUNT = 0x25,
        SYSTEM_GW_DEFAULTS_ENABLE = 0x26,
        SYSTEM_GW_VALID_MSG_COUNT = 0x27,
        SYSTEM_GW_MAX_FRAME_TIMING_OFFSET = 0x28,
        SYSTEM_GW_FREQUENCY_BAND = 0x29,
        SYSTEM_GW_ORTHOGONAL_NID_ENABLE = 0x2A,
        SYSTEM_GW_RADIO_MODE = 0x2B,
        SYSTEM_GW_INTERNAL_RC_ADJUST_CONTROL = 0x2C,
        SYSTEM_GW_HEART_BEAT_NODE_INTERVAL = 0x2D,
        SYSTEM_GW_HEART_BEAT_GATEWAY_INTERVAL = 0x2E,
    };


    /// <summary>
    /// Backed by UInt16, so every address here fits in a 16-bit register number.
    /// </summary>
    public enum GatewaySpecialRegisters : UInt16
    {
        /// <summary>
        /// Each discrete block's End is its Begin plus 2, and consecutive discrete blocks start 10
        /// apart; for example, 6601 and 6611.
        /// </summary>
        BitPackedStatusBegin = 6601,
        BitPackedStatusEnd = 6603,
        DiscreteInput1Begin = 6611,
        DiscreteInput1End = 6613,
        DiscreteInput2Begin = 6621,
        DiscreteInput2End = 6623,
        DiscreteInput3Begin = 6631,
        DiscreteInput3End = 6633,
        DiscreteInput4Begin = 6641,
        DiscreteInput4End = 6643,
        DiscreteInput5Begin = 6651,
        DiscreteInput5End = 6653,
        DiscreteInput6Begin = 6661,
        DiscreteInput6End = 6663,
        DiscreteInput7Begin = 6671,
        DiscreteInput7End = 6673,
        DiscreteInput8Begin = 6681,
        DiscreteInput8End = 6683,
        DiscreteOutput1Begin = 6691,
        DiscreteOutput1End = 6693,
        DiscreteOutput2Begin = 6701,
        DiscreteOutput2End = 6703,
        DiscreteOutput3Begin = 6711,
        DiscreteOutput3End = 6713,
        DiscreteOutput4Begin = 6721,
        DiscreteOutput4End = 6723,
        DiscreteOutput5Begin = 6731,
        DiscreteOutput5End = 6733,
        DiscreteOutput6Begin = 6741,
        DiscreteOutput6End = 6743,
        DiscreteOutput7Begin = 6751,
        DiscreteOutput7End = 6753,
        /// <summary>
        /// Each analog input block's End is its Begin plus 47, and consecutive input blocks start
        /// 150 apart; for example, 6801 and 6951.
        /// </summary>
        AnalogInput1Begin = 6801,
        AnalogInput1End = 6848,
        AnalogInput2Begin = 6951,
        AnalogInput2End = 6998,
        AnalogInput3Begin = 7101,
        AnalogInput3End = 7148,
        AnalogInput4Begin = 7251,
        AnalogInput4End = 7298,
        StatusRegisterBegin = 7851,
        StatusRegisterEnd = 7898,
        AnalogOutput1Begin = 8001,
        AnalogOutput1End = 8048,
        /// <summary>
        /// AnalogOutput1 through AnalogOutput4 carry the same 8001/8048 bounds, so these members
        /// are equal when compared as enum values.
        /// </summary>
        AnalogOutput2Begin = 8001,
        AnalogOutput2End = 8048,
        AnalogOutput3Begin = 8001,
        AnalogOutput3End = 8048,
        AnalogOutput4Begin = 8001,
        AnalogOutput4End = 8048,

    }

}
