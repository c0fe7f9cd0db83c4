namespace miviNor.QQCore.Misc
{
	/// <summary>
	/// A QQ number as a value type, so it can key a Hashtable; ToString gives the number.
	/// </summary>
	public struct Uin
	{
		private readonly uint uin;

		public Uin(uint uin)
		{
			this.uin = uin;
		}

		public static implicit operator Uin(uint uin)
		{
			return new Uin(uin);
		}

		public static explicit operator uint(Uin uin)
		{
			return uin.uin;
		}

		public override string ToString()
		{
			return uin.ToString();
		}
	}

	/// <summary>
	/// The number of a cluster (QQ group), a value type like Uin.
	/// </summary>
	public struct ClusterId
	{
		private readonly uint id;

		public ClusterId(uint id)
		{
			this.id = id;
		}

		public static implicit operator ClusterId(uint id)
		{
			return new ClusterId(id);
		}

		public static explicit operator uint(ClusterId id)
		{
			return id.id;
		}

		public override string ToString()
		{
			return id.ToString();
		}
	}
}
