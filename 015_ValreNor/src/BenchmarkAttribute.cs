/*
 * Marker attribute with no members, allowed at most once per method.
 */
using System;

namespace ValreNor
	{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class BenchmarkAttribute : Attribute
        {

        }
    }
