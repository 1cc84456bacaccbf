namespace DX80
{
    /// <summary>
    /// The radios an IO link can name. Node members equal their radio ID; Gateway is the wire value
    /// of the gateway in a link and Display is the source name of the gateway's own inputs.
    /// </summary>
    public enum LinkedRadio
    {
        None = 0,
        Node1, Node2, Node3, Node4, Node5, Node6, Node7, Node8, Node9, Node10,
        Node11, Node12, Node13, Node14, Node15, Node16, Node17, Node18, Node19, Node20,
        Node21, Node22, Node23, Node24, Node25, Node26, Node27, Node28, Node29, Node30,
        Node31, Node32, Node33, Node34, Node35, Node36, Node37, Node38, Node39, Node40,
        Node41, Node42, Node43, Node44, Node45, Node46, Node47,
        Gateway = 100,
        Display = 101,
    }

    /// <summary>
    /// Input units stored in the UNITS parameter. The lower-case and short names are other names
    /// for the member of the same meaning.
    /// </summary>
    public enum InputUnits : byte
    {
        None = 0,
        Discrete = 1,
        ZeroTo20ma = 2,
        FourTo20ma = 3,
        ZeroTo10V = 4,
        V5 = 5,
        Humidity = 6,
        TempC = 7,
        TempF = 8,
        LowResTempC = 9,
        LowResTempF = 10,
        Raw = 11,
        AsyncCounter16 = 12,
        Enthalpy = 13,
        custom = 14,

        Off = None,
        disabled = None,
        contact_closure = Discrete,
        ma20 = ZeroTo20ma,
        current_20mA = ZeroTo20ma,
        ma2020 = FourTo20ma,
        current_24mA = FourTo20ma,
        V10 = ZeroTo10V,
        voltage_05 = V5,
        IRH = Humidity,
        humidity = Humidity,
        SigmaSmallT = TempC,
        thermistor_celcius_scale = TempC,
        SigmaLargeT = TempF,
        thermistor_fahrenheit_scale = TempF,
        SigmaSmall = LowResTempC,
        thermistor_celcius_scale_extended = LowResTempC,
        SigmaLarge = LowResTempF,
        thermistor_fahrenheit_scale_extended = LowResTempF,
        unipolar = Raw,
    }

    /// <summary>Node system parameters read and written with the node system parameter codes.</summary>
    public enum NodeSystemParameters : byte
    {
        NodeHealthLink = 0x20,
        RXSyncLink = 0x21,
        DefOutputConditionLink = 0x22,
    }

    public enum NodeHealth : ushort
    {
        Polled = 0,
    }

    public enum InternalMapValues : byte
    {
        None = 0,
    }

    /// <summary>Preset input IO types; any other byte is a custom type.</summary>
    public enum InputType : byte
    {
        Volts = 1,
        Custom,
    }

    /// <summary>Preset output IO types; any other byte is a custom type.</summary>
    public enum OutputType : byte
    {
        RawSample = 96,
        Custom,
    }
}
