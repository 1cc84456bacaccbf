// Plain stand-in for the device: dotnet run --project stubs/DeviceStandIn -- PORT [NODE IDS...]
using DeviceStandIn;

if (args.Length < 1 || !int.TryParse(args[0], out var port))
{
    Console.Error.WriteLine("usage: DeviceStandIn PORT [NODE IDS...]");
    return 2;
}

var nodes = args.Skip(1).Select(int.Parse).Where(x => x >= 1 && x <= 47).ToList();
using var server = new StandInServer(port, nodes, line => Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + line));
Console.WriteLine($"Device stand-in on 127.0.0.1:{server.Port}; radios in the system: 0 {string.Join(" ", nodes)}. Ctrl+C stops it.");
Thread.Sleep(Timeout.Infinite);
return 0;
