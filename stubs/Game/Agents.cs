// Stand-in for the game's agents (Agents): the base of players and enemies, with its id, position, health state
// and noise.
using System;
using UnityEngine;

namespace Agents
{
    public enum AgentType
    {
        Player,
        Enemy
    }

    public class Agent : MonoBehaviour
    {
        public enum NoiseType
        {
            None,
            Walk,
            Run,
            Weapon
        }

        private static ushort lastGlobalID;

        public Agent() => GlobalID = ++lastGlobalID;

        public Agent(IntPtr pointer) : base(pointer) => GlobalID = ++lastGlobalID;

        public ushort GlobalID;

        public AgentType Type;

        public bool Alive = true;

        public Vector3 Position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public Vector3 EyePosition => Position + Vector3.up * 1.6f;

        public virtual NoiseType Noise { get; set; }
    }
}
