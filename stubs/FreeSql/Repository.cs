// Stand-in for FreeSql's repositories and unit of work (not served here), writing to an
// InMemoryFreeSql.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace FreeSql
{
    public interface IBaseRepository
    {
    }

    public interface IBaseRepository<TEntity> : IBaseRepository where TEntity : class
    {
        ISelect<TEntity> Select { get; }

        ISelect<TEntity> Where(Func<TEntity, bool> exp);

        List<TEntity> Insert(IEnumerable<TEntity> entitys);

        Task<TEntity> InsertAsync(TEntity entity);

        int Delete(IEnumerable<TEntity> entitys);

        Task<int> UpdateAsync(TEntity entity);
    }

    public interface IBaseRepository<TEntity, TKey> : IBaseRepository<TEntity> where TEntity : class
    {
    }

    /// <summary>
    /// Rows of one table; what it writes while a unit of work of its UnitOfWorkManager runs is
    /// undone by that unit's Rollback.
    /// </summary>
    public abstract class BaseRepository<TEntity> : IBaseRepository<TEntity> where TEntity : class
    {
        readonly InMemoryFreeSql fsql;
        readonly UnitOfWorkManager uowManager;

        protected BaseRepository(IFreeSql fsql, UnitOfWorkManager uowManager)
        {
            // The cast throws InvalidCastException for any IFreeSql other than InMemoryFreeSql,
            // whereas FreeSql's repositories accept any IFreeSql.
            this.fsql = (InMemoryFreeSql)fsql;
            this.uowManager = uowManager;
        }

        public ISelect<TEntity> Select => fsql.Select<TEntity>();

        public ISelect<TEntity> Where(Func<TEntity, bool> exp) => Select.Where(exp);

        public List<TEntity> Insert(IEnumerable<TEntity> entitys)
        {
            var list = entitys.ToList();
            foreach (var entity in list)
            {
                fsql.AssignIdentity(entity);
                fsql.Store(entity);
                uowManager?.OnRollback(() => fsql.Replace(entity, null));
            }
            return list;
        }

        public Task<TEntity> InsertAsync(TEntity entity) => Task.FromResult(Insert(new[] { entity })[0]);

        public int Delete(IEnumerable<TEntity> entitys)
        {
            var count = 0;
            foreach (var entity in entitys)
            {
                var old = fsql.Replace(entity, null);
                if (old == null) continue;
                count++;
                uowManager?.OnRollback(() => fsql.Store(old));
            }
            return count;
        }

        public Task<int> UpdateAsync(TEntity entity)
        {
            var old = fsql.Replace(entity, entity);
            if (old == null) return Task.FromResult(0);
            uowManager?.OnRollback(() => fsql.Replace(entity, old));
            return Task.FromResult(1);
        }
    }

    public abstract class BaseRepository<TEntity, TKey> : BaseRepository<TEntity>, IBaseRepository<TEntity, TKey> where TEntity : class
    {
        protected BaseRepository(IFreeSql fsql, UnitOfWorkManager uowManager) : base(fsql, uowManager)
        {
        }
    }

    public class GuidRepository<TEntity> : BaseRepository<TEntity, Guid> where TEntity : class
    {
        public GuidRepository(IFreeSql fsql, UnitOfWorkManager uowManager = null) : base(fsql, uowManager)
        {
        }
    }

    public class DefaultRepository<TEntity, TKey> : BaseRepository<TEntity, TKey> where TEntity : class
    {
        public DefaultRepository(IFreeSql fsql, UnitOfWorkManager uowManager = null) : base(fsql, uowManager)
        {
        }
    }

    public enum Propagation
    {
        /// <summary>
        /// Joins the unit of work that runs, else begins one.
        /// </summary>
        Required
    }

    public interface IUnitOfWork : IDisposable
    {
        void Commit();

        void Rollback();
    }

    /// <summary>
    /// Holds the unit of work that the repositories built with this manager write in.
    /// </summary>
    public class UnitOfWorkManager
    {
        UnitOfWork current;

        /// <summary>
        /// This stub ignores the fsql argument; FreeSql's manager opens its units of work on that
        /// instance.
        /// </summary>
        public UnitOfWorkManager(IFreeSql fsql)
        {
        }

        /// <summary>
        /// A unit begun while another runs joins it: its Commit leaves the end to the outer one,
        /// its Rollback undoes the outer one. Disposing a unit that was not ended undoes it.
        /// </summary>
        public IUnitOfWork Begin(Propagation propagation = Propagation.Required, IsolationLevel? isolationLevel = null)
        {
            // This stub ignores propagation and isolationLevel, so a nested Begin always joins the
            // running unit and no isolation level is set; FreeSql honours both arguments.
            return current != null ? new UnitOfWork(this, current) : current = new UnitOfWork(this, null);
        }

        internal void OnRollback(Action undo) => current?.Undo.Add(undo);

        class UnitOfWork : IUnitOfWork
        {
            readonly UnitOfWorkManager manager;
            readonly UnitOfWork joined;
            internal readonly List<Action> Undo = new List<Action>();

            public UnitOfWork(UnitOfWorkManager manager, UnitOfWork joined)
            {
                this.manager = manager;
                this.joined = joined;
            }

            public void Commit()
            {
                if (joined == null) End();
            }

            public void Rollback()
            {
                if (joined != null)
                {
                    joined.Rollback();
                    return;
                }
                for (var i = Undo.Count - 1; i >= 0; i--) Undo[i]();
                End();
            }

            public void Dispose()
            {
                if (joined == null && manager.current == this) Rollback();
            }

            void End()
            {
                Undo.Clear();
                if (manager.current == this) manager.current = null;
            }
        }
    }
}
