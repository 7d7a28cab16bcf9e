/*
 * Declares the two sort directions, ascending and descending, as an enum.
 */
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Control {
    public enum OrderByOption {
        Ascending,
        Descending
    }
}
