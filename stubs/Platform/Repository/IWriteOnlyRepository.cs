// Stand-in for the platform's repository interface (RalteVex.Interfaces.Repository), which is not part of this repository.
using System.Linq.Expressions;

namespace RalteVex.Interfaces.Repository;

public interface IWriteOnlyRepository<T> where T : class
{
    /// <summary>
    /// Adds and saves the entity, and returns it with its generated key.
    /// </summary>
    T InsertData(T entity);

    /// <summary>
    /// Applies the update to every entity that matches, saves, and returns the updated entities.
    /// </summary>
    List<T> UpdateData(Expression<Func<T, bool>> predicate, Action<T> update);
}
