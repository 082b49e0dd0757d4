namespace Fendavex.RundownExperiment.Utilities
{
	using System;
	using System.Collections.Generic;
	using CustomLevelProgression;
	using Units;

	/// <summary>
	/// Contains the extra information for a player not included in <see cref="ExtendedPlayerAgent"/>.
	/// </summary>
	public class ExtraPlayerInfo
	{
		/// <summary>
		/// Current player rad levels. Default to zero.
		/// </summary>
		private Rad m_rads;
		/// <summary>
		/// Current player rad levels.
		/// </summary>
		public Rad Rads
		{
			get => m_rads;
			set => m_rads = value;
		}

		/// <summary>
		/// Player, whose information is stored.
		/// </summary>
		private readonly ExtendedPlayerAgent m_player;
		/// <summary>
		/// Player, whose information is stored.
		/// </summary>
		public ExtendedPlayerAgent Player => m_player;

		private ExtraPlayerInfo(ExtendedPlayerAgent player)
		{
			if (player == null)
			{
				throw new ArgumentNullException(nameof(player));
			}

			m_player = player;
			// Registers itself under the player's GlobalID; Dictionary.Add throws if that ID is
			// already present.
			players.Add(player.GlobalID, this);

			// Drops the entry on destruction, so a later player with the same GlobalID starts with
			// fresh, zero rads.
			player.OnDestroyed += RemovePlayer;
		}

		private void RemovePlayer()
		{
			players.Remove(m_player.GlobalID);
		}

		/// <summary>
		/// Contains reference to extra info for all connected PlayerAgents.
		/// </summary>
		private static Dictionary<ushort, ExtraPlayerInfo> players = new Dictionary<ushort, ExtraPlayerInfo>();

		/// <summary>
		/// Finds extra player information for player.
		/// </summary>
		/// <param name="player">Player to retrieve extra information for.</param>
		public static ExtraPlayerInfo ForPlayer(ExtendedPlayerAgent player)
		{
			if (player == null)
			{
				throw new ArgumentNullException(nameof(player));
			}

			if (players.TryGetValue(player.GlobalID, out ExtraPlayerInfo info))
			{
				return info;
			}
			else
			{
				// The constructor adds the new instance to players, so later calls return this
				// same instance.
				return new ExtraPlayerInfo(player);
			}
		}
	}
}
