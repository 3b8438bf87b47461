// Stand-in for the outside SDK's Privobex.IO FileCreationOptions flags (the files spell the
// overwrite flag both Overwrite and OverwriteFiles; both are the same bit).
using System;

namespace Privobex.IO
{
    [Flags]
    public enum FileCreationOptions
    {
        None = 0,
        Overwrite = 1,
        OverwriteFiles = Overwrite
    }
}
