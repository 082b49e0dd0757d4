// Stand-in for the game's enemies (Enemies, GameData): enemy agents with their data, damage, locomotion state and
// sound, and their detection of noises.
using Agents;
using AIGraph;
using GameData;
using UnityEngine;

namespace GameData
{
    public class EnemyDataBlock : GameDataBlockBase<EnemyDataBlock> { }
}

namespace Enemies
{
    public enum ES_StateEnum
    {
        None,
        Scream
    }

    public class EnemyAI : MonoBehaviour { }

    public class EnemyLocomotion : MonoBehaviour
    {
        public ES_StateEnum CurrentStateEnum;
    }

    public class EnemyAgent : Agent
    {
        public EnemyDataBlock EnemyData = new();
        public Dam_EnemyDamageBase Damage;
        public EnemyAI AI;
        public EnemyLocomotion Locomotion;
        public bool IsScout;
        public AIG_CourseNode CourseNode;
        public CellSoundPlayer Sound = new();

        public EnemyAgent() => Type = AgentType.Enemy;

        private void Awake()
        {
            Damage = gameObject.AddComponent<Dam_EnemyDamageBase>();
            Damage.Owner = this;
            AI = gameObject.AddComponent<EnemyAI>();
            Locomotion = gameObject.AddComponent<EnemyLocomotion>();
        }

        public void TryPostSound(uint eventID) => Sound.Post(eventID);
    }

    public class AgentTarget
    {
        public Agent m_agent;
        public float m_distance;
        public Vector3 m_position;
        public bool m_noiseDetectWindowOpen;
        public float m_noiseDetectWindowEdgeReq;
        public Vector3 m_noiseDetectWindowPosition;
        public float m_noiseDetectWindowTimeTotal;
        public Agent.NoiseType m_noiseDetectWindow_NoiseType;
    }

    /// <summary>
    /// How much an enemy hears a target's noise; the game's own rule (the noise value from the distance) is not
    /// in the stand-in: it gives the detection value it holds.
    /// </summary>
    public class EnemyDetection : MonoBehaviour
    {
        public float m_noiseDetectionValue;

        public float DetectOnNoiseDistance_Conditional_AnimatedWindow(AgentTarget agentTarget, float delta, out float output)
        {
            output = m_noiseDetectionValue;
            return output;
        }
    }
}
