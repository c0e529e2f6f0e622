/*
 * Shared DateTime default, parsed once at type initialization from a fixed string in the current
 * culture.
 */
using System;

namespace Container
{
    public class DefaultDateTime
    {
        public static DateTime Value = DateTime.Parse("01/01/2000");
    }
}
