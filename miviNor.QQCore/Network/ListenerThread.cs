/*
 * Holds a client and a volatile Stop flag that other threads can read; its Run returns at once.
 */
namespace miviNor.QQCore.Network
{
	public class ListenerThread : ThreadImpl
	{
		private readonly QQClient client;

		private volatile bool stop;

		public bool Stop
		{
			get
			{
				return stop;
			}
			set
			{
				stop = value;
			}
		}

		public ListenerThread(QQClient client)
		{
			this.client = client;
		}

		public override void Run()
		{
		}
	}
}
