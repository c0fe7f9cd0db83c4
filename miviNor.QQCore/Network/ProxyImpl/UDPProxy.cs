/*
 * Base of Socks5UDP; adds no members to Proxy.
 */
namespace miviNor.QQCore.Network.ProxyImpl
{
	public abstract class UDPProxy : Proxy
	{
	}
}
