namespace Developer.FilePicker
{
	/// <summary>
	/// Selection types of DialogProperties.SelectionType; the values are DialogConfigs.FileSelect,
	/// DirSelect and FileAndDirSelect.
	/// </summary>
	public enum SelectionType {
		FileSelect = 0,
		DirectorySelect = 1,
		FileAndDirectorySelect = 2
	}
}
