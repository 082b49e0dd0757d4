/*
 * Pairs a C1Placement with the LG_ComputerTerminal it belongs to; both are set once in the
 * constructor and only read afterward.
 */
using LevelGeneration;
using UnityEngine;

namespace Fendavex.RundownExperiment.CustomObjectives.C1 {
    public class C1ParsedPlacement {
		private C1Placement m_placement;
		private LG_ComputerTerminal m_terminal;

		public C1Placement Placement => m_placement;

		public LG_ComputerTerminal Terminal => m_terminal;

		public C1ParsedPlacement(C1Placement placement, LG_ComputerTerminal terminal) {
			m_placement = placement;
			m_terminal = terminal;
		}
	}
}
