/*
 * Holds one shared Random instance that enemy and spawner code draw their values from.
 */
using System;

namespace Utils
{
    public class RandomGenerator
    {
        public static Random Rand = new Random();
    }
}
