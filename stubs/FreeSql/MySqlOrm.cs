// Stand-in for FreeSql's MySQL ORM: carries the modules' calls out through linq2db and MySqlConnector.
using System.Data;
using System.Data.Common;
using System.Linq.Expressions;
using System.Reflection;
using LinqToDB;
using LinqToDB.Async;
using LinqToDB.Data;
using LinqToDB.DataProvider.MySql;
using LinqToDB.Linq;
using LinqToDB.Mapping;
using LinqToDB.Metadata;

namespace FreeSql;

/// <summary>
/// IFreeSql over MariaDB. Without a unit of work each statement runs on a pooled connection of its
/// own; a unit of work's Orm runs every statement on the unit's connection and transaction.
/// </summary>
public sealed class MySqlOrm : IFreeSql
{
    private static readonly MappingSchema Mapping = CreateMapping();
    private readonly DataOptions options;
    private readonly UnitOfWork? unit;

    public MySqlOrm(string connectionString)
        : this(new DataOptions().UseMySql(connectionString, MySqlVersion.MariaDB10, MySqlProvider.MySqlConnector).UseMappingSchema(Mapping), null)
    {
    }

    private MySqlOrm(DataOptions options, UnitOfWork? unit)
    {
        this.options = options;
        this.unit = unit;
    }

    public ISelect<T> Select<T>() where T : class => new Select<T>(this);

    public IInsert<T> Insert<T>(T source) where T : class => new Insert<T>(this, source);

    public IUpdate<T> Update<T>() where T : class => new Update<T>(this);

    public IDelete<T> Delete<T>() where T : class => new Delete<T>(this);

    public IInsertOrUpdate<T> InsertOrUpdate<T>() where T : class => new InsertOrUpdate<T>(this);

    public IRepositoryUnitOfWork CreateUnitOfWork() => new UnitOfWork(options, o => new MySqlOrm(options, o));

    internal async Task<TResult> Run<TResult>(Func<DataConnection, Task<TResult>> work)
    {
        if (unit is not null) return await work(unit.Connection);
        await using var connection = new DataConnection(options);
        return await work(connection);
    }

    internal TResult RunSync<TResult>(Func<DataConnection, TResult> work)
    {
        if (unit is not null) return work(unit.Connection);
        using var connection = new DataConnection(options);
        return work(connection);
    }

    /// <summary>The entity's table with every filter applied.</summary>
    internal static IQueryable<T> Filtered<T>(DataConnection dc, IEnumerable<Expression<Func<T, bool>>> filters) where T : class =>
        filters.Aggregate((IQueryable<T>)dc.GetTable<T>(), (query, filter) => query.Where(filter));

    private static MappingSchema CreateMapping()
    {
        var schema = new MappingSchema();
        schema.AddMetadataReader(new AttributeReader());
        return schema;
    }

    /// <summary>Turns the entities' [Table] and [Column] into linq2db's mapping.</summary>
    private sealed class AttributeReader : IMetadataReader
    {
        public MappingAttribute[] GetAttributes(Type type)
        {
            var name = type.GetCustomAttribute<DataAnnotations.TableAttribute>()?.Name;
            if (name is null) return [];
            var dot = name.IndexOf('.');
            return [new LinqToDB.Mapping.TableAttribute(name[(dot + 1)..]) { Database = dot < 0 ? null : name[..dot], IsColumnAttributeRequired = true }];
        }

        public MappingAttribute[] GetAttributes(Type type, MemberInfo memberInfo)
        {
            var column = memberInfo.GetCustomAttribute<DataAnnotations.ColumnAttribute>();
            if (column is null) return [];
            return [new LinqToDB.Mapping.ColumnAttribute(column.Name ?? memberInfo.Name) { IsPrimaryKey = column.IsPrimary, IsIdentity = column.IsIdentity }];
        }

        public MemberInfo[] GetDynamicColumns(Type type) => [];

        public string GetObjectID() => nameof(AttributeReader);
    }
}

