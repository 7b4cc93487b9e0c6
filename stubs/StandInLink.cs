// Stand-in wire: a TCP connection from a stand-in port to one of the Python stand-ins in stubs/ on 127.0.0.1; compiled into the tests.
using System;
using System.Net.Sockets;

namespace Selvinex.Stubs
{
	/// <summary>
	/// Bytes to and from a Python stand-in (the device behind a stand-in port).
	/// </summary>
	public sealed class StandInLink : IDisposable
	{
		private readonly TcpClient client;

		public StandInLink(int port)
		{
			client = new TcpClient("127.0.0.1", port) { NoDelay = true };
		}

		public void Send(byte[] data)
		{
			client.GetStream().Write(data, 0, data.Length);
		}

		/// <summary>The bytes that have arrived (none: empty), waiting up to wait ms for the first.</summary>
		public byte[] Take(int wait = 0)
		{
			if (client.Available == 0 && !client.Client.Poll(wait * 1000, SelectMode.SelectRead))
				return new byte[0];
			var data = new byte[client.Available];
			Array.Resize(ref data, client.GetStream().Read(data, 0, data.Length));
			return data;
		}

		public void Dispose()
		{
			client.Close();
		}
	}
}
