using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Interfaces;
using DortaTor.Csa.Transactions;
using System;
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.Devices.Interfaces
{
    /// <summary>
    /// Defines a collection of device sequences
    /// </summary>
    public interface IDeviceSequenceCollection : IEnumerable<DeviceSequenceTransaction>
    {
        /// <summary>
        /// Event raised when a requested sequence has finished
        /// </summary>
        event EventHandler<TransactionEventArgs> SequenceFinished;


        /// <summary>
        /// Event raised when a requested sequence has an error
        /// </summary>
        event EventHandler<TransactionEventArgs> SequenceError;

        /// <summary>
        /// Attempts to retrieve a specified sequence
        /// </summary>
        /// <param name="name"></param>
        /// <param name="sequence"></param>
        /// <returns></returns>
        bool TryGetSequence(string name, out DeviceSequenceTransaction sequence);


        /// <summary>
        /// Attempts to retrieve a specified sequence
        /// </summary>
        /// <param name="sequenceId"></param>
        /// <param name="sequence"></param>
        /// <returns></returns>
        bool TryGetSequence(DeviceSequenceId sequenceId, out DeviceSequenceTransaction sequence);

        /// <summary>
        /// Determines if the given sequence is supported by this device.
        /// </summary>
        /// <param name="sequenceId"></param>
        /// <returns></returns>
        bool IsSupported(DeviceSequenceId sequenceId);

        /// <summary>
        /// Determines if the given sequence name is supported by this device.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        bool IsSupported(string name);
    }
}
