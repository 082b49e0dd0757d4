namespace Fendavex.RundownExperiment.Utilities
{
	using BepInEx.Logging;

	/// <summary>
	/// Wrapper class for the BepInEx.Logging.
	/// </summary>
	public static class Log
	{
		private static readonly ManualLogSource logger;
		static Log()
		{
			logger = new ManualLogSource("RundownExperiment");
			// Messages reach BepInEx listeners only through sources registered here.
			Logger.Sources.Add(logger);
		}

		/// <summary> Verbose debug info. </summary>
		public static void Verbose(object msg)
		{
			// Logs at Info level, which is above Debug despite the name.
			logger.LogInfo(msg);
		}

		/// <summary>Debug info. </summary>
		public static void Debug(object msg)
		{
			logger.LogDebug(msg);
		}

		/// <summary>Debug info. Always shows. </summary>
		public static void Message(object msg)
		{
			logger.LogMessage(msg);
		}

		/// <summary>Error message. </summary>
		public static void Error(object msg) => logger.LogError(msg);

		/// <summary>Warning. </summary>
		public static void Warn(object msg) => logger.LogWarning(msg);
	}
}
