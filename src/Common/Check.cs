/*
 * Guard helper that throws ArgumentException with the given message when a reference argument is
 * null. Value types cannot be passed because T is constrained to class.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Telrevia.CRM.Plugins.Common
{
    [DebuggerStepThrough]
    [ExcludeFromCodeCoverage]
    public static class Check
    {
        public static void ForNullReference<T>(T obj, string message) where T : class
        {
            if (obj == null)
            {
                throw new ArgumentException(message);
            }
        }
    }
}
