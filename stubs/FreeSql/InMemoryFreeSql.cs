// Stand-in for the FreeSql ORM (not served here): a database kept in memory, with the queries
// and the DbContext that the component calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using FreeSql.DataAnnotations;

namespace FreeSql
{
    /// <summary>
    /// A database whose tables are lists of rows in this object. Rows are stored and handed out as
    /// copies, so a change to a row that was read is kept only once it is written back.
    /// </summary>
    public class InMemoryFreeSql : IFreeSql, ICodeFirst
    {
        class Table
        {
            public readonly List<object> Rows = new List<object>();
            public int Identity;
        }

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        readonly Dictionary<Type, Table> tables = new Dictionary<Type, Table>();

        public ICodeFirst CodeFirst => this;

        public bool IsAutoSyncStructure { get; set; }

        public void SyncStructure<T>()
        {
            lock (tables)
            {
                if (!tables.ContainsKey(typeof(T))) tables[typeof(T)] = new Table();
            }
        }

        public ISelect<T1, T2, T3> Select<T1, T2, T3>() where T1 : class where T2 : class where T3 : class => new Select<T1, T2, T3>(this);

        public DbContext CreateDbContext() => new DbContext(this);

        internal ISelect<T> Select<T>() where T : class => new Select<T>(this);

        internal List<T> Rows<T>()
        {
            lock (tables) return GetTable<T>().Rows.Select(a => (T)Copy(a)).ToList();
        }

        /// <summary>
        /// Numbers the identity column, from 1 in each table.
        /// </summary>
        internal void AssignIdentity<T>(T entity)
        {
            var identity = Column(typeof(T), a => a.IsIdentity);
            if (identity == null) return;
            lock (tables) identity.SetValue(entity, ++GetTable<T>().Identity);
        }

        internal void Store<T>(T entity)
        {
            lock (tables) GetTable<T>().Rows.Add(Copy(entity));
        }

        /// <summary>
        /// Puts a copy of by (or nothing, when by is null) in place of the row with the entity's
        /// primary key, and gives the row that was there, null when there was none.
        /// </summary>
        internal T Replace<T>(T entity, T by) where T : class
        {
            var key = Column(typeof(T), a => a.IsPrimary);
            lock (tables)
            {
                var rows = GetTable<T>().Rows;
                var index = rows.FindIndex(a => Equals(key.GetValue(a), key.GetValue(entity)));
                if (index < 0) return null;
                var old = (T)rows[index];
                if (by == null) rows.RemoveAt(index);
                else rows[index] = Copy(by);
                return old;
            }
        }

        internal static PropertyInfo Column(Type type, Func<ColumnAttribute, bool> which)
        {
            return type.GetProperties().FirstOrDefault(p => p.GetCustomAttribute<ColumnAttribute>() is ColumnAttribute column && which(column));
        }

        Table GetTable<T>()
        {
            if (!tables.TryGetValue(typeof(T), out var table))
            {
                if (!IsAutoSyncStructure) throw new InvalidOperationException($"The table of {typeof(T).Name} does not exist: call CodeFirst.SyncStructure first");
                tables[typeof(T)] = table = new Table();
            }
            return table;
        }

        /// <summary>
        /// MemberwiseClone copies shallowly: a row that was read shares its list and object
        /// properties with the stored row, which rows read from a real FreeSql database never do.
        /// </summary>
        static object Copy(object row) => memberwiseClone.Invoke(row, null);
    }

    /// <summary>
    /// Rows added through its sets are stored by SaveChanges.
    /// </summary>
    public class DbContext : IDisposable
    {
        readonly InMemoryFreeSql fsql;
        readonly List<Action> added = new List<Action>();

        internal DbContext(InMemoryFreeSql fsql)
        {
            this.fsql = fsql;
        }

        public DbSet<T> Set<T>() where T : class => new DbSet<T>(fsql, added);

        public int SaveChanges()
        {
            added.ForEach(a => a());
            var count = added.Count;
            added.Clear();
            return count;
        }

