namespace miviNor.UI.UtilForms.InnerClass
{
	/// <summary>
	/// Balloon notification messages
	/// </summary>
	public enum Balloon {Select=0x400, Show=0x402, Hide, Timeout, UserClick};
}
