using System.Collections.Generic;

namespace Torravan.Data.Repository
{
    /// <summary>
    /// The operations each service offers on its business objects.
    /// </summary>
    public interface IDbOperations<T>
    {
        void Insert(T obj);
        void Update(T obj);
        void Delete(T obj);
        List<T> GetData();
    }
}
