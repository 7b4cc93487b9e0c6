/*
 * Connects to SMP modules over TCP, finds them, prints the first module's identity and reads and
 * writes its maximum velocity. Arguments: endpoint (host:port) and, optionally, the password of
 * the profi user that the write needs.
 */
using System;
using System.Linq;
using Selvinex.IO;
using Selvinex.SMP;

namespace Selvinex.Example
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: Example host:port [password]");
                return 2;
            }

            var socket = ProtocolSocket.Create(new TcpPort(args[0]));
            socket.Initialize();
            try
            {
                var members = socket.Search();
                Console.WriteLine($"Modules found: {string.Join(" ", members)}");
                if (members.Length == 0) return 1;

                var connection = new ModuleConnection(socket, members.First());
                if (connection.QueryCommand(SmpCmdCode.GET_CONFIG) is ModuleInfo info)
                {
                    Console.WriteLine($"Module {info.Address}: {info.TypeName}, order number {info.OrderNumber}, firmware {info.FirmwareIdentifier} {Smp.FormatVersion(info.FirmwareVersion)} ({info.FirmwareTimestamp}), hardware {Smp.FormatVersion(info.HardwareVersion)}, protocol {info.ProtocolVersion}");
                }

                var velocity = new ModuleParameter(new ParameterDescriptor(SmpAdiParamCode.MaxVel, SmpDataType.DT_FLOAT));
                connection.ReadParameter(velocity);
                Console.WriteLine($"MaxVel = {velocity.TextValue}");

                connection.ChangeUser(SmpUserType.USER_PROFI, args.Length > 1 ? args[1] : "profi");
                velocity.NumericValue += 10;
                connection.WriteParameter(velocity);
                connection.ReadParameter(velocity);
                Console.WriteLine($"MaxVel written, reads back {velocity.TextValue}");
                return 0;
            }
            finally
            {
                socket.Deinitialize();
            }
        }
    }
}
