/*
 * Single shared registry mapping each data-access interface to a factory; Resolve builds a new
 * object on every call, and only IDALJTable is registered.
 */
using System;
using System.Collections.Generic;
using Beldevo.Year_2021_Rep.DataAccess.JTable;

namespace Beldevo.Year_2021_Rep.DataAccess
{
    //数据访问层的实现
    public class DALResolver
    {
        public static DALResolver Instance { get; } = new DALResolver();

        private readonly Dictionary<Type, Func<object>> factories = new Dictionary<Type, Func<object>>
        {
            { typeof(IDALJTable), () => new DALJTable() }
        };

        public T Resolve<T>()
        {
            // A type with no entry throws KeyNotFoundException.
            return (T)factories[typeof(T)]();
        }
    }
}
