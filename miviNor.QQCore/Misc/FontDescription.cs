namespace miviNor.QQCore.Misc
{
	/// <summary>
	/// A colour as the protocol carries it, one byte each for red, green and blue.
	/// </summary>
	public struct RGB
	{
		public byte R;

		public byte G;

		public byte B;

		public static readonly RGB Blue = new RGB(System.Drawing.Color.Blue);

		public RGB(byte r, byte g, byte b)
		{
			R = r;
			G = g;
			B = b;
		}

		public RGB(System.Drawing.Color color)
			: this(color.R, color.G, color.B)
		{
		}

		public static implicit operator System.Drawing.Color(RGB rgb)
		{
			return System.Drawing.Color.FromArgb(rgb.R, rgb.G, rgb.B);
		}
	}

	/// <summary>
	/// How a message's text is drawn. A FontSize of 0 means unset.
	/// </summary>
	public class FontDescription
	{
		public bool Bold;

		public bool Italic;

		public bool Underline;

		public string FontName;

		public byte FontSize;
	}

	/// <summary>
	/// A long message goes out in fragments: Total of them, this one at Index.
	/// </summary>
	public struct Fragments
	{
		public byte Total;

		public byte Index;

		public Fragments(byte total, byte index)
		{
			Total = total;
			Index = index;
		}
	}

	public enum IMReplyType : byte
	{
		ToSB = 0x01
	}

	public enum IMEncoding : ushort
	{
		GB_800C = 0x800C
	}
}
