// Stand-in for the Valmebex helper library: the version attribute the browser's forms carry.
using System;

namespace Valmebex.Helpers.Attributes
{
    /// <summary>
    /// Names a versioned object of the program, its version and its kind.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class VersionAttribute : Attribute
    {
        public string Object { get; set; }
        public string Version { get; set; }
        public Type Type { get; set; }
    }
}
