namespace miviNor.QQCore.Misc
{
	/// <summary>
	/// A user's details as the user-info reply carries them: string fields in a fixed order, the
	/// number first. The constants give the index of each field.
	/// </summary>
	public class ContactInfo
	{
		public const int QQ = 0;

		public const int NICK = 1;

		public const int FACE = 2;

		public string[] infos;

		public readonly int face = FACE;

		public ContactInfo(string[] infos)
		{
			this.infos = infos;
		}
	}
}
