namespace Developer.FilePicker
{
	/// <summary>
	/// Selection modes of DialogProperties.SelectionMode; the values are DialogConfigs.SingleMode
	/// and DialogConfigs.MultiMode.
	/// </summary>
	public enum SelectionMode {
		SingleSelection = 0,
		MultipleSelection = 1
	}
}
