namespace Melbeno.Settings 
{
	/// <summary>
	/// To provide information for UI element/control level settings.
	/// </summary>
	public static class Global
	{
		/// <summary>
		/// Always false. No update state is tracked here.
		/// </summary>
		public static bool IsInUpdateProcess
		{
			get
			{
				return false;
			}
		}
	}
}
