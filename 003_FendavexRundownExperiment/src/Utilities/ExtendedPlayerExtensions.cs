namespace Fendavex.RundownExperiment.Utilities
{
	using Units;
	using CustomLevelProgression;

	/// <summary>
	/// Extra extension methods for <see cref="ExtendedPlayerAgent"/>.
	/// </summary>
	public static class ExtendedPlayerExtensions
	{
		/// <summary>
		/// Gets radiation levels for <paramref name="player"/>.
		/// </summary>
		/// <returns>Current radiation level of the player.</returns>
		public static Rad GetRads(this ExtendedPlayerAgent player)
		{
			// First access for a player creates and registers its info, so a player never set
			// reads as zero rads.
			return ExtraPlayerInfo.ForPlayer(player).Rads;
		}
		/// <summary>
		/// Sets radiation levels for <paramref name="player"/>.
		/// </summary>
		public static void SetRads(this ExtendedPlayerAgent player, Rad value)
		{
			ExtraPlayerInfo.ForPlayer(player).Rads = value;
		}
	}
}
