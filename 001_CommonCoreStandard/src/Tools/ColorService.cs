/*
 * Picks an avatar colour at random from a fixed list of seven hex strings, using one shared Random
 * for every call.
 */
using System;
using System.Collections.Generic;

namespace Common.CoreStandard.Tools
{
    public class ColorService
    {
        private static readonly List<string> _сolors = new List<string>()
        {
            "#80D066",
            "#ECD074",
            "#73CDD0",
            "#E57979",
            "#FBA76F",
            "#6FB1E4",
            "#F98BAE"
        };

        private static readonly Random _randomizer = new Random();

        public static string ChooseAvatarColor() => 
           _сolors[_randomizer.Next(_сolors.Count)];
    }
}
