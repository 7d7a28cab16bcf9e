/*
 * Serializable exception arguments holding one sample index, fixed when the object is constructed.
 */
using System;

using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Evaluation.Exceptions {
    [Serializable]
    public class ConvertSamplesExceptionArgs : ExceptionArgs {
        public ConvertSamplesExceptionArgs(int index) {
            SampleIndex = index;
        }

        public int SampleIndex {
            get;
            // Only the constructor sets this, and it stores any int unchanged, including
            // negatives.
            private set;
        }
    }
}
