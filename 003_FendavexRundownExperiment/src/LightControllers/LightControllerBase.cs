using LevelGeneration;
using System.Collections.Generic;
using UnhollowerBaseLib;
using UnityEngine;

namespace Fendavex.RundownExperiment.LightControllers
{
    /// <summary>
    /// This class is the de-facto class for "Rundown Experiment Specific Properties" in terms of physical light.
    /// Utilised because I am too lazy to work on the different lights																
    /// </summary>
    public class LightControllerBase : MonoBehaviour
    {
        public const uint LIGHTS_OFF = 1479064690U;
        /// <summary>
        /// This single static list is shared by all controller types. It persists until ClearList
        /// is called, so it must be cleared between levels or it grows with stale entries.
        /// </summary>
        protected static List<LightControllerBase> controllers = new List<LightControllerBase>();

        protected LG_Light light;
        protected LG_LightAnimator animator;

        public static CellSoundPlayer m_sound;

        public LightControllerBase(System.IntPtr value) : base(value)
        {
        }

        /// <summary>
        /// Called on creation of this light. Don't relay on this, you can most likely use the .Setup() function.
        /// </summary>
        public virtual void OnCreate()
        {
            light = GetComponent<LG_Light>();
            animator = GetComponent<LG_LightAnimator>();
        }

        /// <summary>
        /// Called on level setup. You can likely use this safely.
        /// </summary>
        public virtual void Setup()
        {

        }

        #region Static Methods
        /// <summary>
        /// Adds a T controller to every LG_Light in the scene. OnCreate runs right after
        /// AddComponent, before Setup.
        /// </summary>
        public static void InitializeList<T>() where T : LightControllerBase
        {
            var lights = FindObjectsOfType<LG_Light>();
            for (int i = 0; i < lights.Length; i++)
            {
                var controller = lights[i].gameObject.AddComponent<T>();
                controller.OnCreate();
                controllers.Add(controller);
            }

            // The shared sound player is replaced on each call.
            m_sound = new CellSoundPlayer();
        }

        public static void InvokeSetup()
        {
            for (int i = 0; i < controllers.Count; i++)
            {
                controllers[i].Setup();
            }
        }

        /// <summary>
        /// Filters the shared list down to controllers of type T, including subclasses.
        /// </summary>
        public static List<T> GetControllers<T>() where T : LightControllerBase
        {
            var list = new List<T>();
            for (int i = 0; i < controllers.Count; i++)
            {
                var controller = controllers[i];
                if (controller is T match)
                    list.Add(match);
            }

            return list;
        }

        public static void ClearList()
        {
            controllers.Clear();
        }
        #endregion
    }
}
