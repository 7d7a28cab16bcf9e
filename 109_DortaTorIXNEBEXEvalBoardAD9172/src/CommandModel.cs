/*
 * Holds a command string with up to three untyped parameter values, Paramater0 to Paramater2.
 */
using System;

namespace DortaTor.IXNEBEX.EvalBoard.AD9172
{
    internal class CommandModel
    {
        public string Command { get; set; } 
        public Object Paramater0 { get; set; } 
        public Object Paramater1 { get; set; } 
        public Object Paramater2 { get; set; } 
    }
}
