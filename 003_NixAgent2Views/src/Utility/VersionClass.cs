namespace NixAgent2.Utility
{
	/// <summary>
	/// The agent's version
	/// </summary>
	public static class VersionClass
	{
		/// <summary>
		/// Gets the version of the agent's assembly
		/// </summary>
		public static string Version
		{
			get { return typeof(VersionClass).Assembly.GetName().Version.ToString(); }
		}
	}
}
