/*
 * Gives byte processors a common frame. ProcessData checks that the buffer is non-null and
 * non-empty, calls OnProcessDataRequest, hands the bytes to the subclass's DoProcessData, then
 * calls OnProcessDataCompleted, which by default raises DataProcessChange. Push and the
 * object-typed IDataTarget entry both lead into that same path. A single lock object, also exposed
 * to subclasses as LockObject, guards the Parent and IsStreaming state.
 */
using System;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Evaluation.Data
{
    public abstract class ByteProcessorBase : IByteProcessor<object>
    {
        private readonly object lockObj = new object();
        private bool isStreaming;
        private object parent;

        object IByteProcessor<object>.Parent
        {
            get
            {
                lock (LockObject)
                {
                    return parent;
                }
            }
            set
            {
                lock (LockObject)
                {
                    parent = value;
                }
            }
        }

        /// <summary>
        /// Only a change from true to false calls OnStreamingStopped, and that call runs while the
        /// lock is held. Setting the current value again does nothing.
        /// </summary>
        public virtual bool IsStreaming
        {
            get
            {
                lock (lockObj)
                {
                    return isStreaming;
                }
            }
            set
            {
                lock(lockObj)
                {
                    if (isStreaming != value)
                    {
                        isStreaming = value;

                        if (!isStreaming)
                        {
                            OnStreamingStopped();
                        }
                    }
                }

            }
        }

        public event EventHandler<DataChangeEventArgs> DataProcessChange;

        public void Push(byte[] data)
        {
            ProcessData(data);
        }

        void IDataTarget.ProcessData(object data)
        {
            data.AssertNotNull("data");
            // An argument that is not a byte[] fails here with InvalidCastException.
            ProcessData((byte[])data);
        }

        public void ProcessData(byte[] data)
        {
            data.AssertNotNull("data");
            // An empty array is rejected as well as null, so DoProcessData never sees zero bytes.
            ExceptionHelpers.AssertParameterGreaterThan(data.Length, 0, "data.Length");

            OnProcessDataRequest();

            DoProcessData(data);

            OnProcessDataCompleted();
        }

        protected abstract void DoProcessData(byte[] data);

        protected object LockObject => lockObj;

        protected virtual void OnProcessDataRequest()
        {
        }

        protected virtual void OnProcessDataCompleted()
        {
            new DataChangeEventArgs().Raise(this, ref DataProcessChange);
        }

        protected virtual void OnStreamingStopped()
        {
        }
    }
}
