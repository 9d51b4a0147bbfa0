/*
 * Pairs two read-only integer indices, a logical and a visual class name index, fixed at
 * construction; the parameterless constructor leaves both at zero.
 */
namespace Capture.WPF3
{
    public class ClassNameIndices
    { 
        public readonly int LogicalClassNameIndex;
        public readonly int VisualClassNameIndex;

        public ClassNameIndices()
        { 
        }

        public ClassNameIndices(int logicalClassNameIndex, int visualClassNameIndex)
        { 
            LogicalClassNameIndex = logicalClassNameIndex;
            VisualClassNameIndex = visualClassNameIndex;
        }
    }
}