        public void Dispose()
        {
            added.Clear();
        }
    }

    public class DbSet<T> where T : class
    {
        readonly InMemoryFreeSql fsql;
        readonly List<Action> added;

        internal DbSet(InMemoryFreeSql fsql, List<Action> added)
        {
            this.fsql = fsql;
            this.added = added;
        }

        public ISelect<T> Select => fsql.Select<T>();

        /// <summary>
        /// The identity column is numbered at once; the row is stored by SaveChanges.
        /// </summary>
        public void Add(T entity)
        {
            fsql.AssignIdentity(entity);
            added.Add(() => fsql.Store(entity));
        }
    }

    class Select<T> : ISelect<T> where T : class
    {
        readonly InMemoryFreeSql fsql;
        readonly List<Func<T, bool>> wheres = new List<Func<T, bool>>();
        readonly List<Action<List<T>>> includes = new List<Action<List<T>>>();
        int skip, take = int.MaxValue;

        public Select(InMemoryFreeSql fsql)
        {
            this.fsql = fsql;
        }

        public ISelect<T> Where(Func<T, bool> exp)
        {
            wheres.Add(exp);
            return this;
        }

        public ISelect<T> Page(int pageNumber, int pageSize)
        {
            skip = (pageNumber - 1) * pageSize;
            take = pageSize;
            return this;
        }

        public ISelect<T> IncludeMany<TNavigate>(Expression<Func<T, List<TNavigate>>> navigateSelector) where TNavigate : class
        {
            var list = (PropertyInfo)((MemberExpression)navigateSelector.Body).Member;
            var bind = typeof(TNavigate).GetProperty(list.GetCustomAttribute<NavigateAttribute>().Bind);
            var key = InMemoryFreeSql.Column(typeof(T), a => a.IsPrimary);
            includes.Add(rows =>
            {
                var children = fsql.Rows<TNavigate>();
                foreach (var row in rows)
                    list.SetValue(row, children.Where(c => Equals(bind.GetValue(c), key.GetValue(row))).ToList());
            });
            return this;
        }

        public ISelect<T> Count(out long count)
        {
            count = Filtered().LongCount();
            return this;
        }

        public bool Any() => Filtered().Any();

        public Task<bool> AnyAsync(Func<T, bool> exp) => Task.FromResult(Where(exp).Any());

        public Task<List<T>> ToListAsync() => Task.FromResult(ToList());

        public Task<List<TReturn>> ToListAsync<TReturn>(Func<T, TReturn> select) => Task.FromResult(ToList().Select(select).ToList());

        public Task<T> FirstAsync() => Task.FromResult(ToList().FirstOrDefault());

        public Task<T> ToOneAsync() => FirstAsync();

        IEnumerable<T> Filtered() => fsql.Rows<T>().Where(a => wheres.All(w => w(a)));

        List<T> ToList()
        {
            var rows = Filtered().Skip(skip).Take(take).ToList();
            includes.ForEach(a => a(rows));
            return rows;
        }
    }

    class Select<T1, T2, T3> : ISelect<T1, T2, T3> where T1 : class where T2 : class where T3 : class
    {
        readonly InMemoryFreeSql fsql;
        readonly List<Func<T1, T2, T3, bool>> conditions = new List<Func<T1, T2, T3, bool>>();

        public Select(InMemoryFreeSql fsql)
        {
            this.fsql = fsql;
        }

        public ISelect<T1, T2, T3> InnerJoin(Func<T1, T2, T3, bool> exp)
        {
            conditions.Add(exp);
            return this;
        }

        public ISelect<T1, T2, T3> Where(Func<T1, T2, T3, bool> exp) => InnerJoin(exp);

        public List<TReturn> ToList<TReturn>(Func<T1, T2, T3, TReturn> selector)
        {
            var rows2 = fsql.Rows<T2>();
            var rows3 = fsql.Rows<T3>();
            return (from a in fsql.Rows<T1>() from b in rows2 from c in rows3 where conditions.All(f => f(a, b, c)) select selector(a, b, c)).ToList();
        }
    }
}
