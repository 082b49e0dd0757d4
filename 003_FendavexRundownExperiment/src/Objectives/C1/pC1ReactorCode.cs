/*
 * Stores a code of up to seven characters as seven char fields and rebuilds the string on read.
 */
using UnityEngine;

namespace Fendavex.RundownExperiment.Objectives.C1
{
    public struct pC1ReactorCode
    {
        private char first, second, third, fourth, fifth, sixth, seventh;
        /// <summary>
        /// Setting keeps only the first seven characters and fills missing positions with '\0', and
        /// reading skips '\0'. For example, "alpha" reads back unchanged, a nine-letter word
        /// returns its first seven letters, and null reads back as an empty string.
        /// </summary>
        public string Code
        {
            get => GetOrEmpty(first) + GetOrEmpty(second) + GetOrEmpty(third) + GetOrEmpty(fourth) + GetOrEmpty(fifth) + GetOrEmpty(sixth) + GetOrEmpty(seventh);
            set
            {
                first = GetCharOrEmpty(value, 0);
                second = GetCharOrEmpty(value, 1);
                third = GetCharOrEmpty(value, 2);
                fourth = GetCharOrEmpty(value, 3);
                fifth = GetCharOrEmpty(value, 4);
                sixth = GetCharOrEmpty(value, 5);
                seventh = GetCharOrEmpty(value, 6);
            }
        }

        static char GetCharOrEmpty(string str, int charIndex)
        {
            if (str == null || charIndex < 0 || charIndex >= str.Length)
                return '\0';
            return str[charIndex];
        }

        static string GetOrEmpty(char character)
        {
            return character == 0 ? "" : character.ToString() ?? "";
        }
    }
}
