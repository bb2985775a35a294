/*
 * Three wrappers (USB, TCP/IP and LPT) each own a pair of native objects: a port and its settings.
 * The constructor allocates both and calls NativeMethods.Open, passing the target string and a
 * settings field. It keeps Open's integer result as the open flag. Reads go to NativeMethods.Read
 * only while that flag is nonzero. Dispose frees both objects and clears the flag, so later reads
 * return false.
 */
namespace IOLib.Wrapper
{
	using PRT.IO;
	using System;
	using System.Runtime;
	using System.Runtime.InteropServices;
	using System.Runtime.CompilerServices;

	public partial class USBPort : IDisposable
	{
		/// <summary>
		/// Native memory owned by this instance from construction until ReleaseNative hands both
		/// pointers to NativeMethods.Free.
		/// </summary>
		private unsafe PRT.IO.USBPort* _port;
		private unsafe PRT.IO.USBPortSettings* _portSettings;
		/// <summary>
		/// Holds Open's result as given; any nonzero value counts as open, so 1 and 5 both make
		/// IsOpen true and 0 makes it false.
		/// </summary>
		private int _bOpened;
		public unsafe USBPort(string devicePath)
		{
			// The settings object is allocated before Open because Open is handed its DevicePath
			// field along with the caller's path.
			this._portSettings = NativeMethods.New<PRT.IO.USBPortSettings>();
			this._port = NativeMethods.New<PRT.IO.USBPort>();
			// Passes -1 as the last argument, where TCPIPPort passes its port number.
			this._bOpened = NativeMethods.Open(this._port, this._portSettings->DevicePath, devicePath, -1);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsOpen()
		{
			byte flag;
			if (this._bOpened != 0)
			{
				flag = 1;
			}
			else
			{
				flag = 0;
			}
			return flag != 0;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsUsbLPT()
		{
			byte flag;
			// Queries the native port on every call instead of using _bOpened, and maps any
			// nonzero result to true.
			if (NativeMethods.IsUsbLpt(this._port) != 0)
			{
				flag = 1;
			}
			else
			{
				flag = 0;
			}
			return flag != 0;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadData(byte[] buffer, uint offset, uint count, uint[] readedCount)
		{
			// Same as the five-argument overload with readAll set to false.
			return this.ReadData(buffer, offset, count, readedCount, false);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool ReadData(byte[] buffer, uint offset, uint count, uint[] readedCount, [MarshalAs(UnmanagedType.U1)] bool readAll)
		{
			// Short-circuit: when _bOpened is 0, which includes after disposal, the result is
			// false and NativeMethods.Read is never called.
			return this._bOpened != 0 && NativeMethods.Read(this._port, buffer, offset, count, readedCount, readAll);
		}

		/// <summary>
		/// Native memory is freed only when disposing is true; a call with false releases nothing.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.ReleaseNative();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			// The native objects are already freed at this point, so no finalizer call is needed.
			GC.SuppressFinalize(this);
		}

		private unsafe void ReleaseNative()
		{
			NativeMethods.Free(this._port, this._portSettings);
			// Pointers are nulled and the flag zeroed so that a later ReadData fails through the
			// _bOpened check instead of using freed memory.
			this._port = null;
			this._portSettings = null;
			this._bOpened = 0;
		}
	}
	public partial class TCPIPPort : IDisposable
	{
		private unsafe PRT.IO.TCPIPPort* _port;
		private unsafe PRT.IO.TCPIPPortSettings* _portSettings;
		private int _bOpened;
		public unsafe TCPIPPort(string host, int port)
		{
			this._portSettings = NativeMethods.New<PRT.IO.TCPIPPortSettings>();
			this._port = NativeMethods.New<PRT.IO.TCPIPPort>();
			// The port number is written into the settings before Open and also passed to Open
			// directly, together with the Host field and the caller's host string.
			this._portSettings->Port = port;
			this._bOpened = NativeMethods.Open(this._port, this._portSettings->Host, host, port);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsOpen()
		{
			byte flag;
			if (this._bOpened != 0)
			{
				flag = 1;
			}
			else
			{
				flag = 0;
			}
			return flag != 0;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadData(byte[] buffer, uint offset, uint count, uint[] readedCount)
		{
			return this.ReadData(buffer, offset, count, readedCount, false);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool ReadData(byte[] buffer, uint offset, uint count, uint[] readedCount, [MarshalAs(UnmanagedType.U1)] bool readAll)
		{
			return this._bOpened != 0 && NativeMethods.Read(this._port, buffer, offset, count, readedCount, readAll);
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.ReleaseNative();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		private unsafe void ReleaseNative()
		{
			NativeMethods.Free(this._port, this._portSettings);
			this._port = null;
			this._portSettings = null;
			this._bOpened = 0;
		}
	}
    public partial class LPTPort : IDisposable
    {
            private unsafe PRT.IO.LPTPort* _port;
		    private unsafe PRT.IO.LPTPortSettings* _portSettings;
            private int _bOpened;
		    public unsafe LPTPort(string portName)
		    {
			    this._portSettings = NativeMethods.New<PRT.IO.LPTPortSettings>();
			    this._port = NativeMethods.New<PRT.IO.LPTPort>();
			    // LPT uses the PortName field and, like USB, passes -1 as the last argument.
			    this._bOpened = NativeMethods.Open(this._port, this._portSettings->PortName, portName, -1);
		    }
		    [return: MarshalAs(UnmanagedType.U1)]
		    public bool IsOpen()
		    {
			    byte flag;
			    if (this._bOpened != 0)
			    {
				    flag = 1;
			    }
			    else
			    {
				    flag = 0;
			    }
			    return flag != 0;
		    }

		    [return: MarshalAs(UnmanagedType.U1)]
		    public bool ReadData(byte[] buffer, uint offset, uint count, uint[] readedCount)
		    {
			    return this.ReadData(buffer, offset, count, readedCount, false);
		    }

		    [return: MarshalAs(UnmanagedType.U1)]
		    public unsafe bool ReadData(byte[] buffer, uint offset, uint count, uint[] readedCount, [MarshalAs(UnmanagedType.U1)] bool readAll)
		    {
			    // Same guard as the USB read: no native call unless Open returned nonzero.
			    return this._bOpened != 0 && NativeMethods.Read(this._port, buffer, offset, count, readedCount, readAll);
		    }

		    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		    {
			    if (disposing)
			    {
				    this.ReleaseNative();
			    }
		    }

		    public void Dispose()
		    {
			    this.Dispose(true);
			    GC.SuppressFinalize(this);
            }

		    private unsafe void ReleaseNative()
		    {
			    NativeMethods.Free(this._port, this._portSettings);
			    this._port = null;
			    this._portSettings = null;
			    // Zeroing the flag makes IsOpen false once the LPT port has been released.
			    this._bOpened = 0;
		    }
        }
}
