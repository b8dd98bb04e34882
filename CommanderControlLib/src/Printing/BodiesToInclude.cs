namespace CommanderControlLib.Printing
{
	/// <summary>
	/// Which of a message's bodies are printed; Any prints one, the first of text, HTML and RTF
	/// that the message has.
	/// </summary>
	public enum BodiesToInclude
	{
		Any,
		All,
		Text,
		Rtf,
		Html
	}
}
