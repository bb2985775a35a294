/*
 * Runs the wrapper's USB, TCP/IP and LPT ports against temporary files and a loopback listener,
 * reusing one buffer, and returns the failure count.
 */
#:project ../src/IOLib.csproj
using System.Net;
using System.Net.Sockets;
using IOLib.Wrapper;

int passed = 0, failed = 0;
void Check(string name, bool ok)
{
	if (ok) passed++; else { failed++; Console.WriteLine("FAILED: " + name); }
}
byte[] buffer = new byte[16];
uint[] readed = new uint[1];
// Passes only if ReadData succeeded and the readed[0] bytes from offset spell the expected text.
bool Read(bool ok, int offset) => ok && System.Text.Encoding.ASCII.GetString(buffer, offset, (int)readed[0]) == "status ok";

string dir = Directory.CreateTempSubdirectory().FullName;
Directory.CreateDirectory(dir + "/usb");
File.WriteAllText(dir + "/usb/lp0", "status ok");
// Same bytes, but a path lacking /usb/lp.
File.Copy(dir + "/usb/lp0", dir + "/lp0");
using USBPort usb = new USBPort(dir + "/usb/lp0");
Check("USB", usb.IsUsbLPT() && Read(usb.ReadData(buffer, 3, 13, readed), 3));
Check("USB-LPT only under /usb/lp", !new USBPort(dir + "/lp0").IsUsbLPT());

TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
listener.Start();
// The text arrives in two sends 200 ms apart, so the read must wait for all nine bytes.
_ = Task.Run(() =>
{
	using Socket printer = listener.AcceptSocket();
	printer.Send("stat"u8);
	Thread.Sleep(200);
	printer.Send("us ok"u8);
});
using TCPIPPort tcp = new TCPIPPort("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
Check("TCP/IP, readAll", Read(tcp.ReadData(buffer, 0, 9, readed, true), 0));

LPTPort lpt = new LPTPort(dir + "/lp0");
// The file holds nine bytes, so readAll stops at its end, short of 16.
Check("LPT, readAll to the end", Read(lpt.ReadData(buffer, 0, 16, readed, true), 0));
lpt.Dispose();
// A second Dispose must not throw.
lpt.Dispose();
USBPort missing = new USBPort(dir + "/none");
Check("closed: disposed twice, or missing", !lpt.IsOpen() && !lpt.ReadData(buffer, 0, 1, readed) && !missing.IsOpen() && !missing.ReadData(buffer, 0, 1, readed));

Console.WriteLine($"{passed} passed, {failed} failed");
return failed;
