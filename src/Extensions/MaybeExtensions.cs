/*
 * Null-propagating helpers for chaining. Each one returns a null or default result instead of
 * calling the delegate when the receiver is null.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Telrevia.CRM.Plugins.Extensions
{
    [ExcludeFromCodeCoverage]
    public static class MaybeExtensions
    {
        public static TResult With<TInput, TResult>(this TInput self, Func<TInput, TResult> evaluator)
            where TResult : class
            where TInput : class
        {
            if (self == null)
                return null;

            return evaluator(self);
        }

        public static TResult Return<TInput, TResult>(this TInput self, Func<TInput, TResult> evaluator)
            where TInput : class
        {
            // For a null receiver this returns default(TResult), e.g. 0 for int or null for a
            // class.
            return self == null ? default(TResult) : evaluator(self);
        }

        public static TResult Return<TInput, TResult>(this TInput self, Func<TInput, TResult> evaluator, TResult defaultValue)
            where TInput : class
        {
            return self == null ? defaultValue : evaluator(self);
        }

        /// <summary>
        /// Runs the action for its side effect and returns the same object, so calls can be
        /// chained. For a null receiver the action is skipped.
        /// </summary>
        public static TInput Do<TInput>(this TInput self, Action<TInput> action)
            where TInput : class
        {
            if (self == null)
                return null;

            action(self);

            return self;
        }
    }
}
