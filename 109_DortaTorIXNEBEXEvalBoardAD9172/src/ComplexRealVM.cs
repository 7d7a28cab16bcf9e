/*
 * Pairs an enable flag with a ComplexReal selection for binding.
 */
namespace DortaTor.IXNEBEX.EvalBoard.AD9172
{
    public class ComplexRealVM 
    {
        public bool Enable { get; set; }
        public ComplexReal RCSelect { get; set; }
    }
}
