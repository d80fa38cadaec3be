/*
 * Contracts for holding, loading and storing a value, plus a loader that converts what another
 * loader returns.
 */
using System;
using Brisalia.Commons.SteadyClock;

namespace Brisalia.Commons.Cache
{
    public interface IValueHolder<ValueT>
    {
        ValueT Value { get; }
        void Refresh();
        void ModifyValue(Func<ValueT, ValueT> action);
    }

    public interface IValueStore<ValueT> : IValueLoader<ValueT>
    {
        void SaveValue(ValueT value);
    }

    public static class ValueLoaderExtensions
    {
        /// <summary>
        /// Chains a conversion onto any loader of reference types.
        /// </summary>
        public static IValueLoader<ValueT> Convert<ValueT, ValueSrcT>(this IValueLoader<ValueSrcT> loader, Func<ValueSrcT, ValueT> conversion) where ValueT : class where ValueSrcT : class
        {
            return new ConversionValueLoader<ValueT, ValueSrcT>(loader, conversion);
        }
    }

    public class ConversionValueLoader<ValueT, ValueSrcT> : IValueLoader<ValueT> where ValueT : class where ValueSrcT : class
    {
        private readonly IValueLoader<ValueSrcT> _loader;
        private readonly Func<ValueSrcT, ValueT> _convertor;

        /// <summary>
        /// A null loader or convertor throws ArgumentNullException at construction rather than on
        /// the first load.
        /// </summary>
        public ConversionValueLoader(IValueLoader<ValueSrcT> loader, Func<ValueSrcT, ValueT> convertor)
        {
            if (loader == null)
            {
                throw new ArgumentNullException(nameof(loader));
            }
            if (convertor == null)
            {
                throw new ArgumentNullException(nameof(convertor));
            }

            _loader = loader;
            _convertor = convertor;
        }

        /// <summary>
        /// Each call loads afresh from the inner loader and passes the result straight to the
        /// convertor; nothing is cached.
        /// </summary>
        public ValueT LoadValue()
        {
            return _convertor(_loader.LoadValue());
        }
    }

    public interface IValueLoader<ValueT>
    {
        ValueT LoadValue();
    }
}
