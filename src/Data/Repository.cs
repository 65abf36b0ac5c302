using System;
using System.Data.Entity;
using System.Linq;

namespace Torravan.Data.Repository
{
    /// <summary>
    /// Reads and writes one entity set of a context. Insert, Update and Delete save at once, so a
    /// new identity key is filled in when Insert returns. Disposing it disposes the context.
    /// </summary>
    public class Repository<T> : IDisposable where T : class
    {
        private readonly DbContext _context;
        private readonly DbSet<T> _set;

        public Repository(DbContext context)
        {
            _context = context;
            _set = context.Set<T>();
        }

        public void Insert(T entity)
        {
            _set.Add(entity);
            _context.SaveChanges();
        }

        public void Update(T entity)
        {
            _context.Entry(entity).State = EntityState.Modified;
            _context.SaveChanges();
        }

        /// <summary>
        /// An unknown id deletes nothing.
        /// </summary>
        public void Delete(object id)
        {
            T entity = _set.Find(id);
            if (entity != null)
            {
                _set.Remove(entity);
                _context.SaveChanges();
            }
        }

        public T GetById(object id)
        {
            return _set.Find(id);
        }

        /// <summary>
        /// The set as a query, so callers can add Include, Where and paging before it runs.
        /// </summary>
        public IQueryable<T> GetEntities()
        {
            return _set;
        }

        public void Dispose()
        {
            _context.Dispose();
        }
    }
}
