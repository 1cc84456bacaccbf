// Small working replacement of the outside comms library that the program names: connection kinds.
namespace Comms
{
    /// <summary>
    /// Serial and DXMHTTPS (a DXM on a serial line) talk Modbus RTU; TCP, DXMHTTP and DXMVPN talk
    /// Modbus TCP.
    /// </summary>
    public enum ConnectionType
    {
        Serial,
        TCP,
        DXMHTTP,
        DXMHTTPS,
        DXMVPN,
    }

    /// <summary>Serial parity, in the order and with the values of System.IO.Ports.Parity.</summary>
    public enum ParityWrapper
    {
        None,
        Odd,
        Even,
        Mark,
        Space,
    }
}
