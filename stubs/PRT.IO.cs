// Stand-in for the native PRT.IO library and the printers: a device file or a TCP socket plays the printer.
namespace PRT.IO
{
	using System;
	using System.IO;
	using System.Net.Sockets;
	using System.Runtime.InteropServices;

	public unsafe struct USBPortSettings
	{
		public fixed char DevicePath[260];
	}

	public unsafe struct LPTPortSettings
	{
		public fixed char PortName[260];
	}

	public unsafe struct TCPIPPortSettings
	{
		public fixed char Host[260];
		public int Port;
	}

	public struct USBPort
	{
		public IntPtr Stream;
	}

	public struct LPTPort
	{
		public IntPtr Stream;
	}

	public struct TCPIPPort
	{
		public IntPtr Stream;
	}

	public static unsafe class NativeMethods
	{
		public static T* New<T>() where T : unmanaged
		{
			return (T*)NativeMemory.AllocZeroed((nuint)sizeof(T));
		}

		// Each port struct holds its stream's handle alone. Keeps the name in the settings and opens
		// the file, or host:tcpPort when tcpPort is not -1; 0 when that fails.
		public static int Open(void* port, char* text, string name, int tcpPort)
		{
			try
			{
				name.CopyTo(new Span<char>(text, 259));
				*(IntPtr*)port = GCHandle.ToIntPtr(GCHandle.Alloc(tcpPort < 0 ? File.OpenRead(name) : new TcpClient(name, tcpPort).GetStream()));
				return 1;
			}
			catch
			{
				return 0;
			}
		}

		// readAll false: one read; true: until count bytes or the end.
		public static bool Read(void* port, byte[] buffer, uint offset, uint count, uint[] readedCount, bool readAll)
		{
			readedCount[0] = (uint)Target(port).ReadAtLeast(buffer.AsSpan((int)offset, (int)count), readAll ? (int)count : Math.Min((int)count, 1), false);
			return true;
		}

		public static void Free(void* port, void* settings)
		{
			if (port != null && *(IntPtr*)port != 0)
			{
				Target(port).Dispose();
				GCHandle.FromIntPtr(*(IntPtr*)port).Free();
			}
			NativeMemory.Free(port);
			NativeMemory.Free(settings);
		}

		public static int IsUsbLpt(USBPort* port)
		{
			return port != null && port->Stream != 0 && ((FileStream)Target(port)).Name.Contains("/usb/lp") ? 1 : 0;
		}

		private static Stream Target(void* port)
		{
			return (Stream)GCHandle.FromIntPtr(*(IntPtr*)port).Target;
		}
	}
}
