/*
 * Abstract base; OnInject receives the first-person syringe being injected.
 */
using UnityEngine;

namespace Fendavex.CustomSyringes;

public abstract class CustomSyringe
{
    public abstract void OnInject(SyringeFirstPerson syringe);
}
