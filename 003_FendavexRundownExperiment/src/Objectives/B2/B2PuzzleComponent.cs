/*
 * Unity behaviour that calls Component_Update on its B2TerminalPuzzle every frame; only the first
 * Setup call binds a puzzle, and Update does nothing until one is bound.
 */
using System;
using UnityEngine;

namespace Fendavex.RundownExperiment.Objectives.B2
{
    public class B2PuzzleComponent : MonoBehaviour
    {
        public B2PuzzleComponent(IntPtr value) : base(value) { }

        private B2TerminalPuzzle m_puzzle;
        private bool m_isSetup;

        public void Setup(B2TerminalPuzzle puzzle)
        {
            if (!m_isSetup)
            {
                m_puzzle = puzzle;
                m_isSetup = true;
            }
        }

        private void Update()
        {
            if (m_isSetup)
            {
                m_puzzle.Component_Update();
            }
        }
    }
}
