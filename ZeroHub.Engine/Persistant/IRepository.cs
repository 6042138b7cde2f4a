/*
 * Generic repository contract for reference types: get one by int id, get all, or add one.
 */
using System.Collections.Generic;

namespace ZeroHub.Engine.Persistant
{
    public interface IRepository<T> where T : class
    {
        T Get(int id);

        IList<T> GetAll();

        void Add(T item);
    }
}
