/*
 * Base component for intro screens: subclasses override IsDone and BaseSetup, and Setup runs
 * BaseSetup at most once until Start clears the flag.
 */
using System;
using UnityEngine;

namespace Fendavex.RundownExperiment.UI
{
    internal class UI_IntroBase : MonoBehaviour
    {
        public UI_IntroBase(IntPtr value) : base(value) { }

        public bool ShowForFirstTimeOnly {
            get => m_firstShow;
            set => m_firstShow = value;
        }

        /// <summary>
        /// Throws unless overridden, so every subclass must supply its own completion check.
        /// </summary>
        public virtual bool IsDone() => throw new NotImplementedException($"Abstract: Not implemented");

        private void Start()
        {
            m_isSetup = false;
        }

        public void Setup()
        {
            if (!m_isSetup)
            {
                BaseSetup();
                m_isSetup = true;
            }
        }

        protected virtual void BaseSetup()
        {
        }

        private bool m_firstShow;
        private bool m_isSetup;
    }
}
