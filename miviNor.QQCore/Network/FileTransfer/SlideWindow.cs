namespace miviNor.QQCore.Network.FileTransfer
{
	/// <summary>
	/// The sending window of a transfer: its size, its limit and the largest fragment. Nothing
	/// reads it yet.
	/// </summary>
	public sealed class SlideWindow
	{
		private uint size;
		private uint limit;
		private uint max;

		public SlideWindow(uint size, uint limit, uint max)
		{
			this.size = size;
			this.limit = limit;
			this.max = max;
		}
	}
}
