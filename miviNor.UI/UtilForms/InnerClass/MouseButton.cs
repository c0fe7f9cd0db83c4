namespace miviNor.UI.UtilForms.InnerClass
{
	/// <summary>
	/// Mouse button messages
	/// </summary>
	public enum MouseButton {Left=513, Right=516, Middle=519};
}
