// Stand-in for the platform's repository interface (RalteVex.Interfaces.Repository), which is not part of this repository.
using System.Linq.Expressions;

namespace RalteVex.Interfaces.Repository;

public interface IReadOnlyRepository<T> where T : class
{
    IQueryable<T> GetData(Expression<Func<T, bool>> predicate);
}
