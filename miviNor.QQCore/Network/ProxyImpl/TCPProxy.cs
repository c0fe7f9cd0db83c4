/*
 * Common base of Http and Socks5TCP; adds no members to Proxy.
 */
namespace miviNor.QQCore.Network.ProxyImpl
{
	public abstract class TCPProxy : Proxy
	{
	}
}
