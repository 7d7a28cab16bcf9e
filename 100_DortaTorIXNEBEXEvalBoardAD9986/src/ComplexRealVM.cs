/*
 * Pairs an enable flag with a ComplexReal selection, both as public get/set properties.
 */
using DortaTor.IXNEBEX.EvalBoard.AD9986;
using DortaTor.IXNEBEX.EvalBoard.AD9986.Enumerations;

namespace DortaTor.IXNEBEX.EvalBoard.AD9986
{
    public class ComplexRealVM
    {
        public bool Enable { get; set; }
        public ComplexReal RCSelect { get; set; }
    }

}
