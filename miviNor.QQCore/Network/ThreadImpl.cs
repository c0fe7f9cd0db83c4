namespace miviNor.QQCore.Network
{
	/// <summary>
	/// A body of work for a thread of its own.
	/// </summary>
	public abstract class ThreadImpl
	{
		public abstract void Run();
	}

	/// <summary>
	/// What a Selector key waits for.
	/// </summary>
	public enum SelectionOP
	{
		Read,
		Write,
		Error
	}
}
