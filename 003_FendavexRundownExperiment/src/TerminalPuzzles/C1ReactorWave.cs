/*
 * One enemy wave that a reactor round can spawn. Spawn starts a single coroutine that, on the
 * master only, waits the delay and triggers a survival wave through Mastermind. The wave keeps
 * running until MaxSpawnTime passes, Stop is called or the level session ends; the coroutine then
 * stops the event, clears its state and raises OnWaveFinishedSpawning. The active flag and the
 * stored enumerator together stop a second Spawn from starting while one is running.
 */
using System;
using System.Collections;
using AIGraph;
using GameData;
using LevelGeneration;
using Mastermind;
using Newtonsoft.Json;
using SNetwork;
using UnityEngine;


namespace Fendavex.RundownExperiment.TerminalPuzzles
{
	public class C1ReactorWave
	{
		private uint m_wavePopulationID;
		private uint m_waveSpawnSettingsID;
		private float m_delay;
		private float m_maxSpawnTime;

		public event Action OnWaveFinishedSpawning;

		[JsonIgnore]
		private ushort eventID;
		[JsonIgnore]
		private bool active;
        [JsonIgnore]
        private IEnumerator spawnEnumerator;

		public C1ReactorWave(uint wavePopulationID, uint waveSpawnSettingsID)
		{
			m_wavePopulationID = wavePopulationID;
			m_waveSpawnSettingsID = waveSpawnSettingsID;
		}

		public float Delay { get => m_delay; set => m_delay = value; }
		public float MaxSpawnTime { get => m_maxSpawnTime; set => m_maxSpawnTime = value; }

		public uint WavePopulationID { get => m_wavePopulationID; set => m_wavePopulationID = value; }
		public uint WaveSpawnSettingsID { get => m_waveSpawnSettingsID; set => m_waveSpawnSettingsID = value; }

		public SurvivalWavePopulationDataBlock WavePopulation => GameDataBlockBase<SurvivalWavePopulationDataBlock>.GetBlock(m_wavePopulationID);
		public SurvivalWaveSettingsDataBlock WaveSettings => GameDataBlockBase<SurvivalWaveSettingsDataBlock>.GetBlock(m_waveSpawnSettingsID);
		public bool Active => active;

        private IEnumerator GetSpawnEnumerator(AIG_CourseNode node)
        {
			// Non-master clients only clear the enumerator after a frame and never raise the
			// finished event.
			if (!this.active && SNet.IsMaster)
			{
				this.active = true;
				yield return new WaitForSeconds(this.m_delay);
				if (Mastermind.Current.TriggerSurvivalWave(node, m_waveSpawnSettingsID, m_wavePopulationID, ref this.eventID, SurvivalWaveSpawnType.InWave, 0f, true, false, default))
				{
                    var startTime = Clock.Time;
                    // Zero or below means no time cap, e.g. -1 runs until Stop or the session
                    // ends, while 30 stops the wave 30 seconds after the trigger.
                    while ((m_maxSpawnTime <= 0f || Clock.Time < startTime + m_maxSpawnTime) && this.active && GameInfo.CurrentState.HasFlag(eStateFlag.InLevelSessionActive))
						yield return null;

                    this.active = false;
                    this.spawnEnumerator = null;

                    MastermindEvent mastermindEvent = null;
                    if (Mastermind.Current.TryGetEvent(eventID, ref mastermindEvent))
                        mastermindEvent.StopEvent();

                    eventID = 0;
                    // Also raised when the trigger fails, so listeners see an end either way.
                    OnWaveFinishedSpawning?.Invoke();
                }
				else
				{
                    this.active = false;
                    this.spawnEnumerator = null;
                    eventID = 0;
                    OnWaveFinishedSpawning?.Invoke();
                }
			}
			else
			{
				yield return null;
				this.spawnEnumerator = null;
				eventID = 0;
			}
		}

		public void Spawn(AIG_CourseNode node)
		{
			if (!active && spawnEnumerator == null)
			{
				spawnEnumerator = GetSpawnEnumerator(node);
				Utils.CoroutineHandler.Add(spawnEnumerator);
			}
		}

		/// <summary>
		/// Only clears the flag; the coroutine sees it on its next frame and stops the event. If
		/// Stop is called during the delay, the wave is still triggered but then stopped at once.
		/// </summary>
		public void Stop()
		{
			active = false;
		}
    }
}
