// Stand-in for the FreeSql ORM (not served here): the interfaces that the component calls,
// answered by InMemoryFreeSql. Conditions are plain delegates run on the stored rows.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using FreeSql;

/// <summary>
/// One database.
/// </summary>
public interface IFreeSql
{
    ICodeFirst CodeFirst { get; }

    ISelect<T1, T2, T3> Select<T1, T2, T3>() where T1 : class where T2 : class where T3 : class;

    DbContext CreateDbContext();
}

namespace FreeSql
{
    /// <summary>
    /// Creates tables from entity classes.
    /// </summary>
    public interface ICodeFirst
    {
        /// <summary>
        /// When false, only a table created by SyncStructure can be used.
        /// </summary>
        bool IsAutoSyncStructure { get; set; }

        void SyncStructure<T>();
    }

    /// <summary>
    /// A query on one table; Page applies only to the listed rows, not to Count.
    /// </summary>
    public interface ISelect<T> where T : class
    {
        ISelect<T> Where(Func<T, bool> exp);

        /// <summary>
        /// Pages are counted from 1.
        /// </summary>
        ISelect<T> Page(int pageNumber, int pageSize);

        /// <summary>
        /// Fills a [Navigate] list with the child rows whose bound key equals the row's primary key.
        /// </summary>
        ISelect<T> IncludeMany<TNavigate>(Expression<Func<T, List<TNavigate>>> navigateSelector) where TNavigate : class;

        ISelect<T> Count(out long count);

        bool Any();

        Task<bool> AnyAsync(Func<T, bool> exp);

        Task<List<T>> ToListAsync();

        Task<List<TReturn>> ToListAsync<TReturn>(Func<T, TReturn> select);

        /// <summary>
        /// The first row, or null when there is none.
        /// </summary>
        Task<T> FirstAsync();

        Task<T> ToOneAsync();
    }

    /// <summary>
    /// A query joining three tables.
    /// </summary>
    public interface ISelect<T1, T2, T3> where T1 : class where T2 : class where T3 : class
    {
        ISelect<T1, T2, T3> InnerJoin(Func<T1, T2, T3, bool> exp);

        ISelect<T1, T2, T3> Where(Func<T1, T2, T3, bool> exp);

        List<TReturn> ToList<TReturn>(Func<T1, T2, T3, TReturn> selector);
    }
}
