// Stand-in for the platform's repository implementation, which is not part of this repository:
// works over the EF Core DbContext that the host registers as DbContext.
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;

namespace RalteVex.Interfaces.Repository;

public class DbContextRepository<T> : IReadOnlyRepository<T>, IWriteOnlyRepository<T> where T : class
{
    private readonly DbContext _context;

    public DbContextRepository(DbContext context)
    {
        _context = context;
    }

    public IQueryable<T> GetData(Expression<Func<T, bool>> predicate)
    {
        return _context.Set<T>().Where(predicate);
    }

    public T InsertData(T entity)
    {
        _context.Set<T>().Add(entity);
        _context.SaveChanges();
        return entity;
    }

    public List<T> UpdateData(Expression<Func<T, bool>> predicate, Action<T> update)
    {
        var entities = _context.Set<T>().Where(predicate).ToList();
        entities.ForEach(update);
        _context.SaveChanges();
        return entities;
    }
}
