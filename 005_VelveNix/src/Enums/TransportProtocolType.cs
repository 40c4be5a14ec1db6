/*
 * Lists transport protocol choices. Blank, at zero, means none is required, and 1 to 6 name UDP or
 * TCP modes and a direct channel.
 */
using System.ComponentModel;

namespace VelveNix.Enums
{
	public enum TransportProtocolType
	{
		[Description("Not Required")]
		Blank = 0x00,
		[Description("UDP, UICC in client mode, remote connection")]
		UDP_UICC_Client_Mode_Remote_Connection = 0x01,
		[Description("TCP, UICC in client mode, remote connection")]
		TCP_UICC_Client_Mode_Remote_Connection = 0x02,
		/// <summary>
		/// This is the only server mode. The client modes split into remote (1, 2) and local (4, 5)
		/// pairs.
		/// </summary>
		[Description("TCP, UICC in server mode")]
		TCP_UICC_Server_Mode = 0x03,
		[Description("UDP, UICC in client mode, local connection")]
		UDP_UICC_Client_Mode_Local_Connection = 0x04,
		[Description("TCP, UICC in client mode, local connection")]
		TCP_UICC_Client_Mode_Local_Connection = 0x05,
		[Description("Direct Communication Channel")]
		Direct_Communication_Channel = 0x06
	}
}
