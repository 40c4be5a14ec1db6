// Stand-in for the IKVM runtime types that the IKVM-converted 003_TLS calls: the attributes IKVM puts on converted
// methods (Java line numbers, declared Java exceptions). Nothing reads them; they only have to compile.
namespace IKVM.Attributes
{
    using System;

    /// <summary>
    /// The Java line-number table of a converted method, packed (byte[]) or as a single line (ushort).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed class LineNumberTableAttribute : Attribute
    {
        public LineNumberTableAttribute(byte[] table)
        {
        }

        public LineNumberTableAttribute(ushort line)
        {
        }
    }

    /// <summary>
    /// The Java exceptions a converted method declares (its throws clause), by class name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed class ThrowsAttribute : Attribute
    {
        public ThrowsAttribute(params string[] classes)
        {
        }
    }
}

namespace IKVM.Runtime
{
    // Imported by 003 and not otherwise used: the namespace has only to exist.
    internal static class Placeholder
    {
    }
}
