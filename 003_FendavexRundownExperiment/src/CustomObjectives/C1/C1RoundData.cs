/*
 * Round configuration for the C1 objective, read with Newtonsoft.Json: the constructors set
 * defaults, and any JSON fields that are present overwrite them. C1RoundData holds timings, enemy
 * wave lists and event lists, and passes its Setup, OnBuildDone and Destroy calls on to its
 * C1TerminalPlacements. Setup generates the code words and IP addresses. OnBuildDone turns the
 * configured zone groups into actual terminals once the floor is built, and Destroy clears both.
 * Destroy needs Setup and OnBuildDone to have run first, because the lists it clears start out
 * null.
 */
using Fendavex.CustomProgression.Data;
using GameData;
using LevelGeneration;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Fendavex.RundownExperiment.CustomObjectives.C1
{
	public class C1RoundData
	{
		public float WarmupTime { get; set; }
		public float WarmupTimeFail { get; set; }
		public float MaxWaveTime { get; set; }
		public float MaxWaveFailTime { get; set; }
		public List<C1WaveData> EnemyWaves { get; set; }
		public List<C1WaveData> FailedEnemyWaves { get; set; }
		public float VerifyTime { get; set; }
		public float VerifyFailTime { get; set; }
		public C1TerminalPlacements Placements { get; set; }
		public List<C1Event> WarmupEvents { get; set; }
		public List<C1Event> WarmupFailEvents { get; set; }
		public List<C1Event> VerificationEvents { get; set; }
		public List<C1Event> VerificationFailedEvents { get; set; }
		public List<C1Event> VerificationSuccessEvents { get; set; }

		/// <summary>
		/// Defaults apply to any property the JSON leaves out, for example WarmupTime 20 and
		/// WarmupTimeFail 15; every list starts empty rather than null.
		/// </summary>
		public C1RoundData()
		{
			WarmupTime = 20f;
			WarmupTimeFail = 15f;
			MaxWaveTime = 30f;
			MaxWaveFailTime = 30f;
			EnemyWaves = new List<C1WaveData>();
			FailedEnemyWaves = new List<C1WaveData>();
			VerifyTime = 30f;
			VerifyFailTime = 30f;
			Placements = new C1TerminalPlacements();
			WarmupEvents = new List<C1Event>();
			WarmupFailEvents = new List<C1Event>();
			VerificationEvents = new List<C1Event>();
			VerificationFailedEvents = new List<C1Event>();
			VerificationSuccessEvents = new List<C1Event>();
		}

		/// <summary>
		/// Call before Destroy, which clears the code and IP lists that Placements.Setup creates.
		/// </summary>
		public void Setup()
		{
			Placements.Setup();
		}

		/// <summary>
		/// Call only after the floor is built, because placement resolution looks up layers, zones
		/// and spawned terminals on Builder.CurrentFloor.
		/// </summary>
		public void OnBuildDone()
		{
			Placements.OnBuildDone();
		}

		public void Destroy()
		{
			Placements.Destroy();
		}
	}

	/// <summary>
	/// Configured zone groups for code, upload and management terminals; the JsonIgnore members are
	/// runtime state built by Setup and OnBuildDone and are never read from JSON.
	/// </summary>
	public class C1TerminalPlacements
	{
		[JsonIgnore]
		private List<string> codes;
		[JsonIgnore]
		private List<string> ips;

		[JsonIgnore]
		public List<C1ParsedPlacement> ParsedCodeZones { get; set; }
		[JsonIgnore]
		public List<C1ParsedPlacement> ParsedUploadZones { get; set; }
		[JsonIgnore]
		public List<C1ParsedPlacement> ParsedManagementZones { get; set; }

		public bool CodeInOtherZone { get; set; }
		/// <summary>
		/// Each inner list is one group of candidate placements; OnBuildDone picks a single
		/// placement from each group while CodeInOtherZone is true.
		/// </summary>
		public List<List<C1Placement>> CodeZones { get; set; }

		public bool UploadInOtherZone { get; set; }
		public List<List<C1Placement>> UploadZones { get; set; }

		public bool ManageInOtherZone { get; set; }
		public List<List<C1Placement>> ManagementZones { get; set; }

		public int MaxAttempts { get; set; }

		public C1TerminalPlacements()
		{
			CodeInOtherZone = false;
			CodeZones = new List<List<C1Placement>>();
			UploadInOtherZone = false;
			UploadZones = new List<List<C1Placement>>();
			ManageInOtherZone = false;
			ManagementZones = new List<List<C1Placement>>();
			MaxAttempts = 1;
		}

		/// <summary>
		/// Makes one code word unless CodeInOtherZone is set and groups exist, in which case it
		/// makes one per group; for example, CodeInOtherZone true with three CodeZones gives three
		/// codes. IP addresses follow the same rule with UploadInOtherZone and UploadZones.
		/// </summary>
		public void Setup()
		{
			ips = new List<string>();
			codes = new List<string>();
			if (!CodeInOtherZone || CodeZones.Count == 0)
			{
				codes.Add(SerialGenerator.GetCodeWord());
			}
			else
			{
				for (int i = 0; i < CodeZones.Count; i++)
				{
					codes.Add(SerialGenerator.GetCodeWord());
				}
			}
			if (!UploadInOtherZone || UploadZones.Count == 0)
			{
				ips.Add(SerialGenerator.GetIpAddress());
			}
			else
			{
				for (int i = 0; i < UploadZones.Count; i++)
				{
					ips.Add(SerialGenerator.GetIpAddress());
				}
			}
		}

		/// <summary>
		/// Each group draws a placement index from the session seed random. Only if that zone
		/// resolves with terminals does it make a second draw for the terminal, so the draw
		/// sequence depends on group order and on which zones resolve.
		/// </summary>
		public void OnBuildDone()
		{
			ParsedCodeZones = new List<C1ParsedPlacement>();
			int i = 0;
			// With CodeInOtherZone false the loop never runs and ParsedCodeZones stays empty,
			// matching the single code made by Setup.
			while (CodeInOtherZone && i < CodeZones.Count)
			{
				List<C1Placement> codeGroup = CodeZones[i];
				// An empty group makes Range return 0, and indexing codeGroup[0] then throws.
				int index = Builder.SessionSeedRandom.Range(0, codeGroup.Count, "C1.Placement.CodeZone");
				C1Placement codePlacement = codeGroup[index];
				// A layer or zone that is missing, or a zone with no spawned terminals, skips the
				// group without adding an entry, so the parsed list can be shorter than CodeZones
				// and the indexes no longer line up.
				if (Builder.CurrentFloor.TryGetLayer(codePlacement.Layer, out LG_Layer layer) && layer.m_zonesByLocalIndex.TryGetValue(codePlacement.ZoneIndex, out LG_Zone zone) && zone.TerminalsSpawnedInZone.Count > 0)
				{
					Il2CppSystem.Collections.Generic.List<LG_ComputerTerminal> terminalsSpawnedInZone = zone.TerminalsSpawnedInZone;
					LG_ComputerTerminal terminal = terminalsSpawnedInZone[Builder.SessionSeedRandom.Range(0, terminalsSpawnedInZone.Count, "C1.Placement.CodeZone.Terminal")];
					ParsedCodeZones.Add(new C1ParsedPlacement(codePlacement, terminal));
				}
				i++;
			}
			ParsedUploadZones = new List<C1ParsedPlacement>();
			// Same selection as for the code groups: an unresolved layer, zone or terminal list
			// skips the group without adding to ParsedUploadZones.
			for (int i2 = 0; UploadInOtherZone && i2 < UploadZones.Count; i2++)
			{
				List<C1Placement> uploadGroup = UploadZones[i2];
				int index = Builder.SessionSeedRandom.Range(0, uploadGroup.Count, "C1.Placement.UploadZone");
				C1Placement uploadPlacement = uploadGroup[index];
				if (Builder.CurrentFloor.TryGetLayer(uploadPlacement.Layer, out LG_Layer layer))
				{
					if (layer.m_zonesByLocalIndex.TryGetValue(uploadPlacement.ZoneIndex, out LG_Zone zone) && zone.TerminalsSpawnedInZone.Count > 0)
					{
						Il2CppSystem.Collections.Generic.List<LG_ComputerTerminal> terminalsSpawnedInZone = zone.TerminalsSpawnedInZone;
						LG_ComputerTerminal terminal = terminalsSpawnedInZone[Builder.SessionSeedRandom.Range(0, terminalsSpawnedInZone.Count, "C1.Placement.UploadZone.Terminal")];
						ParsedUploadZones.Add(new C1ParsedPlacement(uploadPlacement, terminal));
					}
				}
			}
			ParsedManagementZones = new List<C1ParsedPlacement>();
			int i3 = 0;
			// Management groups are resolved only when ManageInOtherZone is true; Setup makes
			// nothing for them.
			while (ManageInOtherZone && i3 < ManagementZones.Count)
			{
				List<C1Placement> managementGroup = ManagementZones[i3];
				int index = Builder.SessionSeedRandom.Range(0, managementGroup.Count, "C1.Placement.ManagementZone");
				C1Placement managementPlacement = managementGroup[index];
				if (Builder.CurrentFloor.TryGetLayer(managementPlacement.Layer, out LG_Layer layer) && layer.m_zonesByLocalIndex.TryGetValue(managementPlacement.ZoneIndex, out LG_Zone zone) && zone.TerminalsSpawnedInZone.Count > 0)
				{
					Il2CppSystem.Collections.Generic.List<LG_ComputerTerminal> terminalsSpawnedInZone = zone.TerminalsSpawnedInZone;
					LG_ComputerTerminal terminal = terminalsSpawnedInZone[Builder.SessionSeedRandom.Range(0, terminalsSpawnedInZone.Count, "C1.Placement.ManagementZone.Terminal")];
					ParsedManagementZones.Add(new C1ParsedPlacement(managementPlacement, terminal));
				}
				i3++;
			}
		}

		/// <summary>
		/// Clears the lists in place instead of discarding them; any list that Setup or OnBuildDone
		/// has not yet created is null here and throws.
		/// </summary>
		public void Destroy()
		{
			ips.Clear();
			codes.Clear();
			ParsedCodeZones.Clear();
			ParsedManagementZones.Clear();
			ParsedUploadZones.Clear();
		}
	}

	/// <summary>
	/// Unset fields default to local zone Zone_0 in the main layer.
	/// </summary>
	public class C1Placement
	{
		public eLocalZoneIndex ZoneIndex { get; set; }
		public LG_LayerType Layer { get; set; }

		public C1Placement()
		{
			ZoneIndex = eLocalZoneIndex.Zone_0;
			Layer = LG_LayerType.MainLayer;
		}
	}

	public class C1WaveData 
	{
		public C1WaveData()
		{
		}
	}
}
