/*
 * Declares an enum with explicit, non-contiguous values and an event delegate.
 */
using System;

namespace PersonRegist
{
    public enum ASM
    {
        ASM970 = 0,
        ASM200 = 1,
        ASM300 = 2,
        ASM999 = 9
    }

    public delegate void GetPersonListDone(object sender, EventArgs e);
}