internal sealed class UnitOfWork(DataOptions options, Func<UnitOfWork, IFreeSql> createOrm) : IRepositoryUnitOfWork
{
    private DataConnection? connection;
    private IFreeSql? orm;

    public IsolationLevel? IsolationLevel { get; set; }

    public IFreeSql Orm => orm ??= createOrm(this);

    internal DataConnection Connection => connection ??= new DataConnection(options);

    public DbTransaction GetOrBeginTransaction()
    {
        if (Connection.Transaction is null)
        {
            if (IsolationLevel is { } level) Connection.BeginTransaction(level);
            else Connection.BeginTransaction();
        }
        return Connection.Transaction!;
    }

    public void Commit() => connection?.CommitTransaction();

    public void Dispose()
    {
        if (connection is null) return;
        // A committed transaction is cleared, so only an open one is rolled back here.
        if (connection.Transaction is not null) connection.RollbackTransaction();
        connection.Dispose();
        connection = null;
    }
}

internal sealed class Select<T>(MySqlOrm orm) : ISelect<T> where T : class
{
    private readonly List<Expression<Func<T, bool>>> filters = [];
    private readonly List<Func<IQueryable<T>, bool, IQueryable<T>>> orderings = [];
    private bool distinct;
    private bool forUpdate;
    private int skip;
    private int? take;

    public ISelect<T> Where(Expression<Func<T, bool>> predicate)
    {
        filters.Add(predicate);
        return this;
    }

    public ISelect<T> WhereIf(bool condition, Expression<Func<T, bool>> predicate) => condition ? Where(predicate) : this;

    public ISelect<T> Distinct()
    {
        distinct = true;
        return this;
    }

    public ISelect<T> OrderBy<TMember>(Expression<Func<T, TMember>> column)
    {
        orderings.Add((q, first) => first ? q.OrderBy(column) : ((IOrderedQueryable<T>)q).ThenBy(column));
        return this;
    }

    public ISelect<T> OrderBy(string sql) => OrderBy(_ => Sql.Expr<double>(sql));

    public ISelect<T> OrderByDescending<TMember>(Expression<Func<T, TMember>> column)
    {
        orderings.Add((q, first) => first ? q.OrderByDescending(column) : ((IOrderedQueryable<T>)q).ThenByDescending(column));
        return this;
    }

    public ISelect<T> Page(int pageNumber, int pageSize)
    {
        skip = Math.Max(0, pageNumber - 1) * pageSize;
        take = pageSize;
        return this;
    }

    /// <summary>
    /// In this stub noWait and skipLocked are ignored, so the added lock always waits; FreeSql's
    /// nowait argument adds NOWAIT to the lock.
    /// </summary>
    public ISelect<T> ForUpdate(bool noWait = false, bool skipLocked = false)
    {
        forUpdate = true;
        return this;
    }

    public Task<long> CountAsync(CancellationToken cancellationToken = default) =>
        orm.Run(dc => AsyncExtensions.LongCountAsync(Filtered(dc), cancellationToken));

    public Task<bool> AnyAsync(CancellationToken cancellationToken = default) =>
        orm.Run(dc => AsyncExtensions.AnyAsync(Locked(Filtered(dc)), cancellationToken));

    public T? First() => orm.RunSync(dc => Locked(Query(dc).Take(1)).FirstOrDefault());

    public Task<T?> FirstAsync(CancellationToken cancellationToken = default) =>
        orm.Run(dc => AsyncExtensions.FirstOrDefaultAsync(Locked(Query(dc).Take(1)), cancellationToken));

    public Task<List<T>> ToListAsync(CancellationToken cancellationToken = default) =>
        orm.Run(dc => AsyncExtensions.ToListAsync(Locked(distinct ? Query(dc).Distinct() : Query(dc)), cancellationToken));

    public Task<List<TReturn>> ToListAsync<TReturn>(Expression<Func<T, TReturn>> select, CancellationToken cancellationToken = default) =>
        orm.Run(dc =>
        {
            var projected = Query(dc).Select(select);
            return AsyncExtensions.ToListAsync(distinct ? projected.Distinct() : projected, cancellationToken);
        });

