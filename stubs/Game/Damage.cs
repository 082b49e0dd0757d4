// Stand-in for the game's damage (global namespace, SNetwork's packed values): the packets that carry damage and
// health, the damage components of players and enemies, and what can be damaged. Packets are recorded when sent
// (the stand-in has no other peer to apply them).
using System.Collections.Generic;
using Agents;
using Enemies;
using Player;
using SNetwork;
using UnityEngine;

namespace SNetwork
{
    /// <summary>
    /// A value packed relative to a maximum, kept as the float here.
    /// </summary>
    public struct UFloat16
    {
        public float internalValue;

        public void Set(float value, float max) => internalValue = value;

        public float Get(float max) => internalValue;
    }

    public struct SFloat16
    {
        public float internalValue;
    }

    public struct LowResVector3
    {
        public Vector3 Value;

        public void Set(Vector3 value, float max) => Value = value;
    }

    public struct LowResVector3_Normalized
    {
        public Vector3 Value;
    }

    public struct pAgent
    {
        public Agent m_agent;

        public void Set(Agent agent) => m_agent = agent;
    }

    /// <summary>
    /// A game packet of T: what was sent is recorded.
    /// </summary>
    public class SNet_Packet<T> : SNet_Packet where T : struct
    {
        public readonly List<T> m_sent = new();

        public void Send(T data, SNet_ChannelType type, SNet_Player player = null) => m_sent.Add(data);
    }
}

public struct pBulletDamageData
{
    public UFloat16 damage;
    public UFloat16 staggerMulti;
    public pAgent source;
    public LowResVector3 localPosition;
    public LowResVector3_Normalized direction;
    public byte limbID;
}

public struct pSetHealthData
{
    public SFloat16 health;
}

public enum pInfectionMode
{
    Add,
    Set
}

public enum pInfectionEffect
{
    None,
    FogDamage
}

public struct pInfection
{
    public float amount;
    public pInfectionMode mode;
    public pInfectionEffect effect;
}

/// <summary>
/// Something that takes damage; a limb passes it on to its base.
/// </summary>
public class IDamageable : MonoBehaviour
{
    public uint TempSearchID;

    public virtual IDamageable GetBaseDamagable() => this;

    public virtual Agent GetBaseAgent() => GetComponentInParent<Agent>();

    public virtual void BulletDamage(float dam, Agent sourceAgent, Vector3 position, Vector3 direction, Vector3 normal, bool allowDirectionalBonus, float staggerMulti, float precisionMulti) { }
}

public class ColliderMaterial : MonoBehaviour
{
    public int MaterialId;

    public IDamageable Damageable;
}

public class Dam_EnemyDamageBase : IDamageable
{
    public EnemyAgent Owner;
    public float HealthMax = 100f;
    public float Health = 100f;
    public SNet_Packet<pBulletDamageData> m_bulletDamagePacket = new();

    public override Agent GetBaseAgent() => Owner;

    // The master applies damage itself and sends it on; a client sends it to the master.
    public bool SendPacket() => true;

    public bool SendLocally() => SNet.IsMaster;

    public void ReceiveBulletDamage(pBulletDamageData data) => TakeDamage(data.damage.Get(HealthMax));

    public override void BulletDamage(float dam, Agent sourceAgent, Vector3 position, Vector3 direction, Vector3 normal, bool allowDirectionalBonus, float staggerMulti, float precisionMulti) => TakeDamage(dam);

    public void InstantDead(bool sync) => TakeDamage(Health);

    public void ExplosionDamage(float dam, Vector3 sourcePos, Vector3 force) => TakeDamage(dam);

    private void TakeDamage(float damage)
    {
        Health -= damage;
        if (Health <= 0f)
        {
            Health = 0f;
            Owner.Alive = false;
        }
    }
}

public class Dam_EnemyDamageLimb : IDamageable
{
    public int m_limbID;

    public Dam_EnemyDamageBase m_base;

    public override IDamageable GetBaseDamagable() => m_base;

    public override Agent GetBaseAgent() => m_base.Owner;

    public override void BulletDamage(float dam, Agent sourceAgent, Vector3 position, Vector3 direction, Vector3 normal, bool allowDirectionalBonus, float staggerMulti, float precisionMulti) => m_base.BulletDamage(dam, sourceAgent, position, direction, normal, allowDirectionalBonus, staggerMulti, precisionMulti);
}

public class Dam_PlayerDamageBase : IDamageable
{
    public PlayerAgent Owner;
    public float HealthMax = 25f;
    public float Health = 25f;
    public float Infection;

    public override Agent GetBaseAgent() => Owner;

    public void ModifyInfection(pInfection data, bool sync, bool updatePageMap) => Infection = Mathf.Clamp01(data.mode == pInfectionMode.Add ? Infection + data.amount : data.amount);

    public void NoAirDamage(float dam) => TakeDamage(dam);

    public void ExplosionDamage(float dam, Vector3 sourcePos, Vector3 force) => TakeDamage(dam);

    public override void BulletDamage(float dam, Agent sourceAgent, Vector3 position, Vector3 direction, Vector3 normal, bool allowDirectionalBonus, float staggerMulti, float precisionMulti) => TakeDamage(dam);

    public void OnRevive(pSetHealthData data)
    {
        Health = data.health.internalValue;
        Owner.Alive = true;
    }

    public void AddHealth(float health) => Health = Mathf.Min(HealthMax, Health + health);

    private void TakeDamage(float damage)
    {
        Health -= damage;
        if (Health <= 0f)
        {
            Health = 0f;
            Owner.Alive = false;
        }
    }
}
