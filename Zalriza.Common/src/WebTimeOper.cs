/*
 * Fetches the current time over NTP. Each listed server is resolved and its addresses are tried
 * over UDP port 123 until one answers; the reply's transmit timestamp becomes local time, or null
 * comes back when every server fails.
 */
namespace Zalriza.Common
{
	using System;
	using System.Net;

	using System.Net.Sockets;
	

public class WebTimeOper
{


 public static DateTime? getWebTime()
 {

 //ntp服务器
string[] ntpServer ={ "ntp1.aliyun.com", "ntp2.aliyun.com", "ntp3.aliyun.com", "ntp4.aliyun.com", "ntp5.aliyun.com", "cn.ntp.org.cn", "edu.ntp.org.cn" };
 
 //定义连接
 byte[] data = new byte[48];
 data[0] = 0x1B;
 bool isok = false;
 for (int i = 0; i < ntpServer.Length; i++)
{

try{
 IPAddress[] addresses = Dns.GetHostEntry(ntpServer[i]).AddressList;
 
 int j = -1;
 // Reset for each server, so a failure here moves the outer loop on to the next host.
 isok = false;
 while (true)
 {
 
 try{
       j++;
if(j == addresses.Length)break;
 //建立连接
 IPEndPoint ipEndpoint = new IPEndPoint(addresses[j], 123);
 
 using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
 {
 socket.Connect(ipEndpoint);
 socket.ReceiveTimeout = 300;
 //发送Ntp服务器 请求时间 
 socket.Send(data);
 //接受Ntp服务器 时间数据
 socket.Receive(data);
 socket.Close();
 }
 isok = true;
 break;
 }catch(Exception ex1)
 {
 MyLog.WritLog("连接" + ntpServer[i] + "异常:" + ex1.Message);
 }
 }
}
 catch(Exception ex)
 {
 MyLog.WritLog("获取主机" + ntpServer[i] +"异常:" + ex.Message );
 }
 if (isok) break;
} 
 if (!isok)
 {
  return null;
 }


 // Seconds and fraction are big-endian at offsets 40 and 44, counted from 1900; for example, a
 // fraction of 0x80000000 adds 500 ms.
 ulong intPart = (ulong)BitConverter.ToUInt32(data, 40);
 ulong fractPart = (ulong)BitConverter.ToUInt32(data, 44);
 intPart = swapEndian(intPart);
 fractPart = swapEndian(fractPart);
 ulong milliseconds = (ulong)(intPart * 1000 + (fractPart * 1000) / 0x100000000L);
 DateTime dt = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds((double)milliseconds);
 
 return dt.ToLocalTime();
 }
 
 /// <summary>
 /// Reverses the four low bytes, so 0x11223344 becomes 0x44332211.
 /// </summary>
 public static uint swapEndian(ulong x)
 {
 return (uint)(((x & 0x000000ff) << 24) +
 ((x & 0x0000ff00) << 8) +
 ((x & 0x00ff0000) >> 8) +
 ((x & 0xff000000) >> 24));
}
}




}
