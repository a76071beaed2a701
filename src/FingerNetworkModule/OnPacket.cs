/*
 * Defines the delegate type of a handler that takes one InPacket.
 */
namespace FingerNetworkModule
{
	public delegate void OnPacket(InPacket iPacket);
}
