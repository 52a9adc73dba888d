namespace Analytics
{
	/// <summary>
	/// The kinds of object the agent tags, sent with the ObjectTagged event.
	/// </summary>
	public enum ObjectTaggedValue
	{
		Character,
		Laser,
		Pager,
		SecCamera,
		Keypad,
		Alarm,
		SteamPipe,
		Transformer
	}
}
