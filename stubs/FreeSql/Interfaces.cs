// Stand-in for the FreeSql and FreeSql.Repository interfaces the modules call. MySqlOrm implements them.
using System.Data;
using System.Data.Common;
using System.Linq.Expressions;
using FreeSql;

/// <summary>Entry point of the ORM. Every builder it hands out is mutable: calls change it and return it.</summary>
public interface IFreeSql
{
    ISelect<T> Select<T>() where T : class;

    IInsert<T> Insert<T>(T source) where T : class;

    IUpdate<T> Update<T>() where T : class;

    IDelete<T> Delete<T>() where T : class;

    IInsertOrUpdate<T> InsertOrUpdate<T>() where T : class;

    /// <summary>A unit of work on its own connection; its Orm runs inside its transaction.</summary>
    IRepositoryUnitOfWork CreateUnitOfWork();
}

namespace FreeSql
{
    public interface ISelect<T> where T : class
    {
        ISelect<T> Where(Expression<Func<T, bool>> predicate);

        ISelect<T> WhereIf(bool condition, Expression<Func<T, bool>> predicate);

        ISelect<T> Distinct();

        /// <summary>The first ordering call sets the first key; each later one adds the next key.</summary>
        ISelect<T> OrderBy<TMember>(Expression<Func<T, TMember>> column);

        /// <summary>Raw SQL ordering, such as "RAND()".</summary>
        ISelect<T> OrderBy(string sql);

        ISelect<T> OrderByDescending<TMember>(Expression<Func<T, TMember>> column);

        /// <summary>Skips (page - 1) * size rows and takes size.</summary>
        ISelect<T> Page(int pageNumber, int pageSize);

        /// <summary>Adds FOR UPDATE: a row lock inside a transaction.</summary>
        ISelect<T> ForUpdate(bool noWait = false, bool skipLocked = false);

        Task<long> CountAsync(CancellationToken cancellationToken = default);

        Task<bool> AnyAsync(CancellationToken cancellationToken = default);

        T? First();

        Task<T?> FirstAsync(CancellationToken cancellationToken = default);

        Task<List<T>> ToListAsync(CancellationToken cancellationToken = default);

        Task<List<TReturn>> ToListAsync<TReturn>(Expression<Func<T, TReturn>> select, CancellationToken cancellationToken = default);
    }

    public interface IInsert<T> where T : class
    {
        Task<int> ExecuteAffrowsAsync(CancellationToken cancellationToken = default);

        /// <summary>Inserts and returns the identity the database gave the row.</summary>
        Task<long> ExecuteIdentityAsync(CancellationToken cancellationToken = default);
    }

    public interface IUpdate<T> where T : class
    {
        IUpdate<T> Where(Expression<Func<T, bool>> predicate);

        IUpdate<T> Set<TMember>(Expression<Func<T, TMember>> column, TMember value);

        /// <summary>Updates the row with this entity's primary key.</summary>
        IUpdate<T> SetSource(T source);

        /// <summary>With SetSource: only these columns are written, e.g. u => new { u.Name, u.Mobile }.</summary>
        IUpdate<T> UpdateColumns(Expression<Func<T, object>> columns);

        /// <summary>Returns the rows matched.</summary>
        Task<int> ExecuteAffrowsAsync(CancellationToken cancellationToken = default);
    }

    public interface IDelete<T> where T : class
    {
        IDelete<T> Where(Expression<Func<T, bool>> predicate);

        IDelete<T> WhereIf(bool condition, Expression<Func<T, bool>> predicate);

        Task<int> ExecuteAffrowsAsync(CancellationToken cancellationToken = default);
    }

    /// <summary>Inserts the source, or updates the row with its primary key.</summary>
    public interface IInsertOrUpdate<T> where T : class
    {
        IInsertOrUpdate<T> SetSource(T source);

        Task<int> ExecuteAffrowsAsync(CancellationToken cancellationToken = default);
    }

    /// <summary>One connection and transaction; Dispose without Commit rolls back.</summary>
    public interface IRepositoryUnitOfWork : IDisposable
    {
        /// <summary>Used by the transaction GetOrBeginTransaction begins; null is the server's default.</summary>
        IsolationLevel? IsolationLevel { get; set; }

        IFreeSql Orm { get; }

        DbTransaction GetOrBeginTransaction();

        void Commit();
    }

    public interface IBaseRepository<T> where T : class
    {
        ISelect<T> Where(Expression<Func<T, bool>> predicate);
    }

    /// <summary>A repository of one entity over the given ORM.</summary>
    public abstract class BaseRepository<T>(IFreeSql orm) : IBaseRepository<T> where T : class
    {
        public IFreeSql Orm { get; } = orm;

        public ISelect<T> Where(Expression<Func<T, bool>> predicate) => Orm.Select<T>().Where(predicate);
    }
}
