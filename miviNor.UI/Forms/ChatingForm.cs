namespace miviNor.UI.Forms
{
	/// <summary>
	/// A chat window, one-to-one or cluster; FormCollection keys its windows by it.
	/// </summary>
	public interface ChatingForm
	{
	}
}