    private IQueryable<T> Filtered(DataConnection dc) => MySqlOrm.Filtered(dc, filters);

    private IQueryable<T> Query(DataConnection dc)
    {
        var query = Filtered(dc);
        for (var i = 0; i < orderings.Count; i++) query = orderings[i](query, i == 0);
        if (skip > 0) query = query.Skip(skip);
        if (take is { } count) query = query.Take(count);
        return query;
    }

    private IQueryable<T> Locked(IQueryable<T> query) => forUpdate ? query.AsMySql().ForUpdateHint() : query;
}

internal sealed class Insert<T>(MySqlOrm orm, T source) : IInsert<T> where T : class
{
    public Task<int> ExecuteAffrowsAsync(CancellationToken cancellationToken = default) =>
        orm.Run(dc => dc.InsertAsync(source, token: cancellationToken));

    public Task<long> ExecuteIdentityAsync(CancellationToken cancellationToken = default) =>
        orm.Run(dc => dc.InsertWithInt64IdentityAsync(source, token: cancellationToken));
}

internal sealed class Update<T>(MySqlOrm orm) : IUpdate<T> where T : class
{
    private readonly List<Expression<Func<T, bool>>> filters = [];
    private readonly List<Func<IUpdatable<T>, IUpdatable<T>>> setters = [];
    private T? source;
    private HashSet<string>? columns;

    public IUpdate<T> Where(Expression<Func<T, bool>> predicate)
    {
        filters.Add(predicate);
        return this;
    }

    public IUpdate<T> Set<TMember>(Expression<Func<T, TMember>> column, TMember value)
    {
        setters.Add(u => u.Set(column, value));
        return this;
    }

    public IUpdate<T> SetSource(T source)
    {
        this.source = source;
        return this;
    }

    public IUpdate<T> UpdateColumns(Expression<Func<T, object>> columns)
    {
        var body = columns.Body is UnaryExpression unary ? unary.Operand : columns.Body;
        var members = body is NewExpression create ? create.Arguments : [body];
        this.columns = members.OfType<MemberExpression>().Select(m => m.Member.Name).ToHashSet();
        return this;
    }

    public Task<int> ExecuteAffrowsAsync(CancellationToken cancellationToken = default) => orm.Run(dc =>
    {
        // With a source set, this stub matches by primary key alone and drops any Where and Set
        // calls, unlike FreeSql, which adds Where conditions to the key match.
        if (source is not null)
            return dc.UpdateAsync(source, (_, column) => columns is null || columns.Contains(column.MemberName), token: cancellationToken);
        var update = MySqlOrm.Filtered(dc, filters).AsUpdatable();
        foreach (var setter in setters) update = setter(update);
        return update.UpdateAsync(cancellationToken);
    });
}

internal sealed class Delete<T>(MySqlOrm orm) : IDelete<T> where T : class
{
    private readonly List<Expression<Func<T, bool>>> filters = [];

    public IDelete<T> Where(Expression<Func<T, bool>> predicate)
    {
        filters.Add(predicate);
        return this;
    }

    public IDelete<T> WhereIf(bool condition, Expression<Func<T, bool>> predicate) => condition ? Where(predicate) : this;

    public Task<int> ExecuteAffrowsAsync(CancellationToken cancellationToken = default) =>
        orm.Run(dc => MySqlOrm.Filtered(dc, filters).DeleteAsync(cancellationToken));
}

internal sealed class InsertOrUpdate<T>(MySqlOrm orm) : IInsertOrUpdate<T> where T : class
{
    private T? source;

    public IInsertOrUpdate<T> SetSource(T source)
    {
        this.source = source;
        return this;
    }

    public Task<int> ExecuteAffrowsAsync(CancellationToken cancellationToken = default) =>
        orm.Run(dc => dc.InsertOrReplaceAsync(source!, token: cancellationToken));
}
