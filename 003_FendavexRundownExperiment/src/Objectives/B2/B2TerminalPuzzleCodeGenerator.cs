/*
 * Builds codes from the level's session-seeded random source, with every draw using the same named
 * stream. GenerateCode joins four five-character segments with hyphens, giving 23 characters in
 * all.
 */
using LevelGeneration;
using System;

namespace Fendavex.RundownExperiment.Objectives.B2
{
    public static class B2TerminalPuzzleCodeGenerator
    {
        /// <summary>
        /// Holds 32 symbols of lowercase letters and digits; b, i, s and 0 are left out.
        /// </summary>
        private static char[] validCodeChars = {
            'a', 'c', 'd', 'e', 'f', 'g', 'h', 'j', 'k', 'l', 'm', 'n', 'o', 'p', 'q', 'r', 't', 'u', 'v', 'w', 'x', 'y', 'z', '1', '2', '3',
            '4', '5', '6', '7', '8', '9'
        };

        private const int CODE_SEGMENT_LENGTH = 5;
        private const int CODE_SEGMENT_COUNT = 4;
        private const string CODE_SEGMENT_SEPERATOR = "-";

        private static char GenerateRandomCodeChar()
        {
            return validCodeChars[LevelGeneration.Builder.SessionSeedRandom.Range(0, validCodeChars.Length, "RundownExperiment.TerminalPuzzles.B2.Code")];
        }

        public static string GenerateRandomCodeSegment()
        {
            string segment = "";
            for (int i = 0; i < CODE_SEGMENT_LENGTH; i++)
            {
                segment += GenerateRandomCodeChar();
            }
            return segment;
        }

        public static string GenerateCode()
        {
            string code = "";
            for (int i = 0; i < CODE_SEGMENT_COUNT; i++)
            {
                // The separator goes only before segments 2 to 4, so the code has no leading or
                // trailing hyphen.
                if(i > 0) code += CODE_SEGMENT_SEPERATOR;
                code += GenerateRandomCodeSegment();
            }
            return code;
        }
    }
}
