/*
 * Reads from the USB port at the path given first, then prints its state and the received text.
 */
#:project ../src/IOLib.csproj
using IOLib.Wrapper;

using USBPort port = new USBPort(args[0]);
byte[] buffer = new byte[256];
uint[] readed = new uint[1];
port.ReadData(buffer, 0, 256, readed);
Console.WriteLine($"open: {port.IsOpen()}, USB-LPT: {port.IsUsbLPT()}");
Console.WriteLine(System.Text.Encoding.ASCII.GetString(buffer, 0, (int)readed[0]));
