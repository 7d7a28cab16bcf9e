/*
 * Test doubles for the IIO controller finder tests. The board repository holds nothing and throws
 * on every lookup. The USB notifier only records which device classes are registered. The factory
 * builds services through their parameterless constructor. The trace listener collects written
 * lines under a lock, so a test thread can read them while other threads write.
 */
using System;
using System.Collections.Generic;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Tests;

namespace Hardware.IIOSupport.Tests
{
    /// <summary>
    /// A board repository with no boards installed.
    /// </summary>
    internal sealed class EmptyRepository : IEvalComponentRepository
    {
        /// <summary>
        /// A fresh empty array is returned on each read, so enumerating it yields nothing.
        /// </summary>
        public IEnumerable<IComponentInfo> ComponentInfoCollection => new IComponentInfo[0];

        public IEvalComponentLoader GetComponent(string componentId) => throw new KeyNotFoundException(componentId);
    }

    internal sealed class RecordingUsbNotifier : IUsbAttachmentNotifier
    {
        public List<Guid> Registered { get; } = new List<Guid>();

        /// <summary>
        /// Only the device class is kept and the handler is dropped, so no attachment event is ever
        /// raised; a class registered twice is listed twice.
        /// </summary>
        public void Register(Guid deviceClass, UsbAttachmentEvent handler) => this.Registered.Add(deviceClass);

        /// <summary>
        /// List.Remove drops only the first matching entry, so a class registered twice stays
        /// listed once.
        /// </summary>
        public void Deregister(Guid deviceClass, UsbAttachmentEvent handler) => this.Registered.Remove(deviceClass);
    }

    internal sealed class NoFactory : IGenericFactory
    {
        /// <summary>
        /// Activator.CreateInstance needs a public parameterless constructor on TService and throws
        /// otherwise, for example for an interface.
        /// </summary>
        public TService Create<TService>() => (TService)Activator.CreateInstance(typeof(TService));

        public TService GetById<TService>(string id) => throw new KeyNotFoundException(id);

        public void Release<TService>(TService instance)
        {
        }
    }

    /// <summary>
    /// Keeps the trace lines that the code writes while a test runs.
    /// </summary>
    internal sealed class TraceLines : System.Diagnostics.TraceListener
    {
        private readonly List<string> lines = new List<string>();

        public string[] Lines
        {
            get
            {
                lock (this.lines)
                {
                    // The copy is taken under the lock, so callers get a snapshot that later
                    // writes do not change.
                    return this.lines.ToArray();
                }
            }
        }

        /// <summary>
        /// Write is routed to WriteLine, so each fragment becomes its own entry and a message
        /// written in pieces is not joined.
        /// </summary>
        public override void Write(string message) => this.WriteLine(message);

        public override void WriteLine(string message)
        {
            lock (this.lines)
            {
                this.lines.Add(message);
            }
        }
    }
}
