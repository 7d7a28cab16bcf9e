/*
 * Internal support types: a client factory that refuses to create anything, and a platform built
 * on it that needs no boards. PlatformBuilder uses that platform only to ask a connected server
 * for its identity. Also a reflection helper that assigns one error handler to every FeatureSet
 * field of an object.
 */
using System;
using System.Reflection;
using DortaTor.Peitho;

namespace DortaTor.EvalClient.Internals
{
    internal sealed class EmptyClientFactory<T> : IClientFactory<T>
    {
        public T GetById(string id, ExecutionContextBase executionContext)
        {
            throw new NotSupportedException("EmptyClientFactory does not support creating any client instances.");
        }

        public void Release(T instance)
        {
        }
    }

    internal sealed class HelperPlatform : BasePlatform
    {
        public HelperPlatform(ExecutionContextBase executionContext)
            : base(executionContext, new EmptyClientFactory<BaseBoard>())
        { }
    }

    internal static class Helpers
    {
        public static void SetErrorHandlerForAllFeatures(object obj, IErrorHandler errorHandler)
        {
            foreach (FieldInfo field in obj.GetType().GetFields()) {
                // Only fields whose direct base type is FeatureSet match. A type deriving from
                // FeatureSet through an intermediate class is skipped.
                if (field.FieldType.BaseType == typeof(FeatureSet)) {
                    (field.GetValue(obj) as FeatureSet).ErrorHandler = errorHandler;
                }
            }
        }
    }
}
